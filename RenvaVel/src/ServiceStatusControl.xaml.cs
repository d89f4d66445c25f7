using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows.Controls;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// Shows whether the background service (SystemVariables.ServiceName) is stopped, running or
    /// changing state; Refresh reads the state again. A service that is not installed shows as
    /// stopped.
    /// </summary>
    public partial class ServiceStatusControl : UserControl, INotifyPropertyChanged
    {
        private ServiceControllerStatus _status = ServiceControllerStatus.Stopped;

        public ServiceStatusControl()
        {
            InitializeComponent();
            DataContext = this;
            Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ServiceControllerStatus Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                txtStatus.Text = LocalizeDictionary.GetString("Service" + value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        public void Refresh()
        {
            var status = ServiceControllerStatus.Stopped;
            try
            {
                using (var controller = new ServiceController(SystemVariables.ServiceName))
                    status = controller.Status;
            }
            catch (InvalidOperationException)
            {
                // Not installed (or not reachable): shown as stopped.
            }
            if (Dispatcher.CheckAccess())
                Status = status;
            else
                Dispatcher.BeginInvoke(new Action(() => Status = status));
        }
    }
}
