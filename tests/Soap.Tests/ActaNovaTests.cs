/*
 * Runs the DrareNo.Actanova.dll connector against an in-process ScanProcessServer. The tests cover
 * browsing a user's groups after login, refusing a wrong password with AccessDenied, and refusing
 * export with NoAccess before anything reaches the server.
 */
using System.Linq;
using DrareNo;
using SoapServers;
using Xunit;
using static Soap.Tests.Helpers;

namespace Soap.Tests
{
    public class ActaNovaTests
    {
        [Fact]
        public void BrowsesTheUsersGroups()
        {
            using (var server = new ScanProcessServer())
            {
                // The two extra arguments give the user the groups whose ids GetObjectTypes
                // returns below.
                server.AddUser("scanner", "secret", "post:Post office", "finance:Finance");
                var config = Browse("DrareNo.Actanova.dll");
                config.SetParameter("server", server.BaseUrl + "ScanProcessService2.asmx");
                config.SetParameter("username", "scanner");
                config.SetParameter("password", "secret");
                Assert.True(config.Connect(), config.GetLastError().Message);
                // The connector returns finance, an empty id, then post; any change in ordering or
                // in that extra entry breaks this assertion.
                Assert.Equal(new[] { "finance", "", "post" }, config.GetObjectTypes("0").Select(t => t.Id));
                // The test never sets up class lists, so the class at index 1 comes from the
                // server's own data.
                Assert.Equal("Burgeranliegen", config.GetObjectClasses("finance")[1].Id);
            }
        }

        [Fact]
        public void UnknownUserIsRefused()
        {
            using (var server = new ScanProcessServer())
            {
                server.AddUser("scanner", "secret");
                var config = Browse("DrareNo.Actanova.dll");
                // Here server is the bare BaseUrl, not the .asmx path the first test uses, and the
                // refusal still reports AccessDenied.
                config.SetParameter("server", server.BaseUrl);
                config.SetParameter("username", "scanner");
                config.SetParameter("password", "wrong");
                Assert.False(config.Connect());
                Assert.Equal(ErrorCode.AccessDenied, config.GetLastError().Code);
            }
        }

        [Fact]
        public void ExportIsRefusedWithoutKey()
        {
            using (var server = new ScanProcessServer())
            {
                var dir = NewDir();
                // The user is never added to this server, yet the error is NoAccess and Incomings
                // stays empty, so Initialize stops before anything is created.
                var config = WriteConfig(dir, $@"<config target=""DrareNo.Actanova.dll""><connection name=""(default)"" server=""{server.BaseUrl}"" authMode=""1"" username=""scanner"" password=""secret""/><ruleset name=""(default)""><rule type=""post"" class=""Incoming""><field label=""Subject""><![CDATA[fields[""Invoice.Number""]]]></field></rule></ruleset></config>");
                var output = Output("DrareNo.Actanova.dll");
                Assert.False(output.Initialize(config, "", ""));
                Assert.Equal(ErrorCode.NoAccess, output.GetLastError().Code);
                Assert.Empty(server.Incomings);
            }
        }
    }
}
