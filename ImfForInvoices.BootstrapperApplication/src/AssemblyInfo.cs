// The bootstrapper engine's host creates the class named here.
[assembly: Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication(typeof(ImfForInvoices.BootstrapperApplication.BootstrapperApplication))]
