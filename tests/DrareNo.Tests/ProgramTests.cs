/*
 * Starts DrareNo.exe under mono with a configuration, an input XML, a target and an error file
 * path. Each run is judged by its exit code and by the text of the error file.
 */
using System.Diagnostics;
using System.IO;
using Xunit;
using static DrareNo.Tests.Helpers;

namespace DrareNo.Tests
{
    /// <summary>
    /// DrareNo.exe run as the host runs it in External mode.
    /// </summary>
    public class ProgramTests
    {
        static int Run(string arguments)
        {
            // The executable is taken from the test assembly's folder. Its path is quoted, as are
            // the paths inside the arguments.
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(Folder, "DrareNo.exe")}\" {arguments}")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(info))
            {
                // Both redirected streams are drained before WaitForExit, so the child process is
                // not left writing output that nobody reads.
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void SendsInputFileThroughConnector()
        {
            var dir = NewDir();
            var server = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            var page = Path.Combine(dir, "scan.tif");
            File.WriteAllText(page, "image");
            // The file rule names the copy from the Invoice.Number field, an underscore, the
            // object name and the page's extension. Overwrite 0 makes an existing file a refusal.
            var config = WriteConfig(dir, "cfg.xml", $@"<config target=""DrareNo.Toolbox.dll"">
  <connection name=""(default)"" server=""{server}"" />
  <ruleset name=""(default)"" type=""""><rule type=""file"" name=""fields['Invoice.Number'] + '_' + name + extension"" overwrite=""0"" /></ruleset>
</config>");
            // The input as the host's WriteInput writes it.
            var input = Path.Combine(dir, "input.xml");
            // Fields come as label and CDATA pairs, and each object lists its page paths in file
            // elements.
            File.WriteAllText(input, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<input>
  <field label=""Document.Name""><![CDATA[Doc1]]></field>
  <field label=""Document.Type""><![CDATA[Invoice]]></field>
  <field label=""Invoice.Number""><![CDATA[42]]></field>
  <field label=""Number""><![CDATA[42]]></field>
  <object type=""Document"" name=""Doc1"">
    <file><![CDATA[{page}]]></file>
  </object>
</input>");
            var error = Path.Combine(dir, "error.txt");

            Assert.Equal(0, Run($"\"{config}\" \"/execute:{input}\" /target:drareno.toolbox.dll \"/error:{error}\""));
            // Invoice.Number 42, object Doc1 and scan.tif give 42_Doc1.tif, which holds the page's
            // text.
            Assert.Equal("image", File.ReadAllText(Path.Combine(server, "42_Doc1.tif")));

            // The same object again: the rule rejects the existing file, the error file says why.
            Assert.Equal(1, Run($"\"{config}\" \"/execute:{input}\" /target:drareno.toolbox.dll \"/error:{error}\""));
            Assert.Contains("File already exists", File.ReadAllText(error));
        }

        [Fact]
        public void UnknownTargetFails()
        {
            var dir = NewDir();
            var config = WriteConfig(dir, "cfg.xml", @"<config target=""DrareNo.Nothing.dll""><connection name=""c""/></config>");
            var input = Path.Combine(dir, "input.xml");
            File.WriteAllText(input, "<input/>");
            var error = Path.Combine(dir, "error.txt");
            // A target with no matching assembly ends with exit code 1 and a "not found" message
            // in the error file.
            Assert.Equal(1, Run($"\"{config}\" \"/execute:{input}\" /target:DrareNo.Nothing.dll \"/error:{error}\""));
            Assert.Contains("not found", File.ReadAllText(error));
        }
    }
}
