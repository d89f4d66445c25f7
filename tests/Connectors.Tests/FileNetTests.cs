/*
 * Runs the FileNet connector end to end against a file-based domain in a temporary directory.
 * Config builds the XML with a connection to that domain and the given rules inside the default
 * ruleset. Each test writes it with Write, loads the connector through Helpers.Output and calls
 * AddObject with a dummy page. One test then browses what was exported; the other checks that a
 * rule of an unsupported type makes AddObject fail.
 */
using System.IO;
using System.Linq;
using DrareNo;
using Xunit;
using static Connectors.Tests.Helpers;

namespace Connectors.Tests
{
    public class FileNetTests
    {
        /// <summary>
        /// The rules text is inserted unchanged, so it must be well-formed XML elements.
        /// </summary>
        private static string Config(string domain, string rules) => $@"<config target=""DrareNo.FileNet.dll"">
  <connection name=""(Default)"" server=""file://{domain}"" username=""scan"" password=""{Encrypted("secret")}"" database=""DocumentStore"" />
  <ruleset name=""(Default)"">{rules}</ruleset>
</config>";

        /// <summary>
        /// A folder rule files the batch folder, a document rule checks in an Invoice with its
        /// properties and page; browsing then finds both, and the class's fields.
        /// </summary>
        [Fact]
        public void ExportsInvoiceWithPropertiesAndBrowsesIt()
        {
            var dir = NewDir();
            var domain = Directory.CreateDirectory(Path.Combine(dir, "domain")).FullName;
            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "image");
            // Field values are expressions: fields['…'] reads a value set with SetField, and
            // quoted text is a literal.
            var config = Write(dir, "filenet.xml", Config(domain, @"
    <rule type=""folder"" class=""Folder"" name=""fields['Batch.Name']"" />
    <rule type=""document"" class=""Invoice"" checkin=""1"">
      <field label=""InvoiceNumber"">fields['Invoice.Number']</field>
      <field label=""Amount"">'1234.50'</field>
      <field label=""Paid"">'true'</field>
      <field label=""Keywords"">'scan;invoice'</field>
    </rule>"));

            // The target is given in lower case here, while the other tests use mixed case, so
            // loading must succeed either way. A trace file path is passed as well.
            var output = Output("drareno.filenet.dll", config, Path.Combine(dir, "trace.txt"));
            output.SetField("Batch.Name", "B1");
            output.SetField("Invoice.Number", "42");
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();

            var browse = Browse("DrareNo.FileNet.dll", "server", "file://" + domain, "username", "scan", "password", "secret", "database", "DocumentStore", "showFiles", "true");
            Assert.True(browse.Connect(), browse.GetLastError().Message);
            Assert.Equal("DocumentStore", browse.GetDatabases().Single().Name);
            var folder = browse.GetNodes("/").Single(n => n.Name == "B1");
            Assert.Equal("Folder", folder.Type);
            var document = browse.GetNodes(folder.Id).Single();
            Assert.Equal(("Doc1", "Document"), (document.Name, document.Type));
            Assert.Contains(browse.GetIndexFields("Invoice"), f => f.Id == "InvoiceNumber" && f.Type == "Integer" && f.Required);
            Assert.Contains(browse.GetObjectClasses("document"), c => c.Id == "Invoice");
        }

        [Fact]
        public void UnknownObjectTypeStopsTheRules()
        {
            var dir = NewDir();
            var domain = Directory.CreateDirectory(Path.Combine(dir, "domain")).FullName;
            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "image");
            // A rule of type note, which is neither folder nor document, must make the export fail
            // with UnsupportedOperation rather than be passed over.
            var config = Write(dir, "filenet.xml", Config(domain, @"<rule type=""note"" class=""Document"" />"));

            var output = Output("DrareNo.FileNet.dll", config);
            Assert.False(output.AddObject("Invoice", "Doc1", page));
            Assert.Equal(ErrorCode.UnsupportedOperation, output.GetLastError().Code);
        }
    }
}
