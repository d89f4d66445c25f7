// The window's files name FieldsetUI/FieldsetCommands (RenvaVel.Fields) and PDFConverter (Pdf)
// without their namespaces.
global using RenvaVel.Fields;
global using Pdf;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using IPSxCore;
using NorbeTo;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    /// <summary>
    /// The desktop program: loads the system settings, sets the user's language, signs a user in
    /// and shows the main window. The window makes closing it end the program once it has rendered
    /// (OnContentRendered), so until then only an explicit shutdown ends it.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SystemVariables.Load();
            // The default project templates of the installation: the Create pane lists those of
            // the data folder, so they are copied there (a template already there is kept).
            FileIO.CopyFiles(Path.Combine(SystemVariables.InstallDir, "Templates"), Path.Combine(SystemVariables.GetDataDir(), "Templates"), CopyFlags.AsDefault);
            // The first run's install (bundled data, the local repository with its user guest),
            // before the sign-in's local service opens that repository.
            Manager.Install();
            // Without a saved language, the one of the system's UI culture (or the first one).
            if (UserSettings.Current.Language == null)
                UserSettings.Current.Language = Languages.GetAt(Math.Max(0, Languages.FindByCode(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)));
            LocalizeDictionary.Instance.Culture = UserSettings.Current.Language.Culture;

            IPSxRibbon.MainWindow.IsBundleVersion = false;
            IPSxRibbon.MainWindow.IsLimitedOnStart = false;

            var app = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            // The wizard (IPSxDesigner) and the field editor (RenvaVel) take their icons from the application's
            // resources; both ship as blank placeholders in their own assemblies.
            app.Resources["WizardImage"] = new BitmapImage(new Uri("pack://application:,,,/IPSxDesigner;component/src/Images/WizardImage.png"));
            app.Resources["FieldsImage"] = new BitmapImage(new Uri("pack://application:,,,/RenvaVel;component/src/Images/FieldsImage.png"));
            // The designer's project tree menu (MainWindow.SetProjectTreeMenu) takes its icons from
            // the application's resources too; a blank placeholder of this assembly.
            var blank = new BitmapImage(new Uri("pack://application:,,,/IPSxRibbon;component/src/Images/BlankImage.png"));
            foreach (var key in new[] { "MetroAddImage", "MetroCutImage", "MetroCopyImage", "MetroPaste2013Image", "MetroDeleteImage" })
                app.Resources[key] = blank;
            // The window reads the signed-in user. After "change user" (LoginAsked) the dialog is
            // shown instead of the automatic sign-in; a cancelled sign-in ends the program.
            ManagedProjectServiceFacade.AllowAutoLogon = !UserSettings.Current.LoginAsked;
            UserSettings.Current.LoginAsked = false;
            if (LoginDialog.Login() == null)
                return;
            app.Run(new MainWindow());
        }
    }
}
