using System.Linq;
using IPSxCore;
using RenvaVel;

namespace IPSxRibbon
{
    /// <summary>
    /// The tree of the image operations applied to the image shown (right pane, "Operations").
    /// OriginalImage is the image as selected; CurrentImage the one shown, whose operations are listed.
    /// </summary>
    public class OperationsTree : TreeView
    {
        private Image _currentImage;

        public Image OriginalImage { get; set; }

        public ImageViewer ImageViewer { get; set; }

        public bool IsInDesignMode { get; set; }

        /// <summary>While scanning, the list is not changed.</summary>
        public bool IsScanning { get; set; }

        public Image CurrentImage
        {
            get => _currentImage;
            set
            {
                _currentImage = value;
                if (!IsScanning)
                    Source = value?.Operations?.ToList();
            }
        }

        public object SelectedItem => Tree.SelectedItem;

        public void SetImage(Image image) => CurrentImage = image;

        public void ResetLastSelectedItem() => Tree.SelectedItems.Clear();

        /// <summary>Lists the current image's operations again (after they changed).</summary>
        public void ForceUpdate() => CurrentImage = _currentImage;

        public void SelectItem(object item)
        {
            Tree.SelectedItems.Clear();
            if (item is IHierarchicalData data)
                Tree.SelectedItems.Add(data);
        }
    }
}
