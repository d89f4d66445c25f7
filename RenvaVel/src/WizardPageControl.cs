using System.Windows.Input;
using System.Windows.Threading;

namespace RenvaVel
{
    /// <summary>
    /// Base of a wizard page. The wizard loads the page when it is shown, asks CanNext/Validate
    /// before moving on, calls Next when leaving it forward and Save when the wizard finishes.
    /// </summary>
    public class WizardPageControl : EditableControl
    {
        /// <summary>Fills the page from its settings; false stops the wizard on this page.</summary>
        public virtual bool Load()
        {
            return true;
        }

        /// <summary>Loads the page on the wizard's loading thread; error tells why it failed.</summary>
        public virtual bool Load(Dispatcher dispatcher, out string error)
        {
            error = null;
            return Load();
        }

        /// <summary>Writes the page back into its settings; error tells why it failed.</summary>
        public virtual bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            return true;
        }

        /// <summary>Checks the page before the wizard leaves it.</summary>
        public virtual bool Validate()
        {
            return IsValid();
        }

        public virtual bool CanNext()
        {
            return IsValid();
        }

        /// <summary>Called when the wizard leaves the page forward; false keeps it on the page.</summary>
        public virtual bool Next()
        {
            return true;
        }

        public virtual bool CanFinish()
        {
            return CanNext();
        }

        /// <summary>The text the wizard shows over the page; null keeps the wizard's own.</summary>
        public virtual string GetDescription()
        {
            return null;
        }

        /// <summary>Puts the keyboard focus on the page's first control.</summary>
        public virtual void SetFocus()
        {
            MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
    }
}
