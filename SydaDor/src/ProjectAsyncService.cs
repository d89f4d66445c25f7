using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    /// <summary>
    /// The transfers between this computer and a repository, over the repository's two contracts
    /// (calls and file streams): the in-process ProjectManagerService for the local repository, the
    /// WCF channels of ProjectClient for a server. Project files live in the repository under
    /// "Projects\&lt;id&gt;" and here under the data folder's "Projects\&lt;name&gt;"; a batch is exported
    /// (Storage) and its files go to "Batches\&lt;project id&gt;\&lt;batch id&gt;".
    /// Every Task comes back unstarted: the caller starts it or runs it synchronously.
    /// </summary>
    public class ProjectAsyncService : IProjectAsyncService
    {
        private readonly IIdentificationTokenSource _tokenSource;
        private readonly ProjectManager _configuration;
        private readonly IProjectServiceHttp _http;
        private readonly IProjectServiceMtom _mtom;

        public ProjectAsyncService(IIdentificationTokenSource tokenSource, ProjectManager configuration, IProjectServiceHttp http, IProjectServiceMtom mtom)
        {
            _tokenSource = tokenSource;
            _configuration = configuration;
            _http = http;
            _mtom = mtom;
        }

        private Guid Token => _tokenSource.Token;

        #region Paths

        private static string GetRemoteProjectDir(Guid projectId) => Path.Combine("Projects", projectId.ToString());

        private static string GetRemoteBatchDir(Guid projectId, Guid batchId) => Path.Combine("Batches", projectId.ToString(), batchId.ToString());

        /// <summary>The project's folder in the data folder.</summary>
        public static string GetLocalProjectDir(ManagedProject managedProject) =>
            Path.Combine(SystemVariables.GetDataDir(), "Projects", managedProject.DisplayName);

        /// <summary>The folder a batch is exported to or downloaded into on its way.</summary>
        private static string GetTransferDir(Guid batchId)
        {
            var dir = Path.Combine(Path.GetTempPath(), "ipsx-transfer", batchId.ToString());
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            return dir;
        }

        #endregion

        #region Files

        public string GetFingerPrint(string filePath) => _http.GetFingerPrint(Token, filePath);

        public long GetFileDateTime(string filePath) => _http.GetFileDateTime(Token, filePath);

        /// <summary>Sends one file to the repository path; 0 when the repository has the same content already.</summary>
        public long Upload(string localSource, string remoteDestination, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var local = ProjectManagerService.ComputeFingerPrint(localSource);
            if (!string.IsNullOrEmpty(local) && string.Equals(local, GetFingerPrint(remoteDestination)))
                return 0;
            using (var stream = File.OpenRead(localSource))
            {
                long length = stream.Length;
                _mtom.Upload(new UploadData(Token, remoteDestination, stream));
                return length;
            }
        }

        public Task UploadAsync(string localSource, string remoteDestination, CancellationToken cancellationToken)
        {
            return new Task(() => Upload(localSource, remoteDestination, cancellationToken), cancellationToken);
        }

        /// <summary>Fetches one repository file; 1 when it was written, 0 when the local copy was the same.</summary>
        public int Download(string remoteSource, string localDestination, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var local = ProjectManagerService.ComputeFingerPrint(localDestination);
            if (!string.IsNullOrEmpty(local) && string.Equals(local, GetFingerPrint(remoteSource)))
                return 0;
            using (var data = _mtom.Download(new DownloadParameters(Token, remoteSource)))
            {
                FileIO.PrepareWrite(localDestination, CopyFlags.CreatePath | CopyFlags.Overwrite, 0);
                using (var file = new FileStream(localDestination, FileMode.Create))
                    data.stream.CopyTo(file, ProjectClient.BlockSize);
            }
            return 1;
        }

        public Task<int> DownloadAsync(string remoteSource, string localDestination, CancellationToken cancellationToken)
        {
            return new Task<int>(() => Download(remoteSource, localDestination, cancellationToken), cancellationToken);
        }

        /// <summary>Sends every file under localDir to remoteDir; returns the bytes sent.</summary>
        private long UploadDirectory(string localDir, string remoteDir, CancellationToken cancellationToken)
        {
            long size = 0;
            if (!Directory.Exists(localDir))
                return 0;
            foreach (var file in Directory.GetFiles(localDir, "*", SearchOption.AllDirectories))
                size += Upload(file, Path.Combine(remoteDir, ProjectManagerService.MakeRelativePath(localDir, file)), cancellationToken);
            return size;
        }

        /// <summary>Fetches every file under remoteDir into localDir; returns how many were written.</summary>
        private int DownloadDirectory(string remoteDir, string localDir, CancellationToken cancellationToken)
        {
            var files = _http.ListContentDir(Token, remoteDir);
            if (files == null)
                return 0;
            int count = 0;
            foreach (var file in files)
                count += Download(Path.Combine(remoteDir, file), Path.Combine(localDir, file), cancellationToken);
            return count;
        }

        #endregion

        #region Projects

        public Task CreateManagedProject(ManagedProject template, CancellationToken cancellationToken)
        {
            return new Task(() => _http.CreateManagedProject(Token, template), cancellationToken);
        }

        public Task DeleteManagedProject(Guid projectId, CancellationToken cancellationToken)
        {
            return new Task(() => _http.DeleteManagedProject(Token, projectId), cancellationToken);
        }

        /// <summary>The project's folder here (without fetching anything).</summary>
        public string GetProjectFiles(ManagedProject managedProject, CancellationToken cancellationToken)
        {
            return GetLocalProjectDir(managedProject);
        }

        /// <summary>
        /// Brings the project's folder here up to date with the repository; returns the folder.
        /// From a server (the service's sync) the folder is the local repository's, as
        /// DownloadBatchSync's batches, where the local service reads it.
        /// </summary>
        public string DownloadProjectFiles(ManagedProject managedProject, CancellationToken cancellationToken)
        {
            var localDir = _configuration.IsRemote ? Path.Combine(ProjectManager.LocalRepositoryPath, GetRemoteProjectDir(managedProject.Id)) : GetLocalProjectDir(managedProject);
            DownloadDirectory(GetRemoteProjectDir(managedProject.Id), localDir, cancellationToken);
            return localDir;
        }

        public Task<Project> GetProject(CancellationToken cancellationToken)
        {
            return GetProject(ManagedProjectServiceFacade.ManagedProject, cancellationToken);
        }

        public Task<Project> GetProject(ManagedProject managedProject, CancellationToken cancellationToken)
        {
            return new Task<Project>(() => LoadProject(managedProject, cancellationToken), cancellationToken);
        }

        public Task<Project> DownloadProject(ManagedProject managedProject, CancellationToken cancellationToken)
        {
            return GetProject(managedProject, cancellationToken);
        }

        private Project LoadProject(ManagedProject managedProject, CancellationToken cancellationToken)
        {
            var localDir = DownloadProjectFiles(managedProject, cancellationToken);
            var path = Path.Combine(localDir, "project.ipsx");
            if (!File.Exists(path))
                throw new FileNotFoundException(LocalizeDictionary.GetString("NoProjectError"), path);
            return ProjectCollection.Instance.Load(path, true, false);
        }

        /// <summary>Sends the project's folder to the repository.</summary>
        public Task PutProject(ManagedProject managedProject, Project project, bool isNew, CancellationToken cancellationToken)
        {
            return new Task(() =>
            {
                var localDir = Path.GetDirectoryName(project.FilePath);
                UploadDirectory(localDir, GetRemoteProjectDir(managedProject.Id), cancellationToken);
            }, cancellationToken);
        }

        #endregion

        #region Batches

        public Task<ManagedBatch> CreateManagedBatch(string batchName, Guid projectId, Guid batchId, CancellationToken cancellationToken)
        {
            return new Task<ManagedBatch>(() => _http.CreateManagedBatch(Token, batchName, projectId, batchId), cancellationToken);
        }

        public Task DeleteManagedBatch(Guid batchId, CancellationToken cancellationToken)
        {
            return new Task(() => _http.DeleteManagedBatch(Token, batchId), cancellationToken);
        }

        Task IProjectAsyncService.BatchCheckOutAsync(Guid projectId, Guid batchId, Node rootNode, CancellationToken cancellationToken)
        {
            return BatchCheckOutAsync(projectId, batchId, rootNode, cancellationToken);
        }

        /// <summary>
        /// Locks the batch for this user, fetches its files and imports it under rootNode. The
        /// result is the batch's repository folder.
        /// </summary>
        public Task<string> BatchCheckOutAsync(Guid projectId, Guid batchId, Node rootNode, CancellationToken cancellationToken)
        {
            return new Task<string>(() =>
            {
                var batch = _http.GetManagedBatch(Token, projectId, batchId);
                if (batch == null)
                    throw new Exception(LocalizeDictionary.GetString("NoBatchError"));
                if (!_http.TryLockBatch(Token, projectId, batch))
                    throw new Exception(LocalizeDictionary.GetString("LockBatchError"));
                var remoteDir = GetRemoteBatchDir(projectId, batchId);
                var localDir = GetTransferDir(batchId);
                DownloadDirectory(remoteDir, localDir, cancellationToken);
                var index = Path.Combine(localDir, "batch.idx");
                if (File.Exists(index))
                    Storage.Import(rootNode, index, HardwareMode.CopyDelete);
                return remoteDir;
            }, cancellationToken);
        }

        Task IProjectAsyncService.BatchCheckInAsync(ManagedProject managedProject, Node batchNode, CancellationToken cancellationToken)
        {
            return BatchCheckInAsync(managedProject, batchNode, cancellationToken);
        }

        /// <summary>
        /// Exports the batch node, sends its files to the repository, records size, image count
        /// and a complete content, and releases the batch. The result is the batch's repository folder.
        /// </summary>
        public Task<string> BatchCheckInAsync(ManagedProject managedProject, Node batchNode, CancellationToken cancellationToken)
        {
            return new Task<string>(() =>
            {
                var batchId = batchNode.Item.Guid;
                var localDir = GetTransferDir(batchId);
                Storage.Export(batchNode, Path.Combine(localDir, "batch"), true);
                var remoteDir = GetRemoteBatchDir(managedProject.Id, batchId);
                UploadDirectory(localDir, remoteDir, cancellationToken);
                var batch = _http.GetManagedBatch(Token, managedProject.Id, batchId);
                if (batch != null)
                {
                    var files = Directory.GetFiles(localDir, "*", SearchOption.AllDirectories);
                    batch.Size = files.Sum(f => new FileInfo(f).Length);
                    batch.ImageCount = files.Count(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
                    batch.ContentState = ContentState.Complete;
                    _http.UpdateManagedBatch(Token, batch);
                    _http.SaveManagedBatchState(Token, batch);
                    _http.TryUnlockBatch(Token, managedProject.Id, batch, false);
                }
                Directory.Delete(localDir, true);
                return remoteDir;
            }, cancellationToken);
        }

        private static readonly string[] ImageExtensions = { ".tif", ".tiff", ".jpg", ".jpeg", ".png", ".bmp", ".pdf" };

        /// <summary>Fetches the batch's repository files into the local repository; returns how many were written.</summary>
        public long DownloadBatchSync(Guid projectId, Guid batchId, CancellationToken cancellationToken)
        {
            var remoteDir = GetRemoteBatchDir(projectId, batchId);
            return DownloadDirectory(remoteDir, Path.Combine(ProjectManager.LocalRepositoryPath, remoteDir), cancellationToken);
        }

        /// <summary>Sends the batch's files of the local repository to the repository; returns the bytes sent.</summary>
        public long UploadBatchSync(Guid projectId, Guid batchId, CancellationToken cancellationToken)
        {
            var remoteDir = GetRemoteBatchDir(projectId, batchId);
            return UploadDirectory(Path.Combine(ProjectManager.LocalRepositoryPath, remoteDir), remoteDir, cancellationToken);
        }

        #endregion
    }
}
