using System.Linq;
using System.Windows.Controls;
using IPSxCore;
using IPSxCore.Expression;
using RenvaVel;
using SydaDor;

namespace IPSxDesigner
{
    /// <summary>Name of the new page type; Next asks how it is identified.</summary>
    public class AddPageTypeControl : DesignerPage
    {
        private readonly TextBox _name;

        public AddPageTypeControl(WizardControl wizard) : base(wizard)
        {
            _name = AddText("Name", _wizard.PageDefinition.DisplayName);
        }

        public override bool IsValid() => !string.IsNullOrWhiteSpace(_name.Text);

        public override bool Next()
        {
            _wizard.PageDefinition.DisplayName = _name.Text;
            _wizard.InsertStep(new AddPageTypeConditionControl(_wizard), "WizardAddPageTypeCondition");
            return true;
        }

        public override bool Validate()
        {
            _wizard.PageDefinition.DisplayName = _name.Text;
            return true;
        }
    }

    /// <summary>
    /// Base of the condition pages: the condition's text. Next sets it as the wizard's condition
    /// and on the object the page is about.
    /// </summary>
    public abstract class ConditionControl : DesignerPage
    {
        private readonly TextBox _condition;

        protected ConditionControl(WizardControl wizard, BooleanExpression current) : base(wizard)
        {
            _condition = AddText("Condition", current?.Expression);
        }

        protected abstract void Apply(BooleanExpression condition);

        public override bool Validate()
        {
            if (string.IsNullOrWhiteSpace(_condition.Text)) return true;
            _wizard.SetCondition(_condition.Text);
            Apply(_wizard.Condition);
            return true;
        }
    }

    public class AddPageTypeConditionControl : ConditionControl
    {
        public AddPageTypeConditionControl(WizardControl wizard) : base(wizard, wizard.PageDefinition?.Condition) { }
        protected override void Apply(BooleanExpression condition) { if (_wizard.PageDefinition != null) _wizard.PageDefinition.Condition = condition; }
    }

    public class AddBatchTypeConditionControl : ConditionControl
    {
        public AddBatchTypeConditionControl(WizardControl wizard) : base(wizard, wizard.BatchDefinition?.Condition) { }
        protected override void Apply(BooleanExpression condition) { if (_wizard.BatchDefinition != null) _wizard.BatchDefinition.Condition = condition; }
    }

    public class AddDocumentTypeConditionControl : ConditionControl
    {
        public AddDocumentTypeConditionControl(WizardControl wizard) : base(wizard, wizard.DocumentDefinition?.Condition) { }
        protected override void Apply(BooleanExpression condition) { if (_wizard.DocumentDefinition != null) _wizard.DocumentDefinition.Condition = condition; }
    }

    public class AddOutputTypeConditionControl : ConditionControl
    {
        public AddOutputTypeConditionControl(WizardControl wizard) : base(wizard, wizard.OutputType?.Condition) { }
        protected override void Apply(BooleanExpression condition) { if (_wizard.OutputType != null) _wizard.OutputType.Condition = condition; }
    }

    public class AddSettingsConditionControl : ConditionControl
    {
        public AddSettingsConditionControl(WizardControl wizard) : base(wizard, wizard.Settings?.Condition) { }
        protected override void Apply(BooleanExpression condition) { if (_wizard.Settings != null) _wizard.Settings.Condition = condition; }
    }

    /// <summary>Edits one expression (or a function argument) as text.</summary>
    public class AddExpressionControl : DesignerPage
    {
        private readonly ExpressionBase _expression;
        private readonly TextBox _text;

        public AddExpressionControl(WizardControl wizard, ExpressionBase expression, string type) : base(wizard)
        {
            _expression = expression;
            _text = AddText(type ?? "Expression", expression?.Expression);
        }

        public override bool Validate()
        {
            if (_expression != null) _expression.Expression = _text.Text;
            return true;
        }
    }

    /// <summary>Picks the connector of the output type's new destination and adds its pages.</summary>
    public class AddOutputTypeDestinationControl : DesignerPage
    {
        private readonly ListBox _list;

        public AddOutputTypeDestinationControl(WizardControl wizard) : base(wizard)
        {
            _list = AddList("WizardAddOutputTypeDestination", OutputDestination.AllDestinations);
        }

        public override bool IsValid() => _list.SelectedItem != null;

        public override bool Next()
        {
            var destination = _list.SelectedItem as OutputDestination;
            if (destination == null) return false;
            // While creating a project its connector's field-mapping pages are left out.
            _wizard.AddOutputTypeDestination(new OutputDestination(destination), _wizard.Flow == WizardFlow.createProject, true);
            return true;
        }
    }

