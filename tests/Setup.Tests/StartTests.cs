/*
 * Exercises FSXtractFSSetup.Program in two ways: by calling CreateXtractFS directly, and by
 * launching the built assembly under mono with the argument "2". The second test fakes a home
 * folder holding a log and an old file. It then checks that the unpacked file arrives under
 * HOME/XtractFS, that Logs survives, that old.txt is moved elsewhere below home rather than lost,
 * and that the archive is deleted.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using FSXtractFSSetup;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Setup.Tests
{
    public class StartTests
    {
        static string NewDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        static void Zip(string path, params (string name, string text)[] entries)
        {
            using (var zip = new ZipOutputStream(File.Create(path)))
                foreach (var (name, text) in entries)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    if (text != null)
                        zip.Write(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text));
                }
        }

        [Fact]
        public void UnpacksFileWhoseFolderHasNoEntry()
        {
            string dir = NewDir();
            string zip = Path.Combine(dir, "XtractFS.zip");
            // The archive holds only a file entry and no entries for cfg or cfg/db, so the
            // unpacker must create the missing folders itself.
            Zip(zip, ("XtractFS/cfg/db/a.ini", "new"));

            Assert.True(Program.CreateXtractFS(Path.Combine(dir, "root"), "0", zip, ""));

            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "root", "XtractFS", "cfg", "db", "a.ini")));
        }

        [Fact]
        public void StartedAsTheReadmeSaysBacksUpClearsAndUnpacksIntoDocuments()
        {
            string dir = NewDir();
            string home = Path.Combine(dir, "home");
            Directory.CreateDirectory(Path.Combine(home, "XtractFS", "Logs"));
            File.WriteAllText(Path.Combine(home, "XtractFS", "Logs", "x.log"), "log");
            File.WriteAllText(Path.Combine(home, "XtractFS", "old.txt"), "old");
            Zip(Path.Combine(dir, "XtractFS.zip"), ("XtractFS2/cfg/", null), ("XtractFS2/cfg/a.ini", "new"));

            // The setup assembly runs under mono with the single argument "2". Its working
            // directory, dir, holds XtractFS.zip, which the last assertion shows is consumed.
            var info = new ProcessStartInfo("mono", $"\"{new System.Uri(typeof(Program).Assembly.CodeBase).LocalPath}\" 2")
            {
                UseShellExecute = false,
                WorkingDirectory = dir,
            };
            // Mono's documents folder is HOME; the registry value and the log go under the test folder.
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            info.EnvironmentVariables["TMPDIR"] = dir;
            // MONO_IOMAP=all makes Mono tolerate differences in letter case and backslash
            // separators when it resolves file paths.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }

            Assert.Equal("new", File.ReadAllText(Path.Combine(home, "XtractFS", "cfg", "a.ini")));
            Assert.True(File.Exists(Path.Combine(home, "XtractFS", "Logs", "x.log")));
            Assert.False(File.Exists(Path.Combine(home, "XtractFS", "old.txt")));
            // Exactly one old.txt remains anywhere below home and none at its old place, so the
            // cleared file was kept as a backup copy rather than deleted.
            Assert.Single(Directory.GetFiles(home, "old.txt", SearchOption.AllDirectories));
            Assert.False(File.Exists(Path.Combine(dir, "XtractFS.zip")));
        }
    }
}
