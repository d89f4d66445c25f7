using System.IO;
using System.Linq;
using IPSxCore;

namespace IPSxService
{
    /// <summary>
    /// The records of the files taken from watched folders live in AppSettingsDir\Watches (the
    /// console's Cleanup empties it); its index file lists one record file a line.
    /// </summary>
    internal static class WatchedFileUtils
    {
        public static string WatchesDir => Path.Combine(SystemVariables.AppSettingsDir, "Watches");

        public static string IndexFile => Path.Combine(WatchesDir, "index");

        /// <summary>Run when the service starts: makes the folder and drops index lines whose record is gone.</summary>
        public static void CheckIndexFile()
        {
            Directory.CreateDirectory(WatchesDir);
            if (!File.Exists(IndexFile))
                return;
            var lines = File.ReadAllLines(IndexFile);
            var kept = lines.Where(line => line.Length > 0 && File.Exists(Path.Combine(WatchesDir, line))).ToArray();
            if (kept.Length != lines.Length)
                File.WriteAllLines(IndexFile, kept);
        }
    }
}
