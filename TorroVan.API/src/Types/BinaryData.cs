using System;
using System.IO;

namespace TorroVan.Types
{
    /// <summary>
    /// A file sent to or received from the server. The content is held in memory or in a file;
    /// each GetReadingStream opens a new stream on it.
    /// </summary>
    public class BinaryData : IDisposable
    {
        private string filePath;
        private byte[] content;
        private bool deleteOnRelease;

        /// <summary>
        /// Name of the file on the client that sent it.
        /// </summary>
        public string OriginalFileName { get; set; }

        /// <summary>
        /// MIME type, or null when unknown.
        /// </summary>
        public string ContentType { get; set; }

        public bool SizeKnown
        {
            get { return content != null || filePath != null; }
        }

        /// <param name="path">File holding the data</param>
        /// <param name="deleteFileOnRelease">Delete the file when this object is disposed</param>
        public void SetFromFile(string path, bool deleteFileOnRelease)
        {
            SetFromFile(path, deleteFileOnRelease, Path.GetFileName(path));
        }

        public void SetFromFile(string path, bool deleteFileOnRelease, string originalFileName)
        {
            Release();
            this.filePath = path;
            this.deleteOnRelease = deleteFileOnRelease;
            this.OriginalFileName = originalFileName;
        }

        /// <summary>
        /// Takes the content of the stream (read to its end).
        /// </summary>
        /// <param name="closeStream">Close the given stream once read</param>
        public void SetFromStream(Stream stream, bool closeStream, string originalFileName)
        {
            Release();
            var memory = stream as MemoryStream;
            if (memory == null) {
                memory = new MemoryStream();
                stream.CopyTo(memory);
            }
            this.content = memory.ToArray();
            if (closeStream) {
                stream.Close();
            }
            this.OriginalFileName = originalFileName;
        }

        public Stream GetReadingStream()
        {
            if (content != null) {
                return new MemoryStream(content, false);
            }
            return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public long GetSize()
        {
            return content != null ? content.LongLength : new FileInfo(filePath).Length;
        }

        /// <summary>
        /// Writes the content to a file that this object does not manage.
        /// </summary>
        public void CopyToUnmanagedFile(string destination)
        {
            using (Stream input = GetReadingStream())
            using (Stream output = new FileStream(destination, FileMode.Create, FileAccess.Write)) {
                input.CopyTo(output);
            }
        }

        private void Release()
        {
            if (filePath != null && deleteOnRelease && File.Exists(filePath)) {
                File.Delete(filePath);
            }
            filePath = null;
            content = null;
            deleteOnRelease = false;
        }

        public void Dispose()
        {
            Release();
        }
    }
}
