using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using IPSxCore;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    /// <summary>
    /// Updates are installer packages placed in &lt;AppSettingsDir&gt;\&lt;version&gt;\&lt;AssemblyName&gt;.msi.
    /// Once the user agreed to install a newer version than the running one, setup can be launched
    /// (the window then starts it and shuts down).
    /// </summary>
    public static class UpdateManager
    {
        public static string AskedVersion { get; set; }

        public static bool CanLaunchSetup => !string.IsNullOrEmpty(AskedVersion);

        /// <summary>Version folders holding a package, newest first.</summary>
        public static Version[] GetAvailableVersions()
        {
            if (!Directory.Exists(SystemVariables.AppSettingsDir))
                return new Version[0];
            return Directory.GetDirectories(SystemVariables.AppSettingsDir)
                .Select(d => Version.TryParse(Path.GetFileName(d), out var v) ? v : null)
                .Where(v => v != null && File.Exists(Path.Combine(SystemVariables.AppSettingsDir, v.ToString(), SystemVariables.AssemblyName + ".msi")))
                .OrderByDescending(v => v).ToArray();
        }

        /// <summary>Deletes the packages of versions older than the asked one.</summary>
        public static void RemoveOldVersion()
        {
            if (!Version.TryParse(AskedVersion, out var asked))
                return;
            foreach (var version in GetAvailableVersions().Where(v => v < asked))
            {
                try
                {
                    Directory.Delete(Path.Combine(SystemVariables.AppSettingsDir, version.ToString()), true);
                }
                catch (Exception ex)
                {
                    Log.TraceException(ex);
                }
            }
        }

        /// <summary>Empties the temporary folder before setup replaces the program.</summary>
        public static void ClearTempFiles()
        {
            if (!Directory.Exists(SystemVariables.TempDir))
                return;
            foreach (var file in Directory.GetFiles(SystemVariables.TempDir))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                    // A file still in use stays.
                }
            }
        }
    }

    /// <summary>Looks for a newer version's package in the background and asks whether to install it.</summary>
    public static class UpdateWindow
    {
        public static void CreateUpdateThread()
        {
            if (!SystemVariables.ShowUpdates)
                return;
            var dispatcher = Application.Current.Dispatcher;
            new Thread(() =>
            {
                var newest = UpdateManager.GetAvailableVersions().FirstOrDefault();
                if (newest == null || newest <= SystemVariables.ApplicationVersion)
                    return;
                dispatcher.BeginInvoke(new Action(() =>
                {
                    if (CMessageBox.Show(string.Format(LocalizeDictionary.GetString("UpdateAvailable"), newest), LocalizeDictionary.GetString("Update"),
                            eMessageBoxButton.YesNo, eMessageBoxImage.Question) == eMessageBoxResult.Yes)
                        UpdateManager.AskedVersion = newest.ToString();
                }));
            }) { IsBackground = true, Name = "Update" }.Start();
        }
    }

    /// <summary>
    /// The "check for updates" box of the help menu: tells whether a newer version's package is
    /// there; its button asks for it to be installed once the program is idle.
    /// </summary>
    public class UpdateSettings : UserControl
    {
        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(4), TextWrapping = TextWrapping.Wrap };
        private readonly Button _install = new Button { Content = LocalizeDictionary.GetString("Install"), Margin = new Thickness(4), Visibility = Visibility.Collapsed };
        private Version _newest;

        public UpdateSettings()
        {
            _install.Click += (s, e) =>
            {
                UpdateManager.AskedVersion = _newest.ToString();
                _install.IsEnabled = false;
            };
            var panel = new StackPanel();
            panel.Children.Add(_text);
            panel.Children.Add(_install);
            Content = panel;
        }

        public void CheckForUpdate()
        {
            _newest = UpdateManager.GetAvailableVersions().FirstOrDefault();
            bool isNewer = _newest != null && _newest > SystemVariables.ApplicationVersion;
            _text.Text = isNewer ? string.Format(LocalizeDictionary.GetString("UpdateAvailable"), _newest) : LocalizeDictionary.GetString("NoUpdate");
            _install.Visibility = isNewer ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
