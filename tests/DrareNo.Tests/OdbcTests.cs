/*
 * Runs the ODBC connector against a PostgreSQL test data source. Browsing lists the data sources;
 * an export inserts a row and then updates it through a script rule; an unknown data source is
 * reported at export time. The row is read back directly with System.Data.Odbc to check each
 * column.
 */
using System;
using System.Data.Odbc;
using System.IO;
using Xunit;
using static DrareNo.Tests.Helpers;

namespace DrareNo.Tests
{
    /// <summary>
    /// Against the system DSN "DrareNoTest" (PostgreSQL through unixODBC) that
    /// .ci/services/odbc.sh sets up. Mono's System.Data.Odbc lacks the metadata that GetSchema
    /// reads, so listing tables and columns, and the insert that maps fields onto columns, fail
    /// under Mono; the raw insert and the script rule do not use it.
    /// </summary>
    public class OdbcTests
    {
        /// <summary>
        /// This connection string is expected both as the database parameter and as the Id of the
        /// listed data source.
        /// </summary>
        const string Dsn = "Dsn=DrareNoTest";

        /// <summary>
        /// The raw rule maps three fields onto invoices columns, with document taking the page
        /// file. The script rule binds its fields to the two ? placeholders in the order listed,
        /// amount then number. The password is stored through Tools.Encrypt, while the browse test
        /// sets it in plain text.
        /// </summary>
        static string Config(string dir, string database) => WriteConfig(dir, "odbc.xml", $@"<config target=""DrareNo.ODBC.dll"">
  <connection name=""(default)"" database=""{database}"" username=""drareno"" password=""{Tools.Encrypt("drareno")}"" />
  <ruleset name=""(default)"" type="""">
    <rule type=""invoices"" class=""raw"">
      <field label=""number""><![CDATA[fields[""Invoice.Number""]]]></field>
      <field label=""customer""><![CDATA[fields[""Invoice.Customer""]]]></field>
      <field label=""document""><![CDATA[file]]></field>
    </rule>
    <rule type=""invoices"" class=""script"" command=""UPDATE invoices SET amount = ? WHERE number = ?"">
      <field label=""amount""><![CDATA[fields[""Invoice.Amount""]]]></field>
      <field label=""number""><![CDATA[fields[""Invoice.Number""]]]></field>
    </rule>
  </ruleset>
</config>");

        [Fact]
        public void ListsDataSourcesAndConnects()
        {
            var config = Browse("DrareNo.ODBC.dll");
            config.SetParameter("username", "drareno");
            config.SetParameter("password", "drareno");
            config.SetParameter("database", Dsn);
            Assert.True(config.Connect(), config.GetLastError().Message);
            // The listing pairs the DSN name with the full "Dsn=" string as its Id.
            Assert.Contains(config.GetDatabases(), d => d.Name == "DrareNoTest" && d.Id == Dsn);
            config.Disconnect();
        }

        [Fact]
        public void InsertsRowThenRunsScript()
        {
            var dir = NewDir();
            var page = Path.Combine(dir, "page.tif");
            File.WriteAllBytes(page, new byte[] { 1, 2, 3 });
            // Twelve hex characters of a new GUID give each run its own invoice number in the
            // shared table.
            var number = Guid.NewGuid().ToString("N").Substring(0, 12);

            var output = Load("drareno.odbc.dll");
            Assert.True(output.Initialize(Config(dir, Dsn), "", ""), output.GetLastError().Message);
            output.SetField("Invoice.Number", number);
            output.SetField("Invoice.Customer", "ACME");
            output.SetField("Invoice.Amount", "12.50");
            Assert.True(output.AddObject("Invoice", "Doc", page), output.GetLastError().Message);
            output.Release();

            using (var cnn = new OdbcConnection($"{Dsn};Uid=drareno;Pwd=drareno"))
            {
                cnn.Open();
                var cmd = new OdbcCommand("SELECT customer, document, amount FROM invoices WHERE number = ?", cnn);
                cmd.Parameters.AddWithValue("?", number);
                using (var reader = cmd.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("ACME", reader.GetString(0));
                    // The document column holds the page file's three bytes, not its path.
                    Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])reader[1]);
                    // Amount is set only by the script's UPDATE, so this shows the script rule ran
                    // after the insert.
                    Assert.Equal("12.50", reader.GetString(2));
                }
            }
        }

        [Fact]
        public void UnknownDataSourceIsReported()
        {
            var dir = NewDir();
            var output = Load("DrareNo.ODBC.dll");
            // Initialize succeeds with an unknown DSN. The failure appears only when AddObject
            // reaches the database.
            Assert.True(output.Initialize(Config(dir, "Dsn=NoSuchSource"), "", ""));
            output.SetField("Invoice.Number", "1");
            // The configuration file itself serves as an existing file to export.
            Assert.False(output.AddObject("Invoice", "Doc", Path.Combine(dir, "odbc.xml")));
            Assert.Equal(ErrorCode.WRONG_PARAMETER, output.GetLastError().Code);
            Assert.Equal("Invalid database", output.GetLastError().Text);
        }
    }
}
