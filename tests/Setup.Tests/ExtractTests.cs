/*
 * Checks Program.CreateXtractFS by building small zip archives in a fresh temp folder, unpacking
 * them under a root folder and asserting on the resulting tree. The first test seeds a file that
 * must survive, then mixes wanted entries, unwanted entries, an entry with the other prefix and a
 * path-climbing entry. The second shows that with mode "1" an entry under Verify2 is unpacked.
 */
using System.IO;
using System.Text;
using FSXtractFSSetup;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Setup.Tests
{
    public class ExtractTests
    {
        /// <summary>
        /// Writes the archive as XtractFS.zip in dir. A null text adds the entry with no data,
        /// which is how the folder entries ending in "/" are made.
        /// </summary>
        static string MakeZip(string dir, params (string name, string text)[] entries)
        {
            string path = Path.Combine(dir, "XtractFS.zip");
            using (var zip = new ZipOutputStream(File.Create(path)))
                foreach (var (name, text) in entries)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    if (text != null)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(text);
                        zip.Write(data, 0, data.Length);
                    }
                }
            return path;
        }

        [Fact]
        public void UnpacksSelectedSubtreeSkipsUnwantedAndKeepsProtectedFiles()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string root = Path.Combine(dir, "root");
            // The file holds customer data before unpacking, so the test can show that the
            // archive's "template" copy does not replace it.
            string creditor = Path.Combine(root, "XtractFS", "cfg", "db", "src", "Master_Creditor.csv");
            Directory.CreateDirectory(Path.GetDirectoryName(creditor));
            File.WriteAllText(creditor, "customer data");

            string zip = MakeZip(dir,
                ("XtractFS2/cfg/", null),
                ("XtractFS2/cfg/a.ini", "new"),
                ("XtractFS2/cfg/db/src/Master_Creditor.csv", "template"),
                ("XtractFS2/Verify2/v.dll", "unwanted"),
                ("XtractFS/cfg/other.ini", "other version"),
                ("XtractFS2/../../escape.txt", "outside"));

            Assert.True(Program.CreateXtractFS(root, "0", zip, "2"));

            Assert.Equal("new", File.ReadAllText(Path.Combine(root, "XtractFS", "cfg", "a.ini")));
            Assert.Equal("customer data", File.ReadAllText(creditor));
            Assert.False(Directory.Exists(Path.Combine(root, "XtractFS", "Verify2")));
            Assert.False(File.Exists(Path.Combine(root, "XtractFS", "cfg", "other.ini")));
            // With the XtractFS2 prefix mapped to root/XtractFS, the ../../escape.txt entry would
            // resolve to dir/escape.txt, one level above root, and nothing may be written there.
            Assert.False(File.Exists(Path.Combine(dir, "escape.txt")));
            // The archive is deleted after a successful run.
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void OtherModeExtractsUnwantedToo()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string root = Path.Combine(dir, "root");
            string zip = MakeZip(dir, ("XtractFS/Verify2/", null), ("XtractFS/Verify2/v.dll", "engine"));

            Assert.True(Program.CreateXtractFS(root, "1", zip, ""));

            Assert.True(File.Exists(Path.Combine(root, "XtractFS", "Verify2", "v.dll")));
        }
    }
}
