using Microsoft.Win32;

namespace IPSxDesigner
{
    /// <summary>
    /// Picks sample image files; remembers the folder last picked from (InitialPath, kept in the
    /// user settings by the main window).
    /// </summary>
    public class ImagesPickerDialog
    {
        public string InitialPath { get; set; }

        /// <summary>The files picked, or null when cancelled.</summary>
        public string[] ShowDialog()
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                InitialDirectory = InitialPath,
                Filter = "Images|*.tif;*.tiff;*.jpg;*.jpeg;*.png;*.bmp;*.pdf|*.*|*.*",
            };
            if (dialog.ShowDialog() != true) return null;
            InitialPath = System.IO.Path.GetDirectoryName(dialog.FileName);
            return dialog.FileNames;
        }
    }
}
