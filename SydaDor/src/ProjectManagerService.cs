/*
 * Serves a repository of managed projects and batches over several service contracts: it appends
 * to a shared rotating log, loads the configuration, remembers the client identity, moves files in
 * and out, keeps counters, takes lock files and signs users in. A constructor fills
 * CurrentConfiguration from a local folder or a remote service. Almost every later call first
 * passes its token through CheckToken, which looks the token up as a user id in that
 * configuration. Paths from callers are joined to the repository root and refused when they
 * resolve outside it. Work that other processes may do at the same moment is serialized with named
 * Global mutexes: one per log, one per file base name, one per batch or project, and listing
 * mutexes for deletions.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using IPSxCore;
using RenvaVel;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class ProjectManagerService : IProjectServiceHttp, IProjectServiceMtom, ILoginService
    {
        /// <summary>
        /// Byte count, 0x20000 = 131072. RotateLog moves about this much of the oldest log text
        /// into a dated archive file, and it also forms the base of the rotation threshold.
        /// </summary>
        private const int _defaultLogSize = 0x20000;
        /// <summary>
        /// Margin added to _defaultLogSize. Rotation starts only once the current log reaches
        /// 131072 + 8192 = 139264 bytes, so appends made just past 131072 bytes do not rotate the
        /// log each time.
        /// </summary>
        private const int _logMinSize = 0x2000;
        public static int _blockSize = 0x4000;

        /// <summary>
        /// Stays empty until OpenLocalConfiguration sets it to the repository's Logs folder.
        /// OpenRemoteConfiguration never sets it or _logPath.
        /// </summary>
        private string _logDir = string.Empty;
        private string _logPath = string.Empty;
        /// <summary>
        /// Cap on the combined size of every file in the log folder, in megabytes. TruncateLog
        /// multiplies it by 1024 * 1024, so the default 100 allows 104857600 bytes.
        /// </summary>
        private long _logMaxMb = 100;
        private int _logMaxDays = 7;
        /// <summary>
        /// Minimum gap between two CleanupLog runs, in minutes. The default 12 * 60 = 720 is
        /// replaced by the service settings in OpenLocalConfiguration.
        /// </summary>
        private int _logCleanupMinutes = (12 * 60);
        /// <summary>
        /// MinValue makes the elapsed time in CleanupLog huge, so the first call after construction
        /// always runs the truncation.
        /// </summary>
        private DateTime _lastLogCleanup = DateTime.MinValue;

        public string LogDir
        {
            get { return _logDir; }
        }

        /// <summary>
        /// Points _logPath at a file in the log folder. It returns true when that file already
        /// exists or could be created empty. _logPath keeps the new path even when the method
        /// returns false, so later appends still target it.
        /// </summary>
        public bool SetLogFile(string filename)
        {
            _logPath = Path.Combine(_logDir, filename);
            if (File.Exists(_logPath))
                return true;

            // The empty file is created only when FileIO.TryWrite returns true. Otherwise no file
            // is made and false is returned.
            if (FileIO.TryWrite(_logPath))
            {
                File.WriteAllText(_logPath, "");
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Walks the log folder newest first, keeping a running total of the sizes it keeps. A file
        /// is deleted when it is older than _logMaxDays or would push the total past the cap.
        /// Example with a 100 MB cap and files of 60, 50 and 10 MB, newest first: 60 is kept, 60 +
        /// 50 = 110 exceeds the cap so the 50 MB file goes, and 60 + 10 = 70 is kept. The current
        /// log lives in the same folder and is judged like any other file.
        /// </summary>
        private void TruncateLog()
        {
            if (!Directory.Exists(_logDir))
                return;
            // Sorting newest first means that when the cap is reached, older files are the ones
            // removed and recent ones survive.
            var logs = new DirectoryInfo(_logDir).GetFiles().OrderByDescending(l => l.LastWriteTime);
            long total = 0;
            var now = DateTime.Now;
            foreach (var l in logs)
            {
                bool tooOld = (now - l.LastWriteTime).TotalDays > _logMaxDays;
                bool tooBig = total + l.Length > _logMaxMb * 1024L * 1024L;
                if (tooOld || tooBig)
                    l.Delete();
                else
                    total += l.Length;
            }
        }

        /// <summary>
        /// Splits an oversized current log. Lines from its start are copied into a new
        /// timestamp-named file until that file holds 131072 bytes. Every later line is buffered in
        /// memory and written back as the whole new content of the current log. The oldest text is
        /// archived and the newest stays in place. A log below 139264 bytes is left alone.
        /// </summary>
        private void RotateLog()
        {
            if (!File.Exists(_logPath))
                return;

            var logFile = new FileInfo(_logPath);
            if (logFile.Length < _defaultLogSize + _logMinSize)
                return;

            // The archive name is the local time to the second in an invariant format, for example
            // 20240101-093000 with no extension, so names sort in time order. TruncateLog later
            // ages these files out like any other.
            var revPath = Path.Combine(_logDir, DateTime.Now.ToString("yyyyMMdd-HHmmss", System.Globalization.CultureInfo.InvariantCulture));
            using (MemoryStream stream = new MemoryStream())
            {
                // FileShare.None opens the log exclusively. If another handle holds it, the
                // constructor throws and TryRotateLog retries.
                using (FileStream fs = new FileStream(_logPath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    if (fs.Length > 0)
                    {
                        using (StreamReader reader = new StreamReader(fs))
                        {
                            using (var writer = new StreamWriter(revPath))
                            {
                                // AutoFlush pushes each line to disk at once, so BaseStream.Length
                                // in the loop test is the real archive size. With buffering the
                                // length would lag and far more than the limit would be copied
                                // before the loop stopped.
                                writer.AutoFlush = true;
                                while (writer.BaseStream.Length < _defaultLogSize)
                                {
                                    string line = reader.ReadLine();
                                    // A null line (end of file) or an empty line ends the copy
                                    // early. The reader then carries on from that point for the
                                    // remainder below.
                                    if (string.IsNullOrEmpty(line)) break;
                                    writer.WriteLine(line);
                                }
                            }
                            // This writer is flushed but not disposed, because disposing it would
                            // also close the MemoryStream that is read back further down.
                            StreamWriter memoryWriter = new StreamWriter(stream);
                            string hold;
                            while ((hold = reader.ReadLine()) != null)
                            {
                                memoryWriter.WriteLine(hold);
                            }
                            memoryWriter.Flush();
                        }
                    }
                }
                // The current log is rewritten only when some text remains after the archived
                // part. When everything went to the archive, the current file is left as it was.
                if (stream != null && stream.CanSeek && stream.Length > 0)
                {
                    // Truncate empties the log before the buffered remainder is copied in from
                    // position 0. The Seek is needed because the writer left the memory position
                    // at the end.
                    using (FileStream fs = new FileStream(_logPath, FileMode.Truncate, FileAccess.Write, FileShare.None))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.CopyTo(fs);
                    }
                }
            }
        }

        /// <summary>
        /// Throttled entry point for TruncateLog. It returns at once until _logCleanupMinutes have
        /// passed since the last run. The mutex name is the same one Log uses, so deleting files
        /// never overlaps an append or a rotation by any process that uses that name.
        /// </summary>
        public void CleanupLog()
        {
            if ((DateTime.Now - _lastLogCleanup).TotalMinutes < _logCleanupMinutes)
                return;

            // The mutex name depends on ReposType, so the service and the server repository types
            // each get their own log mutex.
            string logName = ManagedProjectServiceFacade.ReposType == ReposType.Service ? "ipsx-servicelog" : "ipsx-serverlog";
            MutexHelper.DoAction(@"Global\" + logName, TruncateLog);

            _lastLogCleanup = DateTime.Now;
        }

        /// <summary>
        /// Merges a log file that lies in the log folder into the current log, then deletes it. A
        /// name that resolves outside _logDir, or a file that does not exist, is ignored without
        /// error. A rooted name is also caught here, because Path.Combine returns it unchanged and
        /// the folder check then rejects it.
        /// </summary>
        public void ConcatLog(Guid token, string file)
        {
            CheckToken(token);

            var filePath = Path.Combine(_logDir, file);
            if (!IsWithinFolder(_logDir, filePath) || !File.Exists(filePath))
                return;

            // The entries are read before the append and the delete comes after it, so the lines
            // reach the current log before their source file disappears.
            var entries = File.ReadAllLines(filePath);
            Log(entries);
            FileIO.Delete(filePath, true);
        }

        /// <summary>
        /// Builds one pipe-separated entry and appends it under the log mutex. Field order: local
        /// time, ip, user, project, batch, activity, status, message. CreateManagedBatch passes an
        /// empty ip, so its entries have an empty second field, as in
        /// time||name|project|batch|activity|status|message. The time text uses the current
        /// culture's format.
        /// </summary>
        public void Log(Guid token, string message, string user, string ip, string project, string batch, string activity, string status)
        {
            CheckToken(token);

            var entry = DateTime.Now.ToLocalTime() + "|" + ip + "|" + user + "|" + project + "|" + batch + "|" + activity + "|" + status + "|" + message;
            Log(new[] { entry });
        }

        /// <summary>
        /// Makes up to five attempts, 100 ms apart. Failures 1 to 4 are traced as warnings. The
        /// fifth is traced as an exception and swallowed, so a rotation failure never stops the
        /// append that follows.
        /// </summary>
        private void TryRotateLog()
        {
            for (int i = 0; i < 5; ++i)
            {
                try
                {
                    RotateLog();
                }
                catch (Exception ex)
                {
                    if (i < 4)
                    {
                        IPSxCore.Log.TraceWarning("TryRotateLog fail " + ex);
                        Thread.Sleep(100);
                    }
                    else
                        IPSxCore.Log.TraceException(ex);
                    // continue starts the next attempt after a failure. The break below is reached
                    // only after a successful attempt.
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Same retry policy as TryRotateLog, applied to appending. Each attempt reopens the file
        /// and writes the whole array from its first entry, and a failure on the last attempt is
        /// traced, not thrown.
        /// </summary>
        private void TryAppend(string[] entries)
        {
            for (int i = 0; i < 5; ++i)
            {
                try
                {
                    using (var writer = File.AppendText(_logPath))
                    {
                        foreach (var entry in entries)
                            writer.WriteLine(entry);
                    }
                }
                catch (Exception ex)
                {
                    if (i < 4)
                    {
                        IPSxCore.Log.TraceWarning("TryAppend fail " + ex);
                        Thread.Sleep(100);
                    }
                    else
                        IPSxCore.Log.TraceException(ex);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Under the machine-wide log mutex, the log is rotated first and then appended to.
        /// Rotating before appending keeps the file from growing far past the threshold between
        /// rotations. The entries are handed through DoAction as the lambda's argument e.
        /// </summary>
        private void Log(string[] entries)
        {
            // Use a system mutex to ensure exclusive access to the log file
            string logName = ManagedProjectServiceFacade.ReposType == ReposType.Service ? "ipsx-servicelog" : "ipsx-serverlog";
            MutexHelper.DoAction(@"Global\" + logName, e =>
            {
                TryRotateLog();
                TryAppend(e);
            }, entries);
        }

        #region ILoginService

        /// <summary>
        /// Set by whichever constructor runs. Most methods below dereference it without a null
        /// test, so it must be loaded before any token-checked call.
        /// </summary>
        public ProjectManager CurrentConfiguration { get; private set; }

        /// <summary>
        /// Set by GetManagedProject and cleared by DeleteManagedProject when that project is
        /// deleted. SaveProject and SaveConfiguration act on it.
        /// </summary>
        private ManagedProject CurrentManagedProject { get; set; }

        public ProjectManagerService(string repositoryPath)
        {
            OpenLocalConfiguration(repositoryPath);
        }

        public ProjectManagerService(ProjectManagerRemoteService remoteService)
        {
            OpenRemoteConfiguration(remoteService);
        }

        public void OpenConfiguration()
        {
        }

        /// <summary>
        /// A null path means ProjectManager.LocalRepositoryPath. When the remote-server setting is
        /// on and a Server subfolder exists, access control is loaded from that subfolder. If
        /// loading from the first choice returns null, it falls back to the repository root. The
        /// configuration becomes read-only only when the remote-server setting is on and that first
        /// load succeeded. That includes the case with no Server folder, where the first choice is
        /// the root itself.
        /// </summary>
        public void OpenLocalConfiguration(string repositoryPath = null)
        {
            if (repositoryPath == null)
                repositoryPath = ProjectManager.LocalRepositoryPath;
            string accessControlPath = repositoryPath;
            bool useRemoteServer = ManagedProjectServiceSettings.Settings.UseRemoteServer;
            if (useRemoteServer)
            {
                var serverAcPath = Path.Combine(repositoryPath, "Server");
                if (Directory.Exists(serverAcPath))
                    accessControlPath = serverAcPath;
            }
            var accessControl = AccessControl.Load(accessControlPath);
            bool accessControlMissing = accessControl == null;
            if (accessControlMissing)
                accessControl = AccessControl.Load(repositoryPath);
            CurrentConfiguration = ProjectManager.Load(repositoryPath, accessControl, true);
            if (useRemoteServer && !accessControlMissing)
                CurrentConfiguration.SetReadOnly();
            // The log folder is the repository's Logs subfolder and the active log is named
            // current. The size, age and cleanup settings are copied in afterwards, and only
            // TruncateLog and CleanupLog read them.
            _logDir = Path.Combine(repositoryPath, "Logs");
            SetLogFile("current");
            _logMaxMb = ManagedProjectServiceSettings.Settings.ServiceLogMaxMb;
            _logMaxDays = ManagedProjectServiceSettings.Settings.ServiceLogMaxDays;
            _logCleanupMinutes = ManagedProjectServiceSettings.Settings.ServiceLogCleanupMinutes;
        }

        public IProjectManagerRemoteService RemoteService
        {
            get; private set;
        }

        /// <summary>
        /// Downloads access control and configuration separately through the remote service and
        /// attaches the first to the second. The log fields are not set here.
        /// </summary>
        public void OpenRemoteConfiguration(ProjectManagerRemoteService remoteService)
        {
            RemoteService = remoteService;
            
            var accessControl = AccessControl.Download(remoteService);
            CurrentConfiguration = ProjectManager.Download(remoteService);
            accessControl.Attach(CurrentConfiguration);
        }

        /// <summary>
        /// Passes CurrentManagedProject through, which is null until GetManagedProject has
        /// succeeded.
        /// </summary>
        public void SaveConfiguration()
        {
            if (CurrentConfiguration != null)
                CurrentConfiguration.SaveConfiguration(CurrentManagedProject);
        }

        /// <summary>
        /// Does nothing unless both a configuration and a current project exist. Touch runs before
        /// the save, so whatever it changes on the project is saved with it.
        /// </summary>
        public void SaveProject()
        {
            if (CurrentConfiguration == null || CurrentManagedProject == null)
                return;
            CurrentManagedProject.Touch();
            CurrentConfiguration.SaveProject(CurrentManagedProject);
        }

        /// <summary>
        /// Repository-relative name of the client identity file. It has no extension, so the mutex
        /// used around it is Global\currentuser.
        /// </summary>
        private const string _clientIdPath = "CurrentUser";

        /// <summary>
        /// Reads the first line of the identity file under its mutex. Two layouts are accepted:
        /// five pipe-separated columns (id, profile, documents, data folder, culture name) as
        /// written by SetClientId, or a bare GUID. Each non-blank column 1 to 4 overwrites the
        /// matching SystemVariables value as a side effect. Any other column count treats the whole
        /// line as the id, so TryParse fails and Guid.Empty is returned. A missing or empty file
        /// also gives Guid.Empty.
        /// </summary>
        public Guid GetClientId(Guid token)
        {
            CheckToken(token);

            var line = MutexedReadLine(GetAbsolutePath(_clientIdPath));
            if (string.IsNullOrEmpty(line))
                return Guid.Empty;

            var columns = line.Split('|');
            string idString;
            if (columns.Length == 5)
            {
                idString = columns[0];
                if (!string.IsNullOrWhiteSpace(columns[1]))
                    SystemVariables.UserProfile = columns[1];
                if (!string.IsNullOrWhiteSpace(columns[2]))
                    SystemVariables.UserDocuments = columns[2];
                if (!string.IsNullOrWhiteSpace(columns[3]))
                    SystemVariables.UserDataDir = columns[3];
                if (!string.IsNullOrWhiteSpace(columns[4]))
                    SystemVariables.UserCultureName = columns[4];
            }
            else
                idString = line;

            Guid g;
            if (!Guid.TryParse(idString, out g))
                return Guid.Empty;

            return g;
        }

        /// <summary>
        /// reset writes an empty line, which makes GetClientId return Guid.Empty. Otherwise it
        /// writes token, profile folder, Personal folder, data folder and culture name. The write
        /// is skipped when the stored id already equals the token and the profile and culture are
        /// unchanged.
        /// </summary>
        public void SetClientId(Guid token, bool reset)
        {
            CheckToken(token);

            var filePath = GetAbsolutePath(_clientIdPath);
            if (reset)
            {
                MutexedWriteLine(filePath, string.Empty);
                return;
            }

            string newProfile = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var newCulture = Culture.GetUserDefaultCulture();
            // GetClientId reloads SystemVariables from the file, so the comparison below is
            // against the stored profile and culture, not against values from earlier in the
            // process.
            var oldId = GetClientId(token);
            bool profileNotChanged = oldId != Guid.Empty && oldId == token && string.Equals(SystemVariables.UserProfile, newProfile) && string.Equals(newCulture.Name, SystemVariables.UserCulture.Name);
            if (profileNotChanged)
                return;

            var line = token.ToString()
                + "|" + newProfile
                + "|" + System.Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                + "|" + SystemVariables.GetDataDir()
                + "|" + Culture.GetUserDefaultCulture().Name;
            MutexedWriteLine(filePath, line);
        }

        /// <summary>
        /// A token is a user id, as returned by Login. An unknown token raises a FaultException
        /// with localized text. A known one has its LastUpdated stamp refreshed in UTC.
        /// </summary>
        private void CheckToken(Guid token)
        {
            var user = CurrentConfiguration.FindUser(token);
            if (user == null)
                throw new FaultException(LocalizeDictionary.GetString("NoUserError"));
            user.LastUpdated = DateTime.UtcNow;
        }

        /// <summary>
        /// These getters share one shape: check the token, then delegate to CurrentConfiguration
        /// with the given ids and return its result unchanged.
        /// </summary>
        public ActivityCollection GetActivityCollection(Guid token, Guid projectId)
        {
            CheckToken(token);

            return CurrentConfiguration.LoadActivities(projectId);
        }

        public BatchCollection GetBatchCollection(Guid token, Guid projectId)
        {
            CheckToken(token);

            return CurrentConfiguration.LoadBatches(projectId);
        }

        public Guid[] GetBatchIds(Guid token, Guid projectId)
        {
            CheckToken(token);

            return CurrentConfiguration.GetBatchIds(projectId);
        }

        public BatchSnapshot[] GetBatchSnapshots(Guid token, Guid projectId)
        {
            CheckToken(token);

            return CurrentConfiguration.GetBatchSnapshots(projectId);
        }

        public VersionCollection GetVersionCollection(Guid token, Guid projectId)
        {
            CheckToken(token);

            return CurrentConfiguration.LoadVersions(projectId);
        }

        public ManagedBatch GetManagedBatch(Guid token, Guid projectId, Guid batchId)
        {
            CheckToken(token);

            return CurrentConfiguration.LoadBatch(projectId, batchId);
        }

        /// <summary>
        /// The zip and target paths go to CurrentConfiguration as given. They do not pass through
        /// GetAbsolutePath.
        /// </summary>
        public void UnzipManagedProjects(Guid token, string zipFilePath, string targetPath)
        {
            CheckToken(token);
            CurrentConfiguration.UnzipManagedProjects(zipFilePath, targetPath);
        }

        public void UpdateManagedProjects(Guid token)
        {
            CheckToken(token);
            // Passing true makes the configuration reload its managed project list.
            CurrentConfiguration.LoadManagedProjects(true);
        }

        public void CommitProjectStats(Guid token, Guid projectId)
        {
            CheckToken(token);
            CurrentConfiguration.CommitProjectStats(projectId);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Turns a repository-relative path into an absolute one. It throws FaultException for an
        /// empty path, for a rooted path, and for one whose .. segments lead outside the
        /// repository, for example ..\other. The trailing separator is trimmed, so Batches\p\b\
        /// becomes ...\Batches\p\b and the .lock, .stat and .error suffixes added below form
        /// sibling file names.
        /// </summary>
        private string GetAbsolutePath(string directoryPath)
        {
            if (string.IsNullOrEmpty(directoryPath))
                throw new FaultException("Error: no directory specified");
            if (Path.IsPathRooted(directoryPath))
                throw new FaultException(string.Format(LocalizeDictionary.GetString("RootedDirectoryError"), directoryPath));
            var absolutePath = Path.Combine(CurrentConfiguration.RepositoryPath, directoryPath).TrimEnd(Path.DirectorySeparatorChar);
            if (!IsWithinFolder(CurrentConfiguration.RepositoryPath, absolutePath))
                throw new FaultException(string.Format(LocalizeDictionary.GetString("RootedDirectoryError"), directoryPath));
            return absolutePath;
        }

        /// <summary>
        /// GetFullPath resolves .. and . before comparing. The comparison ignores case. A match
        /// needs either the root itself or the root followed by a separator, so C:\repo2 is not
        /// counted as inside C:\repo. An empty base means the current directory. Any exception from
        /// path normalization, such as invalid characters, yields false.
        /// </summary>
        private static bool IsWithinFolder(string baseDir, string path)
        {
            try
            {
                var root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                    || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lock file for a directory path: the absolute path plus .lock, for example Batches\p\b
        /// becomes ...\Batches\p\b.lock.
        /// </summary>
        private string GetLockPath(string directoryPath)
        {
            return GetAbsolutePath(directoryPath) + ".lock";
        }

        private string GetStatPath(string directoryPath)
        {
            return GetAbsolutePath(directoryPath) + ".stat";
        }

        private string GetErrorPath(string directoryPath)
        {
            return GetAbsolutePath(directoryPath) + ".error";
        }

        /// <summary>
        /// Neither ping does any work or checks a token.
        /// </summary>
        public void MtomPing()
        {
        }

        public void HttpPing()
        {
        }

        #endregion

        #region MTOM
        /// <summary>
        /// Wraps Download in the Begin/End pattern. The task runs Download on the thread pool and
        /// carries state as its AsyncState. The continuation calls the callback with the task
        /// itself, whether Download succeeded or failed.
        /// </summary>
        public IAsyncResult BeginDownload(DownloadParameters parameters, AsyncCallback callback, object state)
        {
            var task = Task<DownloadData>.Factory.StartNew(s => Download(parameters), state);
            task.ContinueWith((t) => callback.Invoke(t));
            return task;
        }

        /// <summary>
        /// Applies the same empty, rooted and outside-repository checks as GetAbsolutePath, inline,
        /// with its own messages. A missing file is a FaultException. The whole file is read into
        /// memory, and size is its byte count. A read failure becomes a plain Exception whose
        /// localized text is formatted with the path and the original message.
        /// </summary>
        public DownloadData Download(DownloadParameters parameters)
        {
            CheckToken(parameters.token);
            if (string.IsNullOrEmpty(parameters.path))
                throw new FaultException(LocalizeDictionary.GetString("FileRequestedError"));
            if (Path.IsPathRooted(parameters.path))
                throw new FaultException(string.Format(LocalizeDictionary.GetString("RootedDirectoryError"), parameters.path));
            var path = Path.Combine(CurrentConfiguration.RepositoryPath, parameters.path);
            if (!IsWithinFolder(CurrentConfiguration.RepositoryPath, path))
                throw new FaultException(string.Format(LocalizeDictionary.GetString("RootedDirectoryError"), parameters.path));
            if (!File.Exists(path))
                throw new FaultException(LocalizeDictionary.GetString("FileRequestedExistError"));
            try
            {
                byte[] buffer = File.ReadAllBytes(path);
                return new DownloadData { stream = new MemoryStream(buffer), size = buffer.Length };
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(LocalizeDictionary.GetString("WriteFileDataError"), path, e.Message));
            }
        }

        /// <summary>
        /// Result blocks until the task ends. If Download threw, Result rethrows it inside an
        /// AggregateException.
        /// </summary>
        public DownloadData EndDownload(IAsyncResult asyncResult)
        {
            return ((Task<DownloadData>)asyncResult).Result;
        }

        public IAsyncResult BeginUpload(UploadData data, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the caller's stream to a repository-relative path. The file is created or
        /// overwritten, and everyone is then granted full control of it. The checks on readability,
        /// path and containment run before the try. Once they pass, the finally closes the caller's
        /// stream whether or not the write succeeds.
        /// </summary>
        public void Upload(UploadData data)
        {
            CheckToken(data.token);
            if (!data.stream.CanRead)
                throw new FaultException(LocalizeDictionary.GetString("ReadStreamDataError"));
            if (string.IsNullOrEmpty(data.path))
                throw new FaultException(LocalizeDictionary.GetString("PathError"));
            if (Path.IsPathRooted(data.path))
                throw new FaultException(string.Format(LocalizeDictionary.GetString("RootedParametersError"), data.path));
            var path = Path.Combine(CurrentConfiguration.RepositoryPath, data.path);
            if (!IsWithinFolder(CurrentConfiguration.RepositoryPath, path))
                throw new FaultException(string.Format(LocalizeDictionary.GetString("RootedParametersError"), data.path));
            // FileIO.PrepareWrite runs with these flags before the file is opened for writing.
            FileIO.PrepareWrite(path, CopyFlags.None | CopyFlags.Block | CopyFlags.Share);
            try
            {
                using (FileStream filestream = new FileStream(path, FileMode.Create))
                    data.stream.CopyTo(filestream, ProjectClient.BlockSize);
                // The access rule is built from the well-known World SID, so the grant applies to
                // all accounts whatever the system language.
                FileSecurity security = new FileSecurity();
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
                // Windows ACLs only: Mono has none to set.
                try { File.SetAccessControl(path, security); } catch (PlatformNotSupportedException) { }
            }
            finally
            {
                data.stream.Close();
            }
        }

        public void EndUpload(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).GetAwaiter().GetResult();
        }

        #endregion

        #region ManagedProjectService

        /// <summary>
        /// Copies the project list with ToArray before wrapping each project in a transfer object,
        /// so the loop walks a snapshot. A null project list raises a FaultException.
        /// </summary>
        public List<ManagedProjectTO> GetManagedProjectTable(Guid token)
        {
            CheckToken(token);

            var managed = CurrentConfiguration.ManagedProjects;
            if (managed == null)
                throw new FaultException(LocalizeDictionary.GetString("ManagedProjectListError"));

            List<ManagedProjectTO> managedProjectTable = new List<ManagedProjectTO>();
            foreach (ManagedProject mp in managed.ToArray())
                managedProjectTable.Add(new ManagedProjectTO(mp, CurrentConfiguration));
            return managedProjectTable;
        }

        /// <summary>
        /// Only refreshes the user's LastUpdated through CheckToken. No state is cleared.
        /// </summary>
        public void Logout(Guid token)
        {
            CheckToken(token);
        }

        /// <summary>
        /// With load set, the project is reloaded from storage; otherwise it is looked up in
        /// memory. Either result becomes CurrentManagedProject. When nothing is found,
        /// CurrentManagedProject is left null and a FaultException is thrown.
        /// </summary>
        public ManagedProject GetManagedProject(Guid token, Guid projectId, bool load)
        {
            CheckToken(token);

            CurrentManagedProject = load ? CurrentConfiguration.LoadProject(projectId, CurrentConfiguration.ManagedProjects) : CurrentConfiguration.FindProject(projectId);
            if (CurrentManagedProject == null)
                throw new FaultException(LocalizeDictionary.GetString("NoManagedProjectError"));
            return CurrentManagedProject;
        }

        /// <summary>
        /// Appending a separator makes Uri treat the base as a directory. Without it,
        /// MakeRelativeUri would keep the last folder name and return Logs/x.txt instead of x.txt.
        /// Example: base C:\repo\Logs and full C:\repo\Logs\a b\x.txt give a%20b/x.txt, which after
        /// unescaping and replacing slashes becomes a b\x.txt.
        /// </summary>
        public static string MakeRelativePath(string basePath, string fullPath)
        {
            if (String.IsNullOrEmpty(basePath))
            {
                throw new ArgumentNullException("fromPath");
            }

            basePath += Path.DirectorySeparatorChar;

            if (String.IsNullOrEmpty(fullPath))
                throw new ArgumentNullException("toPath");

            Uri fromUri = new Uri(basePath);
            Uri toUri = new Uri(fullPath);
            var relativeUri = fromUri.MakeRelativeUri(toUri);

            return Uri.UnescapeDataString(relativeUri.ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Returns the UTC last-write time as a Windows file time: 100-nanosecond intervals since
        /// 1601-01-01 UTC. A missing file or any failure gives -1.
        /// </summary>
        public static long GetFileDateTime(string filePath)
        {
            if (!File.Exists(filePath))
                return -1;
            try
            {
                DateTime t = File.GetLastWriteTimeUtc(filePath);
                return t.ToFileTimeUtc();
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// MD5 of the file's contents as lower-case hex, two characters per byte, 32 in all. For
        /// example the bytes 0A FF give 0aff. A missing file or any read or hash failure gives an
        /// empty string, which FileEqualsSync treats as not equal.
        /// </summary>
        public static string ComputeFingerPrint(string filePath)
        {
            if (!File.Exists(filePath))
                return string.Empty;
            try
            {
                byte[] checkSum;
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    var md5Hasher = new MD5CryptoServiceProvider();
                    checkSum = md5Hasher.ComputeHash(stream);
                }
                if (checkSum.Length == 0)
                    return string.Empty;
                StringBuilder str = new StringBuilder();
                foreach (var c in checkSum)
                    str.Append(c.ToString("x2"));
                return str.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The path is repository-relative but not checked for rooting. A rooted path comes out of
        /// Path.Combine unchanged and is then refused by IsWithinFolder unless it lies inside the
        /// repository. A refused path returns an empty string rather than throwing.
        /// </summary>
        public string GetFingerPrint(Guid token, string filePath)
        {
            CheckToken(token);
            var fullPath = Path.Combine(CurrentConfiguration.RepositoryPath, filePath);
            if (!IsWithinFolder(CurrentConfiguration.RepositoryPath, fullPath))
                return string.Empty;
            return ComputeFingerPrint(fullPath);
        }

        /// <summary>
        /// Same containment as GetFingerPrint. A refused path gives -1, the same value as a missing
        /// file.
        /// </summary>
        public long GetFileDateTime(Guid token, string filePath)
        {
            CheckToken(token);
            var fullPath = Path.Combine(CurrentConfiguration.RepositoryPath, filePath);
            if (!IsWithinFolder(CurrentConfiguration.RepositoryPath, fullPath))
                return -1;
            return GetFileDateTime(fullPath);
        }

        /// <summary>
        /// Reloads users.ipmx only when its write time differs from the cached one and the file is
        /// more than one second old. Example: cached T0, file rewritten at T1. A call at T1 + 0.5 s
        /// loads nothing and keeps T0. A call at T1 + 2 s stores T1 and loads. When the file is
        /// missing, no load happens and the users already in memory are returned.
        /// </summary>
        public UserCollection GetUserCollection(Guid token)
        {
            CheckToken(token);

            var update = false;
            var configPath = CurrentConfiguration.RepositoryPath;
            var configPathFile = Path.Combine(configPath, "users.ipmx");
            if (string.IsNullOrEmpty(configPathFile) || !File.Exists(configPathFile))
            {
                if (CurrentConfiguration.lastUsersWriteTime != DateTime.MinValue)
                    update = true;
            }
            else
            {
                var info = new FileInfo(configPathFile);
                var lastWriteTime = info.LastWriteTime;
                // The cached time advances only together with a load, so a change skipped for
                // being too recent is still noticed on a later call.
                update = lastWriteTime != CurrentConfiguration.lastUsersWriteTime && (DateTime.Now - lastWriteTime).TotalSeconds > 1;
                if (update)
                    CurrentConfiguration.lastUsersWriteTime = lastWriteTime;
            }
            if (update && File.Exists(configPathFile))
                CurrentConfiguration.AccessControl.LoadUsers(configPath);
            return CurrentConfiguration.Users;
        }

        /// <summary>
        /// Same reload rule as GetUserCollection, applied to permissions.ipmx and its own cached
        /// write time.
        /// </summary>
        public PermissionCollection GetPermissionCollection(Guid token)
        {
            CheckToken(token);

            var update = false;
            var configPath = CurrentConfiguration.RepositoryPath;
            var configPathFile = Path.Combine(configPath, "permissions.ipmx");
            if (string.IsNullOrEmpty(configPathFile) || !File.Exists(configPathFile))
            {
                if (CurrentConfiguration.lastPermissionsWriteTime != DateTime.MinValue)
                    update = true;
            }
            else
            {
                var info = new FileInfo(configPathFile);
                var lastWriteTime = info.LastWriteTime;
                update = lastWriteTime != CurrentConfiguration.lastPermissionsWriteTime && (DateTime.Now - lastWriteTime).TotalSeconds > 1;
                if (update)
                    CurrentConfiguration.lastPermissionsWriteTime = lastWriteTime;
            }
            if (update && File.Exists(configPathFile))
                CurrentConfiguration.AccessControl.LoadPermissions(configPath);
            return CurrentConfiguration.Permissions;
        }

        /// <summary>
        /// Same reload rule as GetUserCollection, applied to groups.ipmx and its own cached write
        /// time.
        /// </summary>
        public GroupCollection GetGroupCollection(Guid token)
        {
            CheckToken(token);

            var update = false;
            var configPath = CurrentConfiguration.RepositoryPath;
            var configPathFile = Path.Combine(configPath, "groups.ipmx");
            if (string.IsNullOrEmpty(configPathFile) || !File.Exists(configPathFile))
            {
                if (CurrentConfiguration.lastGroupsWriteTime != DateTime.MinValue)
                    update = true;
            }
            else
            {
                var info = new FileInfo(configPathFile);
                var lastWriteTime = info.LastWriteTime;
                update = lastWriteTime != CurrentConfiguration.lastGroupsWriteTime && (DateTime.Now - lastWriteTime).TotalSeconds > 1;
                if (update)
                    CurrentConfiguration.lastGroupsWriteTime = lastWriteTime;
            }
            if (update && File.Exists(configPathFile))
                CurrentConfiguration.AccessControl.LoadGroups(configPath);
            return CurrentConfiguration.Groups;
        }

        /// <summary>
        /// Returns the configuration's live collection, not a copy.
        /// </summary>
        public ManagedProjectCollection GetManagedProjectCollection(Guid token)
        {
            CheckToken(token);

            return CurrentConfiguration.ManagedProjects;
        }

        /// <summary>
        /// A project with the same id must already exist, otherwise a FaultException is thrown. The
        /// existing instance is removed and the incoming one gets the collection as its Parent.
        /// Nothing is saved here.
        /// </summary>
        public void UploadManagedProject(Guid token, ManagedProject managedProject)
        {
            CheckToken(token);

            ManagedProject mp = CurrentConfiguration.FindProject(managedProject.Id);
            if (mp == null)
                throw new FaultException(LocalizeDictionary.GetString("ManagedProjectCreatedError"));
            CurrentConfiguration.ManagedProjects.Remove(mp);
            managedProject.Parent = CurrentConfiguration.ManagedProjects;
        }

        /// <summary>
        /// Adds the template to the configuration and saves it in one step.
        /// </summary>
        public void CreateManagedProject(Guid token, ManagedProject template)
        {
            CheckToken(token);
            CurrentConfiguration.AddProject(template);
            CurrentConfiguration.SaveProject(template);
        }

        /// <summary>
        /// Reads the integer stored in Projects\&lt;project id&gt;\batch.counter, with 0 passed as
        /// the second argument to FileIO.ReadInteger. A null project raises a FaultException.
        /// </summary>
        public int GetBatchCount(Guid token, ManagedProject project)
        {
            if (project == null)
                throw new FaultException(LocalizeDictionary.GetString("NoProjectError"));
            var counterPath = Path.Combine(GetAbsolutePath("Projects"), project.Id.ToString(), "batch.counter");
            return FileIO.ReadInteger(counterPath, 0);
        }

        /// <summary>
        /// Overwrites batch.counter with count. A null project raises a FaultException.
        /// </summary>
        public void SetBatchCount(Guid token, ManagedProject project, int count)
        {
            if (project == null)
                throw new FaultException(LocalizeDictionary.GetString("NoProjectError"));
            var counterPath = Path.Combine(GetAbsolutePath("Projects"), project.Id.ToString(), "batch.counter");
            GetBatchCount(token, project);
            FileIO.WriteInteger(counterPath, count);
        }

        /// <summary>
        /// Version-specific counters live in Projects\&lt;project id&gt;\Versions\&lt;version
        /// id&gt;. Project.WriteCounter and the ReadCounter overloads below all work on that
        /// folder.
        /// </summary>
        public void WriteCounter(Guid token, Guid projectId, Guid versionId, string name, int counter)
        {
            CheckToken(token);

            var counterPath = Path.Combine(GetAbsolutePath("Projects"), projectId.ToString(), "Versions", versionId.ToString());
            Project.WriteCounter(counterPath, name, counter);
        }

        public int ReadCounter(Guid token, Guid projectId, Guid versionId, string type, IndexingType indexingType)
        {
            CheckToken(token);

            var counterPath = Path.Combine(GetAbsolutePath("Projects"), projectId.ToString(), "Versions", versionId.ToString());
            return Project.ReadCounter(counterPath, type, indexingType);
        }

        public int ReadCounter(Guid token, Guid projectId, Guid versionId, string type, out string date, IndexingType indexingType)
        {
            CheckToken(token);

            var counterPath = Path.Combine(GetAbsolutePath("Projects"), projectId.ToString(), "Versions", versionId.ToString());
            return Project.ReadCounter(counterPath, type, out date, indexingType);
        }

        /// <summary>
        /// Picks the folder for counters. When the project has any versions, it is the folder of
        /// LastVersion, for example Projects\&lt;p&gt;\Versions\&lt;v&gt;. Otherwise it is
        /// Projects\&lt;p&gt; itself.
        /// </summary>
        private string GetCounterPath(ManagedProject project)
        {
            var counterPath = Path.Combine(GetAbsolutePath("Projects"), project.Id.ToString());
            if (project.Versions != null && project.Versions.Any())
                counterPath = Path.Combine(counterPath, "Versions", project.LastVersion.Id.ToString());
            return counterPath;
        }
        
        public void WriteCounter(Guid token, ManagedProject project, string name, int counter)
        {
            CheckToken(token);

            var counterPath = GetCounterPath(project);
            Project.WriteCounter(counterPath, name, counter);
        }

        public int ReadCounter(Guid token, ManagedProject project, string type, out string date, IndexingType indexingType)
        {
            CheckToken(token);

            var counterPath = GetCounterPath(project);
            return Project.ReadCounter(counterPath, type, out date, indexingType);
        }

        public int ReadCounter(Guid token, ManagedProject project, string type, IndexingType indexingType)
        {
            CheckToken(token);

            var counterPath = GetCounterPath(project);
            return Project.ReadCounter(counterPath, type, indexingType);
        }

        /// <summary>
        /// This and the next two methods act through Project.Current. When that is null they return
        /// without writing, after the token check and the path lookup have already run.
        /// </summary>
        public void WriteCounters(Guid token, ManagedProject project)
        {
            CheckToken(token);

            var counterPath = GetCounterPath(project);
            if (Project.Current == null)
                return;
            Project.Current.WriteCounters(counterPath);
        }

        public void WriteSettingsCounters(Guid token, ManagedProject project)
        {
            CheckToken(token);

            var counterPath = GetCounterPath(project);
            if (Project.Current == null)
                return;
            Project.Current.WriteSettingsCounters(counterPath);
        }

        public void IncrementCounter(Guid token, ManagedProject project, ItemType type, string name)
        {
            CheckToken(token);

            var counterPath = GetCounterPath(project);
            if (Project.Current == null)
                return;
            Project.Current.IncrementCounter(counterPath, type, name);
        }

        /// <summary>
        /// Refuses a missing project list or an unknown project. The batch is tied to the project's
        /// last version, or to Guid.Empty when there is none. Its directory is locked exclusively
        /// before the batch object exists, so a second creator of the same batch id gets
        /// LockBatchError. The new batch is owned by the caller and a Create entry is logged.
        /// </summary>
        public ManagedBatch CreateManagedBatch(Guid token, string batchName, Guid projectId, Guid batchId)
        {
            CheckToken(token);
            if (CurrentConfiguration.ManagedProjects == null)
                throw new FaultException(LocalizeDictionary.GetString("NoProjectsError"));
            var project = CurrentConfiguration.FindProject(projectId);
            if (project == null)
                throw new FaultException(LocalizeDictionary.GetString("NoProjectError"));
            var machine = LocalizeDictionary.GetString("BatchCreatedOn") + System.Environment.MachineName;
            var versionId = project.LastVersion == null ? Guid.Empty : project.LastVersion.Id;
            var path = Path.Combine("Batches", project.Id.ToString(), batchId.ToString());
            // The lock path is relative and becomes Batches\<project>\<batch>.lock under the
            // repository.
            if (!LockDirectory(token, path, true))
                throw new FaultException(LocalizeDictionary.GetString("LockBatchError"));
            var batch = new ManagedBatch(batchName, machine, batchId, versionId, project, CurrentConfiguration, ContentState.Complete) { Owner = GetCurrentUser(token) };
            Log(token, LocalizeDictionary.GetString("Create"), GetCurrentUser(token).Name, "", project.Name, batch.Name, batch.CurrentActivityName, batch.CurrentActivityStatusName);
            return batch;
        }

        /// <summary>
        /// An unknown batch id returns silently. With the remote-server setting on, and for any
        /// token other than the auto-sync user, the batch is only marked Deleted, saved and
        /// force-unlocked. Otherwise database rows are removed when a database is used. Then,
        /// holding the batch mutex and the batch-listing mutex, the batch's sibling files and
        /// folder are deleted. The Delete entry is logged after both mutexes are released.
        /// </summary>
        public void DeleteManagedBatch(Guid token, Guid batchId)
        {
            CheckToken(token);

            var managed = CurrentConfiguration.ManagedProjects;
            if (managed == null)
                throw new FaultException(LocalizeDictionary.GetString("NoProjectsError"));
            ManagedProject project = null;
            ManagedBatch batch = null;
            foreach (ManagedProject p in managed)
            {
                batch = p.Batches.FirstOrDefault(b => b.Id == batchId);
                if (batch != null)
                {
                    project = p;
                    break;
                }
            }
            if (batch == null)
                return;

            if (ManagedProjectServiceSettings.Settings.UseRemoteServer && token != User.AutoSyncUserId)
            {
                batch.ContentState = ContentState.Deleted;
                SaveManagedBatchState(token, batch);
                TryUnlockBatch(token, batch, true);
                return;
            }

            if (CurrentConfiguration.UseDb)
            {
                using (var connection = new OdbcConnection(CurrentConfiguration.ConnectionString))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    // Rows in logs go first, then the row in batches. The batch id is bound as a
                    // 36-character parameter, the length of a GUID's standard text form.
                    command.CommandText = "delete from logs where batch_guid=?";
                    command.Parameters.Add("@batch_guid", OdbcType.Char, 36).Value = batchId.ToString();
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                    command.CommandText = "delete from batches where guid=?";
                    command.Parameters.Add("@guid", OdbcType.Char, 36).Value = batchId.ToString();
                    command.ExecuteNonQuery();
                }
            }

            // Acquire locks
            var tag = batchId.ToString().ToLower();
            var mutexName = @"Global\" + tag;
            // The mutex grants full control to the World SID, so processes running under other
            // accounts can open the same name.
            var mutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(mutexRule);
            bool createdNew;
            const int timeout = 30000;
            // The listing mutex name depends on ReposType, matching the split used for the log
            // mutex.
            var batchMutexName = ManagedProjectServiceFacade.ReposType == ReposType.Service ? @"Global\ipsx-servicebatchlisting" : @"Global\ipsx-serverbatchlisting";
            using (var m = new Mutex(false, mutexName, out createdNew, mutexSecurity))
            using (var n = new Mutex(false, batchMutexName, out createdNew, mutexSecurity))
            {
                bool locked = false;
                try
                {
                    try
                    {
                        // The batch mutex is taken before the listing mutex. When the second wait
                        // times out, the first is released again, so a timeout never leaves one of
                        // the two held. An abandoned mutex counts as acquired.
                        locked = m.WaitOne(timeout, false);
                        if (locked && !n.WaitOne(timeout, false))
                        {
                            m.ReleaseMutex();
                            locked = false;
                        }
                        if (!locked)
                            throw new System.TimeoutException(LocalizeDictionary.GetString("TimeoutMutexError"));
                    }
                    catch (AbandonedMutexException)
                    {
                        locked = true;
                    }
                    string path = Path.Combine(CurrentConfiguration.RepositoryPath, "Batches", project.Id.ToString(), batchId.ToString());
                    string parent = Path.GetDirectoryName(path);
                    // The pattern batchId* matches files beside the batch folder whose names start
                    // with the id, such as its .lock, .stat and .error files. They are deleted
                    // before the folder. Any failure throws a FaultException, and the finally
                    // still releases both mutexes.
                    var searchPattern = batchId.ToString() + "*";
                    if (Directory.Exists(parent))
                    {
                        foreach (string file in Directory.GetFiles(parent, searchPattern))
                        {
                            if (!FileIO.TryDelete(file))
                                throw new FaultException(LocalizeDictionary.GetString("DeleteFileError") + file);
                        }
                        if (!FileIO.TryDeleteDirectory(path, "*.*"))
                            throw new FaultException(LocalizeDictionary.GetString("DeleteDirError") + path);
                        // Clearing Parent detaches the batch from its project after the files are
                        // gone. For invoice projects, a discard signal is then dropped for the
                        // batch id.
                        batch.Parent = null;
                        if (batch.ProjectRef.Invoice)
                            XtractFS.Instance.DropDiscardSignal(batchId);
                    }
                }
                finally
                {
                    if (locked)
                    {
                        m.ReleaseMutex();
                        n.ReleaseMutex();
                    }
                }
            }
            Log(token, LocalizeDictionary.GetString("Delete"), GetCurrentUser(token).Name, "", project.Name, batch.Name, batch.CurrentActivityName, batch.CurrentActivityStatusName);
        }

        public void SaveManagedBatchState(Guid token, ManagedBatch batch)
        {
            CheckToken(token);

            CurrentConfiguration.SaveManagedBatchState(batch);
        }

        /// <summary>
        /// Refreshes the batch's content state while holding the batch's own mutex, the same one
        /// DeleteManagedBatch takes, so the read does not overlap a deletion. It returns the state
        /// read. A 30-second wait without the mutex throws TimeoutException.
        /// </summary>
        public ContentState LoadManagedBatchState(Guid token, ManagedBatch batch)
        {
            CheckToken(token);

            var tag = batch.Id.ToString().ToLower();
            var mutexName = @"Global\" + tag;
            var mutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(mutexRule);
            bool createdNew;
            const int timeout = 30000;
            using (var m = new Mutex(false, mutexName, out createdNew, mutexSecurity))
            {
                bool locked = false;
                try
                {
                    try
                    {
                        locked = m.WaitOne(timeout, false);
                        if (!locked)
                            throw new System.TimeoutException(LocalizeDictionary.GetString("TimeoutMutexError"));
                    }
                    catch (AbandonedMutexException)
                    {
                        locked = true;
                    }
                    batch.ReadContentState(CurrentConfiguration);
                }
                finally
                {
                    if (locked)
                        m.ReleaseMutex();
                }
            }
            return batch.ContentState;
        }

        /// <summary>
        /// A null batch or a batch without a project is ignored. Otherwise the batch is reattached
        /// to its project's batch collection and written out.
        /// </summary>
        public void UpdateManagedBatch(Guid token, ManagedBatch managedBatch)
        {
            CheckToken(token);

            if (managedBatch == null)
                return;
            var project = managedBatch.ProjectRef;
            if (project == null)
                return;
            managedBatch.Parent = project.Batches;
            managedBatch.Write(CurrentConfiguration);
        }

        /// <summary>
        /// An activity name the project does not know raises a FaultException. In sequenced mode
        /// the current activity is first completed if it is not complete yet. When the current
        /// activity is a capture and the target is an exportation, the activity after the current
        /// one is logged Ready and then Complete. A Complete status is always preceded by a Ready
        /// entry for the target. Example: current A, next B, target C exportation with Complete
        /// gives A Complete, B Ready, B Complete, C Ready, C Complete.
        /// </summary>
        public void UpdateManagedBatch(Guid token, ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, string activity, bool sequenced)
        {
            CheckToken(token);

            if (managedBatch == null)
                return;
            var project = managedBatch.ProjectRef;
            if (project == null)
                return;
            var update = project.Activities.GetActivity(activity);
            if (update == null)
                throw new FaultException("No such activity");
            managedBatch.Parent = project.Batches;
            if (sequenced)
            {
                var cur = managedBatch.CurrentActivity;
                if (managedBatch.CurrentActivityStatus != ActivityStatus.Complete)
                    managedBatch.Log(managedBatch.CurrentActivity, ActivityStatus.Complete, userId, comment);
                // cur is captured before the completion entry is logged, so NextActivity is asked
                // about the activity that was current on entry.
                var next = project.Activities.NextActivity(cur);
                if (cur.IsCapture && update.IsExportation)
                {
                    managedBatch.Log(next, ActivityStatus.Ready, userId, comment);
                    managedBatch.Log(next, ActivityStatus.Complete, userId, comment);
                }
            }
            if (status == ActivityStatus.Complete)
                managedBatch.Log(update, ActivityStatus.Ready, userId, comment);
            managedBatch.Log(update, status, userId, comment);
            managedBatch.Write(CurrentConfiguration);
        }

        /// <summary>
        /// With nextActivity set, the current activity is completed only if its status is Ready,
        /// and the status goes to the activity after it. A Complete status is preceded by a Ready
        /// entry there. Without nextActivity the status is logged for the current activity. The
        /// batch is written at the end in both cases.
        /// </summary>
        public void UpdateManagedBatch(Guid token, ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, bool nextActivity)
        {
            CheckToken(token);

            if (managedBatch == null)
                return;
            var project = managedBatch.ProjectRef;
            if (project == null)
                return;
            var cur = managedBatch.CurrentActivity;
            if (nextActivity)
            {
                var next = project.Activities.NextActivity(cur);
                if (managedBatch.CurrentActivityStatus == ActivityStatus.Ready)
                    managedBatch.Log(cur, ActivityStatus.Complete, userId, comment);
                if (status == ActivityStatus.Complete)
                    managedBatch.Log(next, ActivityStatus.Ready, userId, comment);
                managedBatch.Log(next, status, userId, comment);
            }
            else
                managedBatch.Log(cur, status, userId, comment);
            managedBatch.Write(CurrentConfiguration);
        }

        /// <summary>
        /// An unknown project raises a FaultException. Under the project's own mutex and the fixed
        /// Global\ipsx-projectlisting mutex, taken in that order, the files starting with the
        /// project id beside its folder are deleted and then the folder itself. Any failure raises
        /// a FaultException after both mutexes are released. No database rows are touched here.
        /// </summary>
        public void DeleteManagedProject(Guid token, Guid projectId)
        {
            CheckToken(token);

            var managed = CurrentConfiguration.ManagedProjects;
            if (managed == null)
                throw new FaultException(LocalizeDictionary.GetString("NoProjectsError"));
            var project = managed.FirstOrDefault(p => p.Id == projectId);
            if (project == null)
                throw new FaultException(LocalizeDictionary.GetString("NoCurrentProjectError"));

            // Acquire locks
            var tag = project.Id.ToString().ToLower();
            var mutexName = @"Global\" + tag;
            var mutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(mutexRule);
            bool createdNew;
            const int timeout = 30000;
            using (var m = new Mutex(false, mutexName, out createdNew, mutexSecurity))
            using (var n = new Mutex(false, @"Global\ipsx-projectlisting", out createdNew, mutexSecurity))
            {
                bool locked = false;
                try
                {
                    try
                    {
                        locked = m.WaitOne(timeout, false);
                        if (locked && !n.WaitOne(timeout, false))
                        {
                            m.ReleaseMutex();
                            locked = false;
                        }
                        if (!locked)
                            throw new System.TimeoutException(LocalizeDictionary.GetString("TimeoutMutexError"));
                    }
                    catch (AbandonedMutexException)
                    {
                        locked = true;
                    }
                    string path = Path.Combine(CurrentConfiguration.RepositoryPath, "Projects", project.Id.ToString());
                    var searchPattern = project.Id.ToString() + "*";
                    string parent = Path.GetDirectoryName(path);
                    if (Directory.Exists(parent))
                    {
                        foreach (string file in Directory.GetFiles(parent, searchPattern))
                        {
                            if (!FileIO.TryDelete(file))
                                throw new FaultException(LocalizeDictionary.GetString("DeleteFileError") + file);
                        }
                        if (!FileIO.TryDeleteDirectory(path, "*.*"))
                            throw new FaultException(LocalizeDictionary.GetString("DeleteDirError") + path);
                        // The project is detached from its collection only after its files and
                        // folder are gone.
                        project.Parent = null;
                    }
                }
                finally
                {
                    if (locked)
                    {
                        m.ReleaseMutex();
                        n.ReleaseMutex();
                    }
                }
            }

            // With no current project there is nothing left to clear.
            if (CurrentManagedProject == null)
                return;

            // caso de se estar a apagar o projeto corrente
            if (project.Id == CurrentManagedProject.Id)
            {
                CurrentManagedProject = null;
            }
        }

        /// <summary>
        /// Compares the MD5 of a local file with that of a repository file. An empty fingerprint on
        /// either side, such as a missing file, counts as different, so UploadSync goes on to
        /// upload.
        /// </summary>
        public bool FileEqualsSync(Guid token, string localPath, string remotePath)
        {
            var checkLocal = ComputeFingerPrint(localPath);
            if (string.IsNullOrEmpty(checkLocal))
                return false;
            var checkRemote = GetFingerPrint(token, remotePath);
            if (string.IsNullOrEmpty(checkRemote))
                return false;
            return string.Equals(checkLocal, checkRemote);
        }

        /// <summary>
        /// Skips the transfer when both fingerprints match. Otherwise the whole local file is read
        /// into memory and passed to Upload, which overwrites the repository copy and closes the
        /// memory stream.
        /// </summary>
        public void UploadSync(Guid token, string localSource, string remoteDestination)
        {
            if (FileEqualsSync(token, localSource, remoteDestination))
                return;
            var buffer = File.ReadAllBytes(localSource);
            var data = new UploadData(token, remoteDestination, new MemoryStream(buffer));
            Upload(data);
        }

        /// <summary>
        /// The mutex name is the file name without extension, lower-cased. Files that share a base
        /// name therefore share a mutex, such as b.lock, b.stat and b.error of one batch. A missing
        /// file gives an empty string. An empty file gives null from ReadLine. A 30-second wait
        /// without the mutex throws TimeoutException.
        /// </summary>
        private static string MutexedReadLine(string filePath)
        {
            var tag = Path.GetFileNameWithoutExtension(filePath).ToLower();
            var mutexName = @"Global\" + tag;
            var mutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(mutexRule);
            bool createNew;
            const int timeout = 30000;
            using (var mutex = new Mutex(false, mutexName, out createNew, mutexSecurity))
            {
                bool acquired = false;
                try
                {
                    try
                    {
                        acquired = mutex.WaitOne(timeout, false);
                        if (!acquired)
                            throw new System.TimeoutException(LocalizeDictionary.GetString("TimeoutMutexError"));
                    }
                    catch (AbandonedMutexException)
                    {
                        acquired = true;
                    }
                    if (!File.Exists(filePath))
                        return string.Empty;
                    using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                    {
                        using (StreamReader writer = new StreamReader(stream))
                        {
                            return writer.ReadLine();
                        }
                    }
                }
                finally
                {
                    if (acquired)
                        mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Replaces the file's whole content with one line and grants full control to the World
        /// SID. It uses the same mutex naming as MutexedReadLine. Every exception is swallowed
        /// here, including the timeout thrown just below, so a caller gets no sign when the line
        /// was not written.
        /// </summary>
        private static void MutexedWriteLine(string filePath, string line)
        {
            var tag = Path.GetFileNameWithoutExtension(filePath).ToLower();
            var mutexName = @"Global\" + tag;
            var mutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(mutexRule);
            bool createNew;
            const int timeout = 30000;
            using (var mutex = new Mutex(false, mutexName, out createNew, mutexSecurity))
            {
                bool acquired = false;
                try
                {
                    try
                    {
                        acquired = mutex.WaitOne(timeout, false);
                        if (!acquired)
                            throw new System.TimeoutException(LocalizeDictionary.GetString("TimeoutMutexError"));
                    }
                    catch (AbandonedMutexException)
                    {
                        acquired = true;
                    }
                    // FileMode.Create truncates an existing file, so exactly one line remains
                    // afterwards.
                    using (FileStream stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
                    {
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            writer.WriteLine(line);
                        }
                    }
                    FileSecurity security = new FileSecurity();
                    SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
                    File.SetAccessControl(filePath, security);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (acquired)
                        mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Stores progress as value/max, for example 37/120, and ignores a value above its maximum.
        /// With a database, the batch's stats row is deleted and then inserted again. Otherwise the
        /// text goes to the batch's .stat file. The .stat path is resolved first, so an unknown
        /// batch, whose path is null, makes GetAbsolutePath throw before either branch.
        /// </summary>
        public void UpdateManagedBatchStats(Guid token, ManagedBatch managedBatch, int completionMax, int completionValue)
        {
            CheckToken(token);

            if (completionValue > completionMax)
                return;
            string batchPath = GetBatchPath(managedBatch.Id);
            string statPath = GetStatPath(batchPath);
            string data = string.Format("{0}/{1}", completionValue, completionMax);
            if (CurrentConfiguration.UseDb)
            {
                using (var connection = new OdbcConnection(CurrentConfiguration.ConnectionString))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "delete from stats where batch_guid=?";
                    command.Parameters.Add("@path", OdbcType.VarChar, 260).Value = managedBatch.Id.ToString();
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                    command.CommandText = "insert into stats(batch_guid, data) values(?, ?)";
                    command.Parameters.Add("@path", OdbcType.VarChar, 260).Value = managedBatch.Id.ToString();
                    command.Parameters.Add("@data", OdbcType.VarChar, 100).Value = data;
                    command.ExecuteNonQuery();
                }
            }
            else
                MutexedWriteLine(statPath, data);
        }

        /// <summary>
        /// Lists every file below the folder, in all subfolders, relative to that folder, for
        /// example Sub\x.txt. A missing folder gives null. Enumeration errors become a
        /// FaultException carrying the original message.
        /// </summary>
        public string[] ListContentDir(Guid token, string directoryPath)
        {
            CheckToken(token);

            var fullPath = GetAbsolutePath(directoryPath);
            if (!Directory.Exists(fullPath))
                return null;
            try
            {
                return Directory.GetFiles(fullPath, "*", SearchOption.AllDirectories).Select(f => MakeRelativePath(fullPath, f)).ToArray();
            }
            catch (Exception e)
            {
                throw new FaultException(string.Format(LocalizeDictionary.GetString("GetListError"), e.Message));
            }
        }

        /// <summary>
        /// The path goes through GetAbsolutePath, so it must stay inside the repository. The result
        /// of the delete is not reported.
        /// </summary>
        public void DeleteFile(Guid token, string path)
        {
            CheckToken(token);
            FileIO.TryDelete(GetAbsolutePath(path));
        }

        /// <summary>
        /// Same as the other overload, with the caller's pattern in place of *.
        /// </summary>
        public string[] ListContentDir(Guid token, string directoryPath, string searchPattern)
        {
            CheckToken(token);

            var fullPath = GetAbsolutePath(directoryPath);
            if (!Directory.Exists(fullPath))
                return null;
            try
            {
                return Directory.GetFiles(fullPath, searchPattern, SearchOption.AllDirectories).Select(f => MakeRelativePath(fullPath, f)).ToArray();
            }
            catch (Exception e)
            {
                throw new FaultException(string.Format(LocalizeDictionary.GetString("GetListError"), e.Message));
            }
        }

        private static string GetProjectPath(ManagedProject project)
        {
            return Path.Combine("Projects", project.Id.ToString());
        }

        private static string GetProjectPath(Guid projectId)
        {
            return Path.Combine("Projects", projectId.ToString());
        }

        /// <summary>
        /// Linear search through every project's batches. The first project holding the id wins. An
        /// unknown id gives Guid.Empty, and a missing project list raises a FaultException.
        /// </summary>
        private Guid GetBatchProjectId(Guid batchId)
        {
            var projects = CurrentConfiguration.ManagedProjects;
            if (projects == null)
                throw new FaultException(LocalizeDictionary.GetString("NoProjectsError"));
            foreach (ManagedProject p in projects)
            {
                if (p.Batches.FirstOrDefault(b => b.Id == batchId) != null)
                    return p.Id;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Repository-relative Batches\&lt;project&gt;\&lt;batch&gt;, or null when no project holds
        /// the batch.
        /// </summary>
        private string GetBatchPath(Guid batchId)
        {
            var projectId = GetBatchProjectId(batchId);
            if (projectId == Guid.Empty)
                return null;
            return Path.Combine("Batches", projectId.ToString(), batchId.ToString());
        }

        /// <summary>
        /// Runs method while holding a mutex named after the path's file name without extension.
        /// Unlike the read and write helpers, a 30-second timeout returns false instead of
        /// throwing, and method is not called at all. An abandoned mutex counts as acquired.
        /// </summary>
        public bool MutexedExecute(Func<Guid, string, bool> method, Guid token, string path)
        {
            var tag = Path.GetFileNameWithoutExtension(path).ToLower();
            var mutexName = @"Global\" + tag;
            var mutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(mutexRule);
            bool createNew;
            const int timeout = 30000;
            using (var mutex = new Mutex(false, mutexName, out createNew, mutexSecurity))
            {
                bool acquired = false;
                try
                {
                    try
                    {
                        acquired = mutex.WaitOne(timeout, false);
                    }
                    catch (AbandonedMutexException)
                    {
                        acquired = true;
                    }
                    return acquired && method(token, path);
                }
                finally
                {
                    if (acquired)
                        mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// An unknown batch gives a null path, which GetLockPath refuses with a FaultException.
        /// CanLockBatch below returns false in that case instead.
        /// </summary>
        public bool CanUnlockBatch(Guid token, Guid batchId)
        {
            CheckToken(token);
            var path = GetBatchPath(batchId);
            return CanUnlockDirectory(token, path);
        }

        public bool CanLockBatch(Guid token, Guid batchId)
        {
            CheckToken(token);
            var path = GetBatchPath(batchId);
            return !string.IsNullOrEmpty(path) && CanLockDirectory(token, path, true);
        }

        /// <summary>
        /// Looks up the owning project and defers to the overload that checks the token.
        /// </summary>
        public bool TryLockBatch(Guid token, ManagedBatch batch)
        {
            var projectId = GetBatchProjectId(batch.Id);
            return TryLockBatch(token, projectId, batch);
        }

        /// <summary>
        /// The batch's owner is cleared only when the lock was actually removed or rewritten.
        /// </summary>
        public bool TryUnlockBatch(Guid token, ManagedBatch batch, bool force)
        {
            CheckToken(token);
            var path = GetBatchPath(batch.Id);
            if (!UnlockDirectory(token, path, force))
                return false;
            batch.Owner = null;
            return true;
        }

        /// <summary>
        /// Batches are always locked exclusively. On success the caller becomes the batch's owner.
        /// </summary>
        public bool TryLockBatch(Guid token, Guid projectId, ManagedBatch batch)
        {
            CheckToken(token);
            var path = Path.Combine("Batches", projectId.ToString(), batch.Id.ToString());
            if (!LockDirectory(token, path, true))
                return false;
            batch.Owner = GetCurrentUser(token);
            return true;
        }

        public bool TryUnlockBatch(Guid token, Guid projectId, ManagedBatch batch, bool force)
        {
            CheckToken(token);
            var path = Path.Combine("Batches", projectId.ToString(), batch.Id.ToString());
            if (!UnlockDirectory(token, path, force))
                return false;
            batch.Owner = null;
            return true;
        }

        public bool CanUnlockProject(Guid token, Guid projectId)
        {
            CheckToken(token);
            var path = GetProjectPath(projectId);
            return CanUnlockDirectory(token, path);
        }

        /// <summary>
        /// Projects, unlike batches, can be locked shared or exclusive.
        /// </summary>
        public bool CanLockProject(Guid token, Guid projectId, bool exclusive)
        {
            CheckToken(token);
            var path = GetProjectPath(projectId);
            return CanLockDirectory(token, path, exclusive);
        }

        public bool TryLockProject(Guid token, ManagedProject project, bool exclusive)
        {
            CheckToken(token);
            var path = GetProjectPath(project);
            if (!LockDirectory(token, path, exclusive))
                return false;
            project.Owner = GetCurrentUser(token);
            return true;
        }

        public bool TryUnlockProject(Guid token, ManagedProject project, bool force)
        {
            CheckToken(token);
            var path = GetProjectPath(project);
            if (!UnlockDirectory(token, path, force))
                return false;
            project.Owner = null;
            return true;
        }

        /// <summary>
        /// Releases the caller's hold on the lock files directly under Projects. With force, every
        /// lock file there older than ten seconds is removed.
        /// </summary>
        public bool TryUnlockAllProjects(Guid token, bool force)
        {
            CheckToken(token);
            return UnlockAllDirectories(token, "Projects", force);
        }

        /// <summary>
        /// An empty error is ignored. Otherwise the text replaces the content of the project's
        /// .error file beside its folder.
        /// </summary>
        public void SetProjectError(Guid token, Guid projectId, string error)
        {
            CheckToken(token);
            if (string.IsNullOrEmpty(error))
                return;
            var path = GetProjectPath(projectId);
            MutexedWriteLine(GetErrorPath(path), error);
        }

        /// <summary>
        /// Returns the first line of the project's .error file, or an empty string when there is
        /// none. With delete set, the file is removed after the read, outside the mutex.
        /// </summary>
        public string GetProjectError(Guid token, Guid projectId, bool delete = false)
        {
            CheckToken(token);
            var path = GetProjectPath(projectId);
            var errorPath = GetErrorPath(path);
            var ret = MutexedReadLine(errorPath);
            if (delete)
                FileIO.TryDelete(errorPath);
            return ret;
        }

        /// <summary>
        /// Returns null for an unknown token. The callers here have already passed the token
        /// through CheckToken.
        /// </summary>
        private User GetCurrentUser(Guid token)
        {
            return CurrentConfiguration.FindUser(token);
        }

        /// <summary>
        /// No lock file means lockable. For an exclusive request, a lock owned exclusively is
        /// acceptable only when the caller owns it, and an unowned lock only when IsSharedOnlyBy
        /// returns true for the caller. For a shared request, any exclusive owner makes it false.
        /// </summary>
        private bool CanLockDirectory(Guid token, string directoryPath, bool exclusive)
        {
            var lockPath = GetLockPath(directoryPath);
            return MutexedExecute((t, p) =>
            {
                if (!File.Exists(p))
                    return true;
                var lockData = new LockData();
                lockData.Read(p, CurrentConfiguration);
                if (exclusive)
                {
                    return lockData.IsOwned ? lockData.IsOwnedBy(t) : lockData.IsSharedOnlyBy(t);
                }
                else
                {
                    return !lockData.IsOwned;
                }
            }, token, lockPath);
        }

        /// <summary>
        /// With no readable lock, a new one is made: exclusive to the caller, or shared with the
        /// caller. With an existing lock, exclusive needs the caller to be its owner or its only
        /// sharer, and shared is refused only when someone else owns it. The result is whether the
        /// write succeeded. Example: shared by A and B, A asks for exclusive, and the request is
        /// refused.
        /// </summary>
        private bool LockDirectory(Guid token, string directoryPath, bool exclusive)
        {
            var lockPath = GetLockPath(directoryPath);
            return MutexedExecute((t, p) =>
            {
                var lockData = new LockData();
                if (lockData.Read(p, CurrentConfiguration))
                {
                    if (exclusive)
                    {
                        if (lockData.IsSharedOnlyBy(t) || lockData.IsOwnedBy(t))
                            lockData.SetMine(t);
                        else
                            return false;
                    }
                    else
                    {
                        if (lockData.IsOwned && !lockData.IsOwnedBy(t))
                            return false;
                        lockData.Share(t);
                    }
                }
                else
                {
                    if (exclusive)
                        lockData.SetMine(t);
                    else
                        lockData.Share(t);
                }
                return lockData.Write(p, CurrentConfiguration);
            }, token, lockPath);
        }

        /// <summary>
        /// True when there is no readable lock, when it has no exclusive owner, or when the caller
        /// owns it.
        /// </summary>
        private bool CanUnlockDirectory(Guid token, string directoryPath)
        {
            var lockPath = GetLockPath(directoryPath);
            return MutexedExecute((t, p) =>
            {
                var lockData = new LockData();
                return !lockData.Read(p, CurrentConfiguration) || !lockData.IsOwned || lockData.IsOwnedBy(t);
            }, token, lockPath);
        }

        /// <summary>
        /// With a database, the lock row whose guid is the file name without extension is deleted,
        /// for example &lt;id&gt; from &lt;id&gt;.lock, and true is returned. Otherwise the file is
        /// deleted, and the method returns whether that succeeded.
        /// </summary>
        private bool RemoveLock(string path)
        {
            if (CurrentConfiguration.UseDb)
            {
                var name = Path.GetFileNameWithoutExtension(path);
                using (var connection = new OdbcConnection(CurrentConfiguration.ConnectionString))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "delete from locks where guid=?";
                    command.Parameters.Add("@guid", OdbcType.Char, 36).Value = name;
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            else
                return FileIO.TryDelete(path);
        }

        /// <summary>
        /// The mutex is named after the Projects folder, not after each lock, and only top-level
        /// *.lock files are scanned. Without force, locks owned by others are skipped. For unowned
        /// locks the caller is removed from the sharers, and the rewritten lock is kept when IsOk
        /// holds. Every other file reaching the end, and every file under force, is removed only if
        /// last written more than ten seconds ago. Example: a lock the caller owns, written 5 s
        /// ago, stays.
        /// </summary>
        private bool UnlockAllDirectories(Guid token, string directoryPath, bool force)
        {
            var fullPath = GetAbsolutePath(directoryPath);
            return MutexedExecute((t, p) =>
            {
                IEnumerable<string> files;
                try
                {
                    files = Directory.EnumerateFiles(p, "*.lock", SearchOption.TopDirectoryOnly);
                }
                catch (Exception)
                {
                    return false;
                }
                foreach (string f in files)
                {
                    if (!force)
                    {
                        LockData lockData = new LockData();
                        if (lockData.Read(f, CurrentConfiguration))
                        {
                            if (lockData.IsOwned)
                            {
                                if (!lockData.IsOwnedBy(t))
                                    continue;
                            }
                            else
                            {
                                lockData.UnShare(t);
                                if (lockData.IsOk)
                                {
                                    lockData.Write(f, CurrentConfiguration);
                                    continue;
                                }
                            }
                        }
                    }
                    FileInfo fi = new FileInfo(f);
                    var t0 = fi.LastWriteTime;
                    if ((DateTime.Now - t0).TotalSeconds > 10)
                        RemoveLock(f);
                }
                return true;
            }, token, fullPath);
        }

        /// <summary>
        /// force removes the lock without reading it. Otherwise a lock owned by someone else is
        /// refused. For an unowned lock the caller is dropped from the sharers and the lock is
        /// rewritten when IsOk holds. In all other cases, including an unreadable lock, the lock is
        /// removed.
        /// </summary>
        private bool UnlockDirectory(Guid token, string directoryPath, bool force)
        {
            var lockPath = GetLockPath(directoryPath);
            return MutexedExecute((t, p) =>
            {
                if (force)
                {
                    return RemoveLock(p);
                }
                else
                {
                    LockData lockData = new LockData();
                    if (lockData.Read(p, CurrentConfiguration))
                    {
                        if (lockData.IsOwned)
                        {
                            if (!lockData.IsOwnedBy(t))
                                return false;
                        }
                        else
                        {
                            lockData.UnShare(t);
                            if (lockData.IsOk)
                                return lockData.Write(p, CurrentConfiguration);
                        }
                    }
                    return RemoveLock(p);
                }
            }, token, lockPath);
        }
        #endregion

        #region Login
        /// <summary>
        /// Returns the user's id, which later calls use as their token. The user is chosen in this
        /// order: built-in background accounts, then the name and domain given, then for sign-ins
        /// without a name the guest account and after that the process's Windows account. Inactive
        /// or unknown users are refused. Windows users skip the password test, and everyone else is
        /// checked against the stored password.
        /// </summary>
        public Guid Login(string username, string passwordHash, string passwordSalt, bool interactive = true)
        {
            bool windowsUser = false;
            bool noPassword = false;
            // Falling back to the guest or the Windows account is only for a sign-in without a name
            // when no user is remembered; a name given must be a known user.
            bool autoLogin = string.IsNullOrEmpty(username) && string.IsNullOrEmpty(IPSxCore.UserSettings.Current?.AutoLoggedUser);
            
            // An empty name while a remembered auto-logged user exists is refused outright.
            if (!autoLogin && string.IsNullOrEmpty(username))
                throw new Exception(LocalizeDictionary.GetString("NoUsernameError"));
            if (CurrentConfiguration == null)
                throw new FaultException(LocalizeDictionary.GetString("NoConfigError"));

            string machineName = string.Empty;
            try
            {
                machineName = System.Net.Dns.GetHostName();
            }
            catch { }

            string name = username;
            string domain = "";
            // DOMAIN\name marks a Windows account. Only the first two parts are used, so a\b\c
            // gives domain a and name b.
            if (username != null && username.Contains('\\'))
            {
                var texts = username.Split('\\');
                name = texts[1];
                domain = texts[0];
                windowsUser = true;
            }

            User u = null;
            
            // In background processing, a name equal to the host name maps to the server or
            // automatic built-in user, depending on ReposType. The auto-sync name maps to the
            // auto-sync user. In both cases the password to check becomes the user's own stored
            // value.
            if (GlobalContext.BackgroundProcessing)
            {
                // Automatic logins from server processes
                if (string.Equals(username, machineName, StringComparison.InvariantCultureIgnoreCase)) // optimizer
                {
                    u = ManagedProjectServiceFacade.ReposType == ReposType.Server ?
                        User.ServerUser : User.AutomaticUser;
                    passwordHash = u.Password;
                }
                else if (string.Equals(username, User.AutoSyncUser.Name, StringComparison.InvariantCultureIgnoreCase)) // service
                {
                    u = User.AutoSyncUser;
                    passwordHash = u.Password;
                }
            }
            
            if (u == null)
                u = CurrentConfiguration.FindUser(name, domain);

            if (autoLogin)
            {
                // Try auto user
                if (u == null)
                    u = CurrentConfiguration.FindUser("guest", "");
                // Reached when no guest exists or the guest is inactive. noPassword makes the
                // domain test below use the matched user's stored domain.
                if (u == null || u.Status == UserStatus.Inactive)
                {
                    // Try windows user
                    noPassword = true;
                    u = CurrentConfiguration.FindUser(Environment.UserName, Environment.UserDomainName);
                    if (u != null)
                    {
                        windowsUser = true;
                        name = u.Name;
                    }
                }
            }

            if (u == null)
                throw new Exception(LocalizeDictionary.GetString("UserUnknownError"));

            if (u.Status == UserStatus.Inactive)
                throw new Exception(string.Format(LocalizeDictionary.GetString("InactiveUserError"), u.Name));

            bool success;
            if (windowsUser)
            {
                // A Windows user is accepted only in background processing or when the name
                // matches the account the process runs under. The process domain must be non-empty
                // and equal, ignoring case, to the expected domain.
                if (GlobalContext.BackgroundProcessing || string.Equals(name, Environment.UserName, StringComparison.InvariantCultureIgnoreCase))
                {
                    var expectedDomain = noPassword ? u.Domain : domain;
                    if (string.IsNullOrEmpty(Environment.UserDomainName))
                        throw new Exception(LocalizeDictionary.GetString("NoDomainError"));
                    if (!string.Equals(expectedDomain, Environment.UserDomainName, StringComparison.InvariantCultureIgnoreCase))
                        throw new Exception(string.Format(LocalizeDictionary.GetString("WrongDomainError"), expectedDomain, Environment.UserDomainName));
                    success = true;
                }
                else
                    throw new Exception(LocalizeDictionary.GetString("WrongUserError"));
            }
            else
            {
                // Interactive sign-ins compare through Crypto.CheckUserPwd. Others require exact
                // equality with the stored value.
                success = interactive ? Crypto.CheckUserPwd(passwordHash, u.Password) : u.Password == passwordHash;
            }
            if (!success)
                throw new Exception(LocalizeDictionary.GetString("WrongPwd"));

            // In administrator-only mode, the user's permissions must include Administrate.
            if (SecurityManager.AdministratorOnly && !CurrentConfiguration.GetUserPermissions(u).Contains("Administrate"))
                throw new Exception(LocalizeDictionary.GetString("UnauthorizedAccess"));

            // Outside background processing, the user becomes the process's current user. Their
            // name is remembered for auto sign-in, with the domain prefixed when present, except
            // that admin users leave it empty. The client identity file is refreshed.
            if (!GlobalContext.BackgroundProcessing)
            {
                ProjectManager.CurrentUser = u;
                var autoLoggedUser = "";
                if (!User.IsAdminUser(u.Id))
                {
                    autoLoggedUser = u.Name;
                    if (!string.IsNullOrEmpty(u.Domain))
                        autoLoggedUser = u.Domain + @"\" + autoLoggedUser;
                }
                if (UserSettings.Current != null)
                    UserSettings.Current.AutoLoggedUser = autoLoggedUser;
                SetClientId(u.Id, false);
            }
            u.LastUpdated = DateTime.Now;
            return u.Id;
        }

        /// <summary>
        /// The password goes in as the hash with an empty salt. Any failure is rethrown as a
        /// localized LoginFailedError with the original exception inside. A successful call returns
        /// true unless the returned id is Guid.Empty.
        /// </summary>
        public bool Login(string username, string password, bool interactive = true)
        {
            try
            {
                Guid? newToken = Login(username, password, "", interactive);
                return !newToken.Equals(Guid.Empty);
            }
            catch (Exception ex)
            {
                throw new Exception(LocalizeDictionary.GetString("LoginFailedError"), ex);
            }
        }

        public void Logout()
        {
        }
        #endregion
    }
}
