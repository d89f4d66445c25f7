/*
 * Wraps three ways of reaching a remote file server: plain and TLS FTP requests through
 * FtpWebRequest, FTP over explicit TLS through WinSCP sessions, and SFTP through one shared
 * SSH.NET client. Each FTP and FTPS method opens its own request or session, does one operation
 * (check, list, create or upload) and closes it again, wrapping failures in ICException. The SFTP
 * methods instead share the static _client, so SftpConnect must run first and SftpDisconnect ends
 * the session; between them each call changes into a target directory and changes back. Chilkat
 * helpers load SSH keys from PuTTY files or from certificates in the current user's Windows store
 * and turn them into SSH.NET key files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Chilkat;
using DrareNo.General;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;
using WinSCP;
using ICLogger = DrareNo.General.Logger;
using PrivateKeyFile = Renci.SshNet.PrivateKeyFile;
using Session = WinSCP.Session;

namespace DrareNo.FTP
{
    /// <summary>
    /// Static helper, so all callers share the SFTP connection and its host key settings held in
    /// the fields below.
    /// </summary>
    public static class FtpHelper
    {
        /// <summary>
        /// The single SFTP connection used by every Sftp method; set by SftpConnect and set back to
        /// null by SftpDisconnect.
        /// </summary>
        private static SftpClient _client;
        /// <summary>
        /// Expected 16-byte host key fingerprint, parsed in SftpConnect and compared in
        /// client_HostKeyReceived.
        /// </summary>
        private static byte[] _hostKeyFingerprint;
        /// <summary>
        /// When true, client_HostKeyReceived trusts any host key without comparing fingerprints.
        /// </summary>
        private static bool _disableHostKeyVerification;

        /// <summary>
        /// Proves that the server accepts the credentials by sending a PWD command; returns nothing
        /// on success and throws ICException on any failure.
        /// </summary>
        internal static void CheckFtpConnection(string host, int port, string path, string username, string password)
        {
            try
            {
                Uri address = new UriBuilder("ftp", host, port, path).Uri;
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
                request.UseBinary = true;
                // KeepAlive false makes the control connection close after this single command
                // instead of staying pooled.
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.PrintWorkingDirectory;
                request.Credentials = new NetworkCredential(username, password);

                // GetResponse throws when the server refuses the login or the command; the empty
                // block only disposes the response to close it.
                using (WebResponse response = request.GetResponse())
                { }
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.ResourceError, "Invalid connection", $"FTP connection failed to {host}:{port}/{path}", e);
            }
        }

        /// <summary>
        /// Returns true when a name list of the path can be read and false on any WebException, so
        /// an unreachable server or bad credentials also give false.
        /// </summary>
        internal static bool FindFtpDirectory(string host, int port, string path, string username, string password)
        {
            try
            {
                Uri address = new UriBuilder("ftp", host, port, path).Uri;
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
                // NLST fails when the path does not exist or cannot be listed, which is what the
                // catch turns into false.
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.Credentials = new NetworkCredential(username, password);

                using (WebResponse response = request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends MKD for the full path; the parent directories must already exist, and any failure,
        /// including an existing directory, becomes an ICException.
        /// </summary>
        internal static void CreateFtpFolder(string host, int port, string path, string username, string password)
        {
            try
            {
                Uri address = new UriBuilder("ftp", host, port, path).Uri;
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
                request.UseBinary = true;
                request.Method = WebRequestMethods.Ftp.MakeDirectory;
                request.Credentials = new NetworkCredential(username, password);

                using (WebResponse response = request.GetResponse())
                { }

            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error creating directory ({host}:{port}/{path}) through FTP.", e);
            }
        }


        /// <summary>
        /// Uses the SIZE command as an existence test: the server answers it only for a file it can
        /// size, and any WebException gives false.
        /// </summary>
        internal static bool FindFtpFile(string host, int port, string path, string username, string password)
        {
            try
            {
                Uri address = new UriBuilder("ftp", host, port, path).Uri;
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
                request.Method = WebRequestMethods.Ftp.GetFileSize;
                request.Credentials = new NetworkCredential(username, password);

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }




        /// <summary>
        /// Uploads a local file in one request; the whole file is read into memory first, so its
        /// size is limited by available memory.
        /// </summary>
        internal static void CreateFtpFile(string sourcePath, string host, int port, string path, string username, string password)
        {
            try
            {
                byte[] file = File.ReadAllBytes(sourcePath);
                Uri address = new UriBuilder("ftp", host, port, path).Uri;
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
                request.UseBinary = true;
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(username, password);
                // ContentLength is set from the byte array so the request knows how much data the
                // upload stream will carry.
                request.ContentLength = file.Length;

                // The request stream has to be closed before GetResponse, because closing it ends
                // the data transfer that the response then confirms.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(file, 0, file.Length);
                }

                using (WebResponse response = request.GetResponse())
                { }

            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error creating file {host}:{port}/{path} from {sourcePath} through FTP.", e);
            }
        }

        /// <summary>
        /// Lists the subdirectory names of a path by reading a long (LIST) listing and keeping only
        /// the lines that DirectoriesFromResponseStream reads as directories.
        /// </summary>
        internal static string[] FtpDirectories(string host, int port, string path, string username, string password)
        {
            try
            {
                List<string> directories;
                Uri address = new UriBuilder("ftp", host, port, path).Uri;

                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
                request.UseBinary = true;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                request.Credentials = new NetworkCredential(username, password);

                using (WebResponse response = request.GetResponse())
                {
                    // The response stream is read completely inside the using block, before the
                    // response is disposed and the connection closes.
                    directories = DirectoriesFromResponseStream(response.GetResponseStream());
                }

                // Falls back to an empty array if the list is null, so callers always get an
                // array.
                return directories?.ToArray() ?? new List<string>().ToArray();
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error retrieving directories from {host}:{port}/{path} through FTP.", e);
            }
        }

        /// <summary>
        /// Same PWD check as CheckFtpConnection, but with TLS on and with AcceptCertificate
        /// deciding on the server certificate.
        /// </summary>
        internal static void CheckFtpsConnection(string host, int port, string path, string username, string password)
        {
            // Set only while this check connects: the process's own certificate check comes back after it.
            var processCheck = ServicePointManager.ServerCertificateValidationCallback;
            try
            {
                Uri address = new UriBuilder("ftp", host, port, path).Uri;
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
                request.EnableSsl = true;
                request.UseBinary = true;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.PrintWorkingDirectory;
                request.Credentials = new NetworkCredential(username, password);
                // The callback is swapped in just before GetResponse, which is when the TLS
                // handshake and its certificate check happen.
                ServicePointManager.ServerCertificateValidationCallback = AcceptCertificate;

                using (WebResponse response = request.GetResponse())
                {}
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.ResourceError, "Invalid connection", $"FTPs connection failed to {host}:{port}/{path} through FTPs", e);
            }
            finally
            {
                // Runs on success and on failure alike, so the process callback is restored even
                // when the connection throws.
                ServicePointManager.ServerCertificateValidationCallback = processCheck;
            }
        }
        
        /// <summary>
        /// Certificate callback that accepts a certificate without errors or one whose only trouble
        /// is its chain. With chain errors, every chain status must be NoError or, for a
        /// certificate whose Subject equals its Issuer, UntrustedRoot. For example a certificate
        /// with Subject and Issuer both "CN=srv" and status UntrustedRoot passes, while a status
        /// such as Revoked or NotTimeValid returns false.
        /// </summary>
        internal static bool AcceptCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            // Only reached when some error flag is set; flags without RemoteCertificateChainErrors
            // end at the final return false.
            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors))
            {
                //Self signed certificate
                if (chain != null)
                {
                    // The first status that is neither allowed case rejects the certificate; a
                    // null chain skips the loop and is accepted.
                    foreach (X509ChainStatus chainStatus in chain.ChainStatus)
                    {
                        if ((certificate.Subject == certificate.Issuer && chainStatus.Status == X509ChainStatusFlags.UntrustedRoot) || (chainStatus.Status == X509ChainStatusFlags.NoError))
                            continue;

                        return false;
                    }
                }
                return true;
            }
            return false; //Do not allow this client to communicate with unauthenticated servers. 
        }

        

        /// <summary>
        /// Opens an explicit TLS FTP session in WinSCP and asks whether the path exists; unlike
        /// FindFtpDirectory, a failure to connect throws instead of giving false.
        /// </summary>
        internal static bool FindFtpsDirectory(string host, int port, string path, string username, string password)
        {
            try
            {
                // GiveUpSecurityAndAcceptAnyTlsHostCertificate makes WinSCP accept the server's
                // TLS certificate without checking it, so AcceptCertificate is not involved here.
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Ftp,
                    HostName = host,
                    PortNumber = port,
                    UserName = username,
                    Password = password,
                    FtpSecure = FtpSecure.Explicit,
                    GiveUpSecurityAndAcceptAnyTlsHostCertificate = true
                };

                using (Session session = new Session())
                {
                    session.Open(sessionOptions);
                    // WinSCP's FileExists also answers for directories, which is what lets it
                    // serve as the directory test.
                    return session.FileExists(path);
                }
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error checking directory existence for {host}:{port}/{path} through FTPs using WinSCP.", e);
            }
        }

        /// <summary>
        /// Creates one directory through WinSCP; as with MKD, the parent must exist and any error
        /// is wrapped in ICException.
        /// </summary>
        internal static void CreateFtpsDirectory(string host, int port, string path, string username, string password)
        {
            try
            {
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Ftp,
                    HostName = host,
                    PortNumber = port,
                    UserName = username,
                    Password = password,
                    FtpSecure = FtpSecure.Explicit,
                    GiveUpSecurityAndAcceptAnyTlsHostCertificate = true
                };

                using (Session session = new Session())
                {
                    session.Open(sessionOptions);
                    session.CreateDirectory(path);
                }
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error creating directory ({host}:{port}/{path}) through FTPs using WinSCP.", e);
            }
        }


        /// <summary>
        /// Same check as FindFtpsDirectory: true when WinSCP finds any remote entry at the path.
        /// </summary>
        internal static bool FindFtpsFile(string host, int port, string path, string username, string password)
        {
            try
            {
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Ftp,
                    HostName = host,
                    PortNumber = port,
                    UserName = username,
                    Password = password,
                    FtpSecure = FtpSecure.Explicit,
                    GiveUpSecurityAndAcceptAnyTlsHostCertificate = true
                };

                using (Session session = new Session())
                {
                    session.Open(sessionOptions);
                    return session.FileExists(path);
                }
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error checking file existence for {host}:{port}/{path} through FTPs using WinSCP.", e);
            }
        }

        /// <summary>
        /// Uploads a local file over explicit TLS FTP through WinSCP in binary mode, leaving the
        /// local file in place.
        /// </summary>
        internal static void CreateFtpsFile(string sourcePath, string host, int port, string path, string username, string password)
        {
            try
            {
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Ftp,
                    HostName = host,
                    PortNumber = port,
                    UserName = username,
                    Password = password,
                    FtpSecure = FtpSecure.Explicit,
                    GiveUpSecurityAndAcceptAnyTlsHostCertificate = true
                };

                using (Session session = new Session())
                {
                    session.Open(sessionOptions);
                    TransferOptions transferOptions = new TransferOptions { TransferMode = TransferMode.Binary };
                    // Forward slashes become backslashes so that WinSCP receives the local path in
                    // Windows form, e.g. "C:/out/a.txt" becomes "C:\out\a.txt".
                    sourcePath = sourcePath.Replace("/", "\\");
                    // The third argument false keeps the local file after upload; the remote path
                    // is used as the target given.
                    TransferOperationResult transferResult = session.PutFiles(sourcePath, path, false, transferOptions);
                    // PutFiles reports transfer failures in its result, and Check throws the first
                    // one so that the catch below wraps it.
                    transferResult.Check();
                }
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error creating file {host}:{port}/{path} from {sourcePath} through FTPs using WinSCP.", e);
            }
        }
       

        /// <summary>
        /// Lists subdirectory names through WinSCP, which parses the listing itself rather than
        /// relying on a Unix-style format.
        /// </summary>
        internal static string[] FtpsDirectories(string host, int port, string path, string username, string password, string certificatePath)
        {
            try
            {
                List<string> directories = new List<string>();
                
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Ftp,
                    HostName = host,
                    PortNumber = port, 
                    UserName = username, 
                    Password = password,
                    FtpSecure = FtpSecure.Explicit,
                    GiveUpSecurityAndAcceptAnyTlsHostCertificate = true
                };

                using (Session session = new Session())
                {
                    session.Open(sessionOptions);
                    RemoteDirectoryInfo rdi = session.ListDirectory(path);
                    // The "." and ".." entries that WinSCP includes are filtered out, leaving only
                    // real subdirectories.
                    foreach (RemoteFileInfo f in rdi.Files.Where(f => f.IsDirectory && !f.IsParentDirectory && !f.IsThisDirectory))
                    {
                        directories.Add(f.Name);
                    }
                }
                return directories.ToArray();
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error retrieving directories from {host}:{port}/{path} through FTPs using WinSCP.", e);
            }
        }

        /// <summary>
        /// Builds and opens the shared SFTP client and sets the host key rules used during its
        /// handshake. When key files are given, password and then public key authentication are
        /// offered; otherwise password only.
        /// </summary>
        internal static void SftpConnect(string host, int port, string hostKeyFingerprint, bool disableHostKeyVerification, string path, string username, string password, PrivateKeyFile[] keyFiles)
        {
            try
            {
                List<AuthenticationMethod> authMethods;
                if (keyFiles != null)
                {
                    authMethods = new List<AuthenticationMethod>
                    {
                        new PasswordAuthenticationMethod(username, password),
                        new PrivateKeyAuthenticationMethod(username, keyFiles)
                    };
                }
                else
                {
                    authMethods = new List<AuthenticationMethod>
                    {
                        new PasswordAuthenticationMethod(username, password)
                    };
                }
                // ConnectionInfo takes the methods in the order listed, so password is offered
                // before the private key.
                ConnectionInfo connectionInfo = new ConnectionInfo(host, port, username, authMethods.ToArray());
                _client = new SftpClient(connectionInfo);
                if (_client == null)
                {
                   throw new ICException(ErrorCode.UnexpectedError, "Unexpected error", "sFTP client is null");
                }

                // The fingerprint is expected as 16 colon-separated hex pairs, e.g. "1f:a0:…"
                // where "1f" becomes byte 31; a string with another number of parts leaves the
                // parsed array unfilled.
                if (!string.IsNullOrEmpty(hostKeyFingerprint))
                {
                    _hostKeyFingerprint = new byte[16];
                    string[] fingerprintParts = hostKeyFingerprint.Split(':');
                    if (fingerprintParts.Length == 16)
                    {
                        for (int i = 0; i < 16; i++)
                        {
                            _hostKeyFingerprint[i] = Convert.ToByte(fingerprintParts[i], 16);
                        }
                    }
                }
                _disableHostKeyVerification = disableHostKeyVerification;
                // The handler must be attached before Connect, because the host key event fires
                // during the connection handshake.
                _client.HostKeyReceived += client_HostKeyReceived;
                // Any failure here, including an untrusted host key or failed authentication, is
                // wrapped as UnavailableServer.
                _client.Connect();
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.UnavailableServer, "Unavailable server", "Error connecting sFTP client", e);
            }
        }

        /// <summary>
        /// Decides trust for the server's host key: trusted outright when verification is off,
        /// otherwise trusted only when the first 16 bytes of the received fingerprint equal the
        /// parsed one. When verification is on but no fingerprint was parsed, CanTrust keeps the
        /// value the library set.
        /// </summary>
        private static void client_HostKeyReceived(object sender, HostKeyEventArgs e)
        {
            if (_disableHostKeyVerification)
            {
                e.CanTrust = true;
            }
            else
            {
                if (_hostKeyFingerprint != null)
                {
                    bool fingerprintMatches = true;
                    byte[] receivedFingerprint = e.FingerPrint;
                    for (int i = 0; i < 16; i++)
                    {
                        if (receivedFingerprint[i] != _hostKeyFingerprint[i])
                        {
                            fingerprintMatches = false;
                            break;
                        }
                    }
                    e.CanTrust = fingerprintMatches;
                }
            }
        }

        /// <summary>
        /// Closes the shared connection and clears it so later Sftp calls throw until SftpConnect
        /// runs again; with no client it returns quietly.
        /// </summary>
        internal static void SftpDisconnect()
        {
            try
            {
                if (_client == null)
                {
                    return;
                }
                _client.Disconnect();
                _client = null;
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", "Error disconnecting sFTP client.", e);
            }
        }

        /// <summary>
        /// Loads a private key in a format SSH.NET reads directly and, if that throws, logs the
        /// error and retries the file as a PuTTY key. The PuTTY path returns null when the key
        /// cannot be read even with the password, and that null is passed on.
        /// </summary>
        internal static PrivateKeyFile PrivateKeyFromFile(string keyPath, string password)
        {
            try
            {
                return new PrivateKeyFile(keyPath, password);
            }
            catch (Exception e)
            {
                ICLogger.TraceException(e);
                try
                {
                    return FromPuttyPrivateKey(keyPath, password);
                }
                catch (Exception e2)
                {
                    throw new ICException(ErrorCode.InternalError, "Internal error", "Error retrieving private key from Putty formatted file.", e2);
                }
            }
        }


        /// <summary>
        /// Extracts the RSA private key of a Chilkat certificate as PEM text and has SSH.NET parse
        /// it from memory. The outer catch wraps every failure, including the ICException for an
        /// empty PEM, into one ICException.
        /// </summary>
        internal static PrivateKeyFile PrivateKeyFromCertificate(Cert certificate, string password)
        {
            try
            {
                PrivateKey privateKey = certificate.ExportPrivateKey();

                if (string.IsNullOrEmpty(privateKey.GetRsaPem()))
                {
                    throw new ICException(ErrorCode.InternalError, "Internal error", "Unable to get private key from certificate");
                }

                try
                {
                    PrivateKeyFile keyFile;
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // The writer is flushed but not disposed, since disposing it would close
                        // the memory stream before the key is parsed from it.
                        StreamWriter sw = new StreamWriter(memoryStream);
                        sw.Write(privateKey.GetRsaPem());
                        sw.Flush();
                        // Rewinding is needed because writing left the position at the end, and
                        // the parser reads from the current position.
                        memoryStream.Position = 0;
                        keyFile = new PrivateKeyFile(memoryStream);
                    }


                    return keyFile;
                }
                catch (Exception ex)
                {
                    throw new ICException(ErrorCode.InternalError, "Error retrieving private key from certificate.", ex);
                }
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", "Unable to get private key from certificate", e);
            }
        }

        /// <summary>
        /// Checks whether an entry named name exists in the directory path, ignoring case, by
        /// changing into path, listing it and then changing back to the previous working directory.
        /// </summary>
        internal static bool FindSftp(string path, string name)
        {
            try
            {
                if (_client == null)
                {
                    throw new ICException(ErrorCode.InternalError, "Internal error", "sFTP client is null.");
                }
                string originalDirectory = _client.WorkingDirectory;

                _client.ChangeDirectory(path);
                // Listing "." after ChangeDirectory reads the directory just entered, so relative
                // values of path resolve against the previous working directory.
                IEnumerable<SftpFile> files = _client.ListDirectory(".");
                foreach (SftpFile file in files)
                {
                    if (file.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The working directory is restored before returning so that later
                        // relative calls on the shared client start from the same place.
                        _client.ChangeDirectory(originalDirectory);
                        return true;
                    }
                }
                _client.ChangeDirectory(originalDirectory);
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error while checking if object exists ({path}) through sFTP.", e);
            }
            return false;
        }

        /// <summary>
        /// Creates directory name inside path, relative to the current working directory, then
        /// returns to the directory it started from.
        /// </summary>
        internal static void CreateSftpFolder(string path, string name)
        {
            try
            {
                if (_client == null)
                {
                    throw new ICException(ErrorCode.InternalError, "Internal error", "sFTP lient is null");
                }
                string originalDirectory = _client.WorkingDirectory;

                _client.ChangeDirectory(path);
                _client.CreateDirectory(name);

                _client.ChangeDirectory(originalDirectory);
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error creating directory ({path}) through sFTP.", e);
            }
        }

        /// <summary>
        /// Uploads a local file under destinationName in destinationPath; when canOverwrite is
        /// false an existing remote file makes the upload fail, and that failure is wrapped like
        /// any other.
        /// </summary>
        public static void CreateSftpFile(string sourcePath, string destinationPath, string destinationName, bool canOverwrite)
        {
            try
            {
                if (_client == null)
                {
                    throw new ICException(ErrorCode.InternalError, "Internal error", "sFTP client is null");
                }

                // The local file is opened before changing directory, so a missing source file
                // throws before the remote working directory is touched.
                using (FileStream fs = File.OpenRead(sourcePath))
                {
                    string originalDirectory = _client.WorkingDirectory;

                    _client.ChangeDirectory(destinationPath);
                    _client.UploadFile(fs, destinationName, canOverwrite);

                    _client.ChangeDirectory(originalDirectory);
                }
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error creating file ({destinationName}) in directory {destinationPath} through sFTP.", e);
            }
        }

        /// <summary>
        /// Lists subdirectory names under path, taken relative to the client's working directory.
        /// </summary>
        internal static string[] SftpDirectories(string path)
        {
            try
            {
                if (_client == null)
                {
                    throw new ICException(ErrorCode.InternalError, "Internal error", "sFTP client is null");
                }

                // Backslashes become slashes and the result is appended straight to the working
                // directory, e.g. "/home/u" and "\in" give "/home/u/in"; no separator is added
                // between them.
                path = $"{_client.WorkingDirectory}{path.Replace('\\', '/')}";

                List<string> directories = new List<string>();
                
                IEnumerable<SftpFile> files = _client.ListDirectory(path);
                if (files == null)
                {
                    return directories.ToArray();
                }

                // Names starting with "." are left out, which drops "." and ".." along with any
                // hidden directories.
                directories.AddRange(from file in files 
                                     where file.IsDirectory && !file.Name.StartsWith(".") 
                                     select file.Name);

                return directories.ToArray();
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", $"Error retrieving directories from {path} through sFTP.", e);
            }
        }
       

        /// <summary>
        /// Converts a PuTTY key file into an SSH.NET key file through Chilkat: it first tries the
        /// key without a password, then with the given password. A key that loads only with the
        /// password is exported as an encrypted OpenSSH key and parsed with that same password.
        /// </summary>
        internal static PrivateKeyFile FromPuttyPrivateKey(string ppkFile, string password)
        {
            SshKey key = new SshKey();
            PrivateKeyFile keyFile;
            bool hasPassword = false;
            // LoadText reads the key file's text, which is then parsed from that string.
            string putty = key.LoadText(ppkFile);
            bool success = key.FromPuttyPrivateKey(putty);

            if (!success)
            {
                key.Password = password;
                // The retry with the password only happens after the plain parse failed, so an
                // unencrypted key never uses the password.
                success = key.FromPuttyPrivateKey(putty); 

                if (success)
                {
                    hasPassword = true;
                } 
                else
                { 
                    Logger.TraceVerbose($"FTP.FtpHelper.FromPuttyPrivateKey:: key.LastErrorText {key.LastErrorText}"); 
                    // Returning null rather than throwing leaves it to the caller to handle a key
                    // that could not be read.
                    return null;
                }
            }

            if (!hasPassword)
            {
                // The argument false asks for an unencrypted OpenSSH export, matching the parse
                // without a passphrase below.
                string  sshOpenKey = key.ToOpenSshPrivateKey(false);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Same flush-then-rewind sequence as in PrivateKeyFromCertificate; the writer
                    // is left undisposed to keep the memory stream open.
                    StreamWriter sw = new StreamWriter(memoryStream);
                    sw.Write(sshOpenKey);
                    sw.Flush();
                    memoryStream.Position = 0;
                    keyFile = new PrivateKeyFile(memoryStream);
                }
            }
            else
            {
                key.Password = password;
                // The argument true exports the key encrypted with key.Password, so SSH.NET has to
                // be given the same password to read it.
                string sshOpenKey = key.ToOpenSshPrivateKey(true);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    StreamWriter sw = new StreamWriter(memoryStream);
                    sw.Write(sshOpenKey);
                    sw.Flush();
                    memoryStream.Position = 0;
                    keyFile = new PrivateKeyFile(memoryStream, password);
                }
            }
            return keyFile;
        }

        /// <summary>
        /// Searches the current user's Windows certificate store for a certificate with the given
        /// serial number, issuer CN and subject CN that is not expired and has a key container.
        /// Returns the first match or null when none matches.
        /// </summary>
        internal static Cert CertificateFromWindowsStore(string sn, string icn, string scn)
        {
            try
            {
                CertStore certStore = new CertStore();

                certStore.OpenCurrentUserStore(true);

                for (int i = 0; i < certStore.NumCertificates; i++)
                {
                    Cert cert = certStore.GetCertificate(i);

                    // All five conditions must hold; a matching certificate without a key
                    // container is skipped, since its private key could not be exported later.
                    if (cert.SerialNumber == sn && cert.IssuerCN == icn && cert.SubjectCN == scn &&
                        !cert.Expired && cert.HasKeyContainer)
                    {
                        return cert;
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", "Error retrieving certificate drom Windows store", e);
            }
        }

        /// <summary>
        /// Turns a Unix-style LIST response into directory names: lines are joined with "\n", the
        /// last "\n" is removed, the text is split again and each line is matched against the
        /// pattern. A line starting with "d" and matching the pattern gives its name; lines that do
        /// not match give an empty dir group and are skipped.
        /// </summary>
        private static List<string> DirectoriesFromResponseStream(Stream stream)
        {
            List<string> directories = new List<string>();

            StringBuilder stringBuilder = new StringBuilder();

            using (StreamReader streamReader = new StreamReader(stream))
            {
                string line = streamReader.ReadLine();
                while (line != null)
                {
                    stringBuilder.Append(line);
                    stringBuilder.Append("\n");
                    line = streamReader.ReadLine();
                }

                if (stringBuilder.Length > 0)
                {
                    // Removing the trailing newline stops Split from producing a final empty line;
                    // an empty response skips this and splits into one empty line, which does not
                    // match.
                    stringBuilder.Remove(stringBuilder.ToString().LastIndexOf('\n'), 1);
                }

                string[] fileList = stringBuilder.ToString().Split('\n');
                // The pattern expects type, nine permission characters, link count, owner, group,
                // size, month, day and time or year, with the rest of the line as the name, so
                // names with spaces are kept whole.
                const string patternLinux = @"^(?<dir>[\-ld])(?<permission>[\-rwx]{9})\s+(?<filecode>\d+)\s+(?<owner>\w+)\s+(?<group>\w+)\s+(?<size>\d+)\s+(?<month>\w{3})\s+(?<day>\d{1,2})\s+(?<timeyear>[\d:]{4,5})\s+(?<filename>(.*))$";
                Regex regex = new Regex(patternLinux);

                foreach (string listingLine in fileList)
                {
                    Match match = regex.Match(listingLine);
                    string directory = match.Groups["dir"].ToString();
                    string fileName = match.Groups["filename"].ToString();
                    if (directory == "d")
                    {
                        directories.Add(fileName);
                    }
                }
            }
            return directories;
        }

        /// <summary>
        /// Adds one "label":"value" pair to a JSON-like text, putting ",\n" before it when the text
        /// already has content; null text starts empty and a null value is written as an empty
        /// string. E.g. adding status ProtocolError to "" gives "status":"ProtocolError" in quotes.
        /// </summary>
        private static void Append(string label, object value, ref string details)
        {
            if (details == null)
            {
                details = "";
            }

            if (value == null)
            {
                value = "";
            }

            if (details.Length > 0)
            {
                details = $"{details},\n";
            }

            details = $"{details}\"{label}\":\"{value}\"";
        }

        /// <summary>
        /// Collects details of a WebException into the text built by Append. Statuses other than
        /// ProtocolError throw an ICException carrying those details, and a non-HTTP response
        /// returns just exception and status.
        /// </summary>
        private static string GetWebExceptionDetails(WebException wex)
        {
            string details = "";

            Append("exception", "WebException", ref details);
            Append("status", wex.Status, ref details);

            if (wex.Status != WebExceptionStatus.ProtocolError)
            {
                throw new ICException(ErrorCode.ExternalError, "External error", details, wex);
            }

            // The using block disposes the HTTP response once its status, body and headers have
            // been read.
            using (HttpWebResponse response = wex.Response as HttpWebResponse)
            {
                if (response == null)
                {
                   return details;
                }

                Append("statusCode", response.StatusCode, ref details);
                Append("statusDescription", response.StatusDescription, ref details);

                if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    // 409 Conflict
                    // means that we tried to create folder but the folder already exists
                    // not need to dig any deeper
                    return details;
                }

                // The response body is added as "content" only when a stream is available.
                using (Stream stream = response.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string content = reader.ReadToEnd();
                            Append("content", content, ref details);
                        }
                    }
                }

                if (string.IsNullOrEmpty(wex.Response.Headers["WWW-Authenticate"]))
                {
                   return details;
                }

                // The header is split on commas and each part holding exactly one "=" becomes a
                // pair; e.g. realm="x" gives label realm and value "x" with its quotes kept, while
                // a part with two "=" signs is skipped.
                string[] headers = wex.Response.Headers["WWW-Authenticate"].Split(',');
                foreach (string header in headers)
                {
                    if (header.IndexOf("=", StringComparison.Ordinal) <= -1)
                    {
                        continue;
                    }

                    string[] split = header.Trim().Split('=');
                    if (split.Length == 2)
                    {
                        Append(split[0], split[1], ref details);
                    }
                }
            }

            return details;
        }
    }
}
