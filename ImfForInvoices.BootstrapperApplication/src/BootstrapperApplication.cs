namespace ImfForInvoices.BootstrapperApplication
{
    /// <summary>
    /// BootstrapperApplication is a bootstrapper application that provides a custom WPF GUI with MVVM.
    /// </summary>
    public class BootstrapperApplication : Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication, System.IDisposable
    {
        public System.Windows.Threading.Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Disposes the bootstrapper application.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization is safe here because the class declares no finalizer and
            // Dispose(bool) releases nothing.
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The actual method that disposes the object.
        /// </summary>
        /// <param name="managed">True if disposing and false if in destructor.</param>
        protected virtual void Dispose(bool managed)
        {
        }

        /// <summary>
        /// This function is the starting point of the custom bootstrapper. 
        /// It creates the message handler and all sub-systems it needs and wires them up.
        /// </summary>
        protected override void Run()
        {
            // The language must be set before any window is built, or the UI text would be looked
            // up in the default "en". It uses the two-letter culture code, for example "de" for
            // de-CH. Codes with no table, such as "sv", fall back to English in Strings.Get.
            Strings.Instance.Language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            // Close the splash screen if necessary.
            this.Engine.CloseSplashScreen();

            // Find running instances of the main product.
            System.Diagnostics.Process[] mainProductProcesses = System.Diagnostics.Process.GetProcessesByName("VelvaNia File");

            // The dispatcher is captured on this thread before the model and window exist, because
            // Dispatcher.Run below pumps messages for this thread only.
            this.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            Model model = new Model(this);
            MainWindowViewModel viewModel = new MainWindowViewModel(model);
            MainWindow window = new MainWindow(viewModel);
            // Detect starts after the window and view model are created, so their handlers are in
            // place for the detection callbacks.
            this.Engine.Detect();
            this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                "Creating UI");
            window.Show();

            // This loop runs after window.Show(), so the setup window is visible behind the
            // prompt. It repeats the prompt for each process found at startup until HasExited
            // reports true. A failure while checking a process is shown as a message, and setup
            // then continues.
            try
            {
                foreach (System.Diagnostics.Process p in mainProductProcesses)
                {
                    if (p != null)
                    {
                        while (!p.HasExited)
                        {
                            System.Windows.MessageBox.Show("Please close VelvaNia File to continue", "VelvaNia File Invoice add-on", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            // This call blocks until the dispatcher is shut down. Only then is the final result
            // read.
            System.Windows.Threading.Dispatcher.Run();

            // The exit code given to the engine is whatever the model holds once the UI loop ends.
            this.Engine.Quit(model.FinalResult);
        }
    }
}
