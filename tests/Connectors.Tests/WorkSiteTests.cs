/*
 * Exports through the WorkSite connector to a server that is a temporary directory, and checks the
 * result by browsing. Browse logs in, takes the only database, and returns it together with the id
 * of the node named Root folder. Config puts that database into the connection, and the rules
 * place items under the root by path. One test files a folder and a profiled document and finds
 * the document by search. The other checks that a document name of 33 characters is refused.
 */
using System.IO;
using System.Linq;
using DrareNo;
using Xunit;
using static Connectors.Tests.Helpers;

namespace Connectors.Tests
{
    public class WorkSiteTests
    {
        /// <summary>
        /// These are the login pairs for Helpers.Browse. Callers append database when they need it.
        /// </summary>
        private static string[] Login(string server) => new[] { "server", server, "username", "scan", "password", "secret" };

        /// <summary>The database id and the id of its root folder, as a user browses to them.</summary>
        private static (string database, string root) Browse(string server)
        {
            var browse = Helpers.Browse("DrareNo.WorkSite.dll", Login(server));
            Assert.True(browse.Connect(), browse.GetLastError().Message);
            var database = browse.GetDatabases().Single().Id;
            // database must be set before GetNodes, which then lists the top-level nodes of that
            // database for an empty id.
            browse.SetParameter("database", database);
            return (database, browse.GetNodes("").Single(n => n.Name == "Root folder").Id);
        }

        private static string Config(string server, string database, string rules) => $@"<config target=""DrareNo.WorkSite.dll"">
  <connection name=""(Default)"" server=""{server}"" username=""scan"" password=""{Encrypted("secret")}"" database=""{database}"" />
  <ruleset name=""(Default)"">{rules}</ruleset>
</config>";

        /// <summary>
        /// A folder rule makes the batch folder under the root with a client profile, a document
        /// rule checks the page in there as an INVOICE with its profile; a document search under
        /// the folder finds it.
        /// </summary>
        [Fact]
        public void ExportsDocumentWithProfileAndFindsIt()
        {
            var dir = NewDir();
            var server = NewDir("worksite");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            var (database, root) = Browse(server);
            var config = Write(dir, "worksite.xml", Config(server, database, $@"
    <rule type=""Folder"" location=""path"" path=""{root}"" name=""fields['Batch.Name']""><field label=""25"">'ACME'</field></rule>
    <rule type=""Document"" location=""context"" class=""INVOICE"" name=""name"" description=""'Invoice ' + fields['Invoice.Number']"">
      <field label=""41"">fields['Invoice.Number']</field>
      <field label=""49"">'true'</field>
    </rule>"));

            var output = Output("DrareNo.WorkSite.dll", config);
            output.SetField("Batch.Name", "B1");
            output.SetField("Invoice.Number", "42");
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();

            var browse = Helpers.Browse("DrareNo.WorkSite.dll", Login(server).Concat(new[] { "database", database }).ToArray());
            var folder = browse.GetNodes(root).Single();
            Assert.Equal(("B1", "Folder"), (folder.Name, folder.Type));
            // Index fields of a document class are requested as type|class.
            Assert.Contains(browse.GetIndexFields("Document|INVOICE"), f => f.Id == "41" && f.Type == "Integer" && f.Required);
            // With search set to 1 and search_type Document, GetNodes on the folder returns the
            // documents found there. Each document's name comes from its description, while its
            // path still ends in the export name.
            browse.SetParameter("search", "1");
            browse.SetParameter("search_type", "Document");
            var document = browse.GetNodes(folder.Id).Single();
            Assert.Equal(("Invoice 42", "Document"), (document.Name, document.Type));
            Assert.EndsWith(@"\B1\Doc1", document.Path);
        }

        [Fact]
        public void NameLongerThan32IsRefused()
        {
            var dir = NewDir();
            var server = NewDir("worksite");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            var (database, root) = Browse(server);
            var config = Write(dir, "worksite.xml", Config(server, database,
                $@"<rule type=""Document"" location=""path"" path=""{root}"" class=""DOC"" name=""name""/>"));

            var output = Output("DrareNo.WorkSite.dll", config);
            // 33 'x' characters is one over the 32 the test name allows.
            Assert.False(output.AddObject("Invoice", new string('x', 33), page));
            Assert.Equal(ErrorCode.FileNameTooLong, output.GetLastError().Code);
        }
    }
}
