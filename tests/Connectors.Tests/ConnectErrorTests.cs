/*
 * Builds a connector configuration and a server folder whose users.txt does not accept the
 * configured login, then loads the connector through the DrareNo output API. The test checks that
 * the failed export reports the connector's own error text. It is in the same collection as the
 * other tests that use the client settings, so those tests never run at the same time as this one.
 */
using System.IO;
using Xunit;
using static Connectors.Tests.Helpers;

namespace Connectors.Tests
{
    /// <summary>
    /// A connector whose Connect logs its own error and answers false (Therefore) keeps that
    /// error; the framework's "cannot connect" is only for connectors that say nothing.
    /// </summary>
    [Collection("Therefore client settings")]
    public class ConnectErrorTests
    {
        [Fact]
        public void ConnectorsOwnConnectErrorIsKept()
        {
            var dir = NewDir();
            var server = NewDir("therefore");
            // The login in the configuration below does not match this entry, so the connector's
            // Connect fails.
            File.WriteAllText(Path.Combine(server, "users.txt"), "scan:other\n");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            var config = Write(dir, "therefore.xml", $@"<config target=""DrareNo.Therefore.dll"">
  <connection name=""(Default)"" server=""{server}"" username=""scan"" password=""{Encrypted("secret")}"" tenant="""" />
  <ruleset name=""(Default)""><rule path=""1"" type=""1@"" /></ruleset>
</config>");
            var output = new DrareNo.Api.Output();
            output.SetParameter("baseDirectory", Folder);
            output.SetParameter("interactive", "true");
            Assert.True(output.Load("DrareNo.Therefore.dll"), output.GetLastError().Message);
            // Initialize still succeeds with the wrong login, so the failure first shows at
            // AddObject.
            Assert.True(output.Initialize(config, "", ""), output.GetLastError().Message);

            Assert.False(output.AddObject("Invoice", "Doc1", page));
            // The expected text is the connector's own wording, not the framework's "cannot
            // connect".
            Assert.Equal("Invalid credentials", output.GetLastError().Text);
        }
    }
}
