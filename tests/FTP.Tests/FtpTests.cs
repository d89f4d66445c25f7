using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace FTP.Tests
{
    /// <summary>
    /// The FTP connector against the servers of .ci/services/ftp.sh: vsftpd (FTP on 2121, FTPS on
    /// 2990) and OpenSSH (SFTP on 2222, ftpuser jailed in its home), user ftpuser/ftppass, files
    /// under /home/ftpuser/upload.
    /// </summary>
    [Collection("SFTP session")]
    public class FtpTests
    {
        const string Home = "/home/ftpuser";

        static string Folder => Path.GetDirectoryName(new System.Uri(typeof(DrareNo.Api.Output).Assembly.CodeBase).LocalPath);

        static string NewDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ftp-" + Path.GetRandomFileName())).FullName;

        static string Unique() => "t" + Path.GetRandomFileName().Replace(".", "");

        static string Config(string dir, int protocol, int port, string password, string folderOverwrite = "0", string key = "")
        {
            var path = Path.Combine(dir, "ftp.xml");
            File.WriteAllText(path, $@"<config target=""DrareNo.FTP.dll"">
  <connection name=""(default)"" protocol=""{protocol}"" server=""127.0.0.1"" port=""{port}"" username=""ftpuser"" password=""{password}"" disablestricthostkeyverification=""True""{key} />
  <ruleset name=""(default)"" type="""">
    <rule type=""folder"" path=""'upload'"" name=""fields['Batch.Name']"" overwrite=""{folderOverwrite}"" />
    <rule type=""document"" name=""name+extension"" overwrite=""0"" />
  </ruleset>
</config>", Encoding.Unicode);
            return path;
        }

        static DrareNo.Api.Output Export(string config, string dir, string batch, string page)
        {
            var output = new DrareNo.Api.Output();
            output.SetParameter("baseDirectory", Folder);
            Assert.True(output.Load("drareno.ftp.dll"), output.GetLastError().Message);
            Assert.True(output.Initialize(config, "", Path.Combine(dir, "trace.txt")), output.GetLastError().Message);
            output.SetField("Batch.Type", "Batch");
            output.SetField("Batch.Name", batch);
            output.SetField("Document.Type", "Invoice");
            output.SetField("Invoice.Number", "42");
            output.AddSignal("Batch", "StartBatch");
            return output;
        }

        /// <summary>
        /// The export job as the host runs it, once a protocol: a folder named after the batch,
        /// the page uploaded into it, the URL recorded in the trace.
        /// </summary>
        [Theory]
        [InlineData(0, 2121)]
        [InlineData(1, 2990)]
        [InlineData(2, 2222)]
        public void UploadsIntoNewFolder(int protocol, int port)
        {
            var dir = NewDir();
            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "image " + protocol);
            var batch = Unique();

            var output = Export(Config(dir, protocol, port, "ftppass"), dir, batch, page);
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();

            Assert.Equal("image " + protocol, File.ReadAllText(Path.Combine(Home, "upload", batch, "Doc1.tif")));
            Assert.Contains(batch + "/Doc1.tif", File.ReadAllText(Path.Combine(dir, "trace.txt")));
        }

        /// <summary>
        /// SFTP login by key: a PuTTY key file (which SSH.NET cannot read) is converted and logs in
        /// even with a password the server refuses.
        /// </summary>
        [Fact]
        public void LogsInWithPuttyKey()
        {
            var dir = NewDir();
            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "keyed");
            var batch = Unique();

            var config = Config(dir, 2, 2222, "wrong-pw", key: @" authmode=""1"" keypath=""/etc/ipsx-ci/ftpuser.ppk""");
            var output = Export(config, dir, batch, page);
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();
            Assert.Equal("keyed", File.ReadAllText(Path.Combine(Home, "upload", batch, "Doc1.tif")));
        }

        /// <summary>
        /// A folder that exists already: overwrite="2" creates the next free name beside it,
        /// overwrite="0" refuses the object.
        /// </summary>
        [Fact]
        public void ExistingFolderIsRenamedOrRefused()
        {
            var dir = NewDir();
            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "image");
            var batch = Unique();
            Directory.CreateDirectory(Path.Combine(Home, "upload", batch));

            var output = Export(Config(dir, 0, 2121, "ftppass", "2"), dir, batch, page);
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();
            Assert.True(File.Exists(Path.Combine(Home, "upload", batch + "_1", "Doc1.tif")));

            output = Export(Config(dir, 0, 2121, "ftppass", "0"), dir, batch, page);
            Assert.False(output.AddObject("Invoice", "Doc1", page));
            Assert.Contains("already exists", output.GetLastError().Message);
            output.Release();
        }

        /// <summary>
        /// Browsing as the host's folder picker does: the root node, then the folders under it.
        /// </summary>
        [Fact]
        public void BrowsesFolders()
        {
            var name = Unique();
            Directory.CreateDirectory(Path.Combine(Home, "upload", name, "sub"));
            File.WriteAllText(Path.Combine(Home, "upload", name, "file.txt"), "x");

            var config = new DrareNo.Api.Config();
            config.SetParameter("baseDirectory", Folder);
            Assert.True(config.Load("DrareNo.FTP.dll"), config.GetLastError().Message);
            config.SetParameter("protocol", "2");
            config.SetParameter("server", "127.0.0.1");
            config.SetParameter("port", "2222");
            config.SetParameter("username", "ftpuser");
            config.SetParameter("password", "ftppass");
            Assert.True(config.Connect(), config.GetLastError().Message);
            Assert.Equal("/", Assert.Single(config.GetNodes("")).Id);
            Assert.Contains(name, config.GetNodes("/upload").Select(n => n.Name));
            Assert.Equal(new[] { "sub" }, config.GetNodes($"/upload/{name}").Select(n => n.Name));
        }

        /// <summary>
        /// The FTPS connection check leaves the process's own certificate check as it was.
        /// </summary>
        [Fact]
        public void FtpsConnectKeepsProcessCertificateCheck()
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback = null;
            var config = new DrareNo.Api.Config();
            config.SetParameter("baseDirectory", Folder);
            Assert.True(config.Load("DrareNo.FTP.dll"), config.GetLastError().Message);
            foreach (var (label, value) in new[] { ("protocol", "1"), ("server", "127.0.0.1"), ("port", "2990"), ("username", "ftpuser"), ("password", "ftppass") })
                config.SetParameter(label, value);
            Assert.True(config.Connect(), config.GetLastError().Message);
            Assert.Null(System.Net.ServicePointManager.ServerCertificateValidationCallback);
        }

        /// <summary>
        /// A wrong password stops the export at the connection, with the server's refusal.
        /// </summary>
        [Fact]
        public void WrongPasswordIsRefused()
        {
            var dir = NewDir();
            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "image");
            var batch = Unique();

            var output = Export(Config(dir, 0, 2121, "wrong-pw"), dir, batch, page);
            Assert.False(output.AddObject("Invoice", "Doc1", page));
            Assert.Contains("FTP connection failed", output.GetLastError().Message);
            output.Release();
            Assert.False(Directory.Exists(Path.Combine(Home, "upload", batch)));
        }
    }
}
