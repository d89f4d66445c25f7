using System;
using System.IO;
using System.Linq;
using IPSxCore;
using Xunit;
using Image = IPSxCore.Image;

namespace Model.Tests
{
    /// <summary>
    /// Capture, reload and export of batches: the model's own calls that the desktop's
    /// scan and export and the console's -execute make.
    /// </summary>
    public class ExportTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ipsx-export-" + Guid.NewGuid());

        public ExportTests()
        {
            WpfStandins.Start();
            Core.Context = null;
            Directory.CreateDirectory(_dir);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void ItemsWithoutATypeHaveEmptyFieldsAndTheirTypeIsFound()
        {
            // A project without batch or document types, as SetIndexingTypes makes it.
            TypesContext.SetIndexingTypes(ItemType.Batch, new System.Collections.Generic.List<IndexingType>());
            TypesContext.SetIndexingTypes(ItemType.Document, new System.Collections.Generic.List<IndexingType>());
            var batch = new Batch("B1");
            var document = new Document("D1");
            Assert.NotNull(batch.Fields);
            Assert.Empty(document.Fields);
            // A split gives the new document the type of the old one, by name.
            var split = new Document("D2");
            split.Kind = document.Kind;
            Assert.Empty(split.Fields);
        }

        [Fact]
        public void ReloadedBatchFindsItsImages()
        {
            SystemVariables.CacheDirectory = _dir;
            var root = new RootFolder(".").Node;
            var batch = new Batch("B1");
            var document = new Document("D1");
            var page = new Page("Page 1");
            var image = new Image(".png", ImageType.Rgb24, ImageSide.Front);
            root.Add(batch.Node);
            batch.Node.Add(document.Node);
            document.Node.Add(page.Node);
            page.Node.Add(image.Node);
            File.WriteAllText(image.PathOnDisk, "x");
            var cache = Path.Combine(_dir, "default.idx");
            Storage.Save(root, cache);

            var reloaded = new RootFolder(".").Node;
            Storage.Load(reloaded, cache, false);
            var read = reloaded.Descendants().Single(n => n.Type == ItemType.Image).Item as Image;
            Assert.Equal(image.PathOnDisk, read.PathOnDisk);
        }

        // Reading another set's statistics keeps the loaded tree's scan sessions, so moving the
        // cache (a project rename) still moves the loaded images.
        [Fact]
        public void StatisticsOfASetKeepTheLoadedTreesSessions()
        {
            SystemVariables.CacheDirectory = _dir;
            var session = Node.NewScanningContext();
            var root = new RootFolder(".").Node;
            var batch = new Batch("B1");
            var image = new Image(".png", ImageType.Rgb24, ImageSide.Front);
            root.Add(batch.Node);
            batch.Node.Add(image.Node);
            Node.StopScanningContext(session);
            var cache = Path.Combine(_dir, "default.idx");
            Storage.Save(root, cache);
            var reloaded = new RootFolder(".").Node;
            Storage.Load(reloaded, cache, false);

            Assert.Equal(1, Storage.GetStatistics(cache).GetCounter(ItemType.Image));
            var moved = Path.Combine(_dir, "moved");
            Storage.UpdatePaths(moved);
            var read = reloaded.Descendants().Single(n => n.Type == ItemType.Image).Item as Image;
            Assert.StartsWith(moved, read.PathOnDisk);
        }

        [Fact]
        public void OutputImageReachesOutImagePath()
        {
            var context = new GlobalContext();
            context.AddOutputImage("/tmp/out/page1.tif");
            Assert.Equal("/tmp/out/page1.tif", context.Variables["OutImagePath"]);
        }

        [Fact]
        public void RunWithNeitherInputNorOutputIsPrepared()
        {
            // IPSxConsole -execute prepares its flow so; its batches go to the run's tree.
            var context = new GlobalContext();
            Assert.True(context.Prepare(null, null, null, false, false, ScanOperation.Append));
            Assert.Same(Node.Master, context.Output);
        }
    }
}
