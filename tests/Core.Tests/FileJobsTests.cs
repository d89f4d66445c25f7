/*
 * Tests the core library's zip archiving and TIFF page splitting, each in a fresh temporary
 * directory that Dispose deletes with its contents. The zip test checks entry names and content.
 * The TIFF tests build bilevel multipage files with WriteBilevelTiff, run the non-public
 * TIFFConverterJob through reflection, and open the pages it wrote with LibTiff.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BitMiracle.LibTiff.Classic;
using IPSxCore;
using Xunit;

namespace Core.Tests
{
    public class FileJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own directory.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "CoreTests_" + Guid.NewGuid().ToString("N"));

        public FileJobsTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void ArchiveFilesZipsTheSourcesUnderTheirNames()
        {
            string a = Path.Combine(_dir, "a.txt"), b = Path.Combine(_dir, "b.txt");
            File.WriteAllText(a, "first");
            File.WriteAllText(b, "second");
            // The out subfolder does not exist yet, so the archive call must create it.
            string target = Path.Combine(_dir, "out", "batch.zip");

            ZipHelper.ArchiveFiles(new Dictionary<string, string> { [a] = "docs/1.txt", [b] = "docs/2.txt" }, target, null);

            using (var zip = ZipFile.OpenRead(target))
            {
                // Entries keep only the file part of the mapped names, so docs/1.txt is stored as
                // 1.txt.
                Assert.Equal(new[] { "1.txt", "2.txt" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
                using (var reader = new StreamReader(zip.GetEntry("2.txt").Open()))
                    Assert.Equal("second", reader.ReadToEnd());
            }
        }

        // A multipage TIFF is split into one file per requested page (TIFFConverterJob).
        [Fact]
        public void MultipageTiffIsSplitIntoPages()
        {
            string input = Path.Combine(_dir, "scan.tif");
            WriteBilevelTiff(input, new[] { (64, 32), (48, 80) });
            string output = Path.Combine(_dir, "page");

            // TIFFConverterJob is not public, so it is looked up by name in the core assembly and
            // created with non-public constructors allowed.
            var jobType = typeof(ZipHelper).Assembly.GetType("IPSxCore.TIFFConverterJob");
            object job = Activator.CreateInstance(jobType, true);
            jobType.GetProperty("InputFilename").SetValue(job, input);
            jobType.GetProperty("OutputFilename").SetValue(job, output);
            // Page numbers start at 1, and each page goes to the output path plus its number plus
            // .tif.
            jobType.GetProperty("PageList").SetValue(job, new List<int> { 1, 2 });
            jobType.GetMethod("Convert").Invoke(job, null);

            using (var page = Tiff.Open(output + "2.tif", "r"))
            {
                Assert.Equal(48, page.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
                Assert.Equal(80, page.GetField(TiffTag.IMAGELENGTH)[0].ToInt());
                // The page file holds a single directory with the second page's own size of 48 by
                // 80.
                Assert.Equal(1, page.NumberOfDirectories());
                // Copied as stored, not re-encoded.
                Assert.Equal(Compression.CCITTFAX4, (Compression)page.GetField(TiffTag.COMPRESSION)[0].ToInt());
            }
            Assert.True(File.Exists(output + "1.tif"));
        }

        // A page without resolution tags is split too, not the end of the job.
        [Fact]
        public void PageWithoutResolutionIsSplit()
        {
            string input = Path.Combine(_dir, "nores.tif");
            WriteBilevelTiff(input, new[] { (64, 32) }, false);
            string output = Path.Combine(_dir, "page");

            var jobType = typeof(ZipHelper).Assembly.GetType("IPSxCore.TIFFConverterJob");
            object job = Activator.CreateInstance(jobType, true);
            jobType.GetProperty("InputFilename").SetValue(job, input);
            jobType.GetProperty("OutputFilename").SetValue(job, output);
            jobType.GetProperty("PageList").SetValue(job, new List<int> { 1 });
            jobType.GetMethod("Convert").Invoke(job, null);

            using (var page = Tiff.Open(output + "1.tif", "r"))
                Assert.Equal(64, page.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
        }

        /// <summary>
        /// Writes each page as one strip of 1-bit min-is-white pixels marked as a page. The
        /// compression tag is set to CCITT G4, which the split test then expects to find unchanged.
        /// </summary>
        private static void WriteBilevelTiff(string path, (int Width, int Height)[] pages, bool resolution = true)
        {
            using (var tiff = Tiff.Open(path, "w"))
            {
                foreach (var (width, height) in pages)
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, width);
                    tiff.SetField(TiffTag.IMAGELENGTH, height);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                    tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
                    // With resolution false, the X and Y resolution and unit tags are left out
                    // entirely.
                    if (resolution)
                    {
                        tiff.SetField(TiffTag.XRESOLUTION, 200.0);
                        tiff.SetField(TiffTag.YRESOLUTION, 200.0);
                        tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    }
                    tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                    tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    // Row bytes round the width up to whole bytes, so 64 pixels need 8 bytes and
                    // 48 need 6.
                    var row = new byte[(width + 7) / 8];
                    for (int y = 0; y < height; y++)
                    {
                        // Even rows get 0xAA, alternating set and clear pixels; odd rows stay
                        // clear.
                        for (int i = 0; i < row.Length; i++) row[i] = (byte)(y % 2 == 0 ? 0xAA : 0x00);
                        tiff.WriteScanline(row, y);
                    }
                    // WriteDirectory closes the current page, so the next loop pass's SetField
                    // calls describe a new one.
                    tiff.WriteDirectory();
                }
            }
        }
    }
}
