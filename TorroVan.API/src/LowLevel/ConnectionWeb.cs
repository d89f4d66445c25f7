/*
 * Implements a connection that talks to the server's HTTP REST API. Each login method resets the
 * cookie store, authenticates through the Server helpers, loads the database description and
 * records a SessionInformation whose database name later fills the {database} placeholder of every
 * REST path. Each Send method builds its URL with ComputeRestPath, creates a fresh RestWebClient
 * that shares the cookie store and the trusted certificate thumbprints, writes an optional JSON,
 * raw or multipart body, and hands the request to ExecuteRequest, which yields a typed result or a
 * downloaded BinaryData. A WebException goes to OnWebException, which rethrows it, renews an SSO
 * ticket, or asks the error handler whether to rerun the same Send call. Files are uploaded either
 * inline as multipart parts or, with UseLargeFileUploadProtocol, as chunked PATCH requests checked
 * against the server's Upload-Offset, and downloads spill from memory to a temporary file past
 * MaxMemoryStreamSize.
 */
using TorroVan.JsonConverters;
using TorroVan.Messages;
using TorroVan.Services.API;
using TorroVan.Tools;
using TorroVan.Types;
using TorroVan.Types.Utils;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using TorroVan.API.TorroVan.Extensions;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Each instance keeps one cookie store and one SessionInformation, and every login replaces
    /// both; the login methods serialize on the instance with lock(this), while the Send methods
    /// take no lock.
    /// </summary>
    public class ConnectionWeb: ConnectionBase, Connection
    {
        #region Declarations

        /// <summary>
        /// Content type of the JSON bodies
        /// </summary>
        private const string jsonContentType = "application/json; charset=utf-8";
        /// <summary>
        /// The TorroVan REST endpoint
        /// </summary>
        private string TorroVanRestAddress { get; set; } = "";
        /// <summary>
        /// The TorroVan Web server address, with / at the end
        /// </summary>
        private string TorroVanAddress { get; set; } = "";
        /// <summary>
        /// Chunk size for file transfer
        /// </summary>
        private static int MAX_CHUNK_SIZE { get; set; } = 4096;
        /// <summary>
        /// large file protocol chunk size
        /// </summary>
        private static int LARGE_UPLOAD_CHUNK_SIZE { get; set; } = 768 * 1024;
        /// <summary>
        /// Request timeout
        /// </summary>
        public int Timeout { get; private set; } = 100000;
        /// <summary>
        /// Chunk size in bytes for binary data transfer via rest api.
        /// </summary>
        public uint StreamReadingChunkSize { get; set; } = 4096;
        /// <summary>
        /// The limit in bytes before streaming data temporariliy to disk.
        /// </summary>
        public uint MaxMemoryStreamSize { get; set; } = 2097152;
        /// <summary>
        /// Encoding used for the exchanges with the server.
        /// </summary>
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        /// <summary>
        /// Shared by every serialization step in this class: path and query parameters, JSON
        /// request bodies, success results and MServerError payloads.
        /// </summary>
        protected readonly TorroVanMessageSerializer messageSerializer = new TorroVanMessageSerializer();

        #endregion Declarations

        #region Constructors

        /// <summary>
        /// Constructor with defaut timeout
        /// </summary>
        /// <param name="informations">The connection informations</param>
        public ConnectionWeb(ConnectionInformations informations) : base()
        {
            // Sized from MAX_CHUNK_SIZE, so a new instance holds a 4096-byte buffer.
            this.buffer = new byte[MAX_CHUNK_SIZE];
            this.informations = informations;
            this.sessionInformation = new SessionInformation();
            // informations.Server must not be null, since EndsWith is called on it directly.
            string url = informations.Server;
            // Normalizing to a trailing slash makes "srv" and "srv/" both give TorroVanAddress
            // "srv/" and the REST root "srv/api/rest"; the REST root has no trailing slash, so
            // paths given to ComputeRestPath need their own leading "/".
            if (!url.EndsWith("/")) {
                url += "/";
            }
            TorroVanAddress = url;
            TorroVanRestAddress = url + "api/rest";
        }

        /// <summary>
        /// Constructor with SSO option
        /// </summary>
        /// <param name="informations">The connection informations</param>
        /// <param name="sso">True if we are loggin via SSO</param>
        public ConnectionWeb(ConnectionInformations informations, bool sso) : this(informations)
        {
            // With SSO set, a 403 response in OnWebException tries to fetch a new ticket and retry
            // instead of failing at once.
            this.SSO = sso;
        }

        /// <summary>
        /// Constructor with given timeout
        /// </summary>
        /// <param name="informations">The connection informations</param>
        /// <param name="newTimeout">The timeout to set</param>
        public ConnectionWeb(ConnectionInformations informations, int newTimeout) : this(informations)
        {
            // The setter is private, so the timeout given here is the value passed to every
            // GetWebRequest call this instance makes.
            this.Timeout = newTimeout;
        }

        /// <summary>
        /// Constructor with given timeout
        /// </summary>
        /// <param name="informations">The connection informations</param>
        /// <param name="newTimeout">The timeout to set</param>
        /// <param name="sso">True if we are loggin via SSO</param>
        public ConnectionWeb(ConnectionInformations informations, int newTimeout, bool sso) : this(informations)
        {
            // Chains to the base constructor first, so the address setup is the same as in the
            // one-argument form before timeout and SSO are applied.
            this.Timeout = newTimeout;
            this.SSO = sso;
        }

        #endregion Constructors

        #region Connection Properties

        private Stream soutput { get; set; }
        private Stream sinput { get; set; }
        private byte[] buffer { get; set; }
        private ConnectionInformations informations { get; set; }
        private SessionInformation sessionInformation { get; set; }
        private bool SSO { get; set; }

        /// <summary>
        /// Backing field for Logger, filled on the first read of the property.
        /// </summary>
        private ILog logger { get; set; }

        /// <summary>
        /// Http cookies
        /// </summary>
        private CookieContainer cookieContainer { get; set; }

        /// <summary>
        /// Read at each SendPutFile and SendPostMultipart call, so changing it affects only later
        /// calls; when true, file content goes through the largeupload PATCH protocol instead of a
        /// single request body.
        /// </summary>
        public bool UseLargeFileUploadProtocol { get; set; }
        #endregion Connection Properties

        #region Web Client
        protected ILog Logger
        {
            get
            {
                // Created on first use, so building a connection does not touch log4net until
                // something is logged.
                if (logger == null) {
                    logger = LogManager.GetLogger(typeof(ConnectionWeb));
                }
                return logger;
            }
        }

        /// <summary>
        /// Append argnames and their value. 
        /// </summary>
        /// <param name="url">Url where arguments must be appended.</param>
        /// <param name="queryArgsNames">Arg's names</param>
        /// <param name="queryArgsValues">Arg's value</param>
        /// <returns></returns>
        public string AddQueryArgs(string url, string[] queryArgsNames, IMessage[] queryArgsValues)
        {
            // With a null names array the url comes back unchanged; otherwise only entries with a
            // non-null value are added, the first with '?' and the rest with '&'. Example: names
            // [a, b, c] with values [v1, null, v3] give url + "?a=<v1>&c=<v3>", b being skipped.
            if (queryArgsNames != null) {
                var result = new StringBuilder(url);
                bool first = true;
                // queryArgsValues must have at least as many entries as queryArgsNames, because it
                // is indexed with the same i; the url is assumed to carry no query yet, since the
                // first argument always opens with '?'.
                for (int i = 0; i < queryArgsNames.Length; ++i) {
                    var queryArgValue = queryArgsValues[i];
                    if (queryArgValue != null) {
                        if (first) {
                            result.Append('?');
                            first = false;
                        } else {
                            result.Append('&');
                        }
                        // Names are appended as given; only values go through
                        // SerializeUrlParameter, with the same true flag that SendGet uses when
                        // logging query values.
                        result.Append(queryArgsNames[i] + "=" + this.messageSerializer.SerializeUrlParameter(queryArgValue, true, this.Encoding));
                    }
                }
                url = result.ToString();
            }
            return url;
        }

        /// <summary>
        /// Check if an Http status code is a success one (2xx)
        /// </summary>
        /// <param name="statusCode">Http status code</param>
        private static bool IsSuccessStatus(int statusCode)
        {
            // The range is half-open: 200 and 299 count as success, 300 and above do not, and 204
            // passes even though it carries no body.
            return ((statusCode >= 200) && (statusCode < 300));
        }

        #endregion Web Client

        #region Connection Management

        /// <summary>
        /// Login to the server with login and password.
        /// </summary>
        /// <param name="database">TorroVan database to use.</param>
        /// <param name="username">Login of the user.</param>
        /// <param name="password">Password of the user.</param>
        /// <param name="onBehalfOf">Login on behalf of another user, null if no.</param>
        /// <param name="language">Language used for the session.</param>
        public void LoginWithFullCredentials(string database, string username, string password, string onBehalfOf, string language)
        {
            // lock(this) keeps two logins on the same instance from interleaving; the new
            // CookieContainer comes first so the login call and every later client start from an
            // empty cookie store.
            lock (this) {
                this.cookieContainer = new CookieContainer();
                MLogin loginInfos = LoginTools.PrepareLoginInf(database, username, onBehalfOf, language);
                loginInfos.Password = password;
                Server.LoginWithFullCredentials(loginInfos, this);
                // The database description is loaded through this same connection right after
                // login, so it runs with the cookies the login just set.
                MDatabaseInfo info = Database.Load(new MCode(database), this);
                // sessionInformation is replaced only once both server calls have succeeded; if
                // either throws, the previous session information stays while the cookie store has
                // already been reset.
                this.sessionInformation = new SessionInformation(SessionInformation.NORMAL_LOGIN, info, username, loginInfos.Password, onBehalfOf, language);
            }
        }

        public void LoginAsDatabasesAdministrator(string username, string password, string language)
        {
            // Passes a null database, which sends the overload below down its no-database branch
            // and leaves the database info null.
            LoginAsDatabasesAdministrator(null, username, password, language);
        }

        /// <summary>
        /// Login to the server with the login and password of an TorroVan database administrator user.
        /// </summary>
        /// <param name="database">TorroVan database to use.</param>
        /// <param name="username">Login of the user.</param>
        /// <param name="password">Password of the user.</param>
        /// <param name="language">Language used for the session.</param>
        public void LoginAsDatabasesAdministrator(string database, string username, string password, string language)
        {
            lock (this) {
                this.cookieContainer = new CookieContainer();
                MDatabaseInfo info = null;
                // With a database, the login goes through PrepareLoginInf and the database info is
                // loaded; with a null or empty one, an MLogin carrying only user, password and
                // language is sent and no database info is fetched.
                if (!string.IsNullOrEmpty(database)) {
                    MLogin loginInfos = LoginTools.PrepareLoginInf(database, username, null, language);
                    loginInfos.Password = password;
                    Server.LoginAsDatabasesAdministrator(loginInfos, this);
                    info = Database.Load(new MCode(database), this);
                }
                else {
                    MLogin loginInfos = new MLogin();
                    loginInfos.Language = language;
                    loginInfos.User = new MCode(username);
                    loginInfos.Password = password;
                    Server.LoginAsDatabasesAdministrator(loginInfos, this);
                }
                // Stored as DBSA_LOGIN, the mode LoginFromSessionInformation later checks to pick
                // LoginAsDatabasesAdministrator again.
                this.sessionInformation = new SessionInformation(SessionInformation.DBSA_LOGIN, info, username, password, null, language);
            }
        }

        /// <summary>
        /// Login to the server with a shared password.
        /// Only trusted applications can use this method.
        /// </summary>
        /// <param name="database">TorroVan database to use.</param>
        /// <param name="username">Login of the user.</param>
        /// <param name="sharedPassword">The shared password between your application and TorroVan. Provided by support.</param>
        /// <param name="onBehalfOf">Login on behalf of another user, null if no.</param>
        /// <param name="language">Language used for the session.</param>
        public void LoginFromTrustee(string database, string username, string sharedPassword, string onBehalfOf, string language)
        {
            lock (this) {
                this.cookieContainer = new CookieContainer();
                MLogin loginInfos = LoginTools.PrepareLoginInf(database, username, onBehalfOf, language);
                loginInfos.Password = sharedPassword;
                // Same sequence as the full-credential login, but the shared password travels in
                // the Password field and the mode is recorded as TRUST_LOGIN.
                Server.LoginFromTrustee(loginInfos, this);
                MDatabaseInfo info = Database.Load(new MCode(database), this);
                this.sessionInformation = new SessionInformation(SessionInformation.TRUST_LOGIN, info, username, loginInfos.Password, onBehalfOf, language);
            }
        }

        /// <summary>
        /// Login to the server start a session with the login and a token.
        /// </summary>
        /// <param name="database">TorroVan database to use.</param>
        /// <param name="username">Login of the user.</param>
        /// <param name="token">The encrypted token.</param>
        /// <param name="onBelhalfOf">Login on behalf of another user, null if no.</param>
        /// <param name="language">Language used for the session.</param>
        /// <returns>Login informations</returns>
        public MLogin LoginFromToken(string database, string username, string token, string onBelhalfOf, string language)
        {
            lock (this) {
                this.cookieContainer = new CookieContainer();
                MLogin loginInfos = LoginTools.PrepareLoginInf(database, username, onBelhalfOf, language);
                loginInfos.Password = token;
                // The server's reply replaces loginInfos, so the session is built from what the
                // server returned, not from the arguments.
                loginInfos = Server.LoginWithToken(loginInfos, this);
                MDatabaseInfo currentDatabase = Database.Load(new MCode(database), this);
                // The null-conditional reads give a null login or on-behalf code when the reply
                // omits User or OnBehalfOf, rather than throwing.
                this.sessionInformation = new SessionInformation(SessionInformation.TOKEN_LOGIN, currentDatabase, loginInfos.User?.Code, loginInfos.Password, loginInfos.OnBehalfOf?.Code, loginInfos.Language);
                return loginInfos;
            }
        }

        /// <summary>
        /// Login to the server start a session with the login and a ticket.
        /// </summary>
        /// <param name="database">TorroVan database to use.</param>
        /// <param name="username">Login of the user.</param>
        /// <param name="ticket">The encrypted ticket.</param>
        /// <param name="onBelhalfOf">Login on behalf of another user, null if no.</param>
        /// <param name="language">Language used for the session.</param>
        public void LoginFromTicket(string database, string username, string ticket, string onBelhalfOf, string language)
        {
            lock (this)
            {
                this.cookieContainer = new CookieContainer();
                MLogin loginInfos = LoginTools.PrepareLoginInf(database, username, onBelhalfOf, language);
                loginInfos.Password = ticket;
                // The ticket is sent in the Password field; unlike the token login, the server's
                // reply is not kept, and the session keeps the caller's username, on-behalf and
                // language.
                Server.LoginWithTicket(loginInfos, this);
                MDatabaseInfo currentDatabase = Database.Load(new MCode(database), this);
                this.sessionInformation = new SessionInformation(SessionInformation.TICKET_LOGIN, currentDatabase, username, loginInfos.Password, onBelhalfOf, language);
            }
        }

        /// <summary>
        /// Login to the server start a session with the information about a session.
        /// </summary>
        /// <param name="si">Session information.</param>
        /// <returns>Login informations</returns>
        public MLogin LoginFromSessionInformation(SessionInformation si)
        {
            lock (this) {
                this.cookieContainer = new CookieContainer();
                // Rebuilds login data from a stored SessionInformation; OnBehalfOf is always given
                // an MCode, whose Code may be null when the session had none.
                MLogin loginInfos = new MLogin();
                loginInfos.Database = new MCode();
                loginInfos.Database.Code = si.getDatabaseName();
                loginInfos.User = new MCode();
                loginInfos.User.Code = si.getLogin();
                loginInfos.Language = si.getUILanguage();
                // The stored value from getPasswordRSA is passed on as the password without
                // further transformation here.
                loginInfos.Password = si.getPasswordRSA();
                loginInfos.OnBehalfOf = new MCode();
                loginInfos.OnBehalfOf.Code = si.getOnBehalfOf();
                // The recorded mode picks the server call: TRUST, TICKET, TOKEN and DBSA each map
                // to their own login, and any other mode, NORMAL_LOGIN included, falls back to
                // full credentials.
                if(si.getMode() == SessionInformation.TRUST_LOGIN)
                {
                    Server.LoginFromTrustee(loginInfos, this);
                }
                else if (si.getMode() == SessionInformation.TICKET_LOGIN)
                {
                    Server.LoginWithTicket(loginInfos, this);
                }
                else if (si.getMode() == SessionInformation.TOKEN_LOGIN)
                {
                    loginInfos = Server.LoginWithToken(loginInfos, this);
                }
                else if (si.getMode() == SessionInformation.DBSA_LOGIN)
                {
                    Server.LoginAsDatabasesAdministrator(loginInfos, this);
                }
                else
                {
                    Server.LoginWithFullCredentials(loginInfos, this);
                }
                // The given object is kept as is rather than rebuilt, so for a token login the
                // server's returned values are in the returned MLogin but not in the stored
                // session information.
                this.sessionInformation = si;
                return loginInfos;
            }
        }

        /// <summary>
        /// Logout from the server and end the session.
        /// </summary>
        public void Logout()
        {
            // Only drops the local cookie store; no request reaches the server, and clients
            // created afterwards are built with a null container.
            if (this.cookieContainer != null) {
                this.cookieContainer = null;
            }
        }

        /// <summary>
        /// Close the connection to the server and end the session.
        /// </summary>
        public void Close()
        {
            Logout();
        }

        public bool IsActive()
        {
            // Reports active regardless of login or logout state.
            return true;
        }

        /// <summary>
        /// Get the current information about the opened session.
        /// </summary>
        /// <returns>Object containing information about the opened session.</returns>
        public SessionInformation GetSessionInformation()
        {
            return this.sessionInformation;
        }

        /// <summary>
        /// Create a file for TorroVanBinaryData object from a system.IO.Stream.
        /// </summary>
        /// <param name="s">Stream containning data</param>
        private BinaryData CreateBinaryDataFromStream(Stream s, string binaryDataName)
        {
            // A FileStream is closed first and then handed over by its path; any other stream is
            // passed to SetFromStream directly, with the same true flag and name in both cases.
            if (s == null) {
                throw new ArgumentNullException("s");
            }
            BinaryData result = new BinaryData();
            FileStream fs = s as FileStream;
            if (fs != null) {
                fs.Close();
                result.SetFromFile(fs.Name, true, binaryDataName);
                fs.Dispose();
            } else {
                result.SetFromStream(s, true, binaryDataName);
            }
            return result;
        }

        /// <summary>
        /// Get the server error from the web exception if there is one.
        /// </summary>
        /// <param name="we">Web exception.</param>
        /// <returns>The server error if exists.</returns>
        private MServerError GetServerError(WebException we)
        {
            // Reads the error body of the response, tries to parse it as MServerError and logs
            // status, headers and body; a null result means the response had no body or there was
            // no response.
            MServerError result = null;
            if (we == null) {
                throw new ArgumentNullException("e");
            }
            string content = string.Empty;
            string headersInOneString = string.Empty;
            if (we.Response != null) {
                // Reading the body drains the response stream, so after this call the error body
                // can no longer be read from the exception.
                using (Stream errorResponseStream = we.Response.GetResponseStream()) {
                    using (StreamReader responseReader = new StreamReader(errorResponseStream, this.Encoding)) {
                        content = responseReader.ReadToEnd();
                        if (!string.IsNullOrEmpty(content)) {
                            // A body that is not a valid server error replaces the original
                            // exception with a new WebException, after logging the raw text.
                            try {
                                result = this.messageSerializer.DeserializeObject<MServerError>(content);
                            } catch (JsonSerializationException ex) {
                                this.Logger.Error("Unable to interpret the error sent by server:\n " + content, ex);
                                throw new WebException("Unable to interpret the error sent by server");
                            }
                        }
                    }
                }
                if (we.Response.Headers != null) {
                    // Headers are flattened as [ "Key" = "Value","Key2" = "Value2" ] for the log
                    // line; the same format is used by LogResponse and LogRequest.
                    headersInOneString =
                        "[ " + string.Join(",", we.Response.Headers.AllKeys.Select(k => "\"" + k + "\" = \"" + we.Response.Headers[k] + "\"").ToArray()) + " ]";
                }
            }
            this.Logger.Error($"A web exception occured durring the calling to the Rest API.\nResponse status code {we.Status}.\nResponse headers: {headersInOneString}.\nResponse body: {content}", we);
            return result;
        }

        /// <summary>
        /// Logs at debug level the headers and a body the caller has already read; the null check
        /// throws before any formatting.
        /// </summary>
        private void LogResponse(WebResponse response, string responseBody)
        {
            if (response == null) {
                throw new ArgumentNullException("response");
            }
            string headersInOneString = string.Empty;
            if (response != null && response.Headers != null) {
                headersInOneString =
                    "[ " + string.Join(",", response.Headers.AllKeys.Select(k => "\"" + k + "\" = \"" + response.Headers[k] + "\"").ToArray()) + " ]";
            }
            this.Logger.Debug($"Response of the request sent to the Rest API:\nHeaders: {headersInOneString}\nBody: {responseBody}");
        }

        /// <summary>
        /// Reads the whole response body to log it, which leaves the response stream consumed for
        /// any later reader.
        /// </summary>
        private void LogResponse(WebResponse response)
        {
            if (response == null) {
                throw new ArgumentNullException("response");
            }
            string content = string.Empty;
            using (Stream errorResponseStream = response.GetResponseStream()) {
                using (StreamReader responseReader = new StreamReader(errorResponseStream, this.Encoding)) {
                    content = responseReader.ReadToEnd();
                }
            }
            LogResponse(response, content);
        }

        /// <summary>
        /// The request body is passed in as text because once it is written to the request stream
        /// it cannot be read back for logging.
        /// </summary>
        private void LogRequest(WebRequest request, string requestBody)
        {
            if (request == null) {
                throw new ArgumentNullException("request");
            }
            string headersInOneString = string.Empty;
            if (request != null && request.Headers != null) {
                headersInOneString =
                    "[ " + string.Join(",", request.Headers.AllKeys.Select(k => "\"" + k + "\" = \"" + request.Headers[k] + "\"").ToArray()) + " ]";
            }
            this.Logger.Debug($"Request to send to the Rest API:\nHeaders: {headersInOneString}\nBody: {requestBody}");
        }

        /// <summary>
        /// Used for requests with no body or with a binary body, logging headers and an empty body.
        /// </summary>
        private void LogRequest(WebRequest request)
        {
            LogRequest(request, string.Empty);
        }

        /// <summary>
        /// Delegates to RestWebClient, so the effect is whatever that class does with the
        /// certificate, not tied to this instance.
        /// </summary>
        public static void StoreCertificate(X509Certificate2 cert)
        {
            RestWebClient.StoreCertificate(cert);
        }


        #endregion Connection Management

        #region Communication
        /// <summary>
        /// Encodes with the connection's Encoding; with UTF-8, "a.txt" becomes "YS50eHQ=", the form
        /// used in the Upload-Metadata values.
        /// </summary>
        private string Base64Encode(string inputString)
        {
            byte[] bytes = this.Encoding.GetBytes(inputString);
            string b64EncodedString = Convert.ToBase64String(bytes);
            return b64EncodedString;
        }

        private string Base64Decode(string base64EncodedString)
        {
            // Decodes the Base64 bytes as UTF-8 text.
            byte[] b64DecodedString = Convert.FromBase64String(base64EncodedString);
            string output = System.Text.Encoding.UTF8.GetString(b64DecodedString);
            return output;
        }

        /// <summary>
        /// Dispatches on the type argument: BinaryData downloads the body as a file; any other type
        /// deserializes the JSON body. An empty body on success gives default(T). A failure status
        /// with a body becomes a TorroVanRestApiException, or a WebException when the body is not a
        /// server error.
        /// </summary>
        private T ExecuteRequest<T>(WebRequest request, Dictionary<string, string[]> responseHeaders = null)
        {
            // Starts at default(T), which is what is returned when a successful response has an
            // empty body, such as a 204.
            T result = default(T);
            // BinaryData is checked before any text reading, because a file body must be streamed
            // to memory or disk rather than decoded into a string.
            if(typeof(T) == typeof(TorroVan.Types.BinaryData))
            {
                return (T)Convert.ChangeType(this.GetBinaryData(request), typeof(T));
            }
            // All three usings close the response, its stream and the reader even when a status
            // check below throws.
            using (WebResponse response = request.GetResponse()) {
                using (Stream responseStream = response.GetResponseStream()) {
                    using (StreamReader responseReader = new StreamReader(responseStream, this.Encoding)) {
                        string content = responseReader.ReadToEnd();
                        // The body is logged before the status is examined, so failing responses
                        // are logged too.
                        this.LogResponse(response, content);
                        int statusCode = response.GetResponseStatusCode();
                        if (!string.IsNullOrEmpty(content)) {
                            if (IsSuccessStatus(statusCode)) {
                                result = this.messageSerializer.DeserializeObject<T>(content);
                            } else {
                                MServerError serverError = null;
                                try {
                                    serverError = this.messageSerializer.DeserializeObject<MServerError>(content);
                                } catch (JsonSerializationException) {
                                    // A failure body that does not parse as MServerError becomes a
                                    // WebException carrying only the status code; one that parses
                                    // becomes a TorroVanRestApiException.
                                    throw new WebException(string.Format("Unable to interpret the response sent by server with HTTP status code: {0}", statusCode));
                                }
                                throw new TorroVanRestApiException(statusCode, serverError);
                            }
                        } else {
                            if (!IsSuccessStatus(statusCode)) {
                                throw new WebException(string.Format("Unable to get response from server. HTTP status code: {0}", statusCode));
                            }
                        }
                        // Headers are copied only after the status checks pass, so a caller's
                        // dictionary stays untouched when this method throws.
                        if(responseHeaders != null) {
                            LoadHeadersFromResponse(response, responseHeaders);
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Downloads the response body into a local stream and wraps it as BinaryData named from
        /// Content-Disposition, or "file" when no name is found.
        /// </summary>
        private BinaryData GetBinaryData(WebRequest request)
        {
            BinaryData data = null;
            using (WebResponse response = request.GetResponse()) {
                string originalFileName = string.Empty;
                string contentDisposition = response.Headers.Get("Content-Disposition");
                if (!string.IsNullOrEmpty(contentDisposition)) {
                    originalFileName = HttpTools.ExtractFilenameFromContentDisposition(contentDisposition);
                }
                if (string.IsNullOrEmpty(originalFileName)) {
                    this.Logger.Debug("No content-disposition header or no file name in content-disposition header found for binary data.");
                    originalFileName = "file";
                }
                Stream fileContent = null;
                using (Stream responseStream = response.GetResponseStream()) {
                    // The response stream is fully copied before it is disposed, so the returned
                    // BinaryData does not depend on the open response.
                    fileContent = GenerateLocalStream(responseStream);
                }
                // When the copy spilled to a temporary file, CreateBinaryDataFromStream closes
                // that file and passes its path; otherwise the rewound memory stream is handed
                // over.
                data = this.CreateBinaryDataFromStream(fileContent, originalFileName);
                this.Logger.Debug($"Binary file downloaded. Original name: {data.OriginalFileName}");
            }
            return data;
        }

        private static void LoadHeadersFromResponse (WebResponse response, Dictionary<string, string[]> result)
        {
            // Dictionary.Add throws on a key that is already present, so callers pass an empty
            // dictionary; each key maps to all values GetValues returns for it.
            foreach (string key in response.Headers.AllKeys) {
                result.Add(key, response.Headers.GetValues(key));
            }
        }

        public T SendGet<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, string[] queryArgsNames, IMessage[] queryArgsValues)
        {
            // pathArgsValues and queryArgsValues must not be null, since Select runs on them here,
            // before the try block, so such a failure is not logged by the handlers below.
            var stringPathArgsValues = pathArgsValues.Select(v => this.messageSerializer.SerializeUrlParameter(v, false, this.Encoding)).ToArray();
            var stringQueryArgsValues = queryArgsValues.Select(v => this.messageSerializer.SerializeUrlParameter(v, true, this.Encoding)).ToArray();
            Logger.Debug($"SendGet<{typeof(T)}>:\nPath: {path}\npathArgsNames: [{string.Join(",", pathArgsNames)}]\npathArgsValues: [{string.Join(",", stringPathArgsValues)}]\n" +
                    $"queryArgsNames: [{string.Join(",", queryArgsNames)}]\nqueryArgsValues: [{string.Join(",", stringQueryArgsValues)}]\n");
            T result = default(T);
            RestWebClient webClient = null;
            try {
                // The path is built before the client; query arguments are added only when both
                // names and values are given.
                string url = ComputeRestPath(path, pathArgsNames, pathArgsValues);
                webClient = GetWebClient();
                if (queryArgsNames != null && queryArgsValues != null) {
                    url = this.AddQueryArgs(url, queryArgsNames, queryArgsValues);
                }
                WebRequest request = webClient.GetWebRequest(new Uri(url), "GET", this.Timeout);
                this.LogRequest(request);
                // ExecuteRequest returns the result or throws; a WebException goes to
                // OnWebException, any other exception is logged and rethrown.
                result = this.ExecuteRequest<T>(request);
            } catch (WebException we) {
                this.Logger.Debug("An web exception occured durring a GET to the REST Api.\n", we);
                // The retry lambda calls SendGet again with the same arguments and stores its
                // result in the captured local, which is then returned; if OnWebException returns
                // without retrying, default(T) comes back.
                this.OnWebException(
                    we,
                    webClient?.LastInvalidCertificate,
                    () => {
                        result = this.SendGet<T>(path, pathArgsNames, pathArgsValues, queryArgsNames, queryArgsValues);
                    }
                );
            } catch (Exception ex) {
                this.Logger.Error("An exception occured durring a GET to the REST Api.", ex);
                throw ex;
            } finally {
                // Runs after any retry inside the catch has finished, so each attempt disposes its
                // own client and the retry has built a separate one.
                if (webClient != null) {
                    webClient.Dispose();
                    webClient = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as SendGet, with an optional JSON body; pathArgsValues must not be null
        /// because the debug line serializes each value.
        /// </summary>
        public T SendPost<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, IMessage body)
        {
            T result = default(T);
            RestWebClient webClient = null;
            try {
                var stringPathArgsValues = pathArgsValues.Select(v => this.messageSerializer.SerializeUrlParameter(v, false, this.Encoding)).ToArray();
                Logger.Debug($"SendPost<{typeof(T)}>:\nPath: {path}\npathArgsNames: [{string.Join(",", pathArgsNames)}]\npathArgsValues: [{string.Join(",", stringPathArgsValues)}]\nBody: {(body != null ? this.messageSerializer.SerializeObject(body) : null)}");
                webClient = GetWebClient();
                // The JSON content type is added to the client's headers before the request is
                // built from it; it is set even when there is no body.
                webClient.Headers.Add(HttpRequestHeader.ContentType, jsonContentType);
                string url = ComputeRestPath(path, pathArgsNames, pathArgsValues);
                WebRequest request = webClient.GetWebRequest(new Uri(url), "POST", this.Timeout);
                if (body != null) {
                    // The body is serialized twice, once for the debug line above and once here
                    // for sending, and encoded with the connection's Encoding.
                    var reqBody = this.messageSerializer.SerializeObject(body);
                    this.LogRequest(request, reqBody);
                    using (Stream requestStream = request.GetRequestStream()) {
                        var bodyBytes = this.Encoding.GetBytes(reqBody);
                        requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                    }
                } else {
                    this.LogRequest(request);
                }
                result = this.ExecuteRequest<T>(request);
            } catch (WebException we) {
                this.Logger.Debug("An web exception occured durring a POST to the REST Api.\n", we);
                this.OnWebException(
                    we,
                    webClient?.LastInvalidCertificate,
                    () => {
                        // A retry reruns the whole method, so the body is serialized and written
                        // again on the new request.
                        result = this.SendPost<T>(path, pathArgsNames, pathArgsValues, body);
                    }
                );
            } catch (Exception ex) {
                this.Logger.Error("An exception occured durring a POST to the REST Api.", ex);
                throw ex;
            } finally {
                if(webClient != null) {
                    webClient.Dispose();
                    webClient = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of SendPost with the PUT verb; a null body sends a PUT with no content.
        /// </summary>
        public T SendPut<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, IMessage body)
        {
            T result = default(T);
            RestWebClient webClient = null;
            try {
                var stringPathArgsValues = pathArgsValues.Select(v => this.messageSerializer.SerializeUrlParameter(v, false, this.Encoding)).ToArray();
                Logger.Debug($"SendPut<{typeof(T)}>:\nPath: {path}\npathArgsNames: [{string.Join(",", pathArgsNames)}]\npathArgsValues: [{string.Join(",", stringPathArgsValues)}]\nBody: {(body != null ? this.messageSerializer.SerializeObject(body) : null)}");
                webClient = GetWebClient();
                webClient.Headers.Add(HttpRequestHeader.ContentType, jsonContentType);
                string url = ComputeRestPath(path, pathArgsNames, pathArgsValues);
                WebRequest request = webClient.GetWebRequest(new Uri(url), "PUT", this.Timeout);
                if (body != null) {
                    var reqBody = this.messageSerializer.SerializeObject(body);
                    this.LogRequest(request, reqBody);
                    using (Stream requestStream = request.GetRequestStream()) {
                        var bodyBytes = this.Encoding.GetBytes(reqBody);
                        requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                    }
                } else {
                    this.LogRequest(request);
                }
                result = ExecuteRequest<T>(request);
            } catch (WebException we) {
                this.Logger.Debug("An web exception occured durring a PUT to the REST Api.\n", we);
                this.OnWebException(
                    we,
                    webClient?.LastInvalidCertificate,
                    () => {
                        result = this.SendPut<T>(path, pathArgsNames, pathArgsValues, body);
                    }
                );
            } catch (Exception ex) {
                this.Logger.Error("An exception occured durring a PUT to the REST Api.", ex);
                throw ex;
            } finally {
                if (webClient != null) {
                    webClient.Dispose();
                    webClient = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the raw bytes of a BinaryData either as one PUT body or, with
        /// UseLargeFileUploadProtocol, as chunked PATCH requests to the same computed URL.
        /// </summary>
        public T SendPutFile<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, BinaryData file)
        {
            T result = default(T);
            RestWebClient webClient = null;
            try {
                var stringPathArgsValues = pathArgsValues.Select(v => messageSerializer.SerializeUrlParameter(v, false, this.Encoding)).ToArray();
                Logger.Debug($"SendPutFile<{typeof(T)}>:\nPath: {path}\npathArgsNames: [{String.Join(",", pathArgsNames)}]\npathArgsValues: [{string.Join(",", stringPathArgsValues)}]\n");
                webClient = GetWebClient();
                string url = ComputeRestPath(path, pathArgsNames, pathArgsValues);
                var targetFileStream = file.GetReadingStream();
                // The chunked path gets forceNew true, so its first PATCH carries the upload
                // metadata or "Create 1", and no largeupload creation request is made first.
                if (UseLargeFileUploadProtocol) {
                    result = UploadLargeFileChunks<T>(webClient, file, new Uri(url), file.GetReadingStream(), true);
                }
                else {
                    webClient.Headers.Add(HttpRequestHeader.ContentType, jsonContentType);
                    WebRequest request = webClient.GetWebRequest(new Uri(url), "PUT", this.Timeout);
                    this.LogRequest(request);
                    using (Stream requestStream = request.GetRequestStream()) {
                        // Rewinding before the copy makes each attempt, including a retry, send
                        // the file from its start.
                        targetFileStream.Position = 0;
                        this.CopyStreamToStream(targetFileStream, requestStream);
                    }
                    result = ExecuteRequest<T>(request);
                }
            } catch (WebException we) {
                this.Logger.Debug("An web exception occured durring a POST Multipart to the REST Api.\n", we);
                this.OnWebException(
                    we,
                    webClient?.LastInvalidCertificate,
                    () => {
                        result = this.SendPutFile<T>(path, pathArgsNames, pathArgsValues, file);
                    }
                );
            } catch (Exception ex) {
                this.Logger.Error("An exception occured durring a PUT to the REST Api.", ex);
                throw ex;
            } finally {
                if (webClient != null) {
                    webClient.Dispose();
                    webClient = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Only chooses the upload form; both branches build and send their own request on the
        /// client created here, which is disposed in finally.
        /// </summary>
        public T SendPostMultipart<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, IMessage body)
        {
            T result = default(T);
            RestWebClient webClient = null;
            try {
                var stringPathArgsValues = pathArgsValues.Select(v => this.messageSerializer.SerializeUrlParameter(v, false, this.Encoding)).ToArray();
                this.Logger.Debug($"SendPostMultipart<{typeof(T)}>:\nPath: {path}\npathArgsNames: [{String.Join(",", pathArgsNames)}]\npathArgsValues: [{string.Join(",", stringPathArgsValues)}]\nBody: {(body != null ? this.messageSerializer.SerializeObject(body) : null)}");
                webClient = this.GetWebClient();
                if (UseLargeFileUploadProtocol) {
                    result = UploadWithLargeFileProtocol<T>(webClient, path, pathArgsNames, pathArgsValues, body);
                }
                else {
                    result = UploadWithMultipart<T>(webClient, path, pathArgsNames, pathArgsValues, body);
                }
            } catch (WebException we) {
                this.Logger.Debug("An web exception occured durring a POST Multipart to the REST Api.\n", we);
                this.OnWebException(
                    we,
                    webClient?.LastInvalidCertificate,
                    () => {
                        result = this.SendPostMultipart<T>(path, pathArgsNames, pathArgsValues, body);
                    }
                );
            } catch (Exception ex) {
                this.Logger.Error("An exception occured durring a POST Multipart to the REST Api.", ex);
                throw ex;
            } finally {
                if (webClient != null) {
                    webClient.Dispose();
                    webClient = null;
                }
            }
            return result;
        }

        private T UploadWithMultipart<T>(RestWebClient webClient, string path, string[] pathArgsNames, IMessage[] pathArgsValues, IMessage body)
        {
            // The boundary is ten dashes followed by a new GUID's 32 hex digits, so it changes on
            // every call.
            string boundary = string.Format("----------{0:N}", Guid.NewGuid());
            webClient.Headers.Add(HttpRequestHeader.ContentType, "multipart/form-data; boundary=" + boundary);
            string url = ComputeRestPath(path, pathArgsNames, pathArgsValues);
            var multiParts = new List<PostMultiPartItem>();
            // The JSON message is always the first part; file parts collected by the converter
            // follow it in the order it gathered them.
            var jsonPart = new PostMultiPartItem("message");
            multiParts.Add(jsonPart);
            jsonPart.ContentType = jsonContentType;

            WebRequest request = webClient.GetWebRequest(new Uri(url), "POST", this.Timeout);

            if (body != null) {
                
                var binaryDataConverter = new BinaryDataConverter(this.Encoding);
                // The BinaryDataConverter's Parts list is read after serialization, so it holds
                // the parts produced while the body was serialized.
                var serializedBody = this.messageSerializer.SerializeObject(body, binaryDataConverter);
                multiParts.AddRange(binaryDataConverter.Parts);
                this.LogRequest(request, serializedBody);

                // The serialized JSON is wrapped in a memory stream so the message part is written
                // the same way as the file parts.
                jsonPart.Content = new MemoryStream(this.Encoding.GetBytes(serializedBody));

                using (Stream requestStream = request.GetRequestStream()) {
                    SendMultipartFormData(boundary, multiParts.ToArray(), requestStream);
                }
            } else {
                this.LogRequest(request);
            }

            // The parts written above were disposed by SendMultipartFormData; clearing only drops
            // the references.
            multiParts.Clear();

            return ExecuteRequest<T>(request);
        }

        /// <summary>
        /// Sends the body as plain JSON; file content travels through separate largeupload requests
        /// made while the body is serialized.
        /// </summary>
        private T UploadWithLargeFileProtocol<T>(RestWebClient webClient, string path, string[] pathArgsNames, IMessage[] pathArgsValues, IMessage body)
        {
            string url = ComputeRestPath(path, pathArgsNames, pathArgsValues);
            WebRequest request = webClient.GetWebRequest(new Uri(url), "POST", this.Timeout);
            request.ContentType = jsonContentType;


            if (body != null) {
                // The converter is given UploadOneLargeFile, so each BinaryData it meets can be
                // uploaded during SerializeObject, before the JSON request body is written.
                var largeFileProtocolBinaryDataConverter = new BinaryDataConverterLargeFileProtocol(UploadOneLargeFile);
                var serializedBody = this.messageSerializer.SerializeObject(body, largeFileProtocolBinaryDataConverter);
                LogRequest(request, serializedBody);
                using (Stream requestStream = request.GetRequestStream()) {
                    var bodyBytes = this.Encoding.GetBytes(serializedBody);
                    requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                }
            } else {
                this.LogRequest(request);
            }
            return this.ExecuteRequest<T>(request);
        }

        /// <summary>
        /// Send multipart/form-data request.
        /// </summary>
        /// <param name="boundary">The omega marker.</param>
        /// <param name="multiParts">The multi parts to include in multipart request.</param>
        /// <param name="outputStream">The request stream</param>
        private void SendMultipartFormData(string boundary, PostMultiPartItem[] multiParts, Stream outputStream)
        {
            // This flag becomes true after the first part and adds a separator before each later
            // part.
            bool partWritten = false;
            // For each part: separator CRLF except before the first, headers from SerializeHeaders
            // with the boundary just set, then content; the part is disposed right after it is
            // written.
            foreach (PostMultiPartItem multipart in multiParts) {
                multipart.Boundary = boundary;
                if (partWritten) {
                    outputStream.Write(this.Encoding.GetBytes("\r\n"), 0, this.Encoding.GetByteCount("\r\n"));
                }
                partWritten = true;
                string multipartHeader = multipart.SerializeHeaders();
                outputStream.Write(this.Encoding.GetBytes(multipartHeader), 0, this.Encoding.GetByteCount(multipartHeader));
                this.CopyStreamToStream(multipart.Content, outputStream);
                multipart.Dispose();
            }
            // Closing delimiter: for boundary "B" the stream ends with CRLF, "--B--", CRLF.
            string footer = "\r\n--" + boundary + "--\r\n";
            outputStream.Write(this.Encoding.GetBytes(footer), 0, this.Encoding.GetByteCount(footer));
        }

        /// <summary>
        /// Same flow as SendGet without query arguments or body.
        /// </summary>
        public T SendDelete<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues)
        {
            T result = default(T);
            RestWebClient webClient = null;
            try {
                var stringPathArgsValues = pathArgsValues.Select(v => this.messageSerializer.SerializeUrlParameter(v, false, this.Encoding)).ToArray();
                Logger.Debug($"SendDelete<{typeof(T)}>:\nPath: {path}\npathArgsNames: [{string.Join(",", pathArgsNames)}]\npathArgsValues: [{string.Join(",", stringPathArgsValues)}]");
                webClient = GetWebClient();
                string url = ComputeRestPath(path, pathArgsNames, pathArgsValues);
                WebRequest request = webClient.GetWebRequest(new Uri(url), "DELETE", this.Timeout);
                this.LogRequest(request);
                result = ExecuteRequest<T>(request);
            } catch (WebException we) {
                this.Logger.Debug("An web exception occured durring a DELETE to the REST Api.\n", we);
                this.OnWebException(
                    we,
                    webClient?.LastInvalidCertificate,
                    () => {
                        result = this.SendDelete<T>(path, pathArgsNames, pathArgsValues);
                    }
                );
            } catch (Exception ex) {
                this.Logger.Error("An exception occured durring a DELETE to the REST Api.", ex);
                throw ex;
            } finally {
                if (webClient != null) {
                    webClient.Dispose();
                    webClient = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Decides whether a failed call is rethrown or retried; when it returns normally, the
        /// caller returns either the retry's result or default(T) if the handler marked the
        /// exception as caught.
        /// </summary>
        private void OnWebException(WebException we, X509Certificate2 invalidCertificate, Action onRetry)
        {
                int statusCode = 0;
                MServerError serverError = null;

                // With a response, its status and any server error are read; this consumes the
                // response body through GetServerError.
                if (we.Response != null) {
                    statusCode = we.Response.GetResponseStatusCode();
                    serverError = this.GetServerError(we);
                    if (serverError != null) {
                        logger.Debug($"A web exception occured during calling Rest API.\nStatus code: {statusCode}.\nError returned by the server:\n\tNature: {serverError.Nature}\n\tMessage:{serverError.Message}\n\tDetail:{serverError.Details}");
                    } else {
                        logger.Debug($"A web exception occured during calling Rest API.\nStatus code: {statusCode}.\nNo error returned by the server.");
                    }
                    // Any status code other than these two, or 403 on an SSO connection, is turned
                    // into an exception here, so only these reach the retry logic.
                    switch (statusCode) {
                        case ((int)HttpStatusCode.RequestTimeout):
                        case ((int)HttpStatusCode.ServiceUnavailable):
                            break;
                        default:
                            if (statusCode == (int)HttpStatusCode.Forbidden && SSO) {
                                break;
                            }
                            if (serverError != null) {
                                throw new TorroVanRestApiException(statusCode, serverError);
                            } else {
                                throw we;
                            }
                    }
                } else {
                    // Without a response, only connect failures, timeouts and trust failures go on
                    // to the handler; every other transport status is rethrown as is.
                    if (we.Status != WebExceptionStatus.ConnectFailure && we.Status != WebExceptionStatus.Timeout && we.Status != WebExceptionStatus.TrustFailure) {
                        throw we;
                    }
                }

                // This branch is reached only for a 403 status on an SSO connection.
                if (we.Response != null && statusCode == (int)HttpStatusCode.Forbidden && SSO) {
                    // Trailing slash removed so "srv/" and "srv" both give
                    // "srv/idx/<database>/<language>/api/url/ticket/create.dcw".
                    string urlSite = informations.Server.EndsWith("/") ? informations.Server.Remove(informations.Server.Length - 1, 1) : informations.Server;
                    Ticket ticket = SSOTools.GetTicketInformation(string.Format("{0}/idx/{1}/{2}/api/url/ticket/create.dcw", urlSite, this.informations.DataBase, this.informations.Language));
                    // No ticket falls back to the same handler round as the generic branch; a
                    // ticket is stored in the session and the call is retried without asking the
                    // handler.
                    if (ticket == null) {
                        var reTryEvtArgs = new WebConnectionErrorEventArgs(we, invalidCertificate);
                        OnCallError(reTryEvtArgs);
                        if (reTryEvtArgs.Retry) {
                            if (informations != null && reTryEvtArgs.TrustInvalidCertificate && reTryEvtArgs.InvalidCertificate != null) {
                                // Adding the thumbprint to informations makes the retry trust it,
                                // because GetWebClient copies TrustedCertificates into each new
                                // client.
                                this.informations.TrustedCertificates.Add(reTryEvtArgs.InvalidCertificate.Thumbprint);
                            }
                            // onRetry reruns the Send method, which can land here again on a new
                            // failure, so attempts repeat for as long as this method keeps
                            // choosing to retry.
                            onRetry();
                            return;
                        } else {
                            // When the handler does not retry but sets ExceptionCatched, the
                            // method returns quietly and the caller returns default(T).
                            if (!reTryEvtArgs.ExceptionCatched) {
                                throw new TorroVanRestApiException(statusCode, serverError);
                            }
                        }
                    } else {
                        sessionInformation.setTicket(ticket.value);
                        onRetry();
                        return;
                    }
                } else {
                    // Generic path for 408, 503 and connection-level failures: the handler
                    // receives the exception and the client's last invalid certificate.
                    var reTryEvtArgs = new WebConnectionErrorEventArgs(we, invalidCertificate);
                    OnCallError(reTryEvtArgs);
                    if (reTryEvtArgs.Retry) {
                        if (informations != null && reTryEvtArgs.TrustInvalidCertificate && reTryEvtArgs.InvalidCertificate != null) {
                            this.informations.TrustedCertificates.Add(reTryEvtArgs.InvalidCertificate.Thumbprint);
                        }
                        onRetry();
                        return;
                    } else {
                        if (!reTryEvtArgs.ExceptionCatched) {
                            // A failure with a response is rethrown as a TorroVanRestApiException,
                            // with a null server error when none was parsed; one without a
                            // response rethrows the original WebException.
                            if (we.Response != null) {
                                throw new TorroVanRestApiException(statusCode, serverError);
                            } else {
                                throw we;
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Hides the base class's nested type of the same name and adds the certificate flags that
        /// OnWebException reads after calling OnCallError.
        /// </summary>
        public new class WebConnectionErrorEventArgs : ConnectionBase.ConnectionErrorEventArgs
        {
            public WebConnectionErrorEventArgs(Exception CurrentException, X509Certificate2 invalidCertificate) :
                base(CurrentException)
            {
                this.InvalidCertificate = invalidCertificate;
            }

            /// <summary>
            /// Gets or sets the value that indicates whether a server with an invalid certificate must be trusted for this session.
            /// </summary>
            public bool TrustInvalidCertificate { get; set; }
            /// <summary>
            /// Gets or sets the value that indicates whether the web exception must be catched.
            /// </summary>
            public bool ExceptionCatched { get; set; }

            /// <summary>
            /// Get the invalid certificate.
            /// </summary>
            public X509Certificate2 InvalidCertificate { get; private set; }
        }

        /// <summary>
        /// Builds the full URL: values for "{name}" are serialized and path-encoded, values for
        /// "{*name}" are inserted with one leading slash removed and no encoding, then the
        /// session's database fills "{database}". Example: "/docs/{id}/{*rest}" with id 12 and rest
        /// "/a/b" gives root + "/docs/12/a/b".
        /// </summary>
        private string ComputeRestPath(string path, string[] pathArgNames, IMessage[] pathArgValues, bool addDatabaseName = true)
        {
            if (pathArgNames != null) {
                for (int i = 0; i < pathArgNames.Length; i++) {
                    string argValue = null;
                    // A null value leaves its placeholder in the path, and pathArgValues must be
                    // at least as long as pathArgNames.
                    if (pathArgValues[i] != null) {
                        argValue = this.messageSerializer.SerializeUrlParameter(pathArgValues[i], false);
                        string argName = pathArgNames[i];
                        // Names are tried as required parameters first; only when "{name}" is
                        // absent is the optional form "{*name}" looked for.
                        if (path.Contains("{" + argName + "}")) {
                            /* Path with a required parameter */
                            path = path.Replace("{" + argName + "}", !string.IsNullOrEmpty(argValue) ? TorroVanPathParameterCodec.EncodePathParameter(argValue, this.Encoding) : argValue);
                        } else {
                            argName = "*" + argName;
                            if (path.Contains("{" + argName + "}")) {
                                /* Path with an optional parameter */
                                string adjustedValue = !string.IsNullOrEmpty(argValue) && argValue.StartsWith("/") ? argValue.Substring(1) : argValue;
                                path = path.Replace("{" + argName + "}", adjustedValue);
                            }
                        }
                    }
                }
            }
            var result = new StringBuilder();
            result.Append(TorroVanRestAddress);
            // With no database name in the session, or addDatabaseName false, a "{database}"
            // placeholder stays in the path unchanged.
            if (!string.IsNullOrEmpty(this.sessionInformation.getDatabaseName()) & addDatabaseName) {
                string databaseFieldName = "{database}";
                string dbName = TorroVanPathParameterCodec.EncodePathParameter(this.sessionInformation.getDatabaseName(), this.Encoding);
                if (path.Contains(databaseFieldName)) {
                    path = path.Replace(databaseFieldName, dbName);
                }
            }
            result.Append(path);
            String sRestPath = result.ToString();
            Logger.Debug("Computed path to call REST API: " + sRestPath);
            return sRestPath;
        }

        /// <summary>
        /// Creates an upload, sends the chunks to its location, and returns the location's last
        /// path segment: a location ending in "/largeupload/abc" yields "abc".
        /// </summary>
        private string UploadOneLargeFile(BinaryData binaryData)
        {
            using (var webClient = this.GetWebClient()) {
                Uri targetUri = CreateLargeFileUpload(webClient, binaryData);
                using (Stream s = binaryData.GetReadingStream()) {
                    // forceNew is false here because the creation request already sent the
                    // metadata.
                    UploadLargeFileChunks<object>(webClient, binaryData, targetUri, s, false);
                }
                string docId = targetUri.ToString();
                return docId.Substring(docId.LastIndexOf('/') + 1);
            }
        }


        /// <summary>
        /// Builds "OriginalFileName &lt;b64&gt;,ContentType &lt;b64&gt;"; each half is skipped when
        /// blank and the comma appears only when both are present, so with neither the result is an
        /// empty string.
        /// </summary>
        private string ComputeUploadMetadataHeaderValue(BinaryData binaryData)
        {
            var uploadMetadata = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(binaryData.OriginalFileName)) {
                uploadMetadata.Append("OriginalFileName ");
                uploadMetadata.Append(this.Base64Encode(binaryData.OriginalFileName));
            }
            if (!string.IsNullOrWhiteSpace(binaryData.ContentType)) {
                if (uploadMetadata.Length > 0) {
                    uploadMetadata.Append(",");
                }
                uploadMetadata.Append("ContentType ");
                uploadMetadata.Append(this.Base64Encode(binaryData.ContentType));
            }

            string uploadMetadataValue = uploadMetadata.ToString();
            return uploadMetadataValue;
        }

        private Uri CreateLargeFileUpload(RestWebClient webClient, BinaryData binaryData)
        {
            // TorroVanRestAddress has no trailing slash, so a slash is added here.
            Uri url = new Uri(TorroVanRestAddress + "/largeupload");

            var uploadMetadataValue = ComputeUploadMetadataHeaderValue(binaryData);

            WebRequest creationUploadRequest = webClient.GetWebRequest(url, "POST", this.Timeout);
            // The metadata header is skipped when empty; the size is announced with Upload-Length
            // when known, otherwise Upload-Defer-Length 1 leaves it to the final chunk.
            if (!string.IsNullOrWhiteSpace(uploadMetadataValue)) {
                creationUploadRequest.Headers.Add("Upload-Metadata", uploadMetadataValue);
            }
            if (binaryData.SizeKnown) {
                creationUploadRequest.Headers.Add("Upload-Length", binaryData.GetSize().ToString());
            } else {
                creationUploadRequest.Headers.Add("Upload-Defer-Length", "1");
            }
            this.LogRequest(creationUploadRequest);
            var creationHeaders = new Dictionary<string, string[]>();
            // Returned headers are needed for the Location of the new upload; the body result is
            // ignored.
            this.ExecuteRequest<object>(creationUploadRequest, creationHeaders);
            // The key lookup uses string.Equals, which is case-sensitive, so only a header listed
            // exactly as "Location" is found.
            var locationHeaderValue = creationHeaders.FirstOrDefault(h => string.Equals("Location", h.Key)).Value;
            if (locationHeaderValue == null || string.IsNullOrWhiteSpace(locationHeaderValue.FirstOrDefault())) {
                throw new IOException("No location header returned while creating large file upload");
            }
            // A relative location is resolved against the largeupload URL, while an absolute one
            // is used as given.
            return new Uri(url, locationHeaderValue.First());
        }

        /// <summary>
        /// Sends the stream in PATCH requests of LARGE_UPLOAD_CHUNK_SIZE (786432) bytes; a read
        /// shorter than that is treated as the last chunk and carries Upload-Length. Example:
        /// 2,000,000 bytes go as 786432 at offset 0, 786432 at 786432, then 427136 at 1572864 with
        /// Upload-Length 2000000.
        /// </summary>
        private T UploadLargeFileChunks<T>(RestWebClient webClient, BinaryData binaryData, Uri uploadURI, Stream inputStream, bool forceNew)
        {
            // One buffer is reused for every chunk; only the first nbRead bytes are sent each
            // time.
            byte[] chunk = new byte[LARGE_UPLOAD_CHUNK_SIZE];
            long offset = 0;
            int nbRead;
            HttpWebRequest request;
            var headers = new Dictionary<string, string[]>();
            T result;
            do {
                nbRead = inputStream.Read(chunk, 0, LARGE_UPLOAD_CHUNK_SIZE);
                request = (HttpWebRequest)webClient.GetWebRequest(uploadURI, "PATCH", this.Timeout);
                request.Headers.Add("Upload-Offset", offset.ToString());
                request.ContentType = "application/offset+octet-stream";
                request.ServicePoint.Expect100Continue = true;
                // The first chunk of a forced new upload carries the metadata, or "Create 1" when
                // there is none.
                if (forceNew && offset == 0) {
                    var uploadMetadataValue = this.ComputeUploadMetadataHeaderValue(binaryData);
                    request.Headers.Add("Upload-Metadata", string.IsNullOrWhiteSpace(uploadMetadataValue) ? "Create 1" : uploadMetadataValue);
                }
                // For a size that is an exact multiple of the chunk, such as 1572864, the last
                // read returns 0 and an empty PATCH carries the final Upload-Length.
                if (nbRead < LARGE_UPLOAD_CHUNK_SIZE) {
                    // A known size that disagrees with the bytes read stops the upload before this
                    // last chunk is sent.
                    if (binaryData.SizeKnown && offset + nbRead != binaryData.GetSize()) {
                        throw new IOException("Issue with uploaded file size");
                    }
                    // This header is added before the body is written through GetRequestStream.
                    request.Headers.Add("Upload-Length", (offset + nbRead).ToString());
                }
                using (var s = request.GetRequestStream()) {
                    s.Write(chunk, 0, nbRead);
                }
                // offset now counts every byte sent so far and must match the Upload-Offset the
                // server reports for this chunk.
                offset += nbRead;

                // A fresh dictionary each round because LoadHeadersFromResponse uses Add, which
                // would throw on keys already stored by the previous chunk.
                headers = new Dictionary<string, string[]>();
                result = this.ExecuteRequest<T>(request, headers);

                var uploadOffsetValues = headers.FirstOrDefault(h => string.Equals("Upload-Offset", h.Key)).Value;
                if (uploadOffsetValues == null || string.IsNullOrWhiteSpace(uploadOffsetValues.FirstOrDefault())) {
                    throw new IOException("Invalid answer from the server while uploading large file chunk: upload offset not returned");
                }

                // long.Parse throws on a non-numeric value; a mismatch between the server's offset
                // and the local count ends the upload with an IOException.
                var returnedOffset = long.Parse(uploadOffsetValues.First());
                if(offset != returnedOffset) {
                    throw new IOException("Invalid answer from the server while uploading large file chunk: upload offset mismatch");
                }

            } while (nbRead >= LARGE_UPLOAD_CHUNK_SIZE);
            // The result of the last PATCH is returned; results of earlier chunks are overwritten.
            return result;
        }

        /// <summary>
        /// Copies a stream into memory, switching to a temporary file once more than
        /// MaxMemoryStreamSize bytes are read; with 4096-byte chunks and the 2097152 default, the
        /// switch happens at the 513th chunk, when 2,101,248 bytes are held.
        /// </summary>
        private Stream GenerateLocalStream(Stream inputStream, bool stopOnMaxMemoryStreamSize = false)
        {
            Stream localStream = new MemoryStream();
            bool inMemory = true;
            byte[] chunk = new byte[this.StreamReadingChunkSize];
            int nbRead = 0;
            int totalRead = 0;
            while ((nbRead = inputStream.Read(chunk, 0, chunk.Length)) != 0) {
                localStream.Write(chunk, 0, nbRead);
                totalRead += nbRead;
                if (inMemory && totalRead > this.MaxMemoryStreamSize) {
                    // With stopOnMaxMemoryStreamSize, reading stops at the threshold and the
                    // returned memory stream holds only the bytes read so far.
                    if (stopOnMaxMemoryStreamSize) {
                        break;
                    }
                    // FlushMemoryStreamToFile leaves the file positioned at its end, so later
                    // chunks are appended after the copied data.
                    localStream = FlushMemoryStreamToFile((MemoryStream)localStream);
                    inMemory = false;
                }
            }
            // Either way the returned stream is rewound to position 0 so the caller reads from the
            // start.
            if (inMemory) {
                ((MemoryStream)localStream).Position = 0;
            } else {
                var fileStream = (FileStream)localStream;
                fileStream.Flush();
                fileStream.Position = 0;
            }
            return localStream;
        }

        private FileStream FlushMemoryStreamToFile(MemoryStream ms)
        {
            ms.Position = 0;
            // A new GUID names each file in the system temp directory; FileMode.Create overwrites
            // any file with that name.
            FileStream fs = new FileStream(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), FileMode.Create, FileAccess.ReadWrite);
            // The copy leaves the file stream at its end and the memory stream is disposed, so
            // only the file is used from here on.
            this.CopyStreamToStream(ms, fs);
            ms.Close();
            ms.Dispose();
            return fs;
        }

        /// <summary>
        /// Copies from the input's current position to its end in StreamReadingChunkSize pieces;
        /// with a chunk size of 0 the first Read returns 0 and nothing is copied.
        /// </summary>
        private void CopyStreamToStream(Stream input, Stream output)
        {
            byte[] readerBuffer = new byte[this.StreamReadingChunkSize];
            int nbRead;
            while ((nbRead = input.Read(readerBuffer, 0, readerBuffer.Length)) != 0) {
                output.Write(readerBuffer, 0, nbRead);
            }
        }
        
        private RestWebClient GetWebClient()
        {
            // A new client per call, sharing this connection's cookie store; TrustedCertificates
            // is copied into an array at this moment, so a thumbprint added later reaches only
            // clients created afterwards.
            var result = new RestWebClient(this.cookieContainer, informations == null ? new string[] { } : informations.TrustedCertificates.ToArray());
            result.Encoding = Encoding;
            // ServicePointManager is process-wide, so this adds TLS 1.1 and 1.2 for every request
            // in the process while keeping protocols already enabled.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11
                | SecurityProtocolType.Tls12;
            return result;
        }

        #endregion Communication
    }
}
