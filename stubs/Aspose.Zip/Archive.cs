// Stand-in for the outside zip library "Aspose.Zip": an archive that collects entries (files or
// streams) and writes them as one zip, plain or AES-encrypted, through SharpZipLib. The licence
// call is kept and changes nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Zip.Saving;
using ICSharpCode.SharpZipLib.Zip;

namespace Aspose.Zip
{
    public class License
    {
        /// <summary>Nothing to license here: the call is accepted and has no effect.</summary>
        public void SetLicense(string licenseName) { }
    }

    public class Archive : IDisposable
    {
        private readonly ArchiveEntrySettings settings;
        private readonly List<KeyValuePair<string, Func<Stream>>> entries = new List<KeyValuePair<string, Func<Stream>>>();

        public Archive() : this(null) { }

        public Archive(ArchiveEntrySettings settings)
        {
            this.settings = settings;
        }

        /// <summary>Adds the file under name; it is read when the archive is saved.</summary>
        public void CreateEntry(string name, FileInfo file)
        {
            entries.Add(new KeyValuePair<string, Func<Stream>>(name, () => file.OpenRead()));
        }

        /// <summary>Adds the stream's content under name; the stream must stay open until Save.</summary>
        public void CreateEntry(string name, Stream source)
        {
            entries.Add(new KeyValuePair<string, Func<Stream>>(name, () => new NonClosingStream(source)));
        }

        public void Save(Stream output)
        {
            // Of the settings only AES encryption is read; CompressionSettings has no effect, so
            // entries get SharpZipLib's default Deflate compression, while Aspose.Zip takes the
            // compression method from those settings.
            var aes = settings?.EncryptionSettings as AesEcryptionSettings;
            using (var zip = new ZipOutputStream(output) { IsStreamOwner = false })
            {
                if (aes != null) zip.Password = aes.Password;
                foreach (var entry in entries)
                {
                    var zipEntry = new ZipEntry(ZipEntry.CleanName(entry.Key)) { DateTime = DateTime.Now };
                    if (aes != null) zipEntry.AESKeySize = aes.KeySize;
                    zip.PutNextEntry(zipEntry);
                    using (var source = entry.Value())
                        source.CopyTo(zip);
                    zip.CloseEntry();
                }
                zip.Finish();
            }
        }

        public void Dispose() { }

        private class NonClosingStream : Stream
        {
            private readonly Stream inner;
            public NonClosingStream(Stream inner) { this.inner = inner; }
            public override bool CanRead => inner.CanRead;
            public override bool CanSeek => inner.CanSeek;
            public override bool CanWrite => false;
            public override long Length => inner.Length;
            public override long Position { get => inner.Position; set => inner.Position = value; }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);
            public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}

namespace Aspose.Zip.Saving
{
    public enum EncryptionMethod { AES128, AES192, AES256 }

    public abstract class EncryptionSettings
    {
        protected EncryptionSettings(string password) { Password = password; }
        public string Password { get; }
    }

    public class AesEcryptionSettings : EncryptionSettings
    {
        public AesEcryptionSettings(string password, EncryptionMethod method) : base(password)
        {
            Method = method;
        }

        public EncryptionMethod Method { get; }

        internal int KeySize
        {
            get { return Method == EncryptionMethod.AES128 ? 128 : Method == EncryptionMethod.AES192 ? 192 : 256; }
        }
    }

    public class CompressionSettings { }

    public class ArchiveEntrySettings
    {
        public ArchiveEntrySettings(CompressionSettings compressionSettings = null, EncryptionSettings encryptionSettings = null)
        {
            CompressionSettings = compressionSettings;
            EncryptionSettings = encryptionSettings;
        }

        public CompressionSettings CompressionSettings { get; }
        public EncryptionSettings EncryptionSettings { get; }
    }
}
