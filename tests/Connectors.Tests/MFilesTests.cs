/*
 * Exports through the MFiles connector to a server that is a temporary directory. It checks the
 * result by browsing and by reading the vault's items.xml. Vault logs in with authmode 2 and
 * returns the id of the only vault, which Config places in the connection alongside a single rule.
 * The tests cover properties and value lists, a second export of the same name becoming a new
 * version, and refusal of an unknown class.
 */
using System.IO;
using System.Linq;
using DrareNo;
using Xunit;
using static Connectors.Tests.Helpers;

namespace Connectors.Tests
{
    public class MFilesTests
    {
        private static string Vault(string server)
        {
            // No database is set yet, and browsing must find exactly one vault.
            var browse = Browse("DrareNo.MFiles.dll", "server", server, "authmode", "2", "username", "scan", "password", "secret");
            Assert.True(browse.Connect(), browse.GetLastError().Message);
            return browse.GetDatabases().Single().Id;
        }

        private static string Config(string server, string vault, string rule) => $@"<config target=""DrareNo.MFiles.dll"">
  <connection server=""{server}"" protocol=""ncacn_ip_tcp"" port=""2266"" authmode=""2"" username=""scan"" password=""{Encrypted("secret")}"" database=""{vault}"" />
  <ruleset>{rule}</ruleset>
</config>";

        /// <summary>
        /// An invoice document with text, number, lookups (an existing customer, a new keyword
        /// pair) and its page; the keywords it added are then listed by browsing the value list.
        /// </summary>
        [Fact]
        public void ExportsInvoiceWithPropertiesAndBrowsesValueLists()
        {
            var dir = NewDir();
            var server = NewDir("mfiles");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            var vault = Vault(server);
            // Labels are property ids, and 0 receives the title expression. The comma-separated
            // 'scan,paid' is expected back below as two entries of value list 121.
            var config = Write(dir, "mfiles.xml", Config(server, vault, @"<rule type=""0"" class=""1"">
      <field label=""0"">'Invoice ' + fields['Invoice.Number']</field>
      <field label=""1001"">fields['Invoice.Number']</field>
      <field label=""1003"">'99.5'</field>
      <field label=""1005"">'Invoice'</field>
      <field label=""1006"">'scan,paid'</field>
      <field label=""1007"">'Acme'</field>
    </rule>"));

            var output = Output("DrareNo.MFiles.dll", config);
            output.SetField("Invoice.Number", "42");
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();

            var browse = Browse("DrareNo.MFiles.dll", "server", server, "authmode", "2", "username", "scan", "password", "secret", "database", vault);
            Assert.True(browse.Connect(), browse.GetLastError().Message);
            // Array equality also checks order, so the entries must come back as scan then paid,
            // in the order the rule wrote them.
            Assert.Equal(new[] { "scan", "paid" }, browse.GetList("121"));
            Assert.Contains(browse.GetObjectClasses("0"), c => c.Id == "1" && c.Name == "Invoice");
            Assert.Contains(browse.GetIndexFields("1"), f => f.Id == "1001" && f.Type == "Integer" && f.Required);
            // Properties are stored as prop elements named p: plus the property id, so the raw
            // file must show the invoice number 42.
            Assert.Contains("<prop name=\"p:1001\">42</prop>", File.ReadAllText(Path.Combine(server, "Sample Vault", "items.xml")));
        }

        /// <summary>
        /// With overwrite "4" a second export of the same name makes a new version of the object
        /// (checked out, properties and file replaced, checked in) instead of a second object.
        /// </summary>
        [Fact]
        public void OverwriteVersionsTheExistingObject()
        {
            var dir = NewDir();
            var server = NewDir("mfiles");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "first");
            // Both exports below use the name Doc1 and the title Contract, so the second one meets
            // the object made by the first.
            var config = Write(dir, "mfiles.xml", Config(server, Vault(server), @"<rule type=""0"" class=""0"" overwrite=""4"">
      <field label=""0"">'Contract'</field>
    </rule>"));

            var output = Output("DrareNo.MFiles.dll", config);
            Assert.True(output.AddObject("Contract", "Doc1", page), output.GetLastError().Message);
            // The page is rewritten between the exports, so the stored content shows which file
            // the object kept.
            File.WriteAllText(page, "second");
            Assert.True(output.AddObject("Contract", "Doc1", page), output.GetLastError().Message);
            output.Release();

            // Objects are the items of kind object whose p:0 property is Contract. Exactly one may
            // exist, and it must be at version 2.
            var items = System.Xml.Linq.XDocument.Load(Path.Combine(server, "Sample Vault", "items.xml")).Root.Elements("item")
                .Where(i => (string)i.Attribute("kind") == "object" && i.Elements("prop").Any(p => (string)p.Attribute("name") == "p:0" && p.Value == "Contract")).ToList();
            Assert.Equal("2", (string)items.Single().Attribute("version"));
            // The file element's text holds the stored content name before the first '|'. That
            // file under content must contain the second text.
            var stored = items.Single().Element("file").Value.Split('|')[0];
            Assert.Equal("second", File.ReadAllText(Path.Combine(server, "Sample Vault", "content", stored)));
        }

        [Fact]
        public void UnknownObjectClassIsRefused()
        {
            var dir = NewDir();
            var server = NewDir("mfiles");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            // Class 99 is a class id the fresh vault is expected not to have.
            var config = Write(dir, "mfiles.xml", Config(server, Vault(server), @"<rule type=""0"" class=""99""><field label=""0"">'x'</field></rule>"));

            var output = Output("DrareNo.MFiles.dll", config);
            Assert.False(output.AddObject("Invoice", "Doc1", page));
            Assert.Equal(ErrorCode.USER_UNKNOWN_OBJECT, output.GetLastError().Code);
        }
    }
}
