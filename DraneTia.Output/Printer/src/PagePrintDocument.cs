using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace DraneTia.Printer
{
    /// <summary>
    /// A print job of page images, one image a sheet.
    /// </summary>
    public class PagePrintDocument : PrintDocument
    {
        private readonly IList<Bitmap> _pages;
        private int _next;

        /// <param name="scaling">0 fits each page to the printable area; a positive value prints
        /// the page at that percentage of its real size (from its resolution).</param>
        public PagePrintDocument(IList<Bitmap> pages, int scaling)
        {
            _pages = pages;
            Scaling = scaling;
        }

        public int Scaling { get; }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            _next = 0;
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            var bitmap = _pages[_next++];
            var bounds = e.MarginBounds;
            float width, height;
            if (Scaling > 0)
            {
                // Page units are 1/100 inch: pixels / dpi * 100, times the percentage.
                width = bitmap.Width * Scaling / bitmap.HorizontalResolution;
                height = bitmap.Height * Scaling / bitmap.VerticalResolution;
            }
            else
            {
                // Fits the page inside the margins, keeping its proportions.
                var ratio = Math.Min((float)bounds.Width / bitmap.Width, (float)bounds.Height / bitmap.Height);
                width = bitmap.Width * ratio;
                height = bitmap.Height * ratio;
            }
            e.Graphics.DrawImage(bitmap, bounds.Left, bounds.Top, width, height);
            e.HasMorePages = _next < _pages.Count;
        }
    }
}
