/*
 * Writes ZIP archives with Aspose.Zip, encrypted with AES-256 when a password is given. The static
 * constructor applies the library licence once, before any archive method runs. Each method
 * prepares the target path, opens it with FileMode.Create so an existing file is truncated, adds
 * one entry per source file and saves the archive into that stream. ArchiveDocument and
 * ArchiveBatch run the same steps: they place the target under the common path of the folder keys,
 * name entries by their path below it, and can add a checksum text entry.
 */
using System.IO;
using System.Text;
using Aspose.Zip;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IPSxCore
{
    public static class ZipHelper
    { 
        static ZipHelper()
        {
            Init();
        }

        private static void Init()
        {
            // The licence is set by bare file name, with no directory. An exception here surfaces
            // as a TypeInitializationException on first use of ZipHelper.
            var license = new Aspose.Zip.License();
            license.SetLicense("Aspose.Total.NET.lic");
        }

        /// <summary>
        /// Keys are the files to read and values only supply the entry name, so folders are
        /// flattened, and two values with the same file name give the same entry name. A null
        /// password means no encryption settings.
        /// </summary>
        public static void ArchiveFiles(Dictionary<string, string> sources, string target, string password, int volumeSize = 0)
        {
            // The target is prepared for overwriting before File.Open recreates it.
            target.PrepareWrite(CopyFlags.NoBackup | CopyFlags.Overwrite, 0);
            var archiveEntrySettings = password == null ? new Aspose.Zip.Saving.ArchiveEntrySettings(null, null) 
                                                        : new Aspose.Zip.Saving.ArchiveEntrySettings(null, new Aspose.Zip.Saving.AesEcryptionSettings(password, Aspose.Zip.Saving.EncryptionMethod.AES256));
            using (FileStream targetStream = File.Open(target, FileMode.Create))
            using (Aspose.Zip.Archive archive = new Aspose.Zip.Archive(archiveEntrySettings))
            {
                foreach (var source in sources)
                {
                    FileInfo fileInfo = new FileInfo(source.Key);
                    string name = Path.GetFileName(source.Value);
                    archive.CreateEntry(name, fileInfo);
                }
                archive.Save(targetStream);
            }
        }
        /// <summary>
        /// archives maps each folder to its files, from source path to full destination path. The
        /// target is combined with the common path, so a relative target lands in that shared
        /// folder, while a rooted target replaces it, as Path.Combine does.
        /// </summary>
        public static void ArchiveDocument(Dictionary<string, Dictionary<string, string>> archives, string checksums, string target, string password, int volumeSize = 0)
        {
            var folders = new System.Collections.Generic.List<string>(archives.Keys);
            string commonPath = (folders).ToArray().GetCommonPath();
            target = Path.Combine(commonPath, target);
            target.PrepareWrite(CopyFlags.NoBackup | CopyFlags.Overwrite, 0);
            var archiveEntrySettings = password == null ? new Aspose.Zip.Saving.ArchiveEntrySettings(null, null) 
                                                        : new Aspose.Zip.Saving.ArchiveEntrySettings(null, new Aspose.Zip.Saving.AesEcryptionSettings(password, Aspose.Zip.Saving.EncryptionMethod.AES256));
            using (FileStream targetStream = File.Open(target, FileMode.Create))
            using (Aspose.Zip.Archive archive = new Aspose.Zip.Archive(archiveEntrySettings))
            {
                foreach (string folder in archives.Keys)
                {
                    var files = archives[folder];
                    foreach (var file in files)
                    {
                        FileInfo fileInfo = new FileInfo(file.Key);
                        // Each value must begin with the common path, since its first
                        // commonPath.Length characters are cut off to form the entry name; a
                        // shorter value throws.
                        string name = file.Value.Substring(commonPath.Length);
                        archive.CreateEntry(name, fileInfo);
                    }
                }
                // Checksum text is stored as UTF-8 under the target's base name plus .cks, e.g.
                // batch.zip gets batch.cks. Save runs inside the using block, so the memory stream
                // is still open while the archive is written.
                if (checksums != null)
                {
                    using (var md5Stream = new MemoryStream(Encoding.UTF8.GetBytes(checksums)))
                    {
                        string md5Entry = Path.GetFileNameWithoutExtension(target) + ".cks";
                        archive.CreateEntry(md5Entry, md5Stream);
                        archive.Save(targetStream);
                    }
                }
                else
                {
                    archive.Save(targetStream);
                }
            }
        }
        /// <summary>
        /// Same steps as ArchiveDocument: the target goes under the common path, entry names are
        /// made relative to it, and an optional .cks checksum entry is added.
        /// </summary>
        public static void ArchiveBatch(Dictionary<string, Dictionary<string, string>> archives, string checksums, string target, string password, int volumeSize = 0)
        {
            var folders = new System.Collections.Generic.List<string>(archives.Keys);
            string commonPath = (folders).ToArray().GetCommonPath();
            target = Path.Combine(commonPath, target);
            target.PrepareWrite(CopyFlags.NoBackup | CopyFlags.Overwrite, 0);
            var archiveEntrySettings = password == null ? new Aspose.Zip.Saving.ArchiveEntrySettings(null, null) 
                                                        : new Aspose.Zip.Saving.ArchiveEntrySettings(null, new Aspose.Zip.Saving.AesEcryptionSettings(password, Aspose.Zip.Saving.EncryptionMethod.AES256));
            using (FileStream targetStream = File.Open(target, FileMode.Create))
            using (Aspose.Zip.Archive archive = new Aspose.Zip.Archive(archiveEntrySettings))
            {
                foreach (string folder in archives.Keys)
                {
                    var files = archives[folder];
                    foreach (var file in files)
                    {
                        FileInfo fileInfo = new FileInfo(file.Key);
                        string name = file.Value.Substring(commonPath.Length);
                        archive.CreateEntry(name, fileInfo);
                    }
                }
                if (checksums != null)
                {
                    using (var md5Stream = new MemoryStream(Encoding.UTF8.GetBytes(checksums)))
                    {
                        string md5Entry = Path.GetFileNameWithoutExtension(target) + ".cks";
                        archive.CreateEntry(md5Entry, md5Stream);
                        archive.Save(targetStream);
                    }
                }
                else
                {
                    archive.Save(targetStream);
                }
            }
        }
    }
}
