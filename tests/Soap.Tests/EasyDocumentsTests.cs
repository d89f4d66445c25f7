/*
 * Tests the DrareNo.EasyDocuments.dll connector against an in-process DocumentsServer. It lists a
 * database's file types and their fields, checks that a wrong password leaves the type list empty,
 * and checks that export is refused without a registration before any file reaches the server.
 */
using System.Linq;
using DrareNo;
using SoapServers;
using Xunit;
using static Soap.Tests.Helpers;

namespace Soap.Tests
{
    public class EasyDocumentsTests
    {
        [Fact]
        public void BrowsesFileTypesAndFields()
        {
            using (var server = new DocumentsServer())
            {
                // The first argument is the database, and it matches the "demo" that the config
                // passes as its database parameter; user name and password follow.
                server.AddUser("demo", "scanner", "secret");
                // Each field spec starts id:name, as the assertions below show with id "number"
                // and name "Date".
                server.AddFileType("Invoice", "number:Number:string", "date:Date:date");
                server.AddFileType("Letter", "subject:Subject:string");
                var config = Browse("DrareNo.EasyDocuments.dll");
                config.SetParameter("server", server.BaseUrl);
                config.SetParameter("database", "demo");
                config.SetParameter("username", "scanner");
                config.SetParameter("password", "secret");
                Assert.True(config.Connect(), config.GetLastError().Message);
                // Invoice then Letter is both the order the types were added and alphabetical
                // order, so this assertion does not tell the two apart.
                Assert.Equal(new[] { "Invoice", "Letter" }, config.GetObjectTypes("0").Select(t => t.Id));
                var fields = config.GetIndexFields("Invoice");
                Assert.Equal(new[] { "number", "date" }, fields.Select(f => f.Id));
                Assert.Equal("Date", fields[1].Name);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (var server = new DocumentsServer())
            {
                server.AddUser("demo", "scanner", "secret");
                var config = Browse("DrareNo.EasyDocuments.dll");
                config.SetParameter("server", server.BaseUrl);
                config.SetParameter("database", "demo");
                config.SetParameter("username", "scanner");
                config.SetParameter("password", "wrong");
                Assert.False(config.Connect());
                // After a failed Connect, GetObjectTypes returns an empty collection rather than
                // throwing.
                Assert.Empty(config.GetObjectTypes("0"));
            }
        }

        [Fact]
        public void ExportIsRefusedWithoutKey()
        {
            using (var server = new DocumentsServer())
            {
                var dir = NewDir();
                var config = WriteConfig(dir, $@"<config target=""DrareNo.EasyDocuments.dll""><connection name=""(default)"" server=""{server.BaseUrl}"" database=""demo"" username=""scanner"" password=""secret""/><ruleset name=""(default)""><rule type=""Invoice""><field label=""number""><![CDATA[fields[""Invoice.Number""]]]></field></rule></ruleset></config>");
                var output = Output("DrareNo.EasyDocuments.dll");
                // IsRegistered is false here, and Initialize then fails with NoAccess while the
                // server's Files stays empty.
                Assert.False(output.IsRegistered());
                Assert.False(output.Initialize(config, "", ""));
                Assert.Equal(ErrorCode.NoAccess, output.GetLastError().Code);
                Assert.Empty(server.Files);
            }
        }
    }
}
