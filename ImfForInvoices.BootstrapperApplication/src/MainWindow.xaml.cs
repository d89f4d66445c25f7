/*
 * Binds the setup window to its view model; once loaded it hands its handle to the model and fills
 * the license box from an RTF file, asks the view model before closing, and ends the dispatcher
 * loop when closed.
 */
namespace ImfForInvoices.BootstrapperApplication
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Interop;

    /// <summary>
    /// The setup window; all its state lives in the MainWindowViewModel.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel viewModel;

        public MainWindow(MainWindowViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.InitializeComponent();
            this.DataContext = viewModel;
            this.Loaded += this.OnLoaded;
            this.Closing += this.OnClosing;
            // Shutting down the dispatcher ends the UI loop, after which the model's FinalResult
            // goes to Engine.Quit.
            this.Closed += (sender, e) => this.Dispatcher.InvokeShutdown();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The engine shows its own dialogs over this window during Apply.
            this.viewModel.Model.WindowHandle = new WindowInteropHelper(this).Handle;

            // Without the license file the license box stays empty.
            if (File.Exists(this.viewModel.LicenseFile))
            {
                using (FileStream stream = File.OpenRead(this.viewModel.LicenseFile))
                {
                    new TextRange(this.LicenseText.Document.ContentStart, this.LicenseText.Document.ContentEnd).Load(stream, DataFormats.Rtf);
                }
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // A false answer from ConfirmClose keeps the window open.
            e.Cancel = !this.viewModel.ConfirmClose();
        }
    }
}
