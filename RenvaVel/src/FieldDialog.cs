/*
 * Opens a FieldDescriptorControl for the given field in a modal ContentDialog centered on the
 * application's main window, titled with the localized NewField caption when creating and
 * Properties otherwise. The dialog sizes to its content and uses the FieldsImage resource as its
 * icon. Edit returns the ShowDialog result, so callers treat only true as confirmed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// Utility to display a field in a dialog, taking care of the "Edit" caption creating one.
    /// </summary>
    public static class FieldDialog
    {
        public static bool? Edit(FieldDescriptor fieldDescriptor, bool isCreating = false, Window owner = null)
        {
            string title = isCreating ? LocalizeDictionary.GetString("NewField") : LocalizeDictionary.GetString("Properties");
            var control = new FieldDescriptorControl(fieldDescriptor);
            var dialog = new ContentDialog(control, title, ScrollBarVisibility.Auto, ScrollBarVisibility.Auto, false, true, true) 
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight,
                UserIcon = Application.Current.FindResource("FieldsImage") as ImageSource
            };
            return dialog.ShowDialog();
        }
    }
}
