/*
 * Exports twice to the local FTP server on port 2121 into one new batch folder, first with
 * document overwrite 2 and then with 0. The uploaded files are read straight from the server's
 * home folder on disk.
 */
using System.IO;
using System.Text;
using Xunit;

namespace FTP.Tests
{
    /// <summary>
    /// Plain FTP (2121): a document that exists already is found (SIZE, answered in binary mode),
    /// so overwrite="2" gives the next free name and overwrite="0" refuses.
    /// </summary>
    public class FtpDocumentOverwriteTests
    {
        /// <summary>
        /// CodeBase rather than Location finds the actual assembly folder when the runner uses
        /// shadow copies.
        /// </summary>
        static string Folder => Path.GetDirectoryName(new System.Uri(typeof(DrareNo.Api.Output).Assembly.CodeBase).LocalPath);

        static DrareNo.Api.Output Export(string dir, string batch, string overwrite)
        {
            var config = Path.Combine(dir, "ftp.xml");
            // The folder rule uses overwrite 1, so the second export writes into the same batch
            // folder. The document rule gives every file the fixed name doc.tif, so a second file
            // always collides.
            File.WriteAllText(config, $@"<config target=""DrareNo.FTP.dll""><connection name=""(default)"" protocol=""0"" server=""127.0.0.1"" port=""2121"" username=""ftpuser"" password=""ftppass"" />
  <ruleset name=""(default)"" type=""""><rule type=""folder"" path=""'upload'"" name=""'{batch}'"" overwrite=""1"" /><rule type=""document"" name=""'doc.tif'"" overwrite=""{overwrite}"" /></ruleset></config>", Encoding.Unicode);
            var output = new DrareNo.Api.Output();
            output.SetParameter("baseDirectory", Folder);
            Assert.True(output.Load("drareno.ftp.dll"), output.GetLastError().Message);
            Assert.True(output.Initialize(config, "", ""), output.GetLastError().Message);
            return output;
        }

        [Fact]
        public void ExistingDocumentIsRenamedOrRefused()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ftp-" + Path.GetRandomFileName())).FullName;
            // A random name with the dot removed gives each run its own folder under upload.
            var batch = "t" + Path.GetRandomFileName().Replace(".", "");
            var page1 = Path.Combine(dir, "page1.tif");
            var page2 = Path.Combine(dir, "page2.tif");
            File.WriteAllText(page1, "one");
            File.WriteAllText(page2, "two");
            var folder = Path.Combine("/home/ftpuser/upload", batch);

            var output = Export(dir, batch, "2");
            // Both pages go into one object, so the second doc.tif clashes with the first and is
            // stored as doc_1.tif.
            Assert.True(output.AddObject("Invoice", "Doc1", new[] { page1, page2 }), output.GetLastError().Message);
            output.Release();
            Assert.Equal("one", File.ReadAllText(Path.Combine(folder, "doc.tif")));
            Assert.Equal("two", File.ReadAllText(Path.Combine(folder, "doc_1.tif")));

            output = Export(dir, batch, "0");
            // With overwrite 0, the existing doc.tif makes the object fail, and that file still
            // holds "one".
            Assert.False(output.AddObject("Invoice", "Doc1", page2));
            Assert.Contains("already exists", output.GetLastError().Message);
            Assert.Equal("one", File.ReadAllText(Path.Combine(folder, "doc.tif")));
        }
    }
}
