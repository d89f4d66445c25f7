using System;

namespace IPSxCore
{
    /// <summary>Provides information about a job status.
    /// </summary>
    public class PdfConverterJobEventArgs : EventArgs
    {
        /// <summary>Gets a value indicating the job status message.
        /// </summary>
        public string Message { get; set; }
    }
}
