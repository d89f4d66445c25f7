// Stand-in for the WinSCP .NET assembly (namespace WinSCP): the members the FTP connector calls,
// FTP and explicit FTPS only, each operation one FtpWebRequest. Accepting any TLS certificate sets
// the process-wide ServicePointManager callback (FtpWebRequest has no callback of its own).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace WinSCP
{
    public enum Protocol
    {
        Ftp,
    }

    public enum FtpSecure
    {
        None,
        Explicit,
    }

    public enum TransferMode
    {
        Binary,
    }

    public sealed class SessionOptions
    {
        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        public int PortNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public FtpSecure FtpSecure { get; set; }
        public bool GiveUpSecurityAndAcceptAnyTlsHostCertificate { get; set; }
    }

    public sealed class TransferOptions
    {
        public TransferMode TransferMode { get; set; }
    }

    public class SessionException : Exception
    {
        public SessionException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public sealed class RemoteFileInfo
    {
        public string Name { get; internal set; }
        public bool IsDirectory { get; internal set; }
        public bool IsThisDirectory => IsDirectory && Name == ".";
        public bool IsParentDirectory => IsDirectory && Name == "..";
    }

    public sealed class RemoteDirectoryInfo
    {
        public IList<RemoteFileInfo> Files { get; } = new List<RemoteFileInfo>();
    }

    public sealed class TransferOperationResult
    {
        internal List<SessionException> Failures { get; } = new List<SessionException>();

        /// <summary>
        /// Throws the first failure, if any.
        /// </summary>
        public void Check()
        {
            if (Failures.Count > 0)
                throw Failures[0];
        }
    }

    public sealed class Session : IDisposable
    {
        private SessionOptions _options;

        private bool Opened => _options != null;

        /// <summary>
        /// Checks the login with a PWD on the server; the options serve every later operation.
        /// </summary>
        public void Open(SessionOptions sessionOptions)
        {
            if (Opened)
                throw new InvalidOperationException("Session is already opened");
            if (sessionOptions.FtpSecure == FtpSecure.Explicit && sessionOptions.GiveUpSecurityAndAcceptAnyTlsHostCertificate)
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            _options = sessionOptions;
            try
            {
                Call("/", WebRequestMethods.Ftp.PrintWorkingDirectory, null);
            }
            catch
            {
                _options = null;
                throw;
            }
        }

        public void Dispose()
        {
            _options = null;
        }

        /// <summary>
        /// True when the parent directory lists an entry of that name, file or directory.
        /// </summary>
        public bool FileExists(string path)
        {
            path = path.TrimEnd('/');
            var slash = path.LastIndexOf('/');
            var parent = slash > 0 ? path.Substring(0, slash) : "/";
            var name = path.Substring(slash + 1);
            try
            {
                foreach (var file in ListDirectory(parent).Files)
                    if (file.Name == name)
                        return true;
            }
            catch (SessionException e) when (e.InnerException is WebException w && w.Response is FtpWebResponse r &&
                                             (r.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable ||
                                              r.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailableOrBusy))
            {
                // 550 or 450: the parent does not exist either.
            }
            return false;
        }

        public void CreateDirectory(string path)
        {
            Call(path, WebRequestMethods.Ftp.MakeDirectory, null);
        }

        /// <summary>
        /// Lists a directory (LIST, Unix "ls -l" lines as FTP servers send them).
        /// </summary>
        public RemoteDirectoryInfo ListDirectory(string path)
        {
            var info = new RemoteDirectoryInfo();
            var listing = Call(path, WebRequestMethods.Ftp.ListDirectoryDetails, null);
            foreach (var line in listing.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = line.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 9)
                    continue;
                info.Files.Add(new RemoteFileInfo { Name = parts[8], IsDirectory = parts[0].StartsWith("d") });
            }
            return info;
        }

        /// <summary>
        /// Uploads one local file (a Windows path is taken with either separator) to the remote
        /// path, or into it when it ends with '/'. A failed transfer is in the result, not thrown.
        /// </summary>
        public TransferOperationResult PutFiles(string localPath, string remotePath, bool remove = false, TransferOptions options = null)
        {
            var result = new TransferOperationResult();
            localPath = localPath.Replace('\\', Path.DirectorySeparatorChar);
            if (remotePath.EndsWith("/"))
                remotePath += Path.GetFileName(localPath);
            try
            {
                Call(remotePath, WebRequestMethods.Ftp.UploadFile, File.ReadAllBytes(localPath));
                if (remove)
                    File.Delete(localPath);
            }
            catch (Exception e)
            {
                result.Failures.Add(e as SessionException ?? new SessionException(e.Message, e));
            }
            return result;
        }

        private string Call(string path, string method, byte[] upload)
        {
            if (!Opened)
                throw new InvalidOperationException("Session is not opened");
            try
            {
                var uri = new UriBuilder("ftp", _options.HostName, _options.PortNumber > 0 ? _options.PortNumber : 21, path).Uri;
                var request = (FtpWebRequest)WebRequest.Create(uri);
                request.Method = method;
                request.Credentials = new NetworkCredential(_options.UserName, _options.Password);
                request.EnableSsl = _options.FtpSecure == FtpSecure.Explicit;
                request.UseBinary = true;
                request.KeepAlive = false;
                if (upload != null)
                {
                    request.ContentLength = upload.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(upload, 0, upload.Length);
                }
                using (var response = (FtpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException e)
            {
                throw new SessionException($"{method} {path}: {e.Message}", e);
            }
        }
    }
}
