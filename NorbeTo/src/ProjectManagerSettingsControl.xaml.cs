/*
 * Lets the user pick or type a project-management server, connect to it or disconnect from it, and
 * then offers to restart the application. The routed Connect command and the Return key both lead
 * to Connect. Connect checks that the server is reachable, sets it as the shared settings' current
 * server and runs a login dialog. It then adds a new server to the list, exports the server's
 * groups, permissions and users into a local "Server" folder, and turns on the remote-use flag.
 * Disconnect turns that flag off. Both paths then call the static callbacks and AskRestart.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Interaction logic for ProjectManagerSettingsControl.xaml
    /// </summary>
    public partial class ProjectManagerSettingsControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// These static callbacks are invoked directly by Connect and OnDisconnectService, so the
        /// host must assign them before either command runs.
        /// </summary>
        public static Action CloseCallback { get; set; }

        public static Action SaveCallback { get; set; }

        public static Action DisableCloseFileButton { get; set; }

        public static Action UpdateRulesCallback { get; set; }
        
        public static Action KillAutoUpdate { get; set; }

        /// <summary>
        /// Rebuilt by UpdateServerList with one entry per configured server, using the display name
        /// for both constructor arguments.
        /// </summary>
        ObservableCollection<CustomContentSample> samples { get; set; }
        ManagedProjectServiceSettings settings = ManagedProjectServiceSettings.Settings;
        public ProjectManagerSettingsControl()
        {
            // Connect is enabled only while Server is non-empty (see CanConnectService).
            // Disconnect is always enabled.
            CommandBindings.Add(new CommandBinding(ProjectManagerCommands.ConnectServiceCommand, OnConnectService, CanConnectService));
            CommandBindings.Add(new CommandBinding(ProjectManagerCommands.DisconnectServiceCommand, OnDisconnectService, CanDisconnectService));
            // Makes XAML bindings resolve Server against this control.
            DataContext = this;
            InitializeComponent();
            // The initial Server text comes from the shared settings, so the list below can
            // preselect the current server.
            if (ManagedProjectServiceSettings.Settings.CurrentServer == null)
            {
                Server = string.Empty;
            }
            else
            {
                Server = ManagedProjectServiceSettings.Settings.CurrentServer.DisplayName;
            }
            UpdateServerList();
        }

        private void UpdateServerList()
        {
            samples = new ObservableCollection<CustomContentSample>();
            foreach (ManagedProjectServer server in ManagedProjectServiceSettings.Settings.Servers)
            {
                samples.Add(new CustomContentSample(server.DisplayName, server.DisplayName));
            }
            serverList.ItemsSource = samples;
            // With an empty Server the list is shown with nothing selected.
            if (string.IsNullOrEmpty(Server)) 
                return;
            foreach (CustomContentSample sample in samples)
            {
                // The match ignores case and the first hit wins, so Server "srv1" selects an entry
                // shown as "SRV1".
                if (sample.CustomContent.Equals(Server, StringComparison.InvariantCultureIgnoreCase))
                {
                    serverList.SelectedItem = sample;
                    break;
                }
            }
        }
        string server;
        public string Server
        {
            get { return server; }
            set
            {
                // Returning early on an unchanged value avoids a redundant PropertyChanged event.
                if (server == value)
                    return;
                server = value;
                OnPropertyChanged("Server");
            }
        }

        private void CanConnectService(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute defaults to false, so the command stays disabled when Server is empty.
            if (!String.IsNullOrEmpty(Server))
            {
                e.CanExecute = true;
            }
        }

        private void CanDisconnectService(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void serverList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return triggers a connect only while the remote server is not already in use.
            if (e.Key == Key.Return && !settings.UseRemoteServer)
            {
                Connect();
            }
        }

        private void OnConnectService(object sender, ExecutedRoutedEventArgs e)
        {
            Connect();
        }

        private void OnDisconnectService(object sender, ExecutedRoutedEventArgs e)
        {
            // The flag is cleared before SaveCallback so the saved settings carry it. AskRestart
            // then receives false and shows the disconnected message.
            settings.UseRemoteServer = false;
            SaveCallback();
            CloseCallback();
            DisableCloseFileButton();
            AskRestart(settings.UseRemoteServer);
            UpdateRulesCallback();
        }

        private void Connect()
        {
            if (string.IsNullOrEmpty(server))
                return;
            var settings = ManagedProjectServiceSettings.Settings;
            var localyConnected = false;
            ManagedProjectRemoteService service = null;
            ManagedProjectServer mpServer = new ManagedProjectServer(server);
            mpServer.Init();
            // Availability is checked before settings change. On failure, mpServer's
            // ConnectionError is shown and the settings are left as they were.
            mpServer.CheckAvailability();
            if (!mpServer.Available)
            {
                CMessageBox.Show(mpServer.ConnectionError, "Connection error", eMessageBoxButton.OK, eMessageBoxImage.Error);
                return;
            }
            // A server with the same Name and Port as the current one counts as already connected.
            // It is then neither made current again nor added to the list.
            if (settings.CurrentServer != null && settings.CurrentServer.Name == mpServer.Name && settings.CurrentServer.Port == mpServer.Port)
            {
                localyConnected = true;
            }
            if (!localyConnected)
            {
                // This assignment happens before login, so it stays in place even if the login
                // below is cancelled.
                settings.CurrentServer = mpServer;
            }
            service = new ProjectManagerRemoteService(mpServer);
            var result = LoginDialog.ServerLogin(service);
            // A closed dialog (null) and a refused login (false) both abort here.
            if (!result.HasValue || !result.Value)
            {
                return;
            }
            // The duplicate check compares Host and Port, whereas the test above compares Name and
            // Port.
            if (!localyConnected && !settings.Servers.Any(s => s.Host == mpServer.Host && s.Port == mpServer.Port))
            {
                settings.Servers.Add(mpServer);
                Server = mpServer.DisplayName;
                UpdateServerList();
            }
            // The remote service is switched on only long enough to read the server's
            // configuration. It is switched off again once the three exports are done.
            ManagedProjectServiceFacade.SetRemoteService(true);
            if (ManagedProjectServiceFacade.RemoteService == null)
            {
                CMessageBox.Show(service.ConnectionError, LocalizeDictionary.GetString("ConnectionError"), eMessageBoxButton.OK, eMessageBoxImage.Error);
                return;
            }
            // Groups, permissions and users are written into this subfolder of the local
            // repository, which is created when missing.
            string folder = Path.Combine(ProjectManager.LocalRepositoryPath, "Server");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            ProjectManager pManager = ManagedProjectServiceFacade.RemoteService.ProjectManagerService.CurrentConfiguration;
            pManager.SaveGroups(folder);
            pManager.SavePermissions(folder);
            pManager.SaveUsers(folder);
            ManagedProjectServiceFacade.SetRemoteService(false);
            // The flag is set only after a successful export. AskRestart(true) then shows the
            // success message with the current server's name.
            settings.UseRemoteServer = true;
            AskRestart(settings.UseRemoteServer);
            DisableCloseFileButton();
            SaveCallback();
            CloseCallback();
            UpdateRulesCallback();
        }

        private void AskRestart(bool connected)
        {
            string msg = String.Empty;
            if (connected)
            {
                msg = string.Format(LocalizeDictionary.GetString("ConnectionSuccessfullTo"), settings.CurrentServer.Name);
            }
            else
            {
                msg = LocalizeDictionary.GetString("ApplicationDisconnected");
            }
            if (CMessageBox.Show(msg, "MelmeNex 11", eMessageBoxButton.YesNo, eMessageBoxImage.Question) == eMessageBoxResult.Yes)
            {
                // The path of the running executable, relaunched below with "/restart".
                string appName = System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileName;
                var localService = new ProjectManagerService(ProjectManager.LocalRepositoryPath);
                // LoginAsked is set after any connect, or after a disconnect when the current
                // user's name matches no display name among the local access-control users.
                if (connected || localService.CurrentConfiguration.AccessControl.Users.Children.OfType<IHierarchicalData>().FirstOrDefault(x => x.DisplayName == ProjectManager.CurrentUser.Name) == null)
                {
                    UserSettings.Current.LoginAsked = true;
                }
                // If the last ten characters equal "vshost.exe", an error is shown and the method
                // returns without saving or restarting.
                if (appName.Substring(appName.Length - 10).CompareTo("vshost.exe") == 0)
                {
                    CMessageBox.Show("Restart doesn't work if the application is launched from Visual Studio", "", eMessageBoxButton.OK, eMessageBoxImage.Error);
                    return;
                }
                // Configuration and user settings are saved before the new process starts, so it
                // reads the updated values. Only then does this instance shut down.
                ProjectManagerHelper.SaveConfiguration();
                UserSettings.Save();
                System.Diagnostics.Process.Start(appName, "/restart");
                System.Windows.Application.Current.Shutdown();
            }
        }



        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
