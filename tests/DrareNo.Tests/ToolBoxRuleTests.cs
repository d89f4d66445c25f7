/*
 * Runs the Toolbox connector through the DrareNo output API, and once through DrareNo.exe under
 * mono, with rules that Config writes into a UTF-16 configuration. Each test adds objects whose
 * pages come from Page. It then checks files in the test folder: what a shell script recorded,
 * which output files were replaced, or the error a failed chained configuration left. Scripts get
 * chmod +x before any rule runs them.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using static DrareNo.Tests.Helpers;

namespace DrareNo.Tests
{
    /// <summary>
    /// ToolBox rules: commands without synchronous="true" and their arguments, the file overwrite modes, and a
    /// chained connector that fails.
    /// </summary>
    public class ToolBoxRuleTests
    {
        /// <summary>
        /// Each call writes a file with a new random name, so one test can hold several
        /// configurations, as the chained test does.
        /// </summary>
        static string Config(string dir, string server, string rules) =>
            WriteConfig(dir, Path.GetRandomFileName() + ".xml", $@"<config target=""DrareNo.Toolbox.dll""><connection name=""c"" server=""{server}""><ruleset name=""r"">{rules}</ruleset></connection></config>");

        static string Page(string dir, string name, string text)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Six objects through DrareNo.exe, each running a command that takes a second: all six
        /// have run when the program has exited.
        /// </summary>
        [Fact]
        public void CommandsRunBeforeDrareNoExeExits()
        {
            var dir = NewDir();
            var script = Path.Combine(dir, "run.sh");
            // Each run sleeps a second and then appends $1 to runs.txt, so six lines mean six
            // finished runs.
            File.WriteAllText(script, $"#!/bin/sh\nsleep 1\necho \"$1\" >> \"{dir}/runs.txt\"\n");
            Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            // The doubled braces leave {name} in the XML, so the command gets the object's name.
            // The rule has no synchronous attribute.
            var config = Config(dir, dir, $@"<rule type=""command"" path=""'{dir}'"" name=""'run.sh'"" command=""{{name}}""/>");
            var input = Path.Combine(dir, "input.xml");
            // Six objects, D1 to D6, each with the script itself as its file.
            File.WriteAllText(input, "<input>" + string.Concat(Enumerable.Range(1, 6).Select(i => $"<object type=\"Document\" name=\"D{i}\"><file>{script}</file></object>")) + "</input>");

            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(Folder, "DrareNo.exe")}\" \"{config}\" \"/execute:{input}\" /target:DrareNo.Toolbox.dll") { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                // Exit code 0 together with six lines in runs.txt shows that the program waited
                // for every command before it exited.
                Assert.Equal(0, process.ExitCode);
            }
            Assert.Equal(6, File.ReadAllLines(Path.Combine(dir, "runs.txt")).Length);
        }

        /// <summary>
        /// A command rule with several parameters: each reaches the program as one argument,
        /// field values with spaces, quotes and ampersands as they are.
        /// </summary>
        [Fact]
        public void CommandGetsEachParameterAsOneArgument()
        {
            var dir = NewDir();
            var script = Path.Combine(dir, "run.sh");
            // printf writes each argument followed by "|", which marks where one argument ends and
            // the next begins.
            File.WriteAllText(script, $"#!/bin/sh\nprintf '%s|' \"$@\" > \"{dir}/args.txt\"\n");
            Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            var output = Load("DrareNo.Toolbox.dll");
            // &quot; puts literal quotes around the customer value; synchronous="true" means the
            // script has finished when AddObject returns.
            Assert.True(output.Initialize(Config(dir, dir, $@"<rule type=""command"" path=""'{dir}'"" name=""'run.sh'"" command=""-n {{fields['Invoice.Number']}} &quot;{{fields['Invoice.Customer']}}&quot; {{fields['Invoice.Note']}}"" synchronous=""true""/>"), "", ""), output.GetLastError().Message);
            output.SetField("Invoice.Number", "42");
            output.SetField("Invoice.Customer", "O'Brien & Sons");
            output.SetField("Invoice.Note", "paid in full");
            Assert.True(output.AddObject("Document", "D", Page(dir, "p1.tif", "one")), output.GetLastError().Message);
            // The expected text is -n, then 42, then the customer value without the quotes, then
            // the note with its spaces kept, each followed by "|".
            Assert.Equal("-n|42|O'Brien & Sons|paid in full|", File.ReadAllText(Path.Combine(dir, "args.txt")));
        }

        [Fact]
        public void FileOverwriteModesAreListedApart()
        {
            // Lists the modes a file rule accepts, separated by semicolons.
            Assert.Equal("0;1;2;6", Browse("DrareNo.Toolbox.dll").GetParameter("overwrite.file"));
        }

        /// <summary>
        /// Update (6) replaces an existing file; Ignore (1) skips it and still copies the object's
        /// other files.
        /// </summary>
        [Fact]
        public void UpdateReplacesAndIgnoreSkipsOnlyTheExistingFile()
        {
            var dir = NewDir();
            var server = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            // An older p1.tif already sits in the output folder, so modes 1 and 6 treat it
            // differently.
            File.WriteAllText(Path.Combine(server, "p1.tif"), "old");
            var p1 = Page(dir, "p1.tif", "new");
            var p2 = Page(dir, "p2.tif", "two");

            var output = Load("DrareNo.Toolbox.dll");
            Assert.True(output.Initialize(Config(dir, server, @"<rule type=""file"" name=""filename"" overwrite=""1""/>"), "", ""));
            Assert.True(output.AddObject("Document", "D", new[] { p1, p2 }), output.GetLastError().Message);
            // With mode 1, p1.tif keeps "old" and p2.tif is still written.
            Assert.Equal("old", File.ReadAllText(Path.Combine(server, "p1.tif")));
            Assert.Equal("two", File.ReadAllText(Path.Combine(server, "p2.tif")));

            // A new output is loaded for the second configuration; with mode 6, p1.tif now reads
            // "new".
            output = Load("DrareNo.Toolbox.dll");
            Assert.True(output.Initialize(Config(dir, server, @"<rule type=""file"" name=""filename"" overwrite=""6""/>"), "", ""));
            Assert.True(output.AddObject("Document", "D", p1), output.GetLastError().Message);
            Assert.Equal("new", File.ReadAllText(Path.Combine(server, "p1.tif")));
        }

        /// <summary>
        /// A chained configuration whose folder is missing fails the object, with its own error,
        /// even when a later rule succeeds.
        /// </summary>
        [Fact]
        public void FailingChainedConnectorFailsTheObject()
        {
            var dir = NewDir();
            // The chained configuration points at a folder that is never created, so its file rule
            // cannot write.
            var chained = Config(dir, Path.Combine(dir, "missing"), @"<rule type=""file"" name=""filename""/>");
            var output = Load("DrareNo.Toolbox.dll");
            // The connector rule runs first; the folder rule after it would succeed on its own.
            Assert.True(output.Initialize(Config(dir, dir, $@"<rule type=""connector"" path=""'{chained}'""/><rule type=""folder"" name=""'after'"" overwrite=""1""/>"), "", ""));

            Assert.False(output.AddObject("Document", "D", Page(dir, "p1.tif", "one")));
            // The message is the chained connector's own error.
            Assert.Equal("Directory doesn't exist", output.GetLastError().Message);
        }
    }
}
