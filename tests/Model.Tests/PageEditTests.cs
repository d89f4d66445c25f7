/*
 * These tests build a batch the way the window does, feed files through a scan flow like its scan
 * thread, then apply page edits and check the resulting tree. Files writes 40 by 60 blank PNGs, or
 * a text file for any name starting with "bad". Pages summarises a batch as the page count of each
 * document, and most assertions compare that string. Split and delete go through change objects
 * whose Redo and Undo move nodes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DraneTia;
using IPSxCore;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Page edits of the desktop window on the model: delete with undo/redo, capture into a new
    /// batch, attach, an invalid file among the inputs, per-page separation, split at a page.
    /// </summary>
    public class PageEditTests : IDisposable
    {
        /// <summary>
        /// Only Files creates the folder, and Dispose ignores a failed delete, including when the
        /// folder was never made.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "PageEditTests-" + Guid.NewGuid().ToString("N"));

        public PageEditTests()
        {
            WpfStandins.Start();
            Core.Context = null;
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        // A new batch as the window's OnCreate makes it: with its first document.
        static Node NewBatch()
        {
            // The batch joins Node.Master, and CreateChildren gives it its first document before
            // any scan.
            var batch = Folder.Create(Node.Master, ItemType.Batch).Node;
            Node.Master.Add(batch);
            batch.CreateChildren();
            return batch;
        }

        string[] Files(params string[] names)
        {
            Directory.CreateDirectory(dir);
            return names.Select(n =>
            {
                var path = Path.Combine(dir, n);
                // A "bad" file keeps its image extension but holds text, so the flow meets an
                // input it cannot read as an image.
                if (n.StartsWith("bad"))
                    File.WriteAllText(path, "not an image");
                else
                    using (var b = new Bitmap(40, 60))
                        b.Save(path, ImageFormat.Png);
                return path;
            }).ToArray();
        }

        // What the window's scan thread does: Begin, Prepare, RunOnce while scanning, End.
        static bool Scan(Node output, bool attaching, bool separate, params string[] files)
        {
            var flow = new ScanFlow("Scanning", Guid.NewGuid());
            ((InputFileSettings)flow.AddPlugin("InputFile")).IncludeFiles = string.Join(";", files);
            if (separate)
                flow.AddPlugin("Separation");
            Assert.True(flow.Begin(output));
            flow.Prepare(null, output, output, false, attaching, ScanOperation.Append);
            var passes = 0;
            do flow.RunOnce(); while (flow.IsScanning && ++passes < 20);
            flow.End();
            // The method returns false only when the 20-pass cap was hit. Only the first test
            // asserts on that result.
            return passes < 20;
        }

        /// <summary>
        /// Each document's child count is joined by spaces, so "1 2" means two documents holding
        /// one and two pages.
        /// </summary>
        static string Pages(Node batch) => string.Join(" ", batch.Children.Select(d => d.ChildCount));

        [Fact]
        public void NewBatchHoldsOneDocumentWithThePages_InvalidFileSkipped()
        {
            var batch = NewBatch();
            // Three inputs with one unreadable give one document of two pages, each page holding a
            // single image.
            Assert.True(Scan(batch, false, false, Files("a.png", "bad.png", "c.png")));
            Assert.Equal("2", Pages(batch));
            Assert.All(batch.Children[0].Children, p => Assert.Equal(1, p.ChildCount));
        }

        [Fact]
        public void NewBatchesWithoutANamingRuleKeepTheirNames()
        {
            // OnCreate on a project without batch types (the Default template): Folder.Create, FinalizeCreation.
            Project.Current = new Project((ProjectCollection)null, true);
            try
            {
                var root = new RootFolder(".").Node;
                // Select is lazy and runs during names.ToList(). The first node is finalised and
                // added to root before the second is created, which lets the second become "Batch
                // 2".
                var names = Enumerable.Range(0, 2).ToList().Select(i =>
                {
                    var node = Folder.Create(root, ItemType.Batch).Node;
                    Project.Current.FinalizeCreation(node);
                    root.Add(node);
                    return node.Name;
                });
                Assert.Equal("Batch 1,Batch 2", string.Join(",", names.ToList()));
            }
            finally
            {
                // The finally block resets both globals even when the assertion fails.
                Project.Current = null;
                Core.Context = null;
            }
        }

        [Fact]
        public void PerPageSeparationInSimplexGivesOnePagePerDocument()
        {
            var batch = NewBatch();
            Scan(batch, false, true, Files("a.png", "b.png"));
            // With the Separation plugin each of the two pages starts its own document, giving "1
            // 1".
            Assert.Equal("1 1", Pages(batch));
        }

        [Fact]
        public void AttachMarksThePagesAttached()
        {
            var batch = NewBatch();
            Scan(batch, true, false, Files("a.png"));
            Assert.True(batch.Children[0].Children[0].IsAttached);
        }

        [Fact]
        public void SplitAtASelectedPage()
        {
            var batch = NewBatch();
            Scan(batch, false, false, Files("a.png", "b.png", "c.png"));
            // This is the second page of the single captured document. A split there leaves one
            // page before it and two after, hence "1 2".
            var page = batch.Children[0].Children[1];
            // OnSeparate: an image goes to its page; a page (Sheet) is split there.
            Assert.Equal(ItemType.Sheet, page.Type);
            SystemVariables.ResetTypeOnSplit = true;
            new SplitChange(page, null);
            Assert.Equal("1 2", Pages(batch));
        }

        [Fact]
        public void UndoOfAnImagesDeletePutsItsPageBackInPlace()
        {
            var batch = NewBatch();
            Scan(batch, false, false, Files("a.png", "b.png", "c.png"));
            var pages = batch.Children[0].Children.ToArray();
            // The deleted node is the third page's image. Undo must return the page to its old
            // position, which the array comparison checks in order.
            var change = new HardDeleteChange(pages[2].Children[0], null);
            change.Redo();
            change.Undo();
            Assert.Equal(pages, batch.Children[0].Children);
        }

        [Fact]
        public void DeleteDocumentRemovesOnlyItsImages_UndoRedoAndAnEditKeepIt()
        {
            Assert.Equal(ScanOperation.PhysicalDelete, ScanOperation.Delete);
            var batch = NewBatch();
            Scan(batch, false, true, Files("a.png", "b.png"));
            // Separation gave one document per page, so this is the document holding b.png.
            // Deleting it leaves "1", and the batch stays in Node.Master.
            var doc = batch.Children[1];
            var change = new HardDeleteChange(doc, null);
            change.Redo();
            Assert.Equal("1", Pages(batch));
            Assert.Contains(batch, Node.Master.Children);
            change.Undo();
            Assert.Equal("1 1", Pages(batch));
            change.Redo();
            change.Undo();
            // The next edit clears the redo list, which deletes and disposes its changes.
            change.OnDelete();
            change.Dispose();
            Assert.Same(doc, batch.Children[1]);
            Assert.Same(batch, doc.RealParent);
        }
    }
}
