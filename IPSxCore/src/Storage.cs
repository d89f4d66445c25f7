using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace IPSxCore
{
    /// <summary>
    /// Statistics that is embedded in the image set file
    /// </summary>
    [DebuggerDisplay("Folders = {Folders}, Batches = {Batches}, Documents = {Documents}, Pages = {Pages}, Images = {Images}")]
    public class Statistics
    {
        /// <summary>
        /// Number of counters, one per item type, indexed by the byte value of ItemType; this is
        /// also the fixed record length read and written in the storage files.
        /// </summary>
        private const int CounterCount = 17;

        bool isFlat;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly int[] counters = new int[CounterCount];

        /// <summary>
        /// Initializes a new instance of the Statistics class
        /// </summary>
        /// <param name="isFlat">Does the image set have a flat architecture ? (i.e. no folders or batches for example)</param>
        public Statistics(bool isFlat = false)
        {
            this.isFlat = isFlat;
        }

        /// <summary>
        /// Initializes a new instance of the Statistics class
        /// </summary>
        /// <param name="node">Node to tally up from</param>
        /// <param name="isFlat">Does the image set have a flat architecture ? (i.e. no folders or batches for example)</param>
        public Statistics(Node node, bool isFlat = false)
            : this(isFlat)
        {
            Add(node);
        }

        /// <summary>
        /// Initializes a new instance of the Statistics class
        /// </summary>
        /// <param name="reader">Source stream</param>
        internal Statistics(BinaryReader reader, int version)
        {
            Read(reader, version);
        }

        /// <summary>
        /// Gets the vallue of the counters
        /// </summary>
        public int[] Counters
        {
            get
            {
                return counters;
            }
        }

        /// <summary>
        /// Get the value of the counter for a certain type
        /// </summary>
        /// <param name="type">Item type</param>
        /// <returns>Instance count</returns>
        public int GetCounter(ItemType type)
        {
            return counters[(byte)type];
        }

        /// <summary>
        /// Is the image set flat ? (i.e. no folders, split documents or batches )
        /// </summary>
        /// <returns>Value indicating whether the image set is flat</returns>
        public bool IsFlat()
        {
            // "Flat" here means a root folder exists but no document has been counted; the isFlat
            // field set in the constructor is not consulted.
            return GetCounter(ItemType.RootFolder) != 0 && GetCounter(ItemType.Document) == 0;
        }

        /// <summary>
        /// Gets the number of recycled items
        /// </summary>
        public int Recycled
        {
            get
            {
                return GetCounter(ItemType.RecycleBin);
            }
        }

        /// <summary>
        /// Gets the number of dividers
        /// </summary>
        public int Dividers
        {
            get
            {
                return GetCounter(ItemType.Divider);
            }
        }

        /// <summary>
        /// Gets the number of batches
        /// </summary>
        public int Batches
        {
            get
            {
                return GetCounter(ItemType.Batch);
            }
        }

        /// <summary>
        /// Gets the number of folders
        /// </summary>
        public int Folders
        {
            get
            {
                return GetCounter(ItemType.Folder);
            }
        }

        /// <summary>
        /// Gets the number of documents. If the image set is not flat and no non-deleted document exists, 
        /// but existing dividers (and, thus, implying the presence of pages that do not belong to any document),
        /// then there is a virtual document
        /// </summary>
        public int Documents
        {
            get
            {
                int documents = GetCounter(ItemType.Document);
                if (documents == 0)
                {
                    int dividers = GetCounter(ItemType.Divider);
                    if (dividers != 0)
                        documents = dividers + 1; // still there are pages after the last divider
                }

                return documents;
            }
        }

        /// <summary>
        /// Gets the number of pages
        /// </summary>
        public int Pages
        {
            get
            {
                return GetCounter(ItemType.Page);
            }
        }

        /// <summary>
        /// Get the number of images
        /// </summary>
        public int Images
        {
            get
            {
                return GetCounter(ItemType.Image);
            }
        }

        /// <summary>
        /// Resets the statistics
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < CounterCount; i++)
                counters[i] = 0;
        }

        /// <summary>
        /// Adds an item
        /// </summary>
        /// <param name="type">Item type</param>
        internal void Add(ItemType type)
        {
            counters[(byte)type]++;
        }

        /// <summary>
        /// Adds an item
        /// </summary>
        /// <param name="item">Item type</param>
        internal void Add(Item item)
        {
            if (item == null)
                return;

            counters[(byte)item.Type]++;
        }

        /// <summary>
        /// Adds a node
        /// </summary>
        /// <param name="node"> Node</param>
        public void Add(Node node)
        {
            // Deleted nodes are skipped together with their whole subtree.
            if (node == null || node.IsDeleted)
                return;

            // Delayed nodes have no loaded item, so they are counted by their type alone.
            if (node.IsDelayed)
                Add(node.Type);
            else
                Add(node.Item);

            if (node.HasChildren())
            {
                foreach (Node child in node.Children)
                    Add(child);
            }
        }

        /// <summary>
        /// Write the statistics to a stream
        /// </summary>
        /// <param name="stream">Stream to log the statistics to</param>
        public void Log(System.IO.TextWriter stream)
        {
            for (int i = 0; i < CounterCount; i++)
                stream.WriteLine("{0}={1}", Item.TypeNames[i], counters[i]);
        }

        /// <summary>
        /// Read the statistics from a stream
        /// </summary>
        /// <param name="source">Source stream</param>
        internal void Read(BinaryReader reader, int version)
        {
            // Every version reads exactly CounterCount 32-bit integers; the version parameter does
            // not change the layout.
            for (int i = 0; i < CounterCount; i++)
                counters[i] = reader.ReadInt32();
        }

        /// <summary>
        /// Writes the statistics to a stream
        /// </summary>
        /// <param name="target">Target stream</param>
        internal void Write(BinaryWriter writer)
        {
            for (int i = 0; i < CounterCount; i++)
                writer.Write(counters[i]);
        }
    }

    /// <summary>
    /// Full statistics of created items by their type
    /// </summary>
    public class StatisticsCreated : Statistics
    {
        /// <summary>
        /// Initializes a new instance of the Statistics class
        /// </summary>
        public StatisticsCreated()
            : base(false)
        { }

        /// <summary>
        /// Initializes a new instance of the Statistics class
        /// </summary>
        /// <param name="node">Node to tally up from</param>
        public StatisticsCreated(Node node)
            : base(false)
        {
            Add(node);
        }

        /// <summary>
        /// Tally up items from a node and it's children
        /// </summary>
        /// <param name="node"> Node to tally up</param>
        internal void Add(Node node)
        {
            // Unlike the base Add, deleted nodes are counted here and null is not checked, so this
            // tallies everything ever created; delayed nodes are not counted at all.
            if (!node.IsDelayed)
            {
                Add(node.Item);
            }

            if (node.HasChildren())
            {
                foreach (Node child in node.Children)
                    Add(child);
            }
        }
    }

    /// <summary>
    /// A class that contains image set data and metadata. It is read and written in PLIb-IPS binary format
    /// </summary>
    public static class Storage
    {
        /// <summary>
        /// Written as the first value of both the index and the data file.
        /// </summary>
        private const uint CurrentVersion = 264;

        public static Node Root { get; private set; } = Node.Master;

        /// <summary>
        /// get statistics from an image
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>statistics</returns>
        public static Statistics GetStatistics(string path)
        {
            string indexPath = Path.ChangeExtension(path, ".idx");
            if (!File.Exists(indexPath))
                return null;

            Statistics statistics = null;
            Stream streamIndex = null;
            // A throwaway root folder is used, so reading statistics does not touch the main tree;
            // the shared scanning contexts the read clears are put back afterwards.
            RootFolder root = new RootFolder(".", false);
            List<ScanningContext> contexts = new List<ScanningContext>(Node.ContextList);

            try
            {
                streamIndex = File.OpenRead(indexPath);
                // No data stream is passed; only the index is needed to count nodes.
                Read(root.Node, streamIndex, null);
                statistics = new Statistics(root.Node);
            }
            catch (Exception e)
            {
                Log.TraceException(e);
            }
            finally
            {
                if (streamIndex != null)
                    streamIndex.Dispose();
                Node.ClearContextList();
                contexts.ForEach(Node.AddContext);
            }

            return statistics;
        }

        /// <summary>
        /// Read nodes from a structure
        /// </summary>
        /// <param name="root">Starting point node</param>
        /// <param name="streamIndex">Index file stream</param>
        /// <param name="streamData">Data file stream</param>
        public static void Read(Node root, Stream streamIndex, Stream streamData, bool isImporting = false)
        {
            var rootFolder = (RootFolder)root.Item;
            // Clears the shared scanning context list before a new read, so contexts from a
            // previous load do not stay in it.
            Node.ClearContextList();
            rootFolder.Open(streamIndex, streamData);
            rootFolder.Read(isImporting);
        }

        /// <summary>
        /// Read data from a file to all nodes that require loading of content
        /// </summary>
        /// <param name="streamData"></param>
        public static void ReadItems(Stream streamData)
        {
            using (BinaryReader reader = new BinaryReader(streamData))
            {
                Node.Master.ReadItems(reader);
                reader.Close();
            }
        }

        /// <summary>
        /// Writes the node tree to a structure
        /// </summary>
        /// <param name="root">Starting point node</param>
        /// <param name="streamIndex">Index file stream</param>
        /// <param name="streamData">Data file stream</param>
        public static void Write(Node root, Stream streamIndex, Stream streamData)
        {
            using (BinaryWriter writerIndex = new BinaryWriter(streamIndex))
            {
                using (BinaryWriter writerData = new BinaryWriter(streamData))
                {
                    // Order matters for readers: version, then the scanning contexts (index only),
                    // then the node tree split across both files.
                    writerIndex.Write(CurrentVersion);
                    writerData.Write(CurrentVersion);
                    Node.WriteScanningContexts(writerIndex);
                    root.Write(writerIndex, writerData);
                    writerIndex.Close();
                    writerData.Close();
                }
            }
        }

        /// <summary>
        /// Export a sub-folder of the IPS main tree to another location
        /// </summary>
        /// <param name="nodePath">Path in the storage manager's tree</param>
        /// <param name="exportPath">Path on disk</param>
        /// <param name="overwrite">Value indicating whether to overwrite</param>
        public static void Export(string nodePath, string exportPath, bool overwrite, string userName = null, string password = null)
        {
            Node rootNode = Node.Master.Find(nodePath);
            Export(rootNode, exportPath, overwrite, userName, password);
        }

        /// <summary>
        /// Export a sub-folder of the IPS main tree to another location
        /// </summary>
        /// <param name="rootNode">Root node of the sub-tree</param>
        /// <param name="exportPath">Path on disk</param>
        /// <param name="overwrite">Value indicating whether to overwrite</param>
        public static void Export(Node rootNode, string exportPath, bool overwrite, string userName=null, string password=null)
        {
            if (rootNode == null)
                throw new ArgumentException("rootNode");
            if (string.IsNullOrWhiteSpace(exportPath))
                throw new ArgumentException("exportPath");

            string indexPath = Path.ChangeExtension(exportPath, ".idx");
            string dataPath = Path.ChangeExtension(exportPath, ".dat");

		    CopyFlags flags = overwrite ? CopyFlags.Overwrite : CopyFlags.None;
            // PrepareWrite runs before anything is written, so a refused target stops the export
            // early.
            FileIO.PrepareWrite(indexPath, flags, 0); // for file extension checks
            FileIO.PrepareWrite(dataPath, flags, 0); // for file extension checks
         
            BinaryWriter writerIndex = null;
            BinaryWriter writerData = null;

            try
            {
                string path = Path.GetDirectoryName(exportPath);
                // External content is exported into the target's directory before the index and
                // data files are created.
                rootNode.DoExternalExport(path, overwrite);
                using(Stream streamIndex = File.Create(indexPath))
                {
                    using(Stream streamData = File.Create(dataPath))
                    {
                        writerIndex = new BinaryWriter(streamIndex);
			            writerData = new BinaryWriter(streamData);
			            writerIndex.Write(CurrentVersion);
			            writerData.Write(CurrentVersion);
			            Node.WriteScanningContexts(writerIndex);
			            rootNode.Write(writerIndex, writerData); // child counts changed
			            writerIndex.Close();
			            writerData.Close();
                    }
                }
            }
            finally
            {
                if(writerData != null)
                    writerData.Dispose();
                if(writerIndex != null)
                    writerIndex.Dispose();
            }
        }

        /// <summary>
        /// Import a subfolder from another image set into the IPS main tree
        /// </summary>
        /// <param name="nodePath">Path in the storage manager's tree</param>
        /// <param name="importPath">Import path on disk</param>
        /// <param name="hwMode">Hardware mode percedure to follow</param>
        public static void Import(string nodePath, string importPath, HardwareMode hwMode)
        {
            Node rootNode = Node.Master.Find(nodePath);
            Import(rootNode, importPath, hwMode);
        }

        private static void GetFiles(string directoryPath, List<string> fileList, List<string> extList)
        {
            string[] files = Directory.GetFiles(directoryPath);
            foreach (string f in files)
                if(extList.Contains(Path.GetExtension((f)))) fileList.Add(Path.GetFullPath(f));

            string[] dirs = Directory.GetDirectories(directoryPath);
            foreach (string d in dirs)
                GetFiles(Path.GetFullPath(d), fileList, extList);

        }

        public static void UpdatePaths(string directory)
        {
            foreach (ScanningContext context in Node.ContextList)
                context.Move(directory);
        }

        /// <summary>
        /// Import a subfolder from another image set into a node
        /// </summary>
        /// <param name="rootNode">Hosting node</param>
        /// <param name="path">Import file path</param>
        /// <param name="hwMode">Hardware mode percedure to follow</param>
        public static void Import(Node rootNode, string importPath, HardwareMode hwMode = HardwareMode.InPlace)
        {
            bool cleanFailure = true;
            bool move = false;
            bool deleteImport = false;

            List <string> exts = new List<string>() { ".jpeg", ".jpg", ".tif", ".tiff", ".bmp", ".png" };
            List <string> fileList = new List<string>();

            if (string.IsNullOrWhiteSpace(importPath))
                throw new ArgumentNullException("importPath");

            string importDirectory = Path.GetFullPath(Path.GetDirectoryName(importPath));
            string destDirectory = SystemVariables.CacheDirectory;

            if (rootNode == null)
                throw new ArgumentNullException("no rootNode specified");

            string indexImport = Path.ChangeExtension(importPath, ".idx");
            if (!File.Exists(indexImport))
                throw new FileNotFoundException("index file missing : " + indexImport);

            // The temporary copies sit at the same relative spot under the cache directory, with
            // ".tmp" appended; the mapping is a plain string replace of the import directory.
            string indexTempImport = String.Format("{0}.tmp", indexImport.Replace(importDirectory, destDirectory));

            string dataImport = Path.ChangeExtension(importPath, ".dat");
            if (!File.Exists(dataImport))
                throw new FileNotFoundException("data file missing : " + dataImport);
            string dataTempImport = String.Format("{0}.tmp", dataImport.Replace(importDirectory, destDirectory));

            BinaryReader readerIndex = null;
            BinaryReader readerData = null;
            string originalName = rootNode.Name;
            int count;
            int position = -1;

            if (hwMode == HardwareMode.SmartMove)
            {
                string source = Directory.GetDirectoryRoot(importDirectory);
                string dest = Directory.GetDirectoryRoot(SystemVariables.CacheDirectory);
                // SmartMove becomes a plain move when the source and the cache share a drive root,
                // otherwise a copy followed by a delete.
                hwMode = string.Compare(source, dest, true) == 0 ? HardwareMode.PlainMove : HardwareMode.CopyDelete;
            }

            try
            {
                if (hwMode == HardwareMode.CopyOnly || hwMode == HardwareMode.CopyDelete)
                {
                    GetFiles(importDirectory, fileList, exts);
                    FileIO.CopyFiles(fileList, importDirectory, destDirectory, CopyFlags.Update, null, 5);
                    if (hwMode == HardwareMode.CopyDelete)
                    {
                        File.Copy(indexImport, indexTempImport);
                        File.Copy(dataImport, dataTempImport);
                    }
                    deleteImport = true; // files were copied
                }

                // Scanning contexts added by this import are counted as the difference in
                // ContextCount before and after the read.
                count = Node.ContextCount;
                Stream streamIndex = File.OpenRead(indexImport);
                Stream streamData = File.OpenRead(dataImport);
                readerIndex = new BinaryReader(streamIndex);
                readerData = new BinaryReader(streamData);
                // The version of both files, written first by Export (as RootFolder.Open reads it).
                readerIndex.ReadUInt32();
                readerData.ReadUInt32();
                Node.ReadScanningContexts(readerIndex);
                // The imported subtree is appended after the existing children, so this position
                // is where it is removed again on failure.
                position = rootNode.ChildCount;
                rootNode.Read(readerIndex, readerData);
                readerIndex.Close();
                readerData.Close();

                count = Node.ContextCount - count;
                string newDirectory = (hwMode == HardwareMode.InPlace) ? importDirectory : destDirectory;

                for (int i = Node.ContextCount - count; i < Node.ContextCount; i++)
                {
                    // Takes the last count contexts, which are the newly read set appended at the
                    // end of the list.
                    ScanningContext scanningContext = Node.GetContext(i);
                    if (hwMode == HardwareMode.PlainMove)
                    {
                        // For a plain move, each context folder found in the import directory is
                        // remembered so it can be moved into the cache.
                        string path = Path.Combine(importDirectory, Path.GetFileName(scanningContext.DirectoryName));
                        if (Directory.Exists(path))
                            fileList.Add(path);
                    }
                    scanningContext.Move(newDirectory);
                }

                if (hwMode == HardwareMode.CopyDelete)
                {
                    // The source is removed only after the copies exist; move marks that from here
                    // on a restore needs the copies.
                    Directory.Delete(importDirectory, true);
                    move = true;
                }

                if (hwMode == HardwareMode.PlainMove)
                {
                    move = true; // restore whatever has been moved if a step below fails
                    foreach (string path in fileList)
                    {
                        string pathTo = path.Replace(importDirectory, destDirectory);
                        Directory.Move(path, pathTo);
                    }

                    File.Move(indexImport, indexTempImport);
                    File.Move(dataImport, dataTempImport);
                    Directory.Delete(importDirectory, true);
                    // The flag was set before the first move, so a failure in this block will try
                    // to restore the files.
                    move = true; // act as if it had succeeded
                }

                // Reached only if every step succeeded; any exception leaves cleanFailure true and
                // the finally block rolls back.
                cleanFailure = false;
            }
            finally
            {
                // Runs on success and failure alike to restore the host node's name.
                rootNode.Rename(originalName, true, true); // because the node had already been renamed with the wrong scanning context index
                if (readerData != null)
                    readerData.Dispose();
                if (readerIndex != null)
                    readerIndex.Dispose();
                if (cleanFailure)
                {
                    // if failed, remove the tree sub part
                    if (position > -1)
                        rootNode.DeleteAt(position);

                    // if failed at a point where restore is possible
                    if (move)
                    {
                        if (!Directory.Exists(importDirectory))
                            Directory.CreateDirectory(importDirectory);

                        // After a copy and delete, the images are copied back from the cache to
                        // their original paths.
                        if (hwMode == HardwareMode.CopyDelete)
                        {
                            foreach (string path in fileList)
                            {
                                string newPath = path.Replace(importDirectory, destDirectory);
                                if (FileIO.TryWrite(path, false, true))
                                    File.Copy(newPath, path);
                                else
                                    throw new Exception("Unable to copy file.");
                            }
                        }
                        if (hwMode == HardwareMode.PlainMove)
                        {
                            foreach (string path in fileList)
                            {
                                string pathTo = path.Replace(importDirectory, destDirectory);
                                if (Directory.Exists(pathTo))
                                    Directory.Move(pathTo, path);
                            }
                        }
                       

                        // The index and data files are moved back from their ".tmp" copies.
                        if (File.Exists(indexTempImport))
                             File.Move(indexTempImport, indexImport);
                        if (File.Exists(dataTempImport))
                             File.Move(dataTempImport, dataImport);

                    }
                    
                    // remove imported images cache directories from Cache directory
                    if (deleteImport)
                    {
                        foreach (string file in fileList)
                        {
                            string pathTo = file.Replace(importDirectory, destDirectory);
                            File.Delete(pathTo);
                        }

                    }
                }
                else
                {
                      // On success the ".tmp" copies of the index and data are no longer needed.
                      if (File.Exists(indexTempImport))
                        File.Delete(indexTempImport);
                    if (File.Exists(dataTempImport))
                        File.Delete(dataTempImport);
				}

            }
        }

        /// <summary>
        /// Load node values from files
        /// </summary>
        /// <param name="root">Starting point node</param>
        /// <param name="path">File path</param>
        public static void Load(Node root, string path, bool isImporting = false)
        {
            // Root is replaced even if the index file is missing and the load then throws.
            Root = root;
            string indexPath = Path.ChangeExtension(path, ".idx");
            string dataPath = Path.ChangeExtension(path, ".dat");
            if (!File.Exists(indexPath))
                throw new FileNotFoundException("Loading storage " + path);

            Stream streamIndex = null;
            Stream streamData = null;
            try
            {
                streamIndex = File.OpenRead(indexPath);
                // The data file is optional; without it only the index is read.
                if (File.Exists(dataPath))
                    streamData = File.OpenRead(dataPath);

                Read(root, streamIndex, streamData, isImporting);
            }
            finally
            {
                if (streamData != null)
                    streamData.Dispose();
                if (streamIndex != null)
                    streamIndex.Dispose();
            }
        }

        /// <summary>
        /// Save node values to files
        /// </summary>
        /// <param name="root">Starting point node</param>
        /// <param name="path">File path</param>
        public static void Save(Node root, string path)
        {
            string indexPath = Path.ChangeExtension(path, ".idx");
            // Only the index file is checked for writability; the data file is created without
            // that check.
            if (!FileIO.TryWrite(indexPath, false, true))
                throw new Exception("Unable to save index file.");

            string dataPath = Path.ChangeExtension(path, ".dat");
            using (Stream streamIndex = File.Create(indexPath))
            {
                using (Stream streamData = File.Create(dataPath))
                {
                    Write(root, streamIndex, streamData);
                }
            }
        }
    }
}
