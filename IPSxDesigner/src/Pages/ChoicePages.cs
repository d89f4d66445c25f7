/*
 * Three wizard pages live here. The start page turns the user's choice into a WizardFlow and
 * inserts that flow's pages, a second page records one picked output destination in the wizard's
 * summary, and a third lists every summary item as text. CreateProjectSummaryControl only reuses
 * the last one. All the pages share the WizardControl handed to their constructors.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using IPSxCore;
using RenvaVel;
using SydaDor;

namespace IPSxDesigner
{
    /// <summary>
    /// The first page of the generic wizard: what to add. Next starts the chosen flow's pages
    /// after this step.
    /// </summary>
    public class ChoiceControl : DesignerPage
    {
        private readonly ListBox _list;

        public ObservableCollection<WizardChoice> Choices { get; } = new ObservableCollection<WizardChoice>();

        public ChoiceControl(WizardControl wizard) : base(wizard)
        {
            _list = AddList("WizardChoice", Choices);
            // A double click moves on only when IsValid holds, so a double click with nothing
            // selected does nothing.
            _list.MouseDoubleClick += (s, e) => { if (IsValid()) _wizard.OnNext(); };
        }

        public override bool IsValid() => _list.SelectedItem != null;

        /// <summary>
        /// The start page never finishes the wizard; a flow has to be chosen first.
        /// </summary>
        public override bool CanFinish() => false;

        public override bool Next()
        {
            var choice = _list.SelectedItem as WizardChoice;
            if (choice == null) return false;
            // An unknown choice name falls through with no flow set and no step inserted, and Next
            // still returns true.
            switch (choice.Name)
            {
                case "addImage":
                    _wizard.Flow = WizardFlow.addImage;
                    _wizard.InsertStep(new AddImageControl(_wizard), "WizardChoiceAddImage");
                    break;
                case "addOperation":
                    _wizard.Flow = WizardFlow.addCondition;
                    // The operations come from the wizard's own project, else the current one;
                    // with neither, the page gets null.
                    _wizard.InsertStep(new AddOperationPageControl(_wizard, (_wizard.Project ?? Project.Current)?.Operations), "WizardAddOperation");
                    break;
                case "addImageOperation":
                    _wizard.Flow = WizardFlow.addCondition;
                    _wizard.InsertStep(new AddImageOperationControl(_wizard, false), "WizardAddImageOperation");
                    break;
                case "addPageType":
                    _wizard.Flow = WizardFlow.addPageType;
                    _wizard.InsertStep(new AddPageTypeControl(_wizard), "WizardAddPageType");
                    break;
                case "addDocumentType":
                    _wizard.Flow = WizardFlow.addDocumentType;
                    _wizard.InsertStep(new AddDocumentTypeConditionControl(_wizard), "WizardAddDocumentTypeCondition");
                    _wizard.InsertStep(new AddNamingControl(_wizard, WizardFlow.addDocumentType), "WizardAddDocumentNaming");
                    break;
                // Zone-based separation only sets the flow and inserts no page of its own here.
                case "addDocumentSeparationBasedOnZone": _wizard.Flow = WizardFlow.addDocumentSeparationBasedOnZone; break;
                case "addBatchType":
                    _wizard.Flow = WizardFlow.addBatchType;
                    _wizard.InsertStep(new AddBatchTypeConditionControl(_wizard), "WizardAddBatchTypeCondition");
                    _wizard.InsertStep(new AddNamingControl(_wizard, WizardFlow.addBatchType), "WizardAddBatchNaming");
                    break;
                case "addBatchSeparationBasedOnZone": _wizard.Flow = WizardFlow.addBatchSeparationBasedOnZone; break;
                case "addOutputType":
                    _wizard.Flow = WizardFlow.addOutputType;
                    _wizard.InsertStep(new AddOutputTypeDestinationControl(_wizard), "WizardAddOutputTypeDestination");
                    break;
                case "addDataSource":
                    _wizard.Flow = WizardFlow.addDataSourceType;
                    _wizard.InsertStep(new AddDataSourceTypeControl(_wizard), "WizardAddDataSourceType");
                    break;
            }
            return true;
        }
    }

    /// <summary>Picks one output connector; its name goes to the "selectonceconnector" summary item.</summary>
    public class SelectOnceControl : DesignerPage
    {
        private readonly ListBox _list;

        public SelectOnceControl(WizardControl wizard) : base(wizard)
        {
            _list = AddList("WizardSelectOnce", OutputDestination.AllDestinations);
            // The summary item is created once per wizard, so building this page again does not
            // add a second connector entry.
            if (_wizard.FindSummaryItem("selectonceconnector") == null)
                _wizard.Summary.Add(new WizardControlSummaryItem("selectonceconnector", "Connector"));
        }

        public override bool IsValid() => _list.SelectedItem != null;

        public override bool Next()
        {
            var item = _wizard.FindSummaryItem("selectonceconnector");
            // Old values are cleared first, so going back and picking again leaves one connector,
            // not a growing list. The name is null when the selection is not an OutputDestination.
            item.Values.Clear();
            _wizard.AddSummaryItem("selectonceconnector", (_list.SelectedItem as OutputDestination)?.Name);
            return true;
        }
    }

    /// <summary>Shows the wizard's summary items.</summary>
    public class SelectOnceSummaryControl : DesignerPage
    {
        private readonly TextBlock _text = new TextBlock();

        public SelectOnceSummaryControl(WizardControl wizard) : base(wizard)
        {
            Panel.Children.Add(_text);
        }

        public override bool Load(System.Windows.Threading.Dispatcher dispatcher, out string error)
        {
            error = null;
            // Each summary item becomes one line of its label and its comma-joined values; an item
            // labelled Connector holding A and B becomes "Connector: A, B".
            var text = string.Join(Environment.NewLine, _wizard.Summary.Select(i => i.Label + ": " + string.Join(", ", i.Values)));
            // The text is built on the calling thread, and only the TextBlock assignment goes
            // through the dispatcher, because the control may only be touched on its own thread.
            dispatcher.Invoke(() => _text.Text = text);
            return true;
        }
    }

    public class CreateProjectSummaryControl : SelectOnceSummaryControl
    {
        public CreateProjectSummaryControl(WizardControl wizard) : base(wizard) { }
    }
}
