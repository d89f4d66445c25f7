/*
 * Names an image and lets the user choose whether it attaches to a page, batch or document
 * definition of the current project. The name starts as the file name without extension from the
 * wizard's PathOnDisk, is replaced by the wizard node's name when a node is set, and lives in the
 * wizard's ImageName. A target option is enabled only when the project has at least one definition
 * of that kind. When there is exactly one definition, Validate assigns it directly; when there are
 * more, CanNext reports another step and Next asks the wizard for the matching type selection.
 */
#region Using Directives

using System.Windows.Controls;

using RenvaVel;
using SydaDor;

#endregion

namespace IPSxDesigner
{
    /// <summary>
    /// Interaction logic for AddImageControl.xaml
    /// </summary>
    public partial class AddImageControl : WizardPageControl
    {
        private WizardControl wizard;

        /// <summary>
        /// Returns null while no project is current; otherwise returns the project's page
        /// definitions.
        /// </summary>
        public PageDefinitionCollection Pages
        {
            get
            {
                if (Project.Current == null)
                {
                    return null;
                }

                return Project.Current.Pages;
            }
        }

        /// <summary>
        /// Reads and writes the wizard's ImageName directly, so a binding on this property edits
        /// the wizard's value.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return wizard.ImageName;
            }
            set
            {
                wizard.ImageName = value;
            }
        }

        public AddImageControl(WizardControl wizard)
        {
            this.wizard = wizard;


            string name = System.IO.Path.GetFileNameWithoutExtension(wizard.PathOnDisk);

            if (wizard.Node != null)
            {
                name = wizard.Node.Name;
            }

            DisplayName = name;

            DataContext = this;

            InitializeComponent();

            // Each option stays disabled when the project has no definitions of that kind.
            ctlPage.IsEnabled = Project.Current.Pages.Count > 0;
            ctlBatch.IsEnabled = Project.Current.Batches.Count > 0;
            ctlDocument.IsEnabled = Project.Current.Documents.Count > 0;
        }

        /// <summary>
        /// True only when the checked kind has more than one definition; a single definition needs
        /// no extra step because Validate picks it.
        /// </summary>
        public override bool CanNext()
        {
            if (ctlPage.IsChecked.Value && Project.Current.Pages.Count > 1)
            {
                return true;
            }
            if (ctlBatch.IsChecked.Value && Project.Current.Batches.Count > 1)
            {
                return true;
            }
            if (ctlDocument.IsChecked.Value && Project.Current.Documents.Count > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each check is independent, so if more than one box were checked the last one would
        /// decide Flow; batch and document set Flow even when there is only one definition.
        /// </summary>
        public override bool Next()
        {
            if (ctlPage.IsChecked.Value && Project.Current.Pages.Count > 1)
            {
                wizard.Flow = WizardFlow.addImageToPage;
                wizard.SelectPageType();
            }
            if (ctlBatch.IsChecked.Value)
            {
                wizard.Flow = WizardFlow.addImageToBatch;
                if (Project.Current.Batches.Count > 1)
                {
                    wizard.SelectBatchType();
                }
            }
            if (ctlDocument.IsChecked.Value)
            {
                wizard.Flow = WizardFlow.addImageToDocument;
                if (Project.Current.Documents.Count > 1)
                {
                    wizard.SelectDocumentType();
                }
            }

            return true;
        }

        /// <summary>
        /// For the checked kind, a count of exactly one assigns that definition, for example
        /// Pages.Count 1 gives Pages[0]; a count of zero or more than one leaves the definition
        /// unset.
        /// </summary>
        public override bool Validate()
        {
            if (ctlPage.IsChecked.Value)
            {
                wizard.Flow = WizardFlow.addImageToPage;
                if (Project.Current.Pages.Count>0 && Project.Current.Pages.Count<2)
                {
                    wizard.PageDefinition = Project.Current.Pages[0];
                }
            }
            if (ctlBatch.IsChecked.Value)
            {
                wizard.Flow = WizardFlow.addImageToBatch;
                if (Project.Current.Batches.Count > 0 && Project.Current.Batches.Count < 2)
                {
                    wizard.BatchDefinition = Project.Current.Batches[0];
                }
            }
            if (ctlDocument.IsChecked.Value)
            {
                wizard.Flow = WizardFlow.addImageToDocument;
                if (Project.Current.Documents.Count > 0 && Project.Current.Documents.Count < 2)
                {
                    wizard.DocumentDefinition = Project.Current.Documents[0];
                }
            }

            return true;
        }
    }
}
