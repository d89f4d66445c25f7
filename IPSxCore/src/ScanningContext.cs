using System;
using System.IO;
using System.Xml;

namespace IPSxCore
{
    /// <summary>
    /// Describes the environment of one scan transaction, including metadata
    /// </summary>
    public class ScanningContext
    {
        /// <summary>
        /// Format version written alongside serialized contexts; Read only expects the Statistics
        /// block when the stored version is 2 or higher.
        /// </summary>
        public static int Version => 2;

        /// <summary>
        /// Globally unique ID
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// Cache directory that was current before this context took over; used as the parent
        /// folder when no explicit directory is set, and restored by Stop.
        /// </summary>
        private string oldCacheDirectory;
        private string directoryName = null;
        /// <summary>
        /// Directory where this scan's images live
        /// </summary>
        public string DirectoryName
        {
            // With no explicit directory the path is derived, e.g. cache "C:\Cache" and a new Guid
            // give "C:\Cache\<guid>".
            get { return directoryName ?? Path.Combine(oldCacheDirectory, Guid.ToString()); }
            // Empty strings are stored as null so the getter falls back to the derived path.
            set { directoryName = !String.IsNullOrEmpty(value) ? value : null; }
        }

        /// <summary>
        /// Scan start time
        /// </summary>
        public DateTime Start { get; private set; }

        /// <summary>
        /// Scan end time
        /// </summary>
        public DateTime End { get; private set; }

        /// <summary>
        /// Duration of scanning session; a TimeSpan object
        /// </summary>
        public TimeSpan Duration => End - Start;

        /// <summary>
        /// Station Id, a non-negative value to indicate IPSx.NET
        /// </summary>
        public int StationId { get; private set; }

        /// <summary>
        /// Station name (deprecated)
        /// </summary>
        public string StationName { get; private set; }

        /// <summary>
        /// Currently logged in user
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// TWAIN device name
        /// </summary>
        public string ScannerName { get; private set; }

        /// <summary>
        /// Statistics for this scan
        /// </summary>
        public Statistics Statistics { get; private set; }

        /// <summary>
        /// Captures the current cache directory first so a context read with an empty directory
        /// name still resolves a path under it.
        /// </summary>
        internal ScanningContext(BinaryReader reader, int version)
        {
            oldCacheDirectory = SystemVariables.CacheDirectory;
            Read(reader, version);
        }

        /// <summary>
        /// Constructs a new ScanningContext object, initiating a new context
        /// </summary>
        public ScanningContext()
        {
            // The Guid must be assigned before DirectoryName is read on the next lines, since the
            // derived path includes it.
            Guid = Guid.NewGuid();
            oldCacheDirectory = SystemVariables.CacheDirectory;
            // Redirects the shared cache directory into this scan's folder until Stop restores the
            // saved value; overlapping contexts would each save and restore the global in turn.
            SystemVariables.CacheDirectory = DirectoryName;
            Start = DateTime.UtcNow;

            StationName = SystemVariables.StationName;
            StationId = SystemVariables.StationId;

            UserName = SystemVariables.UserName;
            ScannerName = SystemVariables.ScannerName;
            Statistics = new StatisticsCreated();
        }

        /// <summary>
        /// Moves the directory name to point to the specified directory.  Useful for restoring from cache
        /// </summary>
        /// <param name="directory"></param>
        public void Move(string directory)
        {
            // Keeps the Guid as the leaf folder, so a restored scan lands in "<directory>\<guid>".
            DirectoryName = Path.Combine(directory, Guid.ToString());
        }

        /// <summary>
        /// Whether or not the context is empty; has no pages
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                string directory = DirectoryName;
                // A directory that was never created counts as empty rather than throwing.
                if (!Directory.Exists(directory))
                    return true;

