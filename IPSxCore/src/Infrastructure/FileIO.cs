using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;

namespace IPSxCore
{
    /// <summary>
    /// How FileIO copies, extracts and prepares files.
    /// </summary>
    [Flags]
    public enum CopyFlags
    {
        None = 0,
        /// <summary>Replace an existing target.</summary>
        Overwrite = 0x1,
        ReplaceExisting = Overwrite,
        /// <summary>Replace an existing target only when the source is newer.</summary>
        Update = 0x2,
        /// <summary>Copy only where the target does not exist yet.</summary>
        AsDefault = 0x4,
        /// <summary>Save a replaced target into FileIO.BackupDir first.</summary>
        Backup = 0x8,
        NoBackup = 0x10,
        Recursive = 0x20,
        /// <summary>Move an existing target aside (name.bak, name.1.bak...) instead of deleting it.</summary>
        Rename = 0x40,
        CreateDirectory = 0x80,
        CreatePath = CreateDirectory,
        CreateAndKeepDirectory = 0x100,
        AppendToFile = 0x200,
        Block = 0x400,
        Share = 0x800,
        AccessShared = Share,
        /// <summary>Clear a read-only attribute that blocks the write.</summary>
        AllowForce = 0x1000,
        /// <summary>Keep the source's last write time on the copy.</summary>
        PreserveModyfied = 0x2000,
        WriteThrough = 0x4000,
    }

    /// <summary>
    /// File helpers: copies with retries and backups, deletes that do not throw, INI counters.
    /// </summary>
    public static class FileIO
    {
        /// <summary>Where CopyFlags.Backup saves replaced files; null keeps them beside the target.</summary>
        public static string BackupDir { get; set; }

        public static string GetTempPath()
        {
            string path = SystemVariables.TempDir;
            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetExtension(string path) => Path.GetExtension(path) ?? string.Empty;

        /// <summary>Size of the file in bytes, 0 when it cannot be read.</summary>
        public static float GetSize(string path)
        {
            try { return string.IsNullOrEmpty(path) || !File.Exists(path) ? 0 : new FileInfo(path).Length; }
            catch { return 0; }
        }

        public static bool TryDelete(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path)) return false;
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return !File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void Delete(string path, bool force = false)
        {
            if (!File.Exists(path)) return;
            if (force) File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }

        /// <summary>Deletes the files matching pattern in the directory and its subfolders, then the folders left empty.</summary>
        public static bool TryDeleteDirectory(string path, string pattern = "*.*")
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return true;
                bool ok = true;
                foreach (var file in Directory.GetFiles(path, pattern == "*.*" ? "*" : pattern, SearchOption.AllDirectories))
                    ok &= TryDelete(file);
                foreach (var dir in Directory.GetDirectories(path, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length))
                    if (!Directory.EnumerateFileSystemEntries(dir).Any()) Directory.Delete(dir);
                if (!Directory.EnumerateFileSystemEntries(path).Any()) Directory.Delete(path);
                return ok;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool TryRename(string source, string target) => TryMove(source, target);

