/*
 * Runs an in-process CMIS server with one user, one repository and two custom types, and drives
 * the CMIS plug-in against it in two roles. A browse config connects and lists databases, types,
 * fields and nodes, and downloads files. An output exports a document into a folder through a
 * ruleset written to disk. xunit builds a new instance for each test, so every test starts with an
 * empty server that is disposed afterwards. The document rule's overwrite mode decides what a
 * second export under the same name does.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using DrareNo;
using SoapServers;
using Xunit;
using static Soap.Tests.Helpers;

namespace Soap.Tests
{
    public class CmisTests : IDisposable
    {
        private readonly CmisServer _server = new CmisServer();
        private readonly CmisServer.Repository _repository;

        public CmisTests()
        {
            _server.AddUser("scanner", "secret");
            _repository = _server.AddRepository("main", "Main repository");
            // Each property is given as one colon-separated string, so
            // "inv:number:Number:integer:required" becomes the field that
            // BrowsesRepositoryTypesAndFields later reads as a required Integer named inv:number.
            _repository.AddType("inv:invoice", "Invoice", "cmis:document", "inv:number:Number:integer:required", "inv:customer:Customer:string");
            _repository.AddType("inv:folder", "Invoice folder", "cmis:folder");
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Only sets parameters and does not connect. "database" takes the repository id "main",
        /// not its display name, and the password can be varied so WrongPasswordIsRefused can reuse
        /// this helper.
        /// </summary>
        private DrareNo.Api.Config Connect(string password = "secret")
        {
            var config = Browse("drareno.CMIS.dll");
            config.SetParameter("server", _server.BaseUrl + "cmis");
            config.SetParameter("username", "scanner");
            config.SetParameter("password", password);
            config.SetParameter("encoding", "Text");
            config.SetParameter("database", "main");
            return config;
        }

        [Fact]
        public void BrowsesRepositoryTypesAndFields()
        {
            var config = Connect();
            // The plug-in's last error message becomes the assertion message, so a failed connect
            // shows why it failed.
            Assert.True(config.Connect(), config.GetLastError().Message);
            Assert.Equal("Main repository", Assert.Single(config.GetDatabases()).Name);
            // The types are sorted before comparing, so the check does not depend on the order in
            // which the plug-in lists the base types.
            Assert.Equal(new[] { "cmis:document", "cmis:folder" }, config.GetObjectTypes("0").Select(t => t.Id).OrderBy(i => i));
            // Asking for the classes of cmis:document gives the base type itself and its subtype
            // inv:invoice; inv:folder derives from cmis:folder and is not listed.
            Assert.Equal(new[] { "cmis:document", "inv:invoice" }, config.GetObjectClasses("cmis:document").Select(c => c.Id));
            var fields = config.GetIndexFields("inv:invoice");
            // Read-only and id properties are not offered.
            Assert.Equal(new[] { "cmis:name", "inv:number", "inv:customer" }, fields.Select(f => f.Id));
            // Given the order asserted just above, index 1 is inv:number.
            Assert.True(fields[1].Required);
            Assert.Equal("Integer", fields[1].Type);
        }

        /// <summary>
        /// The folder rule names the folder from Batch.Name and always keeps overwrite 1, so
        /// repeated exports differ only in the document rule's mode. The document name is the
        /// invoice number plus the file's extension: "42" with scan.txt gives "42.txt".
        /// </summary>
        private string ExportConfig(string dir, int overwrite)
        {
            return WriteConfig(dir, $@"<config target=""drareno.CMIS.dll""><connection name=""(default)"" server=""{_server.BaseUrl}cmis"" username=""scanner"" password=""secret"" encoding=""Text"" database=""main""/>
<ruleset name=""(default)"">
  <rule type=""cmis:folder"" class=""inv:folder"" overwrite=""1""><field label=""cmis:name""><![CDATA[fields[""Batch.Name""]]]></field></rule>
  <rule type=""cmis:document"" class=""inv:invoice"" overwrite=""{overwrite}"">
    <field label=""cmis:name""><![CDATA[fields[""Invoice.Number""] + extension]]></field>
    <field label=""inv:number""><![CDATA[fields[""Invoice.Number""]]]></field>
    <field label=""inv:customer""><![CDATA[fields[""Invoice.Customer""]]]></field>
  </rule>
</ruleset></config>");
        }

        /// <summary>
        /// One whole export session: initialize from the written config, set the fields the ruleset
        /// reads, add the file, then release. It returns true whenever it returns, because the
        /// assertion throws first on failure.
        /// </summary>
        private bool Export(string config, string file, string customer)
        {
            var output = Output("DrareNo.CMIS.dll");
            Assert.True(output.Initialize(config, "", ""), output.GetLastError().Message);
            output.SetField("Batch.Name", "B1");
            output.SetField("Invoice.Number", "42");
            output.SetField("Invoice.Customer", customer);
            var sent = output.AddObject("Invoice", "Doc1", file);
            Assert.True(sent, output.GetLastError().Message);
            output.Release();
            return sent;
        }

        [Fact]
        public void ExportsFolderAndDocumentWithFieldsAndBrowsesThemBack()
        {
            var dir = NewDir();
            // Mode 0 is enough here because the repository is still empty.
            Export(ExportConfig(dir, 0), WriteFile(dir, "scan.txt", "page one"), "ACME");

            // The path follows from the ruleset: Batch.Name "B1" names the folder and "42" plus
            // ".txt" names the document.
            var document = _repository.Find("/B1/42.txt");
            Assert.Equal("inv:invoice", document.TypeId);
            Assert.Equal("42", document.Properties["inv:number"].Values.Single());
            Assert.Equal("ACME", document.Properties["inv:customer"].Values.Single());
            Assert.Equal("inv:folder", _repository.Find("/B1").TypeId);

            var config = Connect();
            // Set so that documents are listed among the nodes, which the second GetNodes call
            // relies on.
            config.SetParameter("showFiles", "true");
            // An empty id lists the root, where the export left only folder B1.
            var folder = Assert.Single(config.GetNodes(""));
            Assert.Equal(("B1", "folder", "/B1"), (folder.Name, folder.Type, folder.Path));
            var node = Assert.Single(config.GetNodes(folder.Id));
            Assert.Equal(("42.txt", "/B1/42.txt"), (node.Name, node.Path));
            var target = Path.Combine(dir, "back.txt");
            // The document is fetched by the node id from browsing, not by its path.
            Assert.True(config.Download(node.Id, target), config.GetLastError().Message);
            Assert.Equal("page one", File.ReadAllText(target));
        }

        [Fact]
        public void ExistingDocumentGetsNewVersionOrNewName()
        {
            var dir = NewDir();
            // Mode 3 on an existing 42.txt keeps the name and adds a version, so after the second
            // export the document has version 2, the new content and the new customer.
            Export(ExportConfig(dir, 3), WriteFile(dir, "scan.txt", "first"), "ACME");
            Export(ExportConfig(dir, 3), WriteFile(dir, "scan.txt", "second"), "Globex");
            var document = _repository.Find("/B1/42.txt");
            Assert.Equal(2, document.Version);
            Assert.Equal("second", Encoding.UTF8.GetString(document.Content));
            Assert.Equal("Globex", document.Properties["inv:customer"].Values.Single());
            // The versioning leaves the document checked in.
            Assert.Null(document.CheckedOutAs);

            // Mode 2 keeps the existing document and stores the new one under a suffixed name,
            // 42_1.txt.
            Export(ExportConfig(dir, 2), WriteFile(dir, "scan.txt", "third"), "Initech");
            Assert.Equal("Initech", _repository.Find("/B1/42_1.txt").Properties["inv:customer"].Values.Single());
        }

        [Fact]
        public void ExistingDocumentIsRefusedWithoutOverwrite()
        {
            var dir = NewDir();
            Export(ExportConfig(dir, 0), WriteFile(dir, "scan.txt", "first"), "ACME");
            // Built by hand instead of calling Export, because Export asserts that AddObject
            // succeeds.
            var output = Output("DrareNo.CMIS.dll");
            Assert.True(output.Initialize(ExportConfig(dir, 0), "", ""), output.GetLastError().Message);
            output.SetField("Batch.Name", "B1");
            output.SetField("Invoice.Number", "42");
            // With mode 0, the second document named 42.txt in B1 is refused and AddObject returns
            // false.
            Assert.False(output.AddObject("Invoice", "Doc1", WriteFile(dir, "scan.txt", "again")));
            Assert.Equal("Object already exists", output.GetLastError().Text);
        }

        /// <summary>
        /// Answers every request with a WS-Security MessageExpired fault, whatever was asked.
        /// </summary>
        private class ExpiredServer : SoapServer
        {
            protected override XElement Handle(string path, XElement request, XElement header, HttpListenerContext context) =>
                throw new SoapFault("MessageExpired", "The message has expired") { CodeNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd" };
        }

        [Fact]
        public void ServerAlwaysAnsweringExpiredIsRefused()
        {
            using (var expired = new ExpiredServer())
            {
                var config = Connect();
                // The user and password stay as before; only the server moves to the faulting one.
                config.SetParameter("server", expired.BaseUrl + "cmis");
                Assert.False(config.Connect());
                // A server that only ever answers "expired" is reported as a bad server name.
                Assert.Equal(ErrorCode.ErrBadServerName, config.GetLastError().Code);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var config = Connect("wrong");
            Assert.False(config.Connect());
            // A wrong password surfaces under this error code, spelled as the enum declares it.
            Assert.Equal(ErrorCode.ErrProxyAuthenticaton, config.GetLastError().Code);
        }
    }
}
