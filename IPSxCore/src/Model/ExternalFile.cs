using System;
using System.IO;

namespace IPSxCore
{
    /// <summary>
    /// Where an external file lives: either a path given by the caller (custom link), or only an
    /// extension, the file then being named from the item's Guid in its scan session's directory.
    /// </summary>
    public class PhysicalPath
    {
        private string _path;

        public PhysicalPath(string path)
        {
            _path = path ?? string.Empty;
        }

        public static explicit operator PhysicalPath(string path) => new PhysicalPath(path);

        public static implicit operator string(PhysicalPath path) => path?._path;

        /// <summary>
        /// True when the path names a file, not only an extension.
        /// </summary>
        public bool IsCustom => !string.IsNullOrEmpty(System.IO.Path.GetFileNameWithoutExtension(_path));

        public bool HasExtension() => System.IO.Path.HasExtension(_path);

        public string Extension
        {
            get => System.IO.Path.GetExtension(_path);
            set
            {
                if (IsCustom)
                    _path = System.IO.Path.ChangeExtension(_path, value);
                else
                    _path = value ?? string.Empty;
            }
        }

        public string Value => _path;

        public override string ToString() => _path;
    }

    /// <summary>
    /// Item whose content is a file beside the image set (an image, an OCR layout): it knows the
    /// file's path, whether it changed in memory, and loads and saves it.
    /// </summary>
    public abstract class ExternalFile : Item
    {
        protected PhysicalPath link = (PhysicalPath)string.Empty;

        /// <summary>
        /// When the content was last changed or read from its file.
        /// </summary>
        protected DateTime _lastModification;

        internal ExternalFile(ItemType type) : base(type)
        {
        }

        protected ExternalFile(string path, ItemType type) : base(string.Empty, type)
        {
            link = (PhysicalPath)(path ?? string.Empty);
        }

        /// <summary>
        /// The path was given by the caller instead of being made from the item's Guid.
        /// </summary>
        public bool IsCustomLink => link.IsCustom;

        public bool HasExtension => link.HasExtension();

        /// <summary>
        /// Full path of the file.
        /// </summary>
        public string Link
        {
            get
            {
                if (link.IsCustom)
                    return link.Value;
                var directory = ScanningContext?.DirectoryName ?? SystemVariables.CacheDirectory;
                return System.IO.Path.Combine(directory ?? string.Empty, Guid.ToString() + link.Extension);
            }
        }

        public bool HasPath => link.IsCustom || ScanningContext != null || !string.IsNullOrEmpty(SystemVariables.CacheDirectory);

        public override string PathOnDisk => HasPath ? Link : null;

        public override bool IsOriginal { get; set; }

        /// <summary>
        /// When the file was scanned first (a rescan keeps it).
        /// </summary>
        public DateTime FirstScan { get; set; }

        /// <summary>
        /// A sample image of the project (never deleted with a page).
        /// </summary>
        public bool IsSample { get; set; }

        public PaperFormat PaperFormat { get; set; }

        public int ResolutionIndex { get; set; }

        /// <summary>
        /// The content in memory differs from the file.
        /// </summary>
        public bool IsDirty { get; set; }

        public DateTime LastModification => _lastModification;

        /// <summary>
        /// Marks the content as changed in memory.
        /// </summary>
        public void Touch()
        {
            _lastModification = DateTime.UtcNow;
            IsDirty = true;
            Node.IsDirtyExternal = true;
        }

