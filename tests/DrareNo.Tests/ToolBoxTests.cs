/*
 * Drives the Toolbox connector through the Output and Config APIs in four scenarios: a full export
 * with signals, a chained connector plus a shell command, a folder rejected because it exists, and
 * browsing. Each test writes a UTF-16 configuration into a new temporary folder and checks the
 * files that result there.
 */
using System.Diagnostics;
using System.IO;
using Xunit;
using static DrareNo.Tests.Helpers;

namespace DrareNo.Tests
{
    public class ToolBoxTests
    {
        /// <summary>
        /// The export job as the host runs it: signals around a batch and a document, fields,
        /// one page; a signal file is written from fragments, a folder per batch, the page copied.
        /// </summary>
        [Fact]
        public void ExportsBatchWithFieldsAndSignalsThroughOutputApi()
        {
            var dir = NewDir();
            var server = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "image");
            // Each signal attribute is a text fragment with {…} expressions that is appended to
            // signals.txt, and EndDocument has no fragment here. The folder rule names the batch
            // folder from Batch.Name. The file rule names the copy from the object name and the
            // page's extension.
            var config = WriteConfig(dir, "toolbox.xml", $@"<config target=""DrareNo.Toolbox.dll"">
  <connection name=""(default)"" server=""{server}"" language=""EN"" />
  <ruleset name=""(default)"" type="""">
    <rule type=""signal"" path=""'{server}'"" name=""'signals.txt'"" overwrite=""6"" StartBatch=""batch {{fields['Batch.Name']}};"" StartDocument=""doc {{fields['Invoice.Number']}};"" AddFile=""file {{filename}};"" EndBatch=""end"" />
    <rule type=""folder"" name=""fields['Batch.Name']"" overwrite=""1"" />
    <rule type=""file"" name=""name+extension"" overwrite=""0"" />
  </ruleset>
</config>");

            var output = Load("drareno.toolbox.dll");
            // Unlike EvvaTro and SAP, the Toolbox connector reports itself as registered.
            Assert.True(output.IsRegistered());
            // The third argument names a trace file in the temporary folder.
            Assert.True(output.Initialize(config, string.Empty, Path.Combine(dir, "trace.txt")), output.GetLastError().Message);
            output.SetField("Batch.Name", "B1");
            output.SetField("Batch.Type", "Batch");
            Assert.True(output.AddSignal("Batch", "StartBatch"));
            output.SetField("Invoice.Name", "Doc1");
            output.SetField("Document.Type", "Invoice");
            output.SetField("Invoice.Number", "42");
            Assert.True(output.AddSignal("Invoice", "StartDocument"));
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            // No EndDocument fragment is configured, so this signal adds nothing to signals.txt.
            output.AddSignal("Invoice", "EndDocument");
            Assert.True(output.AddSignal("Batch", "EndBatch"));
            output.Release();

            // The copy is named Doc1.tif, from the object name and the page's extension, not
            // page1.tif.
            Assert.Equal("image", File.ReadAllText(Path.Combine(server, "B1", "Doc1.tif")));
            // The fragments are joined with no separator of their own: "batch B1;" + "doc 42;" +
            // "file page1.tif;" + "end".
            Assert.Equal("batch B1;doc 42;file page1.tif;end", File.ReadAllText(Path.Combine(server, "signals.txt")));
        }

        /// <summary>
        /// A connector rule hands the object on to another configuration through DrareNo.Api; a
        /// command rule runs a script with an argument from the fields.
        /// </summary>
        [Fact]
        public void ChainsToAnotherConnectorAndRunsCommand()
        {
            var dir = NewDir();
            var second = Directory.CreateDirectory(Path.Combine(dir, "second")).FullName;
            var page = Path.Combine(dir, "page.tif");
            File.WriteAllText(page, "image");
            var script = Path.Combine(dir, "run.sh");
            // The script writes its first argument into command.txt. Chmod makes it executable,
            // and WaitForExit ensures that finishes before the export starts.
            File.WriteAllText(script, $"#!/bin/sh\necho \"$1\" > \"{dir}/command.txt\"\n");
            Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            // Here the ruleset sits inside the connection. Its single file rule names the copy
            // from Invoice.Number and the extension, which gives 77.tif.
            var chained = WriteConfig(dir, "second.xml", $@"<config target=""DrareNo.ToolBox.dll""><connection name=""c"" server=""{second}""><ruleset name=""r""><rule type=""file"" name=""fields['Invoice.Number'] + extension""/></ruleset></connection></config>");
            // Paths are quoted expressions, and the command attribute expands
            // {fields['Invoice.Number']} to 77. Synchronous is set so that the script is expected
            // to finish before AddObject returns, which lets command.txt be read right after.
            var config = WriteConfig(dir, "first.xml", $@"<config target=""DrareNo.Toolbox.dll""><connection name=""c"" server=""{dir}""><ruleset name=""r"">
  <rule type=""connector"" path=""'{chained}'""/>
  <rule type=""command"" path=""'{dir}'"" name=""'run.sh'"" command=""{{fields['Invoice.Number']}}"" synchronous=""true""/>
</ruleset></connection></config>");

            var output = Load("DrareNo.Toolbox.dll");
            Assert.True(output.Initialize(config, "", ""), output.GetLastError().Message);
            output.SetField("Invoice.Number", "77");
            Assert.True(output.AddObject("Invoice", "Doc", page), output.GetLastError().Message);

            Assert.True(File.Exists(Path.Combine(second, "77.tif")));
            Assert.Equal("77", File.ReadAllText(Path.Combine(dir, "command.txt")).Trim());
        }

        [Fact]
        public void ExistingFolderIsRejected()
        {
            var dir = NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "B1"));
            // Overwrite is given here as the word Reject, where the other tests use numbers.
            var config = WriteConfig(dir, "c.xml", $@"<config target=""DrareNo.Toolbox.dll""><connection name=""c"" server=""{dir}""><ruleset name=""r""><rule type=""folder"" name=""'B1'"" overwrite=""Reject""/></ruleset></connection></config>");

            var output = Load("DrareNo.Toolbox.dll");
            Assert.True(output.Initialize(config, "", ""));
            // The config file itself serves as the page. The object fails because B1 already
            // exists.
            Assert.False(output.AddObject("Document", "Doc", Path.Combine(dir, "c.xml")));
            // A rejected folder yields OBJECT_EXISTS at Error level.
            Assert.Equal(ErrorCode.OBJECT_EXISTS, output.GetLastError().Code);
            Assert.Equal(ErrorLevel.Error, output.GetLastError().Level);
        }

        [Fact]
        public void BrowsesFoldersAndMissingServerFails()
        {
            var dir = NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "Invoices"));
            var config = Browse("DrareNo.Toolbox.dll");
            config.SetParameter("server", dir);
            Assert.True(config.Connect());
            Assert.Contains(config.GetNodes(""), n => n.Name == "Invoices" && n.Type == "folder");
            Assert.Equal(new[] { "folder", "file", "signal" }, System.Array.ConvertAll(config.GetObjectTypes("0"), t => t.Id));

            config.SetParameter("server", Path.Combine(dir, "missing"));
            Assert.False(config.Connect());
            // Connect checks the server again after the parameter change, so the earlier
            // successful connection does not carry over.
            Assert.Equal(ErrorCode.InvalidUrl, config.GetLastError().Code);
        }
    }
}
