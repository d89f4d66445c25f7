using System;
using System.IO;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Post multipart item for one attachment.
    /// </summary>
    public class PostMultiPartItem : IDisposable
    {
        /// <summary>
        /// Set by the first Dispose, so later calls do nothing.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Init.
        /// </summary>
        public PostMultiPartItem()
        {}

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="name">Name of part.</param>
        public PostMultiPartItem(string name) : this()
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets the name of the selected file.
        /// </summary>
        /// <value>The name of the selected file.</value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets the type of the content.
        /// </summary>
        /// <value>The type of the content.</value>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets the name of part.
        /// </summary>
        /// <value>The name of part.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the file content.
        /// </summary>
        /// <value>The content.</value>
        public Stream Content { get; set; }

        /// <summary>
        /// Gets the boundary.
        /// </summary>
        /// <value>The boundary.</value>
        public string Boundary { get; set; }

        /// <summary>
        /// Serializes the headers.
        /// </summary>
        /// <returns>The headers.</returns>
        public string SerializeHeaders()
        {
            // The part starts with "--" plus Boundary, so Boundary must be set before this runs. A
            // null Boundary gives a bare "--".
            string headers = "--" + this.Boundary + "\r\n" +
                "Content-Disposition: form-data;";

            if (!string.IsNullOrEmpty(this.Name))
            {
                // Each parameter ends in ';' with no space, e.g.
                // form-data;name="file1";filename="a.txt";
                headers += "name=\"" + this.Name + "\";";
            }

            if (!string.IsNullOrEmpty(this.FileName))
            {
                headers += "filename=\"" + this.FileName + "\";";
            }
            headers += "\r\n";

            // The Content-Type line is left out when no type is known.
            if (!string.IsNullOrEmpty(this.ContentType))
            {
                headers += "Content-Type: " + this.ContentType + "\r\n";
            }

            // The blank line ends the headers, and the content bytes follow right after this
            // string.
            headers += "\r\n";

            return headers;
        }

        /// <summary>
        /// Raises the dispose event.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Closes and drops the stream held in Content, so it must not be read after
                    // disposal.
                    if (this.Content != null)
                    {
                        this.Content.Close();
                        this.Content.Dispose();
                        this.Content = null;
                    }
                }
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Releases all unmanaged and managed resources used by this <see cref="T:TorroVan.LowLevel.PostMultiPartItem"/> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
