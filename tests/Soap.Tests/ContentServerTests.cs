/*
 * Tests the DrareNo.ContentServer.dll connector against an in-process ContentServer that the
 * constructor builds anew for each test. The server has one user and an Invoice category with a
 * required integer, a free string and a two-value list. An Invoices folder under the enterprise
 * workspace carries that category. Browsing checks node names, paths and field ids. The export
 * helpers write a folder rule plus a document rule and push one invoice. The tests cover a first
 * export, a repeat export as a new version, a list value the server refuses, and a wrong password.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DrareNo;
using Xunit;
using static Soap.Tests.Helpers;

namespace Soap.Tests
{
    public class ContentServerTests : IDisposable
    {
        private readonly SoapServers.ContentServer _server = new SoapServers.ContentServer();
        private readonly SoapServers.ContentServer.CsNode _category;
        private readonly SoapServers.ContentServer.CsNode _folder;

        public ContentServerTests()
        {
            _server.AddUser("scanner", "secret");
            // As the browse test shows, Number's "required" makes the first field Required, and
            // Status's "open|paid" becomes the values of its list.
            _category = _server.AddCategory("Invoice", "Number:Integer:required", "Customer:String", "Status:String:open|paid");
            _folder = _server.AddFolder(_server.EnterpriseId, "Invoices", _category.Id);
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Returns a Config that is loaded and given server, user and password but not yet
        /// connected, so each test checks the result of Connect itself.
        /// </summary>
        private DrareNo.Api.Config Connect(string password = "secret")
        {
            var config = Browse("DrareNo.ContentServer.dll");
            config.SetParameter("server", _server.BaseUrl);
            config.SetParameter("username", "scanner");
            config.SetParameter("password", password);
            return config;
        }

        [Fact]
        public void BrowsesWorkspacesFoldersAndCategoryFields()
        {
            var config = Connect();
            Assert.True(config.Connect(), config.GetLastError().Message);
            // The root lists the Enterprise workspace and the user's home, named after the user.
            Assert.Equal(new[] { "Enterprise", "scanner Home" }, config.GetNodes("").Select(n => n.Name));
            var folder = Assert.Single(config.GetNodes(_server.EnterpriseId.ToString()));
            Assert.Equal("Invoices", folder.Name);
            Assert.Equal("Enterprise:Invoices", config.GetPath(folder.Id));

            var fields = config.GetIndexFields(folder.Id);
            // Attribute ids are the category id, then ".1", then a number starting at 2 in the
            // order AddCategory listed them. With category id 7, Number is 7.1.2, Customer 7.1.3
            // and Status 7.1.4, and comment and nickname follow.
            var key = $"{_category.Id}.1";
            Assert.Equal(new[] { $"{key}.2", $"{key}.3", $"{key}.4", "comment", "nickname" }, fields.Select(f => f.Id));
            Assert.True(fields[0].Required);
            Assert.Equal("List", fields[2].Type);
            Assert.Equal(new[] { "open", "paid" }, config.GetList(fields[2].List));
        }

        /// <summary>
        /// Only the document rule takes the overwrite argument; the folder rule keeps overwrite="1"
        /// in every case. ExistingDocumentGetsNewVersion shows that with 3, a second export adds a
        /// version to the same document.
        /// </summary>
        private string ExportConfig(string dir, int overwrite)
        {
            var key = $"{_category.Id}.1";
            return WriteConfig(dir, $@"<config target=""DrareNo.ContentServer.dll""><connection name=""(default)"" server=""{_server.BaseUrl}"" username=""scanner"" password=""secret""/>
<ruleset name=""(default)"">
  <rule type=""Folder"" path=""{_folder.Id}"" name='fields[""Batch.Name""]' overwrite=""1""/>
  <rule type=""Document"" name='fields[""Invoice.Number""] + extension' comment='""Scanned "" + fields[""Batch.Name""]' overwrite=""{overwrite}"">
    <field label=""{key}.2""><![CDATA[fields[""Invoice.Number""]]]></field>
    <field label=""{key}.3""><![CDATA[fields[""Invoice.Customer""]]]></field>
    <field label=""{key}.4""><![CDATA[fields[""Invoice.Status""]]]></field>
    <field label=""nickname""><![CDATA[""INV"" + fields[""Invoice.Number""]]]></field>
  </rule>
</ruleset></config>");
        }

        /// <summary>
        /// Runs one whole export: it loads the connector, sets the four fields the rules read, adds
        /// Doc1 and releases. It returns AddObject's result so callers can assert on refusals.
        /// Batch B1 and number 42 are fixed, so the document is always 42.txt in folder B1.
        /// </summary>
        private bool Export(string config, string file, string customer, string status = "open")
        {
            var output = Output("DrareNo.ContentServer.dll");
            Assert.True(output.Initialize(config, "", ""), output.GetLastError().Message);
            output.SetField("Batch.Name", "B1");
            output.SetField("Invoice.Number", "42");
            output.SetField("Invoice.Customer", customer);
            output.SetField("Invoice.Status", status);
            var sent = output.AddObject("Invoice", "Doc1", file);
            output.Release();
            return sent;
        }

        [Fact]
        public void ExportsFolderAndDocumentWithCategoryValues()
        {
            var dir = NewDir();
            Assert.True(Export(ExportConfig(dir, 0), WriteFile(dir, "scan.txt", "page one"), "ACME"));

            var folder = _server.Nodes.Values.Single(n => n.Name == "B1");
            Assert.Equal(_folder.Id, folder.ParentId);
            var document = _server.Nodes.Values.Single(n => n.ParentId == folder.Id);
            Assert.Equal(("42.txt", "Scanned B1", "INV42"), (document.Name, document.Comment, document.Nickname));
            Assert.Equal("page one", Encoding.UTF8.GetString(document.Versions.Single().Content));
            // Keys are full attribute ids; splitting on '.' and taking the last part turns, for
            // example, "7.1.3" into "3".
            var values = document.Metadata.Single().Values.ToDictionary(v => v.Key.Split('.').Last(), v => v.Values.Single());
            Assert.Equal(("42", "ACME", "open"), (values["2"], values["3"], values["4"]));

            var config = Connect();
            Assert.True(config.Connect(), config.GetLastError().Message);
            // The path joins node names with ':' from the workspace down to the document.
            Assert.Equal("Enterprise:Invoices:B1:42.txt", config.GetPath(document.Id.ToString()));
        }

        [Fact]
        public void ExistingDocumentGetsNewVersion()
        {
            var dir = NewDir();
            Assert.True(Export(ExportConfig(dir, 3), WriteFile(dir, "scan.txt", "first"), "ACME"));
            // Same name 42.txt with overwrite 3: the document keeps both contents as versions, and
            // its single metadata set shows only the newer customer.
            Assert.True(Export(ExportConfig(dir, 3), WriteFile(dir, "scan.txt", "second"), "Globex", "paid"));
            var document = _server.Nodes.Values.Single(n => n.Name == "42.txt");
            Assert.Equal(new[] { "first", "second" }, document.Versions.Select(v => Encoding.UTF8.GetString(v.Content)));
            Assert.Equal("Globex", document.Metadata.Single().Values.Single(v => v.Key.EndsWith(".3")).Values.Single());
        }

        [Fact]
        public void ValueOutsideTheListIsRefused()
        {
            var dir = NewDir();
            // "lost" is outside the open|paid list, so AddObject fails and no Document node exists
            // afterwards.
            Assert.False(Export(ExportConfig(dir, 0), WriteFile(dir, "scan.txt", "page"), "ACME", "lost"));
            Assert.DoesNotContain(_server.Nodes.Values, n => n.Type == "Document");
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var config = Connect("wrong");
            Assert.False(config.Connect());
            // A wrong password surfaces here as UnavailableServer, not as AccessDenied the way the
            // Acta Nova connector reports it.
            Assert.Equal(ErrorCode.UnavailableServer, config.GetLastError().Code);
        }
    }
}
