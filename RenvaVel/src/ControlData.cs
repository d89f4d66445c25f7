using System.ComponentModel;
using System.Windows.Input;

namespace RenvaVel
{
    /// <summary>
    /// What a ribbon button or menu item shows and does: label, image resource name, tool tip and
    /// the command it fires. Controls take it as DataContext and bind to it.
    /// </summary>
    public class ControlData : INotifyPropertyChanged
    {
        private string _label;
        private string _imageName;
        private string _toolTipTitle;
        private string _toolTipDescription;
        private ICommand _command;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Label
        {
            get { return _label; }
            set { _label = value; OnPropertyChanged(nameof(Label)); }
        }

        public string ImageName
        {
            get { return _imageName; }
            set { _imageName = value; OnPropertyChanged(nameof(ImageName)); }
        }

        public string ToolTipTitle
        {
            get { return _toolTipTitle; }
            set { _toolTipTitle = value; OnPropertyChanged(nameof(ToolTipTitle)); }
        }

        public string ToolTipDescription
        {
            get { return _toolTipDescription; }
            set { _toolTipDescription = value; OnPropertyChanged(nameof(ToolTipDescription)); }
        }

        public ICommand Command
        {
            get { return _command; }
            set { _command = value; OnPropertyChanged(nameof(Command)); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