        /// <summary>
        /// The file as scanned, kept beside the file when the image was changed afterwards.
        /// </summary>
        public string GetOriginalPath()
        {
            var path = Link;
            if (string.IsNullOrEmpty(path))
                return null;
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path) ?? string.Empty,
                System.IO.Path.GetFileNameWithoutExtension(path) + ".original" + System.IO.Path.GetExtension(path));
        }

        /// <summary>
        /// The file was scanned (again): it is the original one now and its page takes the new
        /// variables.
        /// </summary>
        public void Scan(VariableCollection variables, bool isRescanning)
        {
            IsOriginal = true;
            if (FirstScan == default(DateTime) || !isRescanning)
                FirstScan = DateTime.UtcNow;
            if (isRescanning)
                Node.RealParent?.Item?.Rescan(variables);
        }

        public virtual string GetDefaultExtension() => link.Extension;

        /// <summary>
        /// A copy of the item with its own copy of the file (a custom link names the same file).
        /// </summary>
        public override object Clone()
        {
            var copy = (ExternalFile)base.Clone();
            var path = PathOnDisk;
            if (!IsCustomLink && File.Exists(path))
                FileIO.CopyFile(path, copy.PathOnDisk, CopyFlags.Update);
            return copy;
        }

        /// <summary>
        /// Reads the content from the file; false when there is none.
        /// </summary>
        public virtual bool LoadExternal() => HasPath && File.Exists(Link);

        /// <summary>
        /// Writes the content to <paramref name="filepath"/> in a format (-1: from the extension),
        /// with a quality (0-100) and resolutions (0: unchanged).
        /// </summary>
        protected virtual bool SaveExternal(string filepath, int format, uint param, uint param2, bool fast = true,
            long resolutionX = 0L, long resolutionY = 0L)
        {
            return false;
        }

        /// <summary>
        /// Writes the content to its own file when it changed.
        /// </summary>
        public bool SaveExternal()
        {
            if (!HasPath)
                return false;
            var path = Link;
            var directory = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            if (!SaveExternal(path, -1, 0, uint.MaxValue))
                return false;
            IsDirty = false;
            Node.IsDirtyExternal = false;
            _lastModification = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.UtcNow;
            return true;
        }

        /// <summary>
        /// Writes the content to another file, leaving the item's own file as it is.
        /// </summary>
        public bool SaveExternalCopy(string filepath, int format = -1, uint param = 0, uint quality = uint.MaxValue,
            long resolutionX = 0L, long resolutionY = 0L)
        {
            var directory = System.IO.Path.GetDirectoryName(filepath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            if (SaveExternal(filepath, format, param, quality, true, resolutionX, resolutionY))
                return true;
            // Nothing in memory: the file itself is copied.
            var path = Link;
            if (!File.Exists(path))
                return false;
            File.Copy(path, filepath, true);
            return true;
        }

        /// <summary>
        /// Copies the file into an export directory, where the exported index expects it
        /// (&lt;directory&gt;\&lt;scan session Guid&gt;\&lt;file name&gt;).
        /// </summary>
        internal void Export(string directory, bool overwrite)
        {
            if (!HasPath)
                return;
            if (IsDirty)
                SaveExternal();
            var path = Link;
            if (!File.Exists(path))
                return;
            var target = link.IsCustom || ScanningContext == null
                ? System.IO.Path.Combine(directory, System.IO.Path.GetFileName(path))
                : System.IO.Path.Combine(directory, ScanningContext.Guid.ToString(), System.IO.Path.GetFileName(path));
            if (string.Equals(System.IO.Path.GetFullPath(target), System.IO.Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
                return;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            File.Copy(path, target, overwrite);
        }

        public override void InvalidateThumbnail()
        {
            OnPropertyChanged("Thumbnail");
            OnPropertyChanged("SmallThumbnail");
        }

        public override void Free()
        {
        }

        protected override bool WriteFields(BinaryWriter writer)
        {
            if (!base.WriteFields(writer))
                return false;
            writer.Write(link.Value);
            writer.Write(IsOriginal);
            writer.Write(IsSample);
            writer.Write(FirstScan.ToBinary());
            return true;
        }

        internal override bool ReadFields(BinaryReader reader)
        {
            if (!base.ReadFields(reader))
                return false;
            link = (PhysicalPath)reader.ReadString();
            IsOriginal = reader.ReadBoolean();
            IsSample = reader.ReadBoolean();
            FirstScan = DateTime.FromBinary(reader.ReadInt64());
            return true;
        }
    }

    /// <summary>
    /// Usual scan resolutions, for the resolution choice shown with an image.
    /// </summary>
    public static class SystemResolution
    {
        public static readonly int[] Values = { 75, 100, 150, 200, 240, 300, 400, 600, 1200 };

        /// <summary>
        /// Position of the usual resolution nearest to <paramref name="resolution"/>.
        /// </summary>
        public static int GetIndex(double resolution)
        {
            var best = 0;
            for (var i = 1; i < Values.Length; i++)
                if (Math.Abs(Values[i] - resolution) < Math.Abs(Values[best] - resolution))
                    best = i;
            return best;
        }
    }

    /// <summary>
    /// Size and depth of an image, and conversion of centi-inch coordinates (the zones' unit) to
    /// other units.
    /// </summary>
    public class ImageInfo
    {
        public ImageInfo(int width, int height, int bitsPerPixel, int resolution)
        {
            Width = width;
            Height = height;
            BitsPerPixel = bitsPerPixel;
            Resolution = resolution;
        }

        public int Width { get; }
        public int Height { get; }
        public int BitsPerPixel { get; }
        public int Resolution { get; }

        public double WidthInCentiInch => Resolution > 0 ? Width * 100.0 / Resolution : 0;
        public double HeightInCentiInch => Resolution > 0 ? Height * 100.0 / Resolution : 0;

        /// <summary>
        /// Converts a length in 1/100 inch to <paramref name="unit"/>.
        /// </summary>
        public double CentiInchTo(double value, Unit unit)
        {
            switch (unit)
            {
                case Unit.Pixel:
                    return value * Resolution / 100.0;
                case Unit.Inch:
                    return value / 100.0;
                case Unit.Centimeter:
                    return value * 2.54 / 100.0;
                case Unit.Percent:
                case Unit.HorizontalPercent:
                    return WidthInCentiInch > 0 ? value * 100.0 / WidthInCentiInch : 0;
                case Unit.VerticalPercent:
                    return HeightInCentiInch > 0 ? value * 100.0 / HeightInCentiInch : 0;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Converts a length in <paramref name="unit"/> to 1/100 inch.
        /// </summary>
        public double ToCentiInch(double value, Unit unit)
        {
            switch (unit)
            {
                case Unit.Pixel:
                    return Resolution > 0 ? value * 100.0 / Resolution : value;
                case Unit.Inch:
                    return value * 100.0;
                case Unit.Centimeter:
                    return value * 100.0 / 2.54;
                case Unit.Percent:
                case Unit.HorizontalPercent:
                    return value * WidthInCentiInch / 100.0;
                case Unit.VerticalPercent:
                    return value * HeightInCentiInch / 100.0;
                default:
                    return value;
            }
        }
    }
}
