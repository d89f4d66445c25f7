using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RenvaVel
{
    /// <summary>
    /// Base of the editors shown in a ContentDialog or a wizard: the host calls BeginEdit when the
    /// editor is shown, asks IsValid/CanAccept before accepting and then calls EndEdit, or asks
    /// CanCancel and calls CancelEdit when the user cancels.
    /// </summary>
    public class EditableControl : UserControl, INotifyPropertyChanged, IEditableObject
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Tells bindings on the editor's own properties (pages bind to themselves).</summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Valid while no element of the editor reports a validation error.
        /// </summary>
        public virtual bool IsValid()
        {
            return !HasValidationError(this);
        }

        public virtual bool CanAccept()
        {
            return IsValid();
        }

        public virtual bool CanCancel()
        {
            return true;
        }

        public virtual void BeginEdit()
        {
        }

        public virtual void EndEdit()
        {
        }

        public virtual void CancelEdit()
        {
        }

        private static bool HasValidationError(DependencyObject element)
        {
            if (Validation.GetHasError(element))
                return true;
            foreach (var child in LogicalTreeHelper.GetChildren(element))
            {
                var dependencyObject = child as DependencyObject;
                if (dependencyObject != null && HasValidationError(dependencyObject))
                    return true;
            }
            return false;
        }
    }
}
