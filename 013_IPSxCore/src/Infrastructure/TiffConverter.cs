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
