/*
 * Exports two objects through the ODBC connector's file-system rules and checks where the page
 * lands on disk.
 */
using System.IO;
using Xunit;
using static DrareNo.Tests.Helpers;

namespace DrareNo.Tests
{
    public class OdbcFolderTests
    {
        /// <summary>
        /// Folder rules start again at the server folder for each object: B1/D1, then B1/D2.
        /// </summary>
        [Fact]
        public void EachObjectStartsAtTheServerFolder()
        {
            var dir = NewDir();
            var server = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            var page = Path.Combine(dir, "page.tif");
            File.WriteAllText(page, "image");
            // The rules nest a folder named from the Batch.Name field, then a folder named from
            // the object name, then the page under its own file name.
            var config = WriteConfig(dir, "odbc.xml", $@"<config target=""DrareNo.ODBC.dll""><connection name=""(default)"" server=""{server}"" />
  <ruleset name=""(default)"" type=""""><rule type=""fs:folder"" name=""fields['Batch.Name']"" /><rule type=""fs:folder"" name=""name"" /><rule type=""fs:file"" name=""filename"" /></ruleset></config>");

            var output = Load("DrareNo.ODBC.dll");
            Assert.True(output.Initialize(config, "", ""), output.GetLastError().Message);
            output.SetField("Batch.Name", "B1");
            Assert.True(output.AddObject("Invoice", "D1", page), output.GetLastError().Message);
            Assert.True(output.AddObject("Invoice", "D2", page), output.GetLastError().Message);
            output.Release();

            Assert.True(File.Exists(Path.Combine(server, "B1", "D1", "page.tif")));
            // D2 sits beside D1 under B1, not inside D1. This shows the folder chain is rebuilt
            // from the server folder for the second object.
            Assert.True(File.Exists(Path.Combine(server, "B1", "D2", "page.tif")));
        }
    }
}
