/*
 * Wizard page that lists every input type in InputType.AllInputTypes and hands the chosen one to
 * the wizard. The selection in lstInputTypes drives the page: IsValid requires a selection, Next
 * passes a clone of it to wizard.AddInputTypeSettings, and Validate copies a clone into
 * wizard.InputType only while that is still null. Double-clicking an item calls wizard.OnNext.
 */
using RenvaVel;
using SydaDor;
using System.Windows;
using System.Windows.Controls;

namespace IPSxDesigner
{
    public partial class AddInputTypeControl : WizardPageControl
    {
        #region Private variables...

        private WizardControl wizard;
        #endregion

        #region Properties...         

        //-------------------------------------------------------------------
        public System.Collections.ObjectModel.ObservableCollection<InputType> InputTypes
        {
            // Returns the shared collection itself, so the list always shows its current contents.
            get { return InputType.AllInputTypes; }
        }
  
        #endregion

        #region Constructors...

        //-------------------------------------------------------------------- 
        public AddInputTypeControl(WizardControl wizard)
        {
            this.wizard = wizard;
            // DataContext is set before InitializeComponent so the XAML bindings to InputTypes
            // resolve against this control as it loads.
            this.DataContext = this;
            InitializeComponent();
        }
        #endregion

        #region Event handling...

        //-------------------------------------------------------------------
        private void listViewItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (wizard != null)
            {
                wizard.OnNext();
            }
        }
        
        //-------------------------------------------------------------------
        public override bool Next()
        {
            InputType input = lstInputTypes.SelectedItem as InputType;
            if (input != null)
            {
                wizard.AddInputTypeSettings(input.Clone() as InputType, true);           
            }   
            // Returns true even when nothing is selected; IsValid is what reports a missing
            // choice.
            return true;
        }                         

        //-------------------------------------------------------------------
        public override bool IsValid()
        {
            return lstInputTypes.SelectedItem != null;
        }

        //-------------------------------------------------------------------
        public override bool Validate()
        {
            // An input type already set on the wizard is kept; only a null one is filled from the
            // current selection.
            if (wizard != null && wizard.InputType == null)
            {
                InputType input = lstInputTypes.SelectedItem as InputType;
                if (input != null)
                {
                    wizard.InputType = input.Clone() as InputType;
                }
            }
            return true;
        }
        #endregion
    }
}
