using System;
using System.Globalization;
using System.Windows;
using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace BelviLin
{
    /// <summary>
    /// The master-data editor's application: shows the main window in the user's language. A
    /// language change restarts the program with "/restart"; the new process starts the same way,
    /// now in the language saved before the restart.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Without a saved language, the one of the system's UI culture (or the first one).
            if (UserSettings.Current.Language == null)
                UserSettings.Current.Language = Languages.GetAt(Math.Max(0, Languages.FindByCode(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)));
            Babl.Instance.Culture = UserSettings.Current.Language.Culture;

            new App().Run(new MainWindow());
        }
    }
}
