namespace ImfForInvoices.BootstrapperApplication
{
    using System;
    using ImfForInvoices.BootstrapperApplication.Utilities;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Microsoft.Win32;

    /// <summary>
    /// Model holds the bootstrapper application, its engine and the result handed back to the engine.
    /// </summary>
    public class Model
    {
        private string bundleName;

        public Model(BootstrapperApplication bootstrapper)
        {
            this.Bootstrapper = bootstrapper;
            // Until an action completes, quitting means the user left setup.
            this.FinalResult = 1602;
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        public Engine Engine
        {
            get { return this.Bootstrapper.Engine; }
        }

        /// <summary>
        /// The exit code passed to Engine.Quit once the UI loop ends.
        /// </summary>
        public int FinalResult { get; set; }

        /// <summary>
        /// The main window's handle, parent of the engine's own dialogs during Apply.
        /// </summary>
        public IntPtr WindowHandle { get; set; }

        /// <summary>
        /// The bundle's display name from BootstrapperApplicationData.xml.
        /// </summary>
        public string BundleName
        {
            get
            {
                if (this.bundleName == null)
                {
                    this.bundleName = BundleInfoLoader.Load().Bundle.DisplayName;
                }

                return this.bundleName;
            }
        }

        /// <summary>
        /// The add-on needs the main product: its key is the one the setup helper writes.
        /// </summary>
        public bool IsMainProductInstalled()
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\BRAROZO\IRISPowerscan 10", false))
            {
                return key != null;
            }
        }

        public void PlanAction(LaunchAction action)
        {
            this.Engine.Log(LogLevel.Standard, "Planning " + action);
            this.Engine.Plan(action);
        }

        public void ApplyAction()
        {
            this.Engine.Apply(this.WindowHandle);
        }
    }
}