    /// <summary>Picks the data-source plug-in of the new data source and adds its pages.</summary>
    public class AddDataSourceTypeControl : DesignerPage
    {
        private readonly ListBox _list;

        public AddDataSourceTypeControl(WizardControl wizard) : base(wizard)
        {
            _list = AddList("WizardAddDataSourceType", PluginManager.GetFactories("DataSource").Select(f => f.Description.Name).ToList());
        }

        public override bool IsValid() => _list.SelectedItem != null;

        public override bool Next()
        {
            var settings = PluginManager.CreateSettings(_list.SelectedItem as string);
            if (settings == null) return false;
            _wizard.DataSourceType.Settings = settings;
            _wizard.DataSourceType.DisplayName = settings.DisplayName;
            _wizard.AddDataSource(_wizard.DataSourceType);
            return true;
        }
    }

    /// <summary>Base of the pages picking a definition of the project.</summary>
    public abstract class SelectDefinitionControl : DesignerPage
    {
        protected readonly ListBox List;

        protected SelectDefinitionControl(WizardControl wizard, string textKey, System.Collections.IEnumerable items) : base(wizard)
        {
            List = AddList(textKey, items);
        }

        public override bool IsValid() => List.SelectedItem != null;
    }

    public class SelectPageControl : SelectDefinitionControl
    {
        public SelectPageControl(WizardControl wizard) : base(wizard, "WizardSelectPage", (wizard.Project ?? Project.Current)?.Pages) { }
        public override bool Validate() { if (List.SelectedItem is PageDefinition d) _wizard.PageDefinition = d; return true; }
    }

    public class SelectBatchControl : SelectDefinitionControl
    {
        public SelectBatchControl(WizardControl wizard) : base(wizard, "WizardSelectBatch", (wizard.Project ?? Project.Current)?.Batches) { }
        public override bool Validate() { if (List.SelectedItem is BatchDefinition d) _wizard.BatchDefinition = d; return true; }
    }

    public class SelectDocumentControl : SelectDefinitionControl
    {
        public SelectDocumentControl(WizardControl wizard) : base(wizard, "WizardSelectDocument", (wizard.Project ?? Project.Current)?.Documents) { }
        public override bool Validate() { if (List.SelectedItem is DocumentDefinition d) _wizard.DocumentDefinition = d; return true; }
    }

    /// <summary>
    /// Which pages the image operations run on: every page, or the pages of one page type (the
    /// image-processing step then runs under that condition).
    /// </summary>
    public class AddOperationTargetPageControl : DesignerPage
    {
        private readonly ListBox _list;

        public AddOperationTargetPageControl(WizardControl wizard) : base(wizard)
        {
            var targets = new System.Collections.Generic.List<object> { WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("AllPages") };
            var project = _wizard.Project ?? Project.Current;
            if (project != null) targets.AddRange(project.Pages.Cast<object>());
            _list = AddList("WizardAddOperationTarget", targets, targets[0]);
        }

        public override bool IsValid() => _list.SelectedItem != null;

        public override bool Validate()
        {
            var project = _wizard.Project ?? Project.Current;
            var settings = _wizard.Settings ?? project?.Operations.OfType<DraneTia.OperationStackSettings>().FirstOrDefault();
            if (settings == null) return true;
            settings.Condition = _list.SelectedItem is PageDefinition page
                ? new BooleanExpression("Page.Type == \"" + page.DisplayName + "\"")
                : null;
            return true;
        }
    }

    /// <summary>Picks a plug-in to add to the operations.</summary>
    public class AddOperationPageControl : DesignerPage
    {
        private readonly SettingsCollection _operations;
        private readonly ListBox _list;

        public AddOperationPageControl(WizardControl wizard, SettingsCollection operations) : base(wizard)
        {
            _operations = operations;
            _list = AddList("WizardAddOperation", PluginManager.GetFactories("ImageProcessing").Concat(PluginManager.GetFactories("Indexing")).Concat(PluginManager.GetFactories("Sorting")).Select(f => f.Description.Name).ToList());
        }

        public override bool IsValid() => _list.SelectedItem != null;

        public override bool Validate()
        {
            var settings = PluginManager.CreateSettings(_list.SelectedItem as string);
            if (settings == null || _operations == null) return true;
            settings.Parent = _operations;
            _wizard.Settings = settings;
            return true;
        }
    }
}
