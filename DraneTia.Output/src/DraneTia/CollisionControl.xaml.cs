/*
 * Asks the user how to handle a file copy whose target already exists, and returns the choice as a
 * CollisionHandling value. ShowDialog builds the control, hosts it in a modal ContentDialog and
 * reads Handling once the dialog closes. Each button click stores its choice and then accepts the
 * enclosing dialog. The choice is the Always variant when the Always box is checked. EndEdit and
 * CancelEdit set Handling when the dialog ends without a button click.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using RenvaVel;
using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for CollisionControl.xaml
    /// </summary>
    public partial class CollisionControl : EditableControl
{
        public CollisionHandling Handling { get; private set; }
        public string Target { get; set; }

        public CollisionControl(string source, string target)
        {
            Target = target;
            // DataContext is set before InitializeComponent so the XAML bindings to Target resolve
            // against this control from the start.
            DataContext = this;
            InitializeComponent();

            if (source != null)
            {
                // The extension is lower-cased, so "REPORT.PDF" and "report.pdf" pass true for the
                // append button and any other extension passes false. A null source leaves the
                // button as the XAML defines it.
                string extension = Path.GetExtension(source).ToLower();
                Helper.SetVisibility(extension.Equals(".csv")
                                     || extension.Equals(".pdf")
                                     || extension.Equals(".tif")
                                     || extension.Equals(".doc")
                                     || extension.Equals(".xls")
                                     || extension.Equals(".ppt")
                                     || extension.Equals(".docx")
                                     || extension.Equals(".xlsx")
                                     || extension.Equals(".pptx"), btnAppend);
            }
        }

        public override void EndEdit()
        {
            // Runs when the dialog is accepted with no choice stored by a button. The fallback is
            // to skip, and to skip always if the Always box is checked.
            if (Handling == CollisionHandling.Unspecified)
            {
                Handling = Always.IsChecked == true ? CollisionHandling.SkipAlways : CollisionHandling.Skip;
            }
        }

        public override void CancelEdit()
        {
            Handling = CollisionHandling.Cancel;
        }

        private void Accept()
        {
            // Buttons accept through the nearest ContentDialog ancestor. Outside such a dialog, a
            // click only records the choice.
            ContentDialog parent = Helper.FindAncestor<ContentDialog>(this);           

            if (parent != null)
            {
                parent.Accept();
            }
        }

        private void ShowSaveAsClick(object sender, RoutedEventArgs e)
        {
            Handling = Always.IsChecked == true ? CollisionHandling.SaveAsAlways : CollisionHandling.SaveAs;
            Accept();
        }

        private void OverwriteClick(object sender, RoutedEventArgs e)
        {
            Handling = Always.IsChecked == true ? CollisionHandling.OverwriteAlways : CollisionHandling.Overwrite;
            Accept();
        }

        private void SkipClick(object sender, RoutedEventArgs e)
        {
            Handling = Always.IsChecked == true ? CollisionHandling.SkipAlways : CollisionHandling.Skip;
            Accept();
        }

        private void AppendClick(object sender, RoutedEventArgs e)
        {
            Handling = Always.IsChecked == true ? CollisionHandling.AppendAlways : CollisionHandling.Append;
            Accept();
        }

        public static CollisionHandling ShowDialog(string source, string target)
        {
            Window mainWindow = Application.Current.MainWindow;

            // A minimized main window is restored first, because the dialog is owned by it and
            // centred on it.
            if (mainWindow != null && mainWindow.WindowState == WindowState.Minimized)
            {
                mainWindow.WindowState = WindowState.Normal;
            }

            CollisionControl control = new CollisionControl(source, target);
            ContentDialog dialog = new ContentDialog(control, LocalizeDictionary.GetString("CopyFile"),
                                                     ScrollBarVisibility.Auto, ScrollBarVisibility.Disabled, true, true, true, false, null, true)
            {
                Owner = mainWindow,
                Width = 480,
                Height = 340,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize
            };

            dialog.SetAcceptLabel(null);
            dialog.SetCancelLabel(LocalizeDictionary.GetString("Cancel"));
            dialog.ShowDialog();

            // ShowDialog blocks until the dialog closes, so Handling holds the button choice, the
            // EndEdit fallback or Cancel.
            return control.Handling;
        }
    }
}
