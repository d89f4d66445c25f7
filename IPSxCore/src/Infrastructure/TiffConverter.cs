using System;
using IDRSNET;

namespace IPSxCore
{
    /// <summary>
    /// Reads a (multi-page) TIFF file: the number of its pages.
    /// </summary>
    public class TIFFConverter
    {
        public string Filename { get; set; }

        public int GetPageCount()
        {
            return (int)CImage.GetPageCount(Idrs.Instance, Filename);
        }

        /// <summary>Whether page (1-based) of a file of count pages is to be split out.</summary>
        public bool IsPageAllowed(int count, int page)
        {
            return page >= 1 && page <= count;
        }

        /// <summary>Writes each allowed page of the file to prefix + page + ".tif" (pages from 1).</summary>
        public void ConvertTIFF(int count, string prefix)
        {
            for (var page = 1; page <= count; page++)
            {
                if (!IsPageAllowed(count, page))
                    continue;
                using (var image = new CImage(Idrs.Instance))
                {
                    image.Load(Filename, (uint)(page - 1));
                    image.Save(prefix + page + ".tif", FileFormat.TIFF);
                }
            }
        }
    }
}

namespace IPSxCore.Exceptions
{
    /// <summary>
    /// The user chose to cancel: callers pass it on without showing an error.
    /// </summary>
    public class IgnoreException : Exception
    {
        public IgnoreException(string message) : base(message) { }
    }
}
