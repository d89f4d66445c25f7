/*
 * Loads the EvvaTro and SAP connectors through Helpers, as an Output for export and as a Config
 * for browsing. The export tests write a UTF-16 configuration, call Initialize and expect
 * NoAccess. The browse tests set parameters, call Connect, and read the error code or the object
 * types.
 */
using System.IO;
using Xunit;
using static DrareNo.Tests.Helpers;

namespace DrareNo.Tests
{
    /// <summary>
    /// EvvaTro and SAP sell their export with a software key, which no test has: their export
    /// runs up to the refusal; browsing needs no key.
    /// </summary>
    public class EvvaTroSapTests
    {
        [Fact]
        public void EvvaTroExportIsRefusedWithoutKey()
        {
            var dir = NewDir();
            var config = WriteConfig(dir, "evvatro.xml", $@"<config target=""DrareNo.EvvaTro.dll""><connection name=""(default)"" server=""{dir}""/><ruleset name=""(default)""><rule/></ruleset></config>");
            // The target is given in lower case while the configuration names it in mixed case,
            // and Load is expected to succeed.
            var output = Load("drareno.evvatro.dll");
            Assert.False(output.IsRegistered());
            // The connection and ruleset are valid, so the refusal comes only from the missing
            // key.
            Assert.False(output.Initialize(config, "", ""));
            Assert.Equal(ErrorCode.NoAccess, output.GetLastError().Code);
            Assert.Equal("Not registered", output.GetLastError().Text);
        }

        [Fact]
        public void EvvaTroConnectsToExistingHotFolderOnly()
        {
            var dir = NewDir();
            var config = Browse("DrareNo.EvvaTro.dll");
            Assert.True(config.SetParameter("server", dir));
            Assert.True(config.Connect());

            // A missing folder is refused; with none accepted yet, connecting fails.
            config = Browse("DrareNo.EvvaTro.dll");
            Assert.False(config.SetParameter("server", Path.Combine(dir, "missing")));
            Assert.False(config.Connect());
            // The refused folder is reported as INVALID_OBJECT, whereas the Toolbox connector
            // reports a missing server as InvalidUrl.
            Assert.Equal(ErrorCode.INVALID_OBJECT, config.GetLastError().Code);
        }

        [Fact]
        public void SapEmulationConnectsAndOffersDocumentType()
        {
            var config = Browse("DrareNo.SAP.dll");
            // Emulation lets Connect succeed without a reachable SAP system. The return value of
            // SetParameter is not checked here.
            config.SetParameter("emulation", "true");
            Assert.True(config.Connect(), config.GetLastError().Message);
            // Under emulation, the root "0" offers exactly one object type, Document.
            var types = config.GetObjectTypes("0");
            Assert.Equal("Document", Assert.Single(types).Id);
        }

        [Fact]
        public void SapDestinationFromServerUri()
        {
            var config = Browse("DrareNo.SAP.dll");
            config.SetParameter("username", "scanner");
            config.SetParameter("password", "secret");
            // The URI carries client and language settings before @, a path after it, and NAME and
            // Mode in the query. With a user name and password set, Connect accepts it.
            config.SetParameter("server", "sap://CLIENT=100;LANG=EN@A/127.0.0.1/00?NAME=DEV&Mode=DDI");
            Assert.True(config.Connect(), config.GetLastError().Message);

            // Without NAME the URI is refused.
            config.SetParameter("server", "sap://CLIENT=100@A/127.0.0.1/00");
            Assert.False(config.Connect());
            Assert.Equal(ErrorCode.InvalidConfiguration, config.GetLastError().Code);
        }

        [Fact]
        public void SapExportIsRefusedWithoutKey()
        {
            var dir = NewDir();
            // Even with emulation and a Document rule, Initialize still stops at the key check.
            var config = WriteConfig(dir, "sap.xml", @"<config target=""DrareNo.SAP.dll""><connection name=""(default)"" emulation=""true""/><ruleset name=""(default)""><rule type=""Document""/></ruleset></config>");
            var output = Load("DrareNo.SAP.dll");
            Assert.False(output.Initialize(config, "", ""));
            Assert.Equal(ErrorCode.NoAccess, output.GetLastError().Code);
        }
    }
}
