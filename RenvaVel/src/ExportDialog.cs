using System.Windows;
using System.Windows.Controls;

namespace RenvaVel
{
    /// <summary>How much of the log an export takes.</summary>
    public enum LogType
    {
        None,
        Normal,
        Extended
    }

    /// <summary>What an export of diagnostic data takes: the project, the image cache, the logs.</summary>
    public class ExportOptions
    {
        public bool Project { get; set; } = true;

        public bool Cache { get; set; }

        public LogType Log { get; set; } = LogType.Normal;
    }

    /// <summary>Which choices the export dialog offers, its text, and whether it asks a yes/no question.</summary>
    public class ExportUiOptions
    {
        public bool ShowProject { get; set; } = true;

        public bool ShowCache { get; set; } = true;

        public bool ShowLog { get; set; } = true;

        /// <summary>Yes/No instead of OK/Cancel.</summary>
        public bool Question { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Asks what to export (the choices the ui options show, with an optional message); true when
    /// the user accepts, and Options then holds the choices.
    /// </summary>
    public static class ExportDialog
    {
        /// <summary>The choices of the last accepted dialog.</summary>
        public static ExportOptions Options { get; private set; } = new ExportOptions();

        public static bool ShowDialog(Window owner, ExportUiOptions ui, string title, string message = null, eMessageBoxImage image = eMessageBoxImage.None)
        {
            var panel = new StackPanel { Margin = new Thickness(4) };
            if (!string.IsNullOrEmpty(message))
                panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8), MaxWidth = 420 });

            var project = new CheckBox { Content = LocalizeDictionary.GetString("ExportProjectOption"), IsChecked = Options.Project, Margin = new Thickness(2) };
            var cache = new CheckBox { Content = LocalizeDictionary.GetString("ExportCacheOption"), IsChecked = Options.Cache, Margin = new Thickness(2) };
            var log = new ComboBox { ItemsSource = new[] { LogType.None, LogType.Normal, LogType.Extended }, SelectedItem = Options.Log, Margin = new Thickness(2) };
            if (ui.ShowProject) panel.Children.Add(project);
            if (ui.ShowCache) panel.Children.Add(cache);
            if (ui.ShowLog)
            {
                panel.Children.Add(new Label { Content = LocalizeDictionary.GetString("ExportLogOption") });
                panel.Children.Add(log);
            }

            var dialog = new ContentDialog(panel, title, ScrollBarVisibility.Disabled, ScrollBarVisibility.Disabled, false, true, true)
            {
                Description = ui.Description,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (owner != null && owner.IsVisible)
                dialog.Owner = owner;
            if (ui.Question)
            {
                dialog.SetAcceptLabel(LocalizeDictionary.GetString("Yes"));
                dialog.SetCancelLabel(LocalizeDictionary.GetString("No"));
            }
            if (dialog.ShowDialog() != true)
                return false;

            Options = new ExportOptions
            {
                Project = ui.ShowProject && project.IsChecked == true,
                Cache = ui.ShowCache && cache.IsChecked == true,
                Log = ui.ShowLog && log.SelectedItem is LogType ? (LogType)log.SelectedItem : LogType.None
            };
            return true;
        }
    }
}
