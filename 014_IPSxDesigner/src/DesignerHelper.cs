using System.Linq;
using IPSxCore;
using RenvaVel;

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
        /// Adds the item under the selected item of the tree (or the selected item's parent when it
        /// cannot hold it); returns the parent it went to, or null.
        /// </summary>
        public static IHierarchicalData Add(IHierarchicalData data)
        {
            if (ProjectTree == null || data == null) return null;
            var parent = ProjectTree.SelectedItems.FirstOrDefault();
            while (parent != null && parent.Children == null)
                parent = parent.Parent;
            if (parent == null) return null;
            data.Parent = parent;
            ProjectTree.Tree.ExpandItem(parent);
            return parent;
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
