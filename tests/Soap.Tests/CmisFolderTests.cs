/*
 * Exports two documents through the CMIS connector into an in-process CmisServer and checks their
 * repository paths.
 */
using System.Linq;
using SoapServers;
using Xunit;
using static Soap.Tests.Helpers;

namespace Soap.Tests
{
    public class CmisFolderTests
    {
        /// <summary>
        /// Two objects of one run: each starts again at the root, so both land in the one batch
        /// folder the folder rule finds or creates.
        /// </summary>
        [Fact]
        public void SecondObjectLandsInTheSameBatchFolder()
        {
            using (var server = new CmisServer())
            {
                server.AddUser("scanner", "secret");
                var repository = server.AddRepository("main", "Main repository");
                var dir = NewDir();
                // The folder rule takes its name from the Batch.Name field with overwrite="1". The
                // document rule uses name plus extension, so the name Doc1 with one.txt becomes
                // Doc1.txt.
                var config = WriteConfig(dir, $@"<config target=""drareno.CMIS.dll""><connection name=""(default)"" server=""{server.BaseUrl}cmis"" username=""scanner"" password=""secret"" encoding=""Text"" database=""main""/>
<ruleset name=""(default)"">
  <rule type=""cmis:folder"" class=""cmis:folder"" overwrite=""1""><field label=""cmis:name""><![CDATA[fields[""Batch.Name""]]]></field></rule>
  <rule type=""cmis:document"" class=""cmis:document""><field label=""cmis:name""><![CDATA[name + extension]]></field></rule>
</ruleset></config>");
                var output = Output("DrareNo.CMIS.dll");
                Assert.True(output.Initialize(config, "", ""), output.GetLastError().Message);
                // Batch.Name is set once, before both AddObject calls, and both objects use it.
                output.SetField("Batch.Name", "B1");
                Assert.True(output.AddObject("Invoice", "Doc1", WriteFile(dir, "one.txt", "1")), output.GetLastError().Message);
                Assert.True(output.AddObject("Invoice", "Doc2", WriteFile(dir, "two.txt", "2")), output.GetLastError().Message);
                // Release comes before the repository is inspected, and the lookups expect both
                // documents directly under /B1.
                output.Release();

                Assert.NotNull(repository.Find("/B1/Doc1.txt"));
                Assert.NotNull(repository.Find("/B1/Doc2.txt"));
            }
        }
    }
}
