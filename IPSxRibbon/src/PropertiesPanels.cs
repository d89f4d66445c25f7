using System.Windows.Controls;
using System.Windows.Forms.Integration;
using IPSxCore;
using SydaDor;

namespace IPSxRibbon
{
    /// <summary>
    /// A panel of the right pane that edits the properties of the designer item selected in the
    /// project tree (a property grid over the item).
    /// </summary>
    public class PropertiesPanel : UserControl
    {
        private readonly System.Windows.Forms.PropertyGrid _grid = new System.Windows.Forms.PropertyGrid { ToolbarVisible = false, HelpVisible = false };

        public PropertiesPanel()
        {
            MinHeight = 200;
            Content = new WindowsFormsHost { Child = _grid };
        }

        /// <summary>The object edited.</summary>
        protected object Edited
        {
            get => _grid.SelectedObject;
            set => _grid.SelectedObject = value;
        }
    }

    public class BatchDefinitionPanel : PropertiesPanel
    {
        public BatchDefinition BatchDefinition { get => (BatchDefinition)Edited; set => Edited = value; }
    }

    public class DocumentDefinitionPanel : PropertiesPanel
    {
        public DocumentDefinition DocumentDefinition { get => (DocumentDefinition)Edited; set => Edited = value; }
    }

    public class ProjectPanel : PropertiesPanel
    {
        public Project Project { get => (Project)Edited; set => Edited = value; }
    }

    public class OutputTypePanel : PropertiesPanel
    {
        public void Initialize(OutputType outputType) => Edited = outputType;
    }

    public class ScriptTypePanel : PropertiesPanel
    {
        public void Initialize(ScriptType scriptType) => Edited = scriptType;
    }

    public class ScriptTypesPanel : PropertiesPanel
    {
        public void Initialize(ScriptTypeCollection scriptTypes) => Edited = scriptTypes;
    }

    public class DataSourceTypePanel : PropertiesPanel
    {
        public void Initialize(DataSourceType dataSourceType) => Edited = dataSourceType;
    }

    /// <summary>A page definition's properties: the one edited is the DataContext the window gives its host (pageProperties).</summary>
    public class PageDefinitionPanel : PropertiesPanel
    {
        public PageDefinitionPanel()
        {
            DataContextChanged += (s, e) => Edited = e.NewValue as PageDefinition;
        }
    }

    /// <summary>A field descriptor's properties (DescriptorProperties.Descriptor is the one edited).</summary>
    public class FieldDescriptorPanel : UserControl
    {
        public FieldDescriptorPanel()
        {
            Content = DescriptorProperties;
        }

        public DescriptorPanel DescriptorProperties { get; } = new DescriptorPanel();

        public class DescriptorPanel : PropertiesPanel
        {
            public FieldDescriptor Descriptor { get => (FieldDescriptor)Edited; set => Edited = value; }
        }
    }
}
