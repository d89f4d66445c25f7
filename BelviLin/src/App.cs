using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using IPSxCore;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace BelviLin
{
    /// <summary>
    /// The master-data editor's application: shows the main window in the user's language. A
    /// language change restarts the program with "/restart"; the new process starts the same way,
    /// now in the language saved before the restart. Only one editor runs at a time.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // A restart starts before the instance it replaces has ended: it waits for it, so that
            // it becomes the single instance below.
            var current = Process.GetCurrentProcess();
            if (args.Contains("/restart"))
                foreach (var process in Process.GetProcessesByName(current.ProcessName).Where(p => p.Id != current.Id))
                    process.WaitForExit(10000);
            // A later launch hands its arguments to the running editor, which comes to the front,
            // and ends.
            var instance = new SingleInstance("BelviLin", args, a => Application.Current?.Dispatcher.BeginInvoke(new Action(() => (Application.Current.MainWindow as MainWindow)?.OnNewInstance(a))));
            if (!instance.IsFirst)
                return;

            // Without a saved language, the one of the system's UI culture (or the first one).
            if (UserSettings.Current.Language == null)
                UserSettings.Current.Language = Languages.GetAt(Math.Max(0, Languages.FindByCode(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)));
            LocalizeDictionary.Instance.Culture = UserSettings.Current.Language.Culture;

            new App().Run(new MainWindow());
            // Holds the instance's mutex until the editor closes.
            GC.KeepAlive(instance);
        }
    }
}
