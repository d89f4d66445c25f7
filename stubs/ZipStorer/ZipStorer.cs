// Stand-in for the outside single-file zip library "ZipStorer": create a zip and add files to it,
// or open one, list its entries and extract them. It works on the framework's
// System.IO.Compression.ZipArchive. The type sits in the global namespace, where all its callers
// see it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

public class ZipStorer : IDisposable
{
    public enum Compression : ushort { Store = 0, Deflate = 8 }

    public struct ZipFileEntry
    {
        public Compression Method;
        public string FilenameInZip;
        public long FileSize;
        public long CompressedSize;
        public DateTime ModifyTime;
        public string Comment;

        public override string ToString() { return FilenameInZip; }
    }

    private readonly ZipArchive archive;

    private ZipStorer(ZipArchive archive)
    {
        this.archive = archive;
    }

    /// <summary>Creates a new zip file at path (an existing file is replaced).</summary>
    public static ZipStorer Create(string path, string comment = null)
    {
        return new ZipStorer(new ZipArchive(File.Create(path), ZipArchiveMode.Create));
    }

    public static ZipStorer Open(string path, FileAccess access)
    {
        var mode = access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update;
        var stream = new FileStream(path, FileMode.Open, access == FileAccess.Read ? FileAccess.Read : FileAccess.ReadWrite);
        return new ZipStorer(new ZipArchive(stream, mode));
    }

    /// <summary>Adds the file at path under filenameInZip ('\' turned to '/').</summary>
    public void AddFile(Compression method, string path, string filenameInZip, string comment)
    {
        var name = filenameInZip.Replace('\\', '/').TrimStart('/');
        var entry = archive.CreateEntry(name, method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
        entry.LastWriteTime = File.GetLastWriteTime(path);
        using (var source = File.OpenRead(path))
        using (var target = entry.Open())
            source.CopyTo(target);
    }

    public List<ZipFileEntry> ReadCentralDir()
    {
        return archive.Entries.Select(e => new ZipFileEntry
        {
            Method = e.CompressedLength < e.Length ? Compression.Deflate : Compression.Store,
            FilenameInZip = e.FullName,
            FileSize = e.Length,
            CompressedSize = e.CompressedLength,
            ModifyTime = e.LastWriteTime.DateTime,
            Comment = string.Empty,
        }).ToList();
    }

    /// <summary>Writes the entry to filename, making its folder; a folder entry only makes the folder.</summary>
    public bool ExtractFile(ZipFileEntry entry, string filename)
    {
        var directory = Path.GetDirectoryName(filename);
        if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        if (entry.FilenameInZip.EndsWith("/"))
        {
            Directory.CreateDirectory(filename);
            return true;
        }
        var source = archive.GetEntry(entry.FilenameInZip);
        if (source == null) return false;
        using (var input = source.Open())
        using (var output = File.Create(filename))
            input.CopyTo(output);
        File.SetLastWriteTime(filename, entry.ModifyTime);
        return true;
    }

    public void Close()
    {
        archive.Dispose();
    }

    public void Dispose()
    {
        Close();
    }
}
