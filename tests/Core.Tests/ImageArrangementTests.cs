/*
 * Tests Image.Split and Image.Merge on small PNG sheets drawn with GDI+, each in a temporary
 * directory that Dispose deletes. Sheet paints a white bitmap through the given callback and saves
 * it, and Pixel and SizeOf reopen the saved files. Colours are compared by ARGB value because
 * Color equality also compares names.
 */
using System;
using System.Drawing;
using System.IO;
using IPSxCore;
using Xunit;
using Image = IPSxCore.Image;

namespace Core.Tests
{
    // Split and merge of scanned sides (the scan stream's arrangement of a sheet into pages).
    public class ImageArrangementTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ImageArrangementTests-" + Guid.NewGuid().ToString("N"));

        public ImageArrangementTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// The callback draws after the white fill, so any area it leaves alone stays white, as the
        /// fold test checks at (95, 95).
        /// </summary>
        private string Sheet(string name, int width, int height, Action<Graphics> draw)
        {
            var path = Path.Combine(_dir, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    draw(g);
                }
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        private static Color Pixel(string path, int x, int y)
        {
            // Each bitmap is disposed right after reading, which releases its file so Dispose can
            // delete the directory.
            using (var bitmap = new Bitmap(path))
                return bitmap.GetPixel(x, y);
        }

        private static Size SizeOf(string path)
        {
            using (var bitmap = new Bitmap(path))
                return bitmap.Size;
        }

        [Fact]
        public void SplitAutoCutsALandscapeSheetIntoLeftAndRightPages()
        {
            // The sheet is wider than high, so SplitAuto cuts it into two 100 by 100 halves and
            // sets horizontal to true.
            var sheet = Sheet("sheet.png", 200, 100, g => { g.FillRectangle(Brushes.Red, 0, 0, 100, 100); g.FillRectangle(Brushes.Blue, 100, 0, 100, 100); });
            var left = Path.Combine(_dir, "left.png");
            var right = Path.Combine(_dir, "right.png");
            var horizontal = false;

            Assert.True(Image.Split(sheet, left, right, Arrangement.SplitAuto, ref horizontal));

            Assert.True(horizontal);
            Assert.Equal(new Size(100, 100), SizeOf(left));
            Assert.Equal(Color.Red.ToArgb(), Pixel(left, 50, 50).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Pixel(right, 50, 50).ToArgb());
        }

        // A folded sheet is scanned with its second half upside down: that half is turned back.
        [Fact]
        public void FoldTurnsTheSecondHalfUpsideDown()
        {
            // The green square fills x 90–99 and y 190–199. In the bottom half that is y 90–99,
            // and turning the half by 180 degrees moves it to 0–9 on both axes, so (5, 5) is green
            // and (95, 95) is white.
            var sheet = Sheet("folded.png", 100, 200, g => g.FillRectangle(Brushes.Green, 90, 190, 10, 10));
            var top = Path.Combine(_dir, "top.png");
            var bottom = Path.Combine(_dir, "bottom.png");
            var horizontal = false;

            Assert.True(Image.Split(sheet, top, bottom, Arrangement.FoldHorizontally, ref horizontal));

            Assert.Equal(new Size(100, 100), SizeOf(bottom));
            Assert.Equal(Color.Green.ToArgb(), Pixel(bottom, 5, 5).ToArgb());
            Assert.Equal(Color.White.ToArgb(), Pixel(bottom, 95, 95).ToArgb());
        }

        [Fact]
        public void MergeAutoPutsPortraitSidesSideBySide()
        {
            var front = Sheet("front.png", 50, 100, g => g.FillRectangle(Brushes.Red, 0, 0, 50, 100));
            var rear = Sheet("rear.png", 50, 100, g => g.FillRectangle(Brushes.Blue, 0, 0, 50, 100));
            var merged = Path.Combine(_dir, "merged.png");

            // Two 50 by 100 portrait sides merge into one 100 by 100 image, front on the left and
            // rear on the right.
            Assert.True(Image.Merge(merged, front, rear, Arrangement.MergeAuto));

            Assert.Equal(new Size(100, 100), SizeOf(merged));
            Assert.Equal(Color.Red.ToArgb(), Pixel(merged, 25, 50).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Pixel(merged, 75, 50).ToArgb());
        }
    }
}
