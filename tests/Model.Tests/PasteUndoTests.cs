using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DraneTia;
using IPSxCore;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// The desktop's copy/paste of a page with undo and redo (OnPaste), and Reorder of a
    /// document's pages (CanReorder/OnReorder), on captured batches.
    /// </summary>
    public class PasteUndoTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "PasteUndoTests-" + Guid.NewGuid().ToString("N"));

        public PasteUndoTests()
        {
            WpfStandins.Start();
            Core.Context = null;
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        // OnCreate's new batch, then a capture of the given number of pages into its document.
        Node Capture(int pages)
        {
            var batch = Folder.Create(Node.Master, ItemType.Batch).Node;
            Node.Master.Add(batch);
            batch.CreateChildren();
            Directory.CreateDirectory(dir);
            var files = Enumerable.Range(0, pages).Select(i =>
            {
                var path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".png");
                using (var b = new Bitmap(40, 60))
                    b.Save(path, ImageFormat.Png);
                return path;
            });
            var flow = new ScanFlow("Scanning", Guid.NewGuid());
            ((InputFileSettings)flow.AddPlugin("InputFile")).IncludeFiles = string.Join(";", files);
            Assert.True(flow.Begin(batch));
            flow.Prepare(null, batch, batch, false, false, ScanOperation.Append);
            var passes = 0;
            do flow.RunOnce(); while (flow.IsScanning && ++passes < 20);
            flow.End();
            return batch.Children[0];
        }

        static string ImagePath(Node page) => ((ExternalFile)page.Children[0].Item).PathOnDisk;

        [Fact]
        public void PastedPageCopyHasItsOwnImage_UndoTakesItOutAndRedoPutsItBack()
        {
            var p1 = Capture(1).Children[0];
            var c = Capture(2);
            var q1 = c.Children[0];
            var before = c.Children.ToArray();

            // OnPaste of a copy with q1 selected: a page can't hold a page, so q1's document is the
            // target; the clones are recorded, then put after q1.
            var copies = Node.Clone(new[] { p1 });
            UndoManager.AddChange(copies);
            c.AddAfter(copies[0], q1, true);
            Assert.NotEqual(ImagePath(p1), ImagePath(copies[0]));
            Assert.True(File.Exists(ImagePath(copies[0])));

            // As UndoManager.Undo and Redo run the change.
            var change = UndoManager.LastUndo;
            change.OnPrepareUndo0();
            change.OnPrepareUndo();
            change.Undo();
            Assert.Equal(before, c.Children);
            Assert.Null(copies[0].RealParent);
            change.Redo();
            Assert.Equal(new[] { q1, copies[0], before[1] }, c.Children);
        }

        [Fact]
        public void ReorderIsOfferedForADocumentsPages_UndoRedo()
        {
            var document = Capture(3);
            var page = document.Children[0];
            var pages = document.Children.ToArray();

            // CanReorder: a selected page (Sheet) stands for its parent, which must be a document.
            Assert.Equal(ItemType.Sheet, page.Type);
            Assert.Equal(ItemType.Document, page.Parent.Type);
            Assert.Equal(3, page.Parent.GetPageCount());
            // OnReorder with Rvs on the selection's document.
            var change = new ReorderingChange(page.GetFolder().Node, new[] { 2, 1, 0 }, false, "Reordering");
            Assert.Equal(Enumerable.Reverse(pages), document.Children);
            change.Undo();
            Assert.Equal(pages, document.Children);
            change.Redo();
            Assert.Equal(Enumerable.Reverse(pages), document.Children);
        }
    }
}