                DirectoryInfo info = new DirectoryInfo(directory);
                // Files in subfolders count too, so any image anywhere under the scan folder makes
                // the context non-empty.
                return info.GetFiles("*.*", SearchOption.AllDirectories).Length == 0;
            }
        }

        /// <summary>
        /// Used to signal end of scanning session.  Call when you are done scanning
        /// </summary>
        public void Stop()
        {
            End = DateTime.UtcNow;

            // Must pair with the constructor; without it later scans keep writing into this scan's
            // folder.
            SystemVariables.CacheDirectory = oldCacheDirectory;
        }

        /// <summary>
        /// Field order must match Write exactly; version 1 data has no Statistics block, leaving
        /// Statistics unassigned.
        /// </summary>
        internal void Read(BinaryReader reader, int version)
        {
            Guid = new Guid(reader.ReadBytes(16));
            DirectoryName = reader.ReadString();
            Start = DateTime.FromBinary(reader.ReadInt64());
            End = DateTime.FromBinary(reader.ReadInt64());
            StationId = reader.ReadInt32();
            StationName = reader.ReadString();
            UserName = reader.ReadString();
            ScannerName = reader.ReadString();

            if (version >= 2)
            {
                // A flag of 0 means Statistics was null when written; 1 means a Statistics block
                // follows.
                int statisticsFlag = reader.ReadInt32();
                Statistics = statisticsFlag == 0 ? null : new Statistics(reader, version);
            }
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(Guid.ToByteArray());
            // Writes the raw field, not the property, so a derived path is stored as "" and is
            // re-derived from the cache directory on read.
            writer.Write(directoryName ?? "");
            writer.Write(Start.ToBinary());
            writer.Write(End.ToBinary());
            writer.Write(StationId);
            // BinaryWriter.Write(string) throws on null, so these strings must be set before
            // writing.
            writer.Write(StationName);
            writer.Write(UserName);
            writer.Write(ScannerName);

            if (Statistics != null)
            {
                writer.Write((int)1);
                Statistics.Write(writer);
            }
            else
                writer.Write((int)0);
        }

        public override string ToString()
        {
            return Start.ToString();
        }

        public void Log(TextWriter stream)
        {
            stream.WriteLine("  GENERAL");
            stream.WriteLine("    GUID = {0}", Guid);
            stream.WriteLine("    Directory Name = {0}", DirectoryName);
            stream.WriteLine("    User Name =  {0}", UserName);
            stream.WriteLine("    Scanner Name = {0}", ScannerName);
            
            stream.WriteLine();
            stream.WriteLine("  TIMING");
            stream.WriteLine("    Start = {0}", Start);
            stream.WriteLine("    End = {0}", End);
            // Duration is a TimeSpan, so it prints in hh:mm:ss form despite the "ms" label.
            stream.WriteLine("    Duration = {0} ms", Duration);

            stream.WriteLine();
            stream.WriteLine("  STATION");
            stream.WriteLine("    ID = {0}", StationId);
            stream.WriteLine("    Name = {0}", StationName);

            stream.WriteLine();
            stream.WriteLine("  STATISTICS");
            // Statistics may be null for version 1 data or a null flag, so the counts are skipped then.
            if (Statistics != null)
            {
                stream.WriteLine("    Folders = {0}", Statistics.Folders);
                stream.WriteLine("    Documents = {0}", Statistics.Documents);
                stream.WriteLine("    Pages = {0}", Statistics.Pages);
                stream.WriteLine("    Images = {0}", Statistics.Images);
            }

            stream.WriteLine();
        }

        /// <summary>
        /// An index of -1 or less omits the Index attribute.
        /// </summary>
        public void Log(XmlWriter xml, int index = -1)
        {
            xml.WriteStartElement("scan");

            if (index >= 0)
                xml.WriteAttributeString("Index", index.ToString());
            xml.WriteAttributeString("Guid", Guid.ToString());
            xml.WriteAttributeString("Directory", DirectoryName);

            // Negative station ids are left out of the XML.
            if (StationId >= 0)
                xml.WriteAttributeString("StationId", StationId.ToString());
            if (!String.IsNullOrEmpty(StationName))
                xml.WriteAttributeString("StationName", StationName);

            xml.WriteAttributeString("UserName", UserName);
            xml.WriteAttributeString("Scanner", ScannerName);

            // Only the date part is written, so start and end times of day are not recorded.
            xml.WriteAttributeString("Start", Start.ToShortDateString());
            xml.WriteAttributeString("End", End.ToShortDateString());
            xml.WriteAttributeString("Duration", Duration.ToString());

            if (Statistics != null)
            {
                xml.WriteAttributeString("Folders", Statistics.Folders.ToString());
                xml.WriteAttributeString("Documents", Statistics.Documents.ToString());
                xml.WriteAttributeString("Pages", Statistics.Pages.ToString());
                xml.WriteAttributeString("Images", Statistics.Images.ToString());
            }

            xml.WriteEndElement();
        }
    }
}
