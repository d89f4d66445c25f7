/*
 * Builds a temporary tree with subfolders a and b, places files with chosen write times, and
 * checks which paths InputFolder.GetFiles returns and in what order.
 */
using System;
using System.IO;
using DraneTia;
using Xunit;

namespace DraneTia.Tests
{
    public class InputFolderTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dranetia-input-" + Guid.NewGuid().ToString("N"));

        public InputFolderTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "a"));
            Directory.CreateDirectory(Path.Combine(_folder, "b"));
        }

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Writes a one-character file and backdates its UTC write time by minutesAgo, so the
        /// ordering test does not depend on how quickly the files are created.
        /// </summary>
        private string Touch(string name, int minutesAgo)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, "x");
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(-minutesAgo));
            return path;
        }

        // The console's Execute reads a folder recursively (IPSxConsole Launcher: filepath, recurse,
        // IncludeFolderList); only image extensions of the wildcard are pages.
        [Fact]
        public void RecursiveReadKeepsImagesOfIncludedFolders()
        {
            Touch("2.tif", 0);
            var inA = Touch(Path.Combine("a", "1.jpg"), 0);
            Touch(Path.Combine("a", "notes.txt"), 0);
            Touch(Path.Combine("b", "3.tif"), 0);

            // Of the four files, root 2.tif and b/3.tif lie outside the included folder a, and
            // notes.txt matches neither wildcard, which leaves only a/1.jpg.
            var files = InputFolder.GetFiles(_folder, true, Path.Combine(_folder, "a"), SortMode.Normal, "*.tif;*.jpg");

            Assert.Equal(new[] { inA }, files);
        }

        [Fact]
        public void LastModifiedOrderReadsTheOldestFileFirst()
        {
            var newer = Touch("a.tif", 1);
            // This file is ten minutes old against the other's one minute, so LastModified puts
            // b.tif before a.tif, the reverse of name order.
            var older = Touch("b.tif", 10);

            var files = InputFolder.GetFiles(_folder, false, null, SortMode.LastModified, "*.tif");

            Assert.Equal(new[] { older, newer }, files);
        }
    }
}
