/*
 * Reads image files into the processing stream. InputFileSettings holds the options and builds the
 * file list through InputFolder, which filters by extension and included folders and then sorts.
 * On its first pass the plug-in's context takes that list. It splits each multi-page file into
 * single-page temporary files and hands the stream one page per Run until none remain, then stops
 * the stream. End removes the temporary pages and, when DeleteAfter is set, the files that were
 * read.
 */
namespace DraneTia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using IDRSNET;
    using IPSxCore;
    using IPSxCore.Expression;

    /// <summary>
    /// Order in which the files of the input folder are read.
    /// </summary>
    public enum SortMode
    {
        /// <summary>
        /// Normal and SortByNameAscending both fall through to name order in InputFolder.GetFiles,
        /// because only ByTime and LastModified have their own cases there.
        /// </summary>
        Normal,
        SortByNameAscending,
        ByTime,
        /// <summary>
        /// This is an alias with the same value as ByTime, so either name selects creation-time
        /// order.
        /// </summary>
        SortedByCreationDate = ByTime,
        LastModified
    }

    public class InputFileFactory : PluginFactory
    {
        public InputFileFactory()
        {
            // Instance is set here so that InputFileSettings, built by CreateSettings, can hand
            // this factory to its base constructor.
            Instance = this;
            Description = new PluginDescription("Input", "InputFile", "Input file", "Read the image files of a folder", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new InputFile();
        }

        public override Settings CreateSettings()
        {
            return new InputFileSettings();
        }
    }

    /// <summary>
    /// Settings of the file input: the folder (an expression), whether subfolders are read and
    /// which, the order, duplex pairing, deletion of the read files, and the page handling the
    /// host passes on to the flow (arrangement, size limits, bitonal).
    /// </summary>
    public class InputFileSettings : Settings
    {
        /// <summary>
        /// This is the expression text the Filepath getter falls back to when no path was given.
        /// </summary>
        private const string DefaultFilepath = "System.InputDirectory";

        private StringExpression _filepath;

        internal InputFileSettings() : base(InputFileFactory.Instance)
        {
            IconString = "folder";
        }

        public StringExpression Filepath
        {
            // The expression is created on first read, so Filepath is never null, even before
            // SetOption or the setter has run.
            get { return _filepath ?? (_filepath = new StringExpression(DefaultFilepath)); }
            // Setting null makes the next read rebuild the default expression.
            set { _filepath = value; OnPropertyChanged("Filepath"); }
        }

        public bool Recurse { get; set; }

        /// <summary>
        /// Folders (';'-separated) whose files are read when recursing; empty reads every folder.
        /// </summary>
        public string IncludeFolderList { get; set; }

        /// <summary>
        /// Files (';'-separated) read instead of the folder's, e.g. those dropped on the program.
        /// </summary>
        public string IncludeFiles { get; set; }

        public SortMode Sorting { get; set; }

        public bool DeleteAfter { get; set; }

        /// <summary>
        /// Files come in front/rear pairs.
        /// </summary>
        public bool IsDuplex { get; set; }

        public bool Bitonal { get; set; }

        public Arrangement Arrangement { get; set; }

        public int MinSize { get; set; }

        public int MaxSize { get; set; }

        public int JpegQuality { get; set; } = -1;

        public string ImageType { get; set; }

        public override bool Validate(bool interactive, out string message)
        {
            message = null;
            // A path that is empty or fails to parse fails validation. The message is the
            // expression's own error text, or the word Filepath when Error is null.
            if (Filepath.IsEmpty || Filepath.HasError)
            {
                message = Filepath.Error ?? "Filepath";
                return false;
            }
            return true;
        }

        public override object Clone()
        {
            var settings = new InputFileSettings();
            settings.CopyBase(this);
            // A new StringExpression is built from the same text, so the clone never shares the
            // expression object with this instance.
            settings._filepath = new StringExpression(Filepath.Expression);
            settings.Recurse = Recurse;
            settings.IncludeFolderList = IncludeFolderList;
            settings.IncludeFiles = IncludeFiles;
            settings.Sorting = Sorting;
            settings.DeleteAfter = DeleteAfter;
            settings.IsDuplex = IsDuplex;
            settings.Bitonal = Bitonal;
            settings.Arrangement = Arrangement;
            settings.MinSize = MinSize;
            settings.MaxSize = MaxSize;
            settings.JpegQuality = JpegQuality;
            settings.ImageType = ImageType;
            return settings;
        }

        /// <summary>
        /// Names are matched case-insensitively through ToLower. Boolean options never fail: a
        /// value that does not parse switches the option off and still returns true. Enum and
        /// number options return false on bad input and keep their old value. Unknown names go to
        /// the base class.
        /// </summary>
        public override bool SetOption(string name, string value)
        {
            bool parsed;
            int number;
            switch (name.ToLower())
            {
                case "filepath":
                    Filepath = new StringExpression(value);
                    return true;
                case "recurse":
                    Recurse = bool.TryParse(value, out parsed) && parsed;
                    return true;
                case "includefolderlist":
                    IncludeFolderList = value;
                    return true;
                case "includefiles":
                    IncludeFiles = value;
                    return true;
                case "sorting":
                    SortMode sorting;
                    // Enum.TryParse is told to ignore case here, so "bytime" and "ByTime" both
                    // select ByTime.
                    if (!Enum.TryParse(value, true, out sorting))
                        return false;
                    Sorting = sorting;
                    return true;
                case "deleteafter":
                    DeleteAfter = bool.TryParse(value, out parsed) && parsed;
                    return true;
                case "duplex":
                    IsDuplex = bool.TryParse(value, out parsed) && parsed;
                    return true;
                case "bitonal":
                    Bitonal = bool.TryParse(value, out parsed) && parsed;
                    return true;
                case "arrangement":
                    Arrangement arrangement;
                    if (!Enum.TryParse(value, true, out arrangement))
                        return false;
                    Arrangement = arrangement;
                    return true;
                case "minsize":
                    if (!int.TryParse(value, out number))
                        return false;
                    MinSize = number;
                    return true;
                case "maxsize":
                    if (!int.TryParse(value, out number))
                        return false;
                    MaxSize = number;
                    return true;
                case "jpegquality":
                    if (!int.TryParse(value, out number))
                        return false;
                    JpegQuality = number;
                    return true;
                case "imagetype":
                    ImageType = value;
                    return true;
            }
            return base.SetOption(name, value);
        }

        /// <summary>
        /// Only filepath, duplex and sorting are answered here; every other name goes to the base
        /// class.
        /// </summary>
        public override string GetOption(string name)
        {
            switch (name.ToLower())
            {
                case "filepath":
                    return Filepath.Expression;
                case "duplex":
                    return IsDuplex.ToString();
                case "sorting":
                    return Sorting.ToString();
            }
            return base.GetOption(name);
        }

        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("filepath", Filepath.Expression ?? string.Empty);
            xml.WriteAttributeString("recurse", Recurse.ToString());
            // The two lists are written only when non-empty, so an absent attribute stands for an
            // empty list.
            if (!string.IsNullOrEmpty(IncludeFolderList))
                xml.WriteAttributeString("includeFolderList", IncludeFolderList);
            if (!string.IsNullOrEmpty(IncludeFiles))
                xml.WriteAttributeString("includeFiles", IncludeFiles);
            xml.WriteAttributeString("sorting", Sorting.ToString());
            xml.WriteAttributeString("deleteAfter", DeleteAfter.ToString());
            xml.WriteAttributeString("duplex", IsDuplex.ToString());
            xml.WriteAttributeString("bitonal", Bitonal.ToString());
            xml.WriteAttributeString("arrangement", Arrangement.ToString());
            xml.WriteAttributeString("minSize", MinSize.ToString());
            xml.WriteAttributeString("maxSize", MaxSize.ToString());
            base.Write(xml);
        }

        /// <summary>
        /// The included files when there are any, else the image files of the folder the
        /// expression gives, in the order of Sorting.
        /// </summary>
        public List<string> GetFiles(VariableCollection variables)
        {
            // Included files take precedence over the folder. They are split on ';', empty entries
            // are dropped, and the rest are returned in the given order, neither sorted nor
            // checked for existence. For example, "a.tif;;b.jpg" gives a.tif then b.jpg.
            if (!string.IsNullOrEmpty(IncludeFiles))
                return IncludeFiles.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // A result that is not a string becomes null, which InputFolder.GetFiles turns into an
            // empty list.
            var folder = Filepath.Evaluate(variables, false) as string;
            return InputFolder.GetFiles(folder, Recurse, IncludeFolderList, Sorting, SystemVariables.InputImagesWildcard);
        }
    }

    /// <summary>
    /// Lists the input files of a folder.
    /// </summary>
    public static class InputFolder
    {
        public static List<string> GetFiles(string folder, bool recurse, string includeFolderList, SortMode sorting, string wildcard)
        {
            // A missing or unset folder gives an empty list instead of reaching
            // Directory.GetFiles.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return new List<string>();

            // Included folders are made absolute (relative ones against the process's current
            // directory) and lose any trailing separator, so the prefix test below can append
            // exactly one.
            var included = (includeFolderList ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => Path.GetFullPath(f).TrimEnd(Path.DirectorySeparatorChar)).ToList();
            // Patterns are reduced to bare extensions: "*.tif; *.JPG" gives ".tif" and ".jpg",
            // which are compared with each file's lowercased extension.
            var extensions = wildcard.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => w.Trim().TrimStart('*').ToLowerInvariant()).ToList();
            // A file passes when its folder plus a separator starts with an included folder plus a
            // separator, ignoring case. Including in\a therefore accepts in\a\x.tif and
            // in\a\b\y.tif but not in\ab\z.tif.
            var files = Directory.GetFiles(folder, "*", recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Where(f => included.Count == 0 || included.Any(i => (Path.GetFullPath(Path.GetDirectoryName(f)) + Path.DirectorySeparatorChar).StartsWith(i + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)));

            switch (sorting)
            {
                case SortMode.ByTime:
                    // Files with equal timestamps are ordered by case-insensitive name, so their
                    // relative order does not depend on the file system's listing.
                    return files.OrderBy(File.GetCreationTimeUtc).ThenBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
                case SortMode.LastModified:
                    return files.OrderBy(File.GetLastWriteTimeUtc).ThenBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
                default:
                    return files.OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
            }
        }
    }

    /// <summary>
    /// Reads the files of the input folder: each pass hands the next page to the stream (each page
    /// of a multi-page TIFF or PDF in turn), and stops the stream when none is left.
    /// </summary>
    internal class InputFile : Plugin
    {
        public override PluginFactory Factory => InputFileFactory.Instance;

        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Run();
        }

        public override void End(IPluginContext context)
        {
            ((Context)context).End();
        }

        private class Context : IPluginContext
        {
            /// <summary>
            /// _files stays null until the first Run, so the folder expression is evaluated only
            /// once, with the variables as they stand at that moment.
            /// </summary>
            private Queue<string> _files;
            /// <summary>
            /// Holds the pages of the file currently being read, in reading order.
            /// </summary>
            private readonly Queue<string> _pages = new Queue<string>();
            /// <summary>
            /// Holds the original files taken from _files; these are the only files DeleteAfter
            /// removes.
            /// </summary>
            private readonly List<string> _read = new List<string>();
            /// <summary>
            /// Holds the per-page temporary files made by Split; End deletes them whatever the
            /// stream status.
            /// </summary>
            private readonly List<string> _temporary = new List<string>();
            /// <summary>
            /// Flips after every page handed over, including across file boundaries.
            /// </summary>
            private bool _rear;

            public Context(Settings settings) : base(settings)
            {
            }

            private InputFileSettings FileSettings => (InputFileSettings)Settings;

            public void Run()
            {
                if (_files == null)
                    _files = new Queue<string>(FileSettings.GetFiles(Stream.Global.Variables));

                // At most one file is split per pass, and only once the previous file's pages are
                // used up.
                if (_pages.Count == 0 && _files.Count > 0)
                    Split(_files.Dequeue());

                // No page is left even after trying the next file, so the list is exhausted; the
                // stream is stopped and no image is set.
                if (_pages.Count == 0)
                {
                    Stream.Status = StreamContext.StatusStop;
                    return;
                }

                Stream.Global.ImportMode = HardwareMode.CopyOnly;
                // With IsDuplex the second argument is true on every second page in reading order.
                // For example, a 3-page TIFF followed by a single-page file gives false, true,
                // false for the TIFF and then true for the next file. Without IsDuplex it is
                // always false.
                Stream.SetImage(_pages.Dequeue(), FileSettings.IsDuplex && _rear);
                _rear = !_rear;
            }

            /// <summary>
            /// Queues the pages of a file: the file itself, or one temporary file per page.
            /// </summary>
            private void Split(string path)
            {
                _read.Add(path);
                var extension = Path.GetExtension(path).ToLowerInvariant();
                // Only TIFF and PDF files are asked for a page count; every other type counts as
                // one page.
                var count = extension == ".tif" || extension == ".tiff" || extension == ".pdf"
                    ? CImage.GetPageCount(Idrs.Instance, path)
                    : 1;
                // A single page, or a count of zero, queues the file itself without copying it.
                if (count <= 1)
                {
                    _pages.Enqueue(path);
                    return;
                }

                for (uint i = 0; i < count; i++)
                {
                    using (var image = new CImage(Idrs.Instance))
                    {
                        image.Load(path, i);
                        // Bitonal pages are saved as G4-compressed TIFF and deeper ones as JPEG
                        // with default options, each under a unique name in the temp folder.
                        var page = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + (image.BitsPerPixel == 1 ? ".tif" : ".jpg"));
                        if (image.BitsPerPixel == 1)
                            image.Save(page, FileFormat.File_TIFF, new CImageOptionsTiff(CImageOptionsTiff.TiffCompression.TIFF_G4));
                        else
                            image.Save(page, FileFormat.File_JPEG, new CImageOptionsJpeg());
                        // The page is recorded for deletion before it is queued, so End removes it
                        // even if the stream stops before reaching it.
                        _temporary.Add(page);
                        _pages.Enqueue(page);
                    }
                }
            }

            public void End()
            {
                foreach (var page in _temporary)
                    FileIO.TryDelete(page);
                // Read files are deleted unless the stream was aborted. Files still waiting in
                // _files were never opened and are left in place.
                if (FileSettings.DeleteAfter && Stream.Status != StreamContext.StatusAbort)
                    foreach (var file in _read)
                        FileIO.TryDelete(file);
            }
        }
    }
}
