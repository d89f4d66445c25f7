using System.Linq;
using IPSxCore;
using IPSxCore.Expression;
using RenvaVel;
using SydaDor;

namespace IPSxDesigner
{
    public partial class WizardControl
    {
        /// <summary>Lets a page splice in the page that follows it (the choice page's flows).</summary>
        public void InsertStep(WizardPageControl control, string textKey)
        {
            InsertPage(control, textKey);
        }

        /// <summary>
        /// Adds to the project's operations a "Separation" step that starts a new batch (or
        /// document) of the wizard's type where the condition holds, and with deleteSeparator a
        /// "Delete" step removing that separator page.
        /// </summary>
        public void AddSeparation(bool batch, string condition, bool deleteSeparator)
        {
            var project = Project ?? Project.Current;
            if (project == null) return;
            project.Operations.IsEnabled = true;
            var separation = PluginManager.CreateSettings("Separation");
            if (separation == null) return;
            separation.SetOption("batchseparation", batch ? "true" : "false");
            separation.SetOption("kind", batch ? GetBatchDefinition().DisplayName : GetDocumentDefinition().DisplayName);
            separation.Condition = new BooleanExpression(condition);
            separation.Parent = project.Operations;
            if (deleteSeparator)
            {
                var delete = PluginManager.CreateSettings("Delete");
                if (delete != null)
                {
                    delete.Condition = new BooleanExpression(condition);
                    // The whole separator page, not only its image (as the project generator's
                    // addDeletePage).
                    delete.SetOption("page", "true");
                    delete.Parent = project.Operations;
                }
            }
            project.Refactor();
        }
    }
}