        public static bool TryMove(string source, string target, bool overwrite = false, bool deleteSourceFolder = false)
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(target));
                Directory.CreateDirectory(dir);
                if (File.Exists(target))
                {
                    if (!overwrite && !string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                        return false;
                    Delete(target, true);
                }
                File.Move(source, target);
                if (deleteSourceFolder)
                {
                    string sourceDir = Path.GetDirectoryName(Path.GetFullPath(source));
                    if (Directory.Exists(sourceDir) && !Directory.EnumerateFileSystemEntries(sourceDir).Any())
                        Directory.Delete(sourceDir);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Creates the file or updates its last write time.</summary>
        public static void Touch(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            if (File.Exists(path)) File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
            else File.WriteAllBytes(path, new byte[0]);
        }

        /// <summary>Waits until the file exists and can be opened for reading.</summary>
        public static bool Wait(string path, int timeout = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeout);
            do
            {
                try
                {
                    if (File.Exists(path))
                        using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                            return true;
                }
                catch (IOException) { }
                Thread.Sleep(100);
            } while (DateTime.UtcNow < end);
            return false;
        }

        /// <summary>Takes an exclusive lock file, waiting up to timeout ms for another holder to release it.</summary>
        public static bool TryFileLock(string path, int timeout)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeout);
            do
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    using (new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                        return true;
                }
                catch (IOException) { }
                Thread.Sleep(100);
            } while (DateTime.UtcNow < end);
            return false;
        }

        /// <summary>
        /// True when path can be written: its folder is made, an existing file must open for
        /// writing (not locked, not read-only) and a missing one is created when create is set.
        /// With retry a locked file is tried again for about a second.
        /// </summary>
        public static bool TryWrite(string path, bool create = true, bool retry = false)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    if (File.Exists(path) || create)
                        using (new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)) { }
                    return true;
                }
                catch (IOException)
                {
                    if (!retry || i >= 5) return false;
                    Thread.Sleep(200);
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Tries to prepare path for writing, up to retries more times. Only a probe: unless
        /// appending, no file is left at path for the writer that follows.
        /// </summary>
        public static bool TryWrite(string path, CopyFlags flags, int retries)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    PrepareWrite(path, flags, 0);
                    using (new FileStream(path, (flags & CopyFlags.AppendToFile) != 0 ? FileMode.OpenOrCreate : FileMode.Create,
                        FileAccess.Write, (flags & CopyFlags.Share) != 0 ? FileShare.ReadWrite : FileShare.None)) { }
                    if ((flags & CopyFlags.AppendToFile) == 0)
                        File.Delete(path);
                    return true;
                }
                catch (Exception)
                {
                    if (i >= retries) return false;
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Makes path ready to be written: creates its folder and, unless appending, removes the
        /// existing file (or moves it aside with Rename, or into BackupDir with Backup). With no
        /// flag at all an existing file is refused (IOException).
        /// </summary>
        public static void PrepareWrite(this string path, CopyFlags flags = CopyFlags.Overwrite, int retries = 0)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                    Directory.CreateDirectory(dir);
                    if (File.Exists(path) && flags == CopyFlags.None)
                        throw new IOException("The file already exists: " + path);
                    if (File.Exists(path) && (flags & CopyFlags.AppendToFile) == 0)
                    {
                        if ((flags & CopyFlags.AllowForce) != 0 || (flags & CopyFlags.Overwrite) != 0)
                            File.SetAttributes(path, FileAttributes.Normal);
                        if ((flags & CopyFlags.Rename) != 0)
                            File.Move(path, GetBackupName(path));
                        else if ((flags & CopyFlags.Backup) != 0 && (flags & CopyFlags.NoBackup) == 0)
                            BackupFile(path);
                        else if ((flags & (CopyFlags.Overwrite | CopyFlags.Update)) != 0)
                            File.Delete(path);
                    }
                    return;
                }
                catch (IOException)
                {
                    if (i >= retries) throw;
                    Thread.Sleep(200);
                }
            }
        }

        public static bool CopyFile(string source, string target, CopyFlags flags = CopyFlags.Overwrite, string[] overwriteFiles = null, int retries = 0)
        {
            bool mustOverwrite = overwriteFiles != null && overwriteFiles.Any(n => string.Equals(n, Path.GetFileName(target), StringComparison.OrdinalIgnoreCase));
            if (File.Exists(target) && !mustOverwrite)
            {
                if ((flags & CopyFlags.AsDefault) != 0)
                    return false;
                if ((flags & CopyFlags.Update) != 0 && File.GetLastWriteTimeUtc(source) <= File.GetLastWriteTimeUtc(target))
                    return false;
                if ((flags & (CopyFlags.Overwrite | CopyFlags.Update | CopyFlags.Rename | CopyFlags.Backup)) == 0)
                    return false;
            }
            for (int i = 0; ; i++)
            {
                try
                {
                    PrepareWrite(target, (flags & ~CopyFlags.AppendToFile) | CopyFlags.Overwrite, 0);
                    File.Copy(source, target, true);
                    if ((flags & CopyFlags.PreserveModyfied) != 0)
                        File.SetLastWriteTimeUtc(target, File.GetLastWriteTimeUtc(source));
                    return true;
                }
                catch (IOException)
                {
                    if (i >= retries) throw;
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>Copies every file of a folder (with its subfolders) into another.</summary>
        public static void CopyFiles(string sourceDir, string targetDir, CopyFlags flags = CopyFlags.Overwrite | CopyFlags.Recursive)
        {
            CopyFiles(sourceDir, targetDir, "*", flags | CopyFlags.Recursive, null, 0);
        }

        /// <summary>Copies the files of sourceDir matching pattern into targetDir.</summary>
        public static void CopyFiles(string sourceDir, string targetDir, string pattern, CopyFlags flags, string[] overwriteFiles, int retries)
        {
            if (!Directory.Exists(sourceDir)) return;
            var option = (flags & CopyFlags.Recursive) != 0 ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            Directory.CreateDirectory(targetDir);
            foreach (var file in Directory.GetFiles(sourceDir, pattern, option))
            {
                string relative = file.Substring(sourceDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1);
                CopyFile(file, Path.Combine(targetDir, relative), flags, overwriteFiles, retries);
            }
        }

        /// <summary>Copies the listed files of sourceDir into targetDir, each keeping its folder under sourceDir.</summary>
        public static void CopyFiles(IEnumerable<string> files, string sourceDir, string targetDir, CopyFlags flags, string[] overwriteFiles, int retries)
        {
            Directory.CreateDirectory(targetDir);
            foreach (var file in files)
                CopyFile(file, Path.Combine(targetDir, file.Substring(sourceDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1)), flags, overwriteFiles, retries);
        }

        /// <summary>Extracts a zip archive into targetDir, file by file as CopyFile would copy them.</summary>
        public static void Extract(string archive, string targetDir, CopyFlags flags, string[] overwriteFiles)
        {
            using (var zip = ZipFile.OpenRead(archive))
            {
                foreach (var entry in zip.Entries)
                {
                    string target = Path.Combine(targetDir, entry.FullName.Replace('\\', Path.DirectorySeparatorChar));
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    bool mustOverwrite = overwriteFiles != null && overwriteFiles.Contains(entry.Name, StringComparer.OrdinalIgnoreCase);
                    if (File.Exists(target) && !mustOverwrite)
                    {
                        if ((flags & CopyFlags.AsDefault) != 0) continue;
                        if ((flags & CopyFlags.Update) != 0 && entry.LastWriteTime.UtcDateTime <= File.GetLastWriteTimeUtc(target)) continue;
                    }
                    PrepareWrite(target, flags | CopyFlags.Overwrite, 0);
                    entry.ExtractToFile(target, true);
                }
            }
        }

        /// <summary>Detects the encoding of a text file from its byte order mark (default UTF-8).</summary>
        public static Encoding GetFileEncoding(string path)
        {
            using (var reader = new StreamReader(path, Encoding.Default, true))
            {
                reader.Peek();
                return reader.CurrentEncoding;
            }
        }

        public static int ReadInteger(string path, int defaultValue = -1)
        {
            try
            {
                return File.Exists(path) && int.TryParse(File.ReadAllText(path).Trim(), out int value) ? value : defaultValue;
            }
            catch (IOException)
            {
                return defaultValue;
            }
        }

        public static void WriteInteger(string path, int value)
        {
            PrepareWrite(path, CopyFlags.Overwrite, 5);
            File.WriteAllText(path, value.ToString());
        }

        /// <summary>Reads key of section from an INI file into buffer; returns the number of characters read.</summary>
        public static int GetPrivateProfileCharBuffer(string section, string key, string defaultValue, char[] buffer, int size, string path)
        {
            string value = ReadIni(path).TryGetValue(section + "\0" + key, out string v) ? v : defaultValue ?? string.Empty;
            int length = Math.Min(value.Length, size - 1);
            value.CopyTo(0, buffer, 0, length);
            return length;
        }

        /// <summary>Writes key of section into an INI file, creating the file or section as needed.</summary>
        public static bool WritePrivateProfileString(string section, string key, string value, string path)
        {
            var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            int start = lines.FindIndex(l => l.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else
            {
                int end = lines.FindIndex(start + 1, l => l.TrimStart().StartsWith("["));
                if (end < 0) end = lines.Count;
                int at = lines.FindIndex(start + 1, end - start - 1, l => l.Split('=')[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase));
                if (at >= 0) lines[at] = key + "=" + value;
                else lines.Insert(end, key + "=" + value);
            }
            PrepareWrite(path, CopyFlags.Overwrite, 5);
            File.WriteAllLines(path, lines);
            return true;
        }

        /// <summary>Longest folder that holds every path.</summary>
        public static string GetCommonPath(this string[] paths)
        {
            if (paths == null || paths.Length == 0) return string.Empty;
            var split = paths.Select(p => Path.GetFullPath(p).Split(Path.DirectorySeparatorChar)).ToArray();
            int count = 0;
            while (split.All(s => s.Length > count && string.Equals(s[count], split[0][count], StringComparison.OrdinalIgnoreCase)))
                count++;
            return string.Join(Path.DirectorySeparatorChar.ToString(), split[0].Take(count));
        }

        private static Dictionary<string, string> ReadIni(string path)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path)) return values;
            string section = string.Empty;
            foreach (var raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (line.Contains("="))
                {
                    int at = line.IndexOf('=');
                    values[section + "\0" + line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
                }
            }
            return values;
        }

        private static string GetBackupName(string path)
        {
            string name = path + ".bak";
            for (int i = 1; File.Exists(name); i++) name = path + "." + i + ".bak";
            return name;
        }

        private static void BackupFile(string path)
        {
            string backup = BackupDir == null ? GetBackupName(path) : Path.Combine(BackupDir, Path.GetFileName(path));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(backup)));
            if (File.Exists(backup)) File.Delete(backup);
            File.Move(path, backup);
        }
    }
}
