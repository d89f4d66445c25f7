/*
 * Checks the FileNet setup dialog and the optional transactional attribute against an XML
 * configuration written to a temporary directory. Config writes that file with no transactional
 * attribute, or with the attribute text the caller passes. Two tests open the real dialog and
 * click OK, one of them after opening and abandoning an edit of the transactional value. They then
 * read the file back to confirm the attribute was not added. The last two tests export a document
 * and browse the domain to find it in its batch folder.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DrareNo.Base;
using Xunit;
using static Connectors.Tests.Helpers;

namespace Connectors.Tests
{
    /// <summary>
    /// FileNet's optional "transactional" attribute: the setup dialog must not add it, and when
    /// it is set the export runs in one batch, committed at Release. Needs an X display (xvfb-run).
    /// </summary>
    public class FileNetSetupTests
    {
        /// <summary>
        /// The transactional text is spliced in verbatim after database. Callers pass either an
        /// empty string or a leading space plus the attribute. Folders are named from the
        /// Batch.Name field.
        /// </summary>
        private static string Config(string dir, string transactional) => Write(dir, "filenet.xml", $@"<config target=""DrareNo.FileNet.dll"">
  <connection name=""(Default)"" server=""file://{Directory.CreateDirectory(Path.Combine(dir, "domain")).FullName}"" username=""scan"" password=""{Encrypted("secret")}"" database=""DocumentStore""{transactional} />
  <ruleset name=""(Default)""><rule type=""folder"" class=""Folder"" name=""fields['Batch.Name']"" /><rule type=""document"" class=""Document"" /></ruleset>
</config>");

        [Fact]
        public void SetupOkLeavesAbsentAttributesAbsent()
        {
            // The dialog is initialized from the configuration the API has just read, and the
            // assertions below read OK's result from that same file.
            var config = Config(NewDir(), "");
            var api = new DrareNo.FileNet.OutputApi();
            Assert.True(api.Initialize(config, "", ""), api.GetLastError().Message);
            var dlg = new DlgSetup();
            dlg.Init(api.Config);
            dlg.Show();
            ((Button)dlg.Controls.Find("ok", true).Single()).PerformClick();
            // Attributes that were present must survive the round trip while the absent one stays
            // absent.
            Assert.Contains("database=\"DocumentStore\"", File.ReadAllText(config));
            Assert.DoesNotContain("transactional", File.ReadAllText(config));
        }

        /// <summary>The value editor of the absent attribute opened (F2) and left empty, then OK.</summary>
        [Fact]
        public void SetupEditorLeftEmptyKeepsAttributeAbsent()
        {
            var dir = NewDir();
            var config = Config(dir, "");
            var api = new DrareNo.FileNet.OutputApi();
            Assert.True(api.Initialize(config, "", ""), api.GetLastError().Message);
            var dlg = new DlgSetup();
            dlg.Init(api.Config);
            dlg.Show();
            var grid = (DataGridView)dlg.Controls.Find("grid", true).Single();
            grid.Focus();
            // Column 1 holds the attribute name and column 2 its value, so this makes the value
            // cell of the transactional row current.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "transactional").Cells[2];
            // ProcessDataGridViewKey is non-public, so F2 reaches the grid through reflection, as
            // a keypress would. The next assertion confirms the editor opened.
            typeof(DataGridView).GetMethod("ProcessDataGridViewKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new KeyEventArgs(Keys.F2) });
            Assert.True(grid.IsCurrentCellInEditMode);
            var ok = (Button)dlg.Controls.Find("ok", true).Single();
            // OK takes the focus while the editor is still open, as when a user clicks it
            // mid-edit.
            ok.Focus();
            ok.PerformClick();
            Assert.DoesNotContain("transactional", File.ReadAllText(config));

            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "image");
            // A real export then shows that the configuration the dialog left behind still works.
            var output = Output("DrareNo.FileNet.dll", config);
            output.SetField("Batch.Name", "B1");
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();
            var browse = Browse("DrareNo.FileNet.dll", "server", "file://" + Path.Combine(dir, "domain"), "username", "scan", "password", "secret", "database", "DocumentStore", "showFiles", "true");
            Assert.Equal("Doc1", browse.GetNodes(browse.GetNodes("/").Single(n => n.Name == "B1").Id).Single().Name);
        }

        [Fact]
        public void TransactionalExportIsCommittedAtRelease()
        {
            var dir = NewDir();
            var page = Path.Combine(dir, "page1.tif");
            File.WriteAllText(page, "image");
            var output = Output("DrareNo.FileNet.dll", Config(dir, @" transactional=""1"""));
            output.SetField("Batch.Name", "B1");
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();

            var browse = Browse("DrareNo.FileNet.dll", "server", "file://" + Path.Combine(dir, "domain"), "username", "scan", "password", "secret", "database", "DocumentStore", "showFiles", "true");
            var folder = browse.GetNodes("/").Single(n => n.Name == "B1");
            Assert.Equal("Doc1", browse.GetNodes(folder.Id).Single().Name);
        }
    }
}
