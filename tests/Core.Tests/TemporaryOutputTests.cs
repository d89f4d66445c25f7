using System;
using System.IO;
using IPSxCore;
using Xunit;

namespace Core.Tests
{
    public class TemporaryOutputTests
    {
        // The capture and export flows end with ConnectorDeleteFile in folder mode on the temporary
        // folder their format wrote and their destinations copied from (Project.4/5); its work is
        // FileIO.TryDeleteDirectory: the folder goes whole, with its subfolders and files.
        [Fact]
        public void TemporaryOutputFolderIsRemovedWhole()
        {
            var folder = Path.Combine(Path.GetTempPath(), "Invoices_" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(folder, "Batch 1", "Doc 1"));
            File.WriteAllText(Path.Combine(folder, "Batch 1", "Doc 1", "page1.tif"), "x");
            File.WriteAllText(Path.Combine(folder, "Batch 1", "doc1.pdf"), "x");
            File.WriteAllText(Path.Combine(folder, "index"), "x");

            Assert.True(FileIO.TryDeleteDirectory(folder));
            Assert.False(Directory.Exists(folder));
        }
    }
}
