using System.Linq;
using IPSxCore;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace IPSxDesigner
{
    /// <summary>
    /// What the designer's pages share with the main window: its project tree and the picker of
    /// sample images.
    /// </summary>
    public static class DesignerHelper
    {
        public static RenvaVel.TreeView ProjectTree { get; set; }

        public static ImagesPickerDialog ImagesPickerDialog { get; set; }

        /// <summary>Shows the item in the project tree, its branch opened, and selects it.</summary>
        public static void SelectItem(IHierarchicalData data)
        {
            if (ProjectTree == null || data == null) return;
            if (data.Parent != null) ProjectTree.Tree.ExpandItem(data.Parent);
            ProjectTree.Tree.SelectItem(data);
        }

        /// <summary>
        /// Adds a new item of the kind the selected collection holds (or, from an item, the kind of
        /// the nearest collection above it that holds one) and returns it, or null.
        /// </summary>
        public static IHierarchicalData Add(IHierarchicalData data)
        {
            if (data == null) return null;
            for (var parent = data; parent != null; parent = parent.Parent)
            {
                var item = NewItem(parent);
                if (item == null) continue;
                ProjectTree?.Tree.ExpandItem(parent);
                return item;
            }
            return null;
        }

        /// <summary>A new item joined to the collection, as the collection's kind makes one; null for others.</summary>
        private static IHierarchicalData NewItem(IHierarchicalData collection)
        {
            switch (collection)
            {
                case BatchDefinitionCollection batches:
                    return new BatchDefinition(null, batches);
                case DocumentDefinitionCollection documents:
                    return new DocumentDefinition(documents);
                case PageDefinitionCollection pages:
                    return new PageDefinition(null, pages);
                case OutputTypeCollection outputs:
                    return (IHierarchicalData)outputs.AddOutputType();
                case ProjectParametersCollection parameters:
                    var index = parameters.Count + 1;
                    while (parameters.Any(p => p.DisplayName == LocalizeDictionary.GetString("Parameter") + index))
                        index++;
                    return new ProjectParameter(LocalizeDictionary.GetString("Parameter") + index, string.Empty, null, false, parameters);
            }
            return null;
        }

        /// <summary>Takes the item out of the tree and its parent.</summary>
        public static void Remove(IHierarchicalData data)
        {
            if (ProjectTree == null || data == null) return;
            ProjectTree.Tree.RemoveItem(data);
        }

        /// <summary>Opens the image-operation wizard on the settings (the ribbon's event).</summary>
        public static void AddImageOperations(Settings settings)
        {
            var wizard = new WizardControl(settings);
            wizard.ShowDialog();
        }
    }
}
