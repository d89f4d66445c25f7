using System.Windows.Controls;

namespace RenvaVel
{
    /// <summary>A box showing an error message under a page.</summary>
    public partial class ErrorBoxControl : UserControl
    {
        public ErrorBoxControl()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }
    }
}
