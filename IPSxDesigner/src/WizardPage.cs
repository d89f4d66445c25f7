using System.ComponentModel;
using System.Windows.Threading;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace IPSxDesigner
{
    /// <summary>
    /// One step of a wizard: its page control, the step's name in the step list, its title and
    /// whether it is the current step. The page's own methods are called through it; a step
    /// without a control (a view a plug-in did not give) is always valid.
    /// </summary>
    public class WizardPage : INotifyPropertyChanged
    {
        private string _name;
        private bool _isSelected;

        /// <summary>textKey: the string-table key of the step's title.</summary>
        public WizardPage(WizardPageControl control, string textKey)
            : this(control, control?.GetDescription(), LocalizeDictionary.GetString(textKey))
        {
        }

        public WizardPage(WizardPageControl control, string description, string title)
        {
            Control = control;
            Description = description;
            Title = title;
        }

        public WizardPageControl Control { get; }
        public string Description { get; }
        public string Title { get; }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public bool Load(Dispatcher dispatcher, out string error)
        {
            error = null;
            return Control == null || Control.Load(dispatcher, out error);
        }

        public bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            return Control == null || Control.Save(dispatcher, out error);
        }

        public bool Next() => Control == null || Control.Next();
        public bool IsValid() => Control == null || Control.IsValid();
        public bool CanNext() => Control == null || Control.CanNext();
        public bool CanFinish() => Control == null || Control.CanFinish();
        public bool Validate() => Control == null || Control.Validate();
        public void SetFocus() => Control?.SetFocus();
        public void Cancel() => Control?.CancelEdit();

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// A line of a wizard's summary page: a code the pages fill by and the values they added.
    /// </summary>
    public class WizardControlSummaryItem
    {
        public WizardControlSummaryItem(string code, string label)
        {
            Code = code;
            Label = label;
        }

        public string Code { get; }
        public string Label { get; }
        public System.Collections.Generic.List<string> Values { get; } = new System.Collections.Generic.List<string>();
    }

    /// <summary>The buttons of a wizard dialog ask its controller.</summary>
    public interface IWizardController
    {
        void OnBack();
        bool OnNext();
        void OnCancel();
        void OnFinish();
        bool CanBack();
        bool CanNext();
        bool CanFinish();
        bool CanCancel();
    }

    /// <summary>Work started on another thread reports back through AsyncCallback.</summary>
    public interface AsyncController
    {
        bool IsAsynchronous();
        void AsyncCallback(string eventName, object result);
    }
}
