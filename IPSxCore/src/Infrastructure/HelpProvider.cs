using System.Diagnostics;
using System.IO;

namespace IPSxCore
{
    /// <summary>Opens the user guide (SystemVariables.HelpFile) in the system's viewer.</summary>
    public static class HelpProvider
    {
        /// <summary>Shows the page topic of the guide's folder; null shows the guide's start page.</summary>
        public static void Show(string topic)
        {
            var helpFile = SystemVariables.HelpFile;
            Process.Start(string.IsNullOrEmpty(topic) ? helpFile : Path.Combine(Path.GetDirectoryName(helpFile), topic));
        }
    }
}
