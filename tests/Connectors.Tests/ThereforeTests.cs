/*
 * Drives the connector DLL end to end through the DrareNo output and browse APIs against a server
 * folder, then reads that folder's items.xml to see what was stored. Export builds a configuration
 * with one connection and one rule, then loads and initializes the connector. It returns the
 * output so the test can set fields and add objects. Browse then reads back folders, categories,
 * documents and index data, using the parameters from Login. The tests cover an archived invoice,
 * a case created or refused by the case definition's permissions, and a rule type that is not an
 * id.
 */
using System.IO;
using System.Linq;
using DrareNo;
using Xunit;
using static Connectors.Tests.Helpers;

namespace Connectors.Tests
{
    // The connector writes the client settings (HKCU) the stand-in reads: one such test at a time.
    [Collection("Therefore client settings")]
    public class ThereforeTests
    {
        // Interactive runs let the connector put the job's server into the client settings.
        private static string[] Login(string server) => new[] { "server", server, "username", "scan", "password", "secret", "interactive", "true" };

        /// <summary>
        /// Puts the given rule inside the default ruleset, stores the password in the form
        /// Encrypted returns, and writes a trace file beside the configuration. Load must succeed
        /// before Initialize, and each Assert shows the last error if its step fails.
        /// </summary>
        private static DrareNo.Api.Output Export(string dir, string server, string rule)
        {
            var config = Write(dir, "therefore.xml", $@"<config target=""DrareNo.Therefore.dll"">
  <connection name=""(Default)"" server=""{server}"" username=""scan"" password=""{Encrypted("secret")}"" tenant="""" />
  <ruleset name=""(Default)"">{rule}</ruleset>
</config>");
            var output = new DrareNo.Api.Output();
            output.SetParameter("baseDirectory", Folder);
            output.SetParameter("interactive", "true");
            Assert.True(output.Load("DrareNo.Therefore.dll"), output.GetLastError().Message);
            Assert.True(output.Initialize(config, "", Path.Combine(dir, "trace.txt")), output.GetLastError().Message);
            return output;
        }

        /// <summary>
        /// An invoice is archived in category 1 with its index values (a keyword whose city the
        /// server fills in) and its page; browsing finds the document and downloads the page.
        /// </summary>
        [Fact]
        public void ArchivesInvoiceWithIndexDataAndBrowsesIt()
        {
            var dir = NewDir();
            var server = NewDir("therefore");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            // Type 1@ is category 1; field 1 takes the Invoice.Number value, while fields 3 to 5
            // get quoted constants.
            var output = Export(dir, server, @"<rule path=""1"" type=""1@"">
      <field label=""1"">fields['Invoice.Number']</field>
      <field label=""3"">'99.50'</field>
      <field label=""4"">'true'</field>
      <field label=""5"">'Acme'</field>
    </rule>");
            // The rule reads fields['Invoice.Number'] when the object is added, so the field must
            // be set first; items.xml later shows 42 under f:1.
            output.SetField("Invoice.Number", "42");
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            // Release closes the export before Browse reads the same server folder.
            output.Release();

            // The browse node ids follow a fixed path: 0 is the root, 1 is its folder, 1@ is the
            // category below it, and a document's id lists its files. showFiles is passed so that
            // those file nodes are listed.
            var browse = Browse("DrareNo.Therefore.dll", Login(server).Concat(new[] { "showFiles", "true" }).ToArray());
            Assert.Equal("Finance", browse.GetNodes("0").Single().Name);
            Assert.Contains(browse.GetNodes("1"), n => n.Id == "1@" && n.Name == "Invoices");
            var document = browse.GetNodes("1@").Single();
            Assert.Equal("Document", document.Type);
            Assert.Equal("page1.pdf", browse.GetNodes(document.Id).Single().Name);
            var target = NewDir("download");
            Assert.True(browse.Download(document.Id, target), browse.GetLastError().Message);
            Assert.Equal("pdf", File.ReadAllText(Path.Combine(target, "page1.pdf")));
            // Index field 1 must be reported as required, and the list at path 1@/5 must hold
            // exactly two values in this order.
            Assert.Contains(browse.GetIndexFields("1@"), f => f.Id == "1" && f.Required);
            Assert.Equal(new[] { "Acme", "Globex" }, browse.GetList("1@/5"));
            var items = File.ReadAllText(Path.Combine(server, "items.xml"));
            Assert.Contains("<prop name=\"f:1\">42</prop>", items);
            // The rule never sets f:6; its value is the city the server filled in for the keyword.
            Assert.Contains("<prop name=\"f:6\">Springfield</prop>", items);
        }

        /// <summary>
        /// A document in category 3, bound to case definition 7 whose sub-case field is Phase: the
        /// case is created for the phase the user may archive in, and refused for one denied to
        /// the user on the case definition.
        /// </summary>
        [Fact]
        public void CreatesCaseWithSubCaseFieldByCaseDefinitionPermission()
        {
            // items.xml is written before the export, so category 3 starts out bound to case
            // definition 7. That definition has subField 2 (Phase) and a deny:6 entry naming user
            // scan.
            var dir = NewDir();
            var server = NewDir("therefore");
            // Builds one field item of an owner (category3 or casedef7) from its number, type and
            // any extra props.
            string Field(string owner, int no, string name, string type, string props = "") =>
                $@"<item id=""{owner}f{no}"" parent=""{owner}"" kind=""field"" name=""{name}""><prop name=""fieldNo"">{no}</prop><prop name=""type"">{type}</prop>{props}</item>";
            File.WriteAllText(Path.Combine(server, "items.xml"), $@"<store next=""1000"">
  <item id=""0"" kind=""folder"" name=""Therefore""><prop name=""parent"">-1</prop></item>
  <item id=""1"" kind=""folder"" name=""Projects""><prop name=""parent"">0</prop></item>
  <item id=""3"" kind=""category"" name=""Project Documents""><prop name=""folder"">1</prop><prop name=""caseDef"">7</prop></item>
  {Field("category3", 1, "Case No", "IntField", @"<prop name=""foreign"">true</prop><prop name=""typeGroup"">CaseDefinitionTypeGroup</prop><prop name=""colName"">CaseNo</prop>")}
  {Field("category3", 2, "Project", "StringField", @"<prop name=""belongsTo"">1</prop><prop name=""foreignCol"">Project</prop>")}
  {Field("category3", 3, "Phase", "IntField", @"<prop name=""belongsTo"">1</prop><prop name=""foreignCol"">Phase</prop>")}
  <item id=""7"" kind=""casedef"" name=""Projects""><prop name=""folder"">1</prop><prop name=""subField"">2</prop><prop name=""deny:6"">scan</prop></item>
  {Field("casedef7", 1, "Project", "StringField", @"<prop name=""colName"">Project</prop>")}
  {Field("casedef7", 2, "Phase", "IntField", @"<prop name=""colName"">Phase</prop>")}
</store>");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            // Type 3@@7 names category 3 with case definition 7; rule fields 2 and 3 take the
            // Project and Phase values.
            var output = Export(dir, server, @"<rule path=""1"" type=""3@@7""><field label=""2"">fields['Project']</field><field label=""3"">fields['Phase']</field></rule>");

            output.SetField("Project", "Apollo");
            output.SetField("Phase", "5");
            Assert.True(output.AddObject("Document", "Doc1", page), output.GetLastError().Message);
            output.SetField("Phase", "6");
            // The same output is reused and only Phase changes; the object for phase 6 is refused.
            Assert.False(output.AddObject("Document", "Doc2", page));
            output.Release();
            var items = File.ReadAllText(Path.Combine(server, "items.xml"));
            // Exactly one case item exists, so the refused object left no case behind.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(items, @"kind=""case"""));
        }

        [Fact]
        public void InvalidObjectTypeIsRefused()
        {
            var dir = NewDir();
            var server = NewDir("therefore");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            // Invoices is a name rather than an id such as 1@, yet Initialize in Export still
            // passes.
            var output = Export(dir, server, @"<rule path=""1"" type=""Invoices""><field label=""1"">'42'</field></rule>");

            Assert.False(output.AddObject("Invoice", "Doc1", page));
            // The bad type surfaces only at AddObject, and its error code is InvalidConfiguration.
            Assert.Equal(ErrorCode.InvalidConfiguration, output.GetLastError().Code);
        }
    }
}
