/*
 * Round-trips a file through the FileNet connector's browse interface. It uploads a PNG into a
 * file-based domain in a temporary directory, looks it up by name among the root's nodes,
 * downloads it by node id and compares the text.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Connectors.Tests.Helpers;

namespace Connectors.Tests
{
    public class FileNetDownloadTests
    {
        /// <summary>
        /// What a capture from FileNet downloads: the listed document's content, written to the
        /// file the input then splits and captures.
        /// </summary>
        [Fact]
        public void DownloadWritesTheDocumentsContent()
        {
            var dir = NewDir();
            var domain = Directory.CreateDirectory(Path.Combine(dir, "domain")).FullName;
            var scan = Path.Combine(dir, "scan.png");
            File.WriteAllText(scan, "page one");
            var browse = Browse("DrareNo.FileNet.dll", "server", "file://" + domain, "username", "scan", "password", "secret", "database", "DocumentStore", "showFiles", "true");
            Assert.True(browse.Connect(), browse.GetLastError().Message);
            Assert.True(browse.Upload("/", "scan.png", "Document", scan), browse.GetLastError().Message);

            var target = Path.Combine(dir, "download.png");
            Assert.True(browse.Download(browse.GetNodes("/").Single(n => n.Name == "scan.png").Id, target), browse.GetLastError().Message);

            Assert.Equal("page one", File.ReadAllText(target));
        }
    }
}
