/*
 * Keeps the signed-in user's Session and a lazily built service factory for one server and
 * database, plus a single process-wide current context guarded by a lock. Every public Login
 * overload ends in the eleven-argument Login. That Login builds a factory, loads the database
 * description, picks a language, creates a Session and a new Context, replaces the current context
 * and, if asked, persists it as Unicode JSON in roaming isolated storage. Current rebuilds itself
 * from that stored record on first access, but only when the record lists at least one connected
 * application. Setting IsLogicallyConnected adds or removes ApplicationName in that list. All
 * storage access is serialized by one named mutex.
 */
using Newtonsoft.Json;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.SDK.Collections;
using TorroVan.SDK.EventHandling;
using TorroVan.SDK.Extensions;
using TorroVan.SDK.Tools;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading;
using System.Reflection;
using TorroVan.SDK.ExceptionHandling;
using TorroVan.Services;
using TorroVan.SDK.SearchEngine;
using TorroVan.Security;
using TorroVan.SDK.SearchEngine.Linq;

namespace TorroVan.SDK
{
    /// <summary>
    /// This class define the specific authenticated user and the server configuration he connected to.
    /// Objects of this class contains references of APIFactory and User and constitue the key of two caches :
    /// - APIFactory Cache ( Singleton )
    /// - User Cache ( Singleton )
    /// </summary>
    public class Context : System.IDisposable, TorroVan.SDK.IContext
    {
        #region Lock Objects

        /// <summary>
        /// Taken by Current's lazy load, by its setter and by DisconnectCurrent, so a reload from
        /// storage cannot interleave with a disconnect of the same static slot.
        /// </summary>
        private static readonly object currentContextSync = new object();

        #endregion

        #region Private Fields

        /// <summary>
        /// One flag for the whole process, not per context. It is normally written through
        /// IsLogicallyConnected, which also persists the application name. Login's non-storing
        /// branch writes this field directly so that the stored record is left untouched.
        /// </summary>
        private static bool isLogicallyConnected = false;

        /// <summary>
        /// Empty means CurrentContextFileName falls back to DefaultCurrentContextFileName; any
        /// non-empty value set through the property wins.
        /// </summary>
        private static string currentContextFileName = string.Empty;

        /// <summary>
        /// Folder inside the isolated store that holds the context file. StoreInIsolatedStorage and
        /// SaveConnectionState create it on demand; the two readers simply fail if it is absent.
        /// </summary>
        private static readonly string isoStorageContextDirectory = "TorroVan";

        /// <summary>
        /// User, Assembly and Roaming scope: the store belongs to the current user and to this
        /// assembly's identity and roams with the profile, so separate processes of the same user
        /// and assembly open the same file.
        /// </summary>
        private static readonly IsolatedStorageScope isoStorageContextScope = IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Roaming;

        /// <summary>
        /// Fixed prefix followed by KeyGen.GetKeyValue(). Two processes exclude each other only
        /// when both compute the same name.
        /// </summary>
        private static readonly string isoStorageMutexName = "Context_Storing_Mutex_A947E3DB-23A3-4743-AF01-F6501C28EA31_" + KeyGen.GetKeyValue();

        /// <summary>
        /// Created unowned. Each storage method acquires it through CustomAllocateMutex(1500) and
        /// releases it only when that call reported success.
        /// </summary>
        private static readonly Mutex isoStorageMutex = new Mutex(false, isoStorageMutexName);

        /// <summary>
        /// Copied from the static default when the instance is constructed, so changing the default
        /// later does not affect contexts that already exist.
        /// </summary>
        private bool _useLargeFileProtocol = UseLargeFileProtocolToUploadDefaultValue;

        /// <summary>
        /// The private field used for the APIFactory property.
        /// </summary>
        private IServiceFactory _serviceFactory;

        /// <summary>
        /// The static private field for the current context.
        /// </summary>
        private static Context _current;

        /// <summary>
        /// The private field for Connection property
        /// </summary>
        private ConnectionInfo _connection;

        /// <summary>
        /// Shared by all contexts and filled lazily by the Connections property, using a key from
        /// KeyGen.
        /// </summary>
        private static TorroVan.SDK.Collections.ConnectionInfoCollection _connections;

        /// <summary>
        /// URL to binary content 
        /// </summary>
        private string _urlToBinaryContent;

        /// <summary>
        /// The private field for AuthorityLists property
        /// </summary>
        private TorroVan.SDK.Collections.AuthorityListsCollection _authorityLists;

        /// <summary>
        /// The private field for IndexModels property
        /// </summary>
        private TorroVan.SDK.Collections.IndexModelsCollection _indexModels;

        /// <summary>
        /// The private field for DatabaseLanguages property
        /// </summary>
        private TorroVan.SDK.Collections.DatabaseLanguagesCollection _databaseLanguages;

        /// <summary>
        /// The private field for Objects property
        /// </summary>
        private TorroVan.SDK.Collections.ObjectsInfoCollection _objects;

        /// <summary>
        /// The private field for LocalEnvironment property
        /// </summary>
        private LocalEnvironmentInfo _localEnvironment;

        /// <summary>
        /// The private field for the ApplicationPath property.
        /// </summary>
        private string _applicationPath;

        /// <summary>
        /// The private field for the Session property.
        /// </summary>
        private Session _session = null;

        #endregion

        #region Public Static Properties

        /// <summary>
        /// A basic application name for the Context that call it 
        /// </summary>
        public static string ApplicationName
        {
            // Used as the entry written into or removed from the stored connected-applications
            // list. While it is null or empty, SaveConnectionState returns false without touching
            // storage.
            get;
            set;
        }

        /// <summary>
        /// Default value used for the large file upload protocol of new contexts
        /// </summary>
        public static bool UseLargeFileProtocolToUploadDefaultValue
        {
            // Read by every new instance's field initializer and by Login when it builds the
            // factory.
            get;
            set;
        } = true;

        public static string DefaultCurrentContextFileName
        {
            get
            {
                try
                {
                    return "CurrentContext_" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                catch (System.Exception)
                {
                    return "CurrentContext";
                }

            }
        }

        /// <summary>
        /// Name of the file storing the current context in the isolated storage
        /// </summary>
        public static string CurrentContextFileName
        {
            get
            {
                // Null and empty are treated alike, so assigning an empty string restores the
                // version-based default.
                if (!string.IsNullOrEmpty(currentContextFileName))
                {
                    return currentContextFileName;
                }
                return DefaultCurrentContextFileName;
            }
            set
            {
                currentContextFileName = value;
            }
        }

        /// <summary>
        /// Indicates if there is no current context
        /// </summary>
        public static bool IsCurrentContextNull
        {
            get
            {
                // Reading Current can trigger a load from isolated storage, so this check may take
                // the mutex and do file I/O.
                if (Context.Current == null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Define if the connexion with the server is establish.
        /// </summary>
        public static bool IsLogicallyConnected
        {
            get
            {
                return Context.isLogicallyConnected;
            }
            private set
            {
                // The state is persisted before the field changes. The result of
                // SaveConnectionState is ignored, so the in-memory flag changes even when storage
                // could not be written.
                Context.SaveConnectionState(Context.ApplicationName, value);

                Context.isLogicallyConnected = value;

            }
        }

        /// <summary>
        /// Generated GUID associated to that context instance
        /// </summary>
        public string ID
        {
            get;
            private set;
        }

        /// <summary>
        /// The reference to the session object that match this Context 
        /// </summary>
        public Session Session
        {
            get
            {
                return _session;
            }
            private set
            {
                // A new session must never reuse a factory built from the previous credentials.
                // Disconnecting here drops the old factory, and the next ServiceFactory read
                // builds a fresh one from the new session.
                this.DisconnectServiceFactory();

                this._session = value;
            }
        }


        /// <summary>
        /// Gets the boolean value that indicate if the user has been connected is connected on behalf of someone ...
        /// </summary>
        /// <value></value>
        public bool IsConnectedOnBehalfOfSomeone
        {
            get
            {
                // True whenever ConnectedOnBehalfOf is non-empty. ConnectedOnBehalfOf returns an
                // empty string, never null, when there is no session or user.
                return !string.IsNullOrEmpty(this.ConnectedOnBehalfOf);
            }
        }

        /// <summary>
        /// Filled from ISecurityService.HasReadOnlyRights whenever a factory is built, in the
        /// ServiceFactory getter or the protected constructor. DisconnectServiceFactory resets it
        /// to false.
        /// </summary>
        public bool IsConnectedAsReadonlyUser
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the logon name of the user that the current user is connected on behalf.
        /// </summary>
        /// <value></value>
        public string ConnectedOnBehalfOf
        {
            get
            {
                string returnValue = string.Empty;
                if (this._session != null && this._session.User != null)
                {
                    returnValue = this._session.User.OnBehalfOf;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// To connect as another user, use the APIFactoryFactory to get a new APIFactory instance.
        /// </summary>
        public TorroVan.Services.IServiceFactory ServiceFactory
        {
            get
            {
                // Built lazily only when no factory is cached and a Session exists. With no
                // Session the getter returns null.
                if (this._serviceFactory == null && this.Session != null)
                {
                    try
                    {
                        // Server URL, database name, login, password, on-behalf-of user and
                        // language code all come from the current Session. The SSO flag comes from
                        // Session.Database.SSO, and the large-file setting comes from this
                        // instance.
                        _serviceFactory = InstanciateServiceFactory(new ConnectionInformations(Session.Database.Server.Url.ToString(), Session.Database.Name, Session.User.Login, Session.User.Password, Session.User.OnBehalfOf, true, this.Session.Database.Language.Code, false), Session.Database.SSO, this._useLargeFileProtocol);
                        // This assignment goes through the property, so it also writes the
                        // connection state to isolated storage.
                        Context.IsLogicallyConnected = _serviceFactory.IsConnected;
                        IsConnectedAsReadonlyUser = _serviceFactory.GetCacheService<ISecurityService>().HasReadOnlyRights();

                    }
                    catch (Exception)
                    {
                        // On any failure nothing is cached, so the next read tries to build again.
                        // Callers must be ready for a null factory.
                        Context.IsLogicallyConnected = false;
                        return null;
                    }
                }
                return this._serviceFactory;
            }
            private set
            {
                // Any existing factory is disconnected before it is replaced, which also clears
                // both connection flags.
                this.DisconnectServiceFactory();
                this._serviceFactory = value;
            }
        }

        #endregion

        /// <summary>
        /// The public static property for the current context.
        /// Current should returns a reference to the Context from the isolated storage if available.
        /// </summary>
        public static Context Current
        {
            get
            {
                lock (currentContextSync)
                {
                    if (_current == null)
                    {
                        // A fresh instance with a new ID. It becomes current only if the stored
                        // record loads; otherwise it is discarded, Current stays null, and the
                        // next read tries again.
                        Context storedContext = new Context();

                        // The connected-applications check runs first and short-circuits. If no
                        // application is recorded as connected, the stored context is not loaded.
                        // Each call takes and releases the mutex on its own.
                        if (GetConnectedApp().Any() && storedContext.LoadFromIsolatedStorage())
                        {
                            _current = storedContext;
                        }
                    }
                    return _current;
                }
            }
            private set
            {
                // Private: within this class only Login assigns a new current context, and
                // DisconnectCurrent clears the field directly.
                lock (currentContextSync)
                {
                    _current = value;
                }
            }
        }

        /// <summary>
        /// The public static property for the current context user language.
        /// </summary>
        public static DatabaseLanguageInfo CurrentDatabaseLanguage
        {
            get
            {
                DatabaseLanguageInfo returnValue = null;
                // Returns null as soon as any link from Current to Database is missing. Each
                // Context.Current read here may itself attempt a storage load.
                if (Context.Current != null && Context.Current.Session != null && Context.Current.Session.Database != null)
                {
                    returnValue = Context.Current.Session.Database.Language;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// The public static property for the current context user ui language.
        /// </summary>
        public static string CurrentDatabaseUILanguage
        {
            get
            {
                string returnValue = string.Empty;
                // Returns an empty string, not null, when there is no context or the UI language
                // is unset.
                if (Context.Current != null && Context.Current.Session != null && Context.Current.Session.Database != null && !string.IsNullOrEmpty(Context.Current.Session.Database.UILanguage))
                {
                    returnValue = Context.Current.Session.Database.UILanguage;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// To get a reference to the APIContext use Context.ServiceContext
        /// </summary>
        public static Context ServiceContext
        {
            get
            {
                // Plain alias for Current, with the same lazy-load behaviour.
                return Context.Current;
            }
        }

        public ConnectionInfo Connection
        {
            get
            {
                // Keyed by this context's Session. Each read overwrites _connection with whatever
                // TryGetValue hands back through its out parameter, including after a miss.
                Context.Connections.TryGetValue(this.Session, out _connection);
                return this._connection;
            }
        }

        public bool UseLargeFileProtocolToUpload
        {
            get
            {
                return this._useLargeFileProtocol;
            }
            set
            {
                this._useLargeFileProtocol = value;
                // An existing factory is updated immediately, but only when its connection is a
                // ConnectionWeb. Otherwise the value is kept and applied the next time a factory
                // is built through InstanciateServiceFactory.
                if (this._serviceFactory != null)
                {
                    var conn = this._serviceFactory.Connection as ConnectionWeb;
                    if (conn != null)
                    {
                        conn.UseLargeFileUploadProtocol = value;
                    }
                }
            }
        }



        #region APIContext Singleton

        /// <summary>
        /// The relative collection of all connections defined by the user
        /// </summary>
        public static TorroVan.SDK.Collections.ConnectionInfoCollection Connections
        {
            get
            {
                // Loaded on first use and kept for the process. This check is not under a lock.
                if (_connections == null)
                {
                    _connections = TorroVan.SDK.Collections.ConnectionInfoCollection.Load(KeyGen.GetKeyValue());
                }
                return _connections;
            }
        }

        /// <summary>
        /// Url to get binary content, {%OID%} should be replaced by the real OBID
        /// </summary>
        public string UrlToBinaryContent
        {
            get
            {
                string serverUrl = string.Empty;
                string separator = string.Empty;

                // Built once per context from the session and reused afterwards. The first read
                // requires a Session with a database, server and language.
                if (string.IsNullOrEmpty(this._urlToBinaryContent))
                {
                    serverUrl = this.Session.Database.Server.Url.ToString();

                    // Guarantees exactly one slash before "idx": a server URL ending in "app"
                    // becomes "app/idx/...". One already ending in "app/" is used unchanged.
                    if (!serverUrl.EndsWith("/"))
                    {
                        separator = "/";
                    }

                    // {%OID%} is left in the cached string on purpose; GetUrlToBinaryContent
                    // substitutes it for each object.
                    const string UrlToBinaryContentwithoutTokenConst = "{%SRV%}idx/{%DBN%}/{%DBL%}/api/url/dcobject/download.dcw?obid={%OID%}";

                    this._urlToBinaryContent = UrlToBinaryContentwithoutTokenConst;

                    // Example: server "app/", database "Main", language "EN" gives
                    // "app/idx/Main/EN/api/url/dcobject/download.dcw?obid={%OID%}".
                    this._urlToBinaryContent = this._urlToBinaryContent.Replace("{%SRV%}", serverUrl + separator);
                    this._urlToBinaryContent = this._urlToBinaryContent.Replace("{%DBN%}", this.Session.Database.Name);
                    this._urlToBinaryContent = this._urlToBinaryContent.Replace("{%DBL%}", this.Session.Database.Language.Code);

                }
                return this._urlToBinaryContent;
            }
        }

        #endregion

        #region References Caches

        /// <summary>
        /// The cache of indexes active in this context (stored in collection less at the end, for now extracted from current user's AccessRigths )
        /// </summary>
        public TorroVan.SDK.Collections.AuthorityListsCollection AuthorityLists
        {
            get
            {
                // Created on first access with this context as owner. FlushCollections flushes it
                // without discarding the instance.
                if (_authorityLists == null
                    )
                {
                    _authorityLists = new TorroVan.SDK.Collections.AuthorityListsCollection(this);
                }
                return _authorityLists;
            }
        }

        /// <summary>
        /// The cache of index active in this context (stored in collection less at the end, for now extracted from current user's AccessRigths )
        /// </summary>
        public TorroVan.SDK.Collections.IndexModelsCollection IndexModels
        {
            get
            {
                // Created on first access with this context as owner, and flushed by
                // FlushCollections.
                if (_indexModels == null)
                {
                    _indexModels = new TorroVan.SDK.Collections.IndexModelsCollection(this);
                }
                return _indexModels;
            }
        }

        /// <summary>
        /// The cache of index active in this context (stored in collection less at the end, for now extracted from current user's AccessRigths )
        /// </summary>
        public TorroVan.SDK.Collections.DatabaseLanguagesCollection DatabaseLanguages
        {
            get
            {
                // Created on first access with this context as owner. FlushCollections does not
                // flush this cache.
                if (_databaseLanguages == null)
                {
                    _databaseLanguages = new TorroVan.SDK.Collections.DatabaseLanguagesCollection(this);
                }
                return _databaseLanguages;
            }
        }

        /// <summary>
        /// The cache of the objects that may be acessed in this context
        /// </summary>
        public TorroVan.SDK.Collections.ObjectsInfoCollection Objects
        {
            get
            {
                // Created on first access with this context as owner. FlushCollections does not
                // flush this cache either.
                if (_objects == null)
                {
                    _objects = new TorroVan.SDK.Collections.ObjectsInfoCollection(this);
                }
                return _objects;
            }
        }

        #endregion

        /// <summary>
        /// The path of the application 
        /// </summary>
        public string ApplicationPath
        {
            get
            {
                // CodeBase is a file URI. The characters for the "file" scheme plus the following
                // ":\\" are removed from the directory name, which produces a plain local path
                // that is cached.
                if (string.IsNullOrEmpty(this._applicationPath))
                {
                    this._applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Remove(0, Uri.UriSchemeFile.ToString().Length + ":\\".Length);
                }
                return this._applicationPath;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this._applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Remove(0, Uri.UriSchemeFile.ToString().Length + ":\\".Length);
                }
                this._applicationPath = value;
            }
        }

        /// <summary>
        /// Defines the number of package to query 
        /// </summary>
        public int DefinedPageSize
        {
            get
            {
                try
                {
                    // If any step throws, for example because there is no session or user or the
                    // value cannot be converted to int, CONSTS.DEFAULT_PAGE_SIZE is returned
                    // instead.
                    return (int)this.Session.User.DefinedPageSize;
                }
                catch (Exception)
                {
                    return CONSTS.DEFAULT_PAGE_SIZE;
                }
            }
        }

        #region IAppContext Members

        /// <summary>
        /// Raised when the current context is disconnected
        /// </summary>
        public static event EventHandler CurrentContextDisconnected;

        /// <summary>
        /// Raised when an error occurs on a context
        /// </summary>
        public static event ContextErrorEventHandler ContextException;

        /// <summary>
        /// Raises the ContextException event.
        /// </summary>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Usage", "CA2231:OverloadOperatorEqualsOnOverridingValueTypeEquals")]
        protected static void OnContextException(ContextErrorEventArgs e)
        {
            // Static event, so the sender is always null; the context, if any, travels in the
            // event args.
            if (ContextException != null)
            {
                ContextException(null, e);
            }
        }

        /// <summary>
        /// New context created
        /// </summary>
        public static event ContextCreatedEventHandler ContextCreated;

        /// <summary>
        /// Raises the <see cref="ContextCreated"/> event.
        /// </summary>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Usage", "CA2231:OverloadOperatorEqualsOnOverridingValueTypeEquals")]
        protected static void OnContextCreated(ContextCreatedEventArgs e)
        {
            // Static event raised with a null sender; Login raises it after the new context has
            // become current.
            if (ContextCreated != null)
            {
                ContextCreated(null, e);
            }
        }

        /// <summary>
        /// Subscribed to a ConnectionInfo's Saving event by the protected constructor. It saves the
        /// whole shared Connections collection, not just the entry that raised the event.
        /// </summary>
        protected void Configuration_Saving(object sender, EventArgs e)
        {
            Context.Connections.Save();
        }

        /// <summary>
        /// Gets the url to binary content from a given objectCode
        /// </summary>
        /// <param name="objectCode"></param>
        /// <returns></returns>
        public virtual string GetUrlToBinaryContent(string objectCode)
        {
            // Null and empty codes are both rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(objectCode))
                throw new ArgumentNullException("objectCode");

            // Example: code "X1" turns the cached "...download.dcw?obid={%OID%}" into
            // "...download.dcw?obid=X1".
            return this.UrlToBinaryContent.Replace("{%OID%}", objectCode);
        }

        /// <summary>
        /// Create a one time ticket
        /// </summary>
        /// <returns></returns>
        public virtual string GetSecurityTicket()
        {
            // One-time ticket with no validity date; the ticket is issued for the on-behalf-of
            // user when there is one.
            return GetSecurityTicket(false, null);
        }

        /// <summary>
        /// Create a ticket
        /// </summary>
        /// <param name="oneTime"></param>
        /// <returns></returns>
        public virtual string GetSecurityTicket(bool oneTime)
        {
            return GetSecurityTicket(oneTime, null);
        }

        /// <summary>
        /// Create a ticket
        /// </summary>
        /// <param name="oneTime"></param>
        /// <param name="validyDate"></param>
        /// <returns></returns>
        public virtual string GetSecurityTicket(bool oneTime, DateTime? validyDate)
        {
            // Needs a live ServiceFactory and Session. If the factory cannot be built, the getter
            // returns null and this call throws.
            IServerService service = this.ServiceFactory.GetCacheService<IServerService>();

            // The ticket is issued for the on-behalf-of identity when present, otherwise for the
            // login itself.
            string login = !String.IsNullOrEmpty(this.Session.User.OnBehalfOf) ? this.Session.User.OnBehalfOf : this.Session.User.Login;

            //Create a ticket
            MTicketCreateData tcd = new MTicketCreateData();
            tcd.User = new MCode(login);
            tcd.OneTime = oneTime;
            tcd.ValidityDate = validyDate;

            var response = service.CreateTicket(tcd);
            // The ticket identifier is the Value of the server's response.
            return response.Value;
        }


        /// <summary>
        /// Create a one time ticket 
        /// </summary>
        /// <returns></returns>
        public virtual string GetTicketUrl()
        {
            // An empty redirect leaves the n= parameter empty in the resulting URL.
            return GetTicketUrl(string.Empty);
        }

        /// <summary>
        /// Create one time ticket 
        /// </summary>
        public virtual string GetTicketUrl(string redirectUrl)
        {

            // Creates a fresh one-time ticket, then builds the URL around it and the session's
            // login.
            string ticketId = GetSecurityTicket(); //Create one time ticket
            return GetTicketUrl(ticketId, this.Session.User.Login, redirectUrl);
        }

        /// <summary>
        /// Create ticket with existing Id
        /// </summary>
        /// <param name="ticketId"></param>
        /// <param name="userName"></param>
        /// <param name="redirectUrl"></param>
        /// <returns></returns>
        public virtual string GetTicketUrl(string ticketId, string userName, string redirectUrl)
        {


            // The trailing slash is added when missing, so "app" and "app/" produce the same
            // prefix.
            string serverUrl = this.Session.Database.Server.Url.ToString();
            if (!serverUrl.EndsWith("/"))
            {
                serverUrl += "/";
            }

            //publish ticket
            return "{%SRV%}idx/{%DBN%}/{%DBL%}/ticket.dcw?u={%USR%}&t={%TCK%}&n={%URL%}"
                .Replace("{%SRV%}", serverUrl)
                .Replace("{%DBN%}", this.Session.Database.Name)
                .Replace("{%DBL%}", this.Session.Database.Language.Code)
                .Replace("{%USR%}", userName)
                .Replace("{%TCK%}", ticketId)
                .Replace("{%URL%}", redirectUrl);
        }

        public TorroVan.SDK.SearchEngine.Linq.QueryableSource<T> GetQueryableSource<T>()
        {
            // The generic source is created without this context's factory, whereas the
            // non-generic one is bound to ServiceFactory.
            return new TorroVan.SDK.SearchEngine.Linq.QueryableSource<T>();
        }

        public TorroVan.SDK.SearchEngine.QueryableSource GetQueryableSource()
        {
            // Reading ServiceFactory may build a factory here, and it may be null if connecting
            // failed.
            return new TorroVan.SDK.SearchEngine.QueryableSource(this.ServiceFactory);
        }

        public void CopyFrom(IContext Origin)
        {
            // Null input is rejected; otherwise ID, Session and factory are taken from the origin.
            if (Origin == null)
            {
                throw new System.ArgumentNullException("Origin");
            }

            this.ID = Origin.ID;
            // The order matters. Assigning Session disconnects this context's own factory.
            // Assigning ServiceFactory afterwards then stores the origin's factory, so both
            // contexts share that one instance. In the reverse order, the Session setter would
            // discard the factory that had just been copied.
            this.Session = Origin.Session;
            this.ServiceFactory = Origin.ServiceFactory;
        }

        public void FlushCollections()
        {
            // Only the authority-list and index-model caches are flushed here; the instances stay
            // in place for reuse.
            if (_authorityLists != null)
            {
                _authorityLists.Flush();
            }

            if (_indexModels != null)
            {
                _indexModels.Flush();
            }
        }

        /// <summary>
        /// Allows to Check if a connection is currently opened for the defined web server and database.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="database"></param>
        /// <returns></returns>
        public bool CheckCurrentConnection(string server, string database)
        {

            // Requires a Session. The server may be given with or without a trailing slash: "app"
            // matches a stored "app" or "app/".
            string serverUrl = this.Session.Database.Server.Url.ToString();

            // Reading ServiceFactory may build and connect a factory as a side effect.
            if (this.ServiceFactory != null && this.ServiceFactory.IsConnected)
            {
                if (serverUrl.Equals(server) || serverUrl.Equals(server.Insert(server.Length, "/")))
                {
                    // Database names are compared with string.Equals, which is case-sensitive.
                    if (database.Equals(this.Session.Database.Name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Dispose()
        {
            // Disposal only flushes caches. It does not disconnect the factory; DisconnectCurrent
            // does that before calling Dispose.
            FlushCollections();
        }

        /// <summary>
        /// Force disconnection of the current context.
        /// </summary>
        public static void DisconnectCurrent()
        {
            lock (currentContextSync)
            {
                if (_current != null)
                {
                    // Clearing Session disconnects the factory and sets IsLogicallyConnected to
                    // false, which removes the application name from storage. Clearing
                    // ServiceFactory then finds no factory and resets the flags again.
                    _current.Session = null;
                    _current.ServiceFactory = null;
                    _current.Dispose();
                    _current = null;
                }
            }

            // event out of the lock to avoid deadlock in apps waiting for connections
            if (CurrentContextDisconnected != null)
            {
                // Raised even when there was no current context to disconnect.
                CurrentContextDisconnected(null, new EventArgs());
            }
        }

        static IServiceFactory InstanciateServiceFactory(ConnectionInformations connectionInformations, bool sso, bool useLargeFileProtocol, int? timeout = null)
        {
            IServiceFactory factory = null;
            // A null timeout uses the factory overload without a timeout. Login always passes one;
            // the ServiceFactory getter never does.
            if (timeout.HasValue)
            {
                factory = APIFactory.CreateFactoryFactory(connectionInformations, timeout.Value, sso);
            }
            else
            {
                factory = APIFactory.CreateFactoryFactory(connectionInformations, sso);
            }
            // Only a ConnectionWeb connection carries the large-file setting; other connection
            // types are returned unchanged.
            var conn = factory.Connection as ConnectionWeb;
            if (conn != null)
            {
                conn.UseLargeFileUploadProtocol = useLargeFileProtocol;
            }
            return factory;
        }

        void DisconnectServiceFactory()
        {
            if (this._serviceFactory != null)
            {
                try
                {
                    // Errors while disconnecting are swallowed, so teardown always finishes and
                    // the field is always cleared.
                    this._serviceFactory.Disconnect();
                }
                catch (System.Exception) { }

                this._serviceFactory = null;
            }

            // Runs even when there was no factory, and writes the connection state to storage each
            // time.
            IsLogicallyConnected = false;
            IsConnectedAsReadonlyUser = false;
        }

        #endregion

        #region Methods : Isolated Storage

        /// <summary>
        /// Load Context from Isolated storage
        /// </summary>
        /// <returns>Context loaded</returns>
        public bool LoadFromIsolatedStorage()
        {
            // Returns true only when the file opened, was non-empty, deserialized and a Session
            // was loaded from it. A missing file, bad JSON or a failed mutex acquisition all
            // result in false.
            bool returnValue = false;

            bool mutexAllocated = false;
            try
            {
                mutexAllocated = isoStorageMutex.CustomAllocateMutex(1500);
                if (mutexAllocated)
                {
                    using (var storage = IsolatedStorageFile.GetStore(isoStorageContextScope, null, null))
                    {
                        // FileShare.ReadWrite lets other handles keep the file open for reading
                        // and writing while this reads it.
                        using (var reader = new StreamReader(new IsolatedStorageFileStream(Path.Combine(isoStorageContextDirectory, CurrentContextFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite, storage), Encoding.Unicode))
                        {
                            string contextInfo = reader.ReadToEnd();

                            if (!string.IsNullOrEmpty(contextInfo))
                            {
                                contextInfo.Replace("\"SSO\":true", "\"Mode\":1");
                                contextInfo.Replace("\"SSO\":false", "\"Mode\":0");

                                // The stored password goes through GetDecryptedPassword before
                                // being handed to Session.Load.
                                CurrentContextDatas ctxDatas = JsonConvert.DeserializeObject<CurrentContextDatas>(contextInfo);
                                // Assigned through the Session property, so any factory on this
                                // instance is disconnected first. The next ServiceFactory read
                                // connects with the loaded credentials.
                                Session = TorroVan.SDK.Session.Load(ctxDatas.LoginName, ctxDatas.GetDecryptedPassword(), ctxDatas.OnBehalfOf, ctxDatas.DatabaseName, ctxDatas.DatabaseLanguage, ctxDatas.UiLanguage, ctxDatas.ServerAddress, ctxDatas.StorePassword, ctxDatas.Mode);
                                returnValue = true;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            if (mutexAllocated)
            {
                // Released after the try/catch, so the mutex is freed even when reading threw.
                isoStorageMutex.CustomReleaseMutex();
            }

            return returnValue;
        }

        /// <summary>
        /// Store Context in Isolated storage.
        /// </summary>
        /// <returns>false if impossible to store</returns>
        public bool StoreInIsolatedStorage()
        {
            // Returns false when the mutex was not acquired or when any storage or serialization
            // step threw.
            bool returnValue = false;

            bool mutexAllocated = false;
            try
            {
                mutexAllocated = isoStorageMutex.CustomAllocateMutex(1500);
                if (mutexAllocated)
                {
                    using (var storage = IsolatedStorageFile.GetStore(isoStorageContextScope, null, null))
                    {
                        // GetDirectoryNames with the folder name returns the matching folders; if
                        // none match, the folder is created before the file is opened.
                        if (!storage.GetDirectoryNames(isoStorageContextDirectory).Any())
                        {
                            storage.CreateDirectory(isoStorageContextDirectory);
                        }

                        // FileMode.Create truncates any earlier record, so the file holds only the
                        // JSON built from this context.
                        using (var writer = new IsolatedStorageFileStream(Path.Combine(isoStorageContextDirectory, CurrentContextFileName), FileMode.Create, FileAccess.Write, FileShare.Read, storage))
                        {
                            var ctxDatas = JsonConvert.SerializeObject(new CurrentContextDatas(this));
                            // Encoded as UTF-16 (Encoding.Unicode), matching the readers'
                            // StreamReader encoding.
                            byte[] ctxDatasBytes = Encoding.Unicode.GetBytes(ctxDatas);
                            writer.Write(ctxDatasBytes, 0, ctxDatasBytes.Count());
                            writer.Flush();
                            writer.Close();
                        }

                        returnValue = true;
                        storage.Close();
                    }
                }
            }
            catch (System.Exception)
            {
            }

            if (mutexAllocated)
            {
                isoStorageMutex.CustomReleaseMutex();
            }

            return returnValue;
        }


        /// <summary>
        /// Used by the static connect method at the beginning of loading, it allow us to know if someone is connected.
        /// </summary>
        /// <returns></returns>
        public static bool SaveConnectionState(string applicationName, bool connected)
        {
            // Without an application name there is nothing to record, so storage is not touched
            // and false is returned.
            if (string.IsNullOrEmpty(applicationName))
            {
                return false;
            }

            bool returnValue = false;

            bool mutexAllocated = false;
            try
            {
                // Read, modify and write all happen under one mutex hold, so no other process can
                // change the record between the read and the rewrite.
                mutexAllocated = isoStorageMutex.CustomAllocateMutex(1500);
                if (mutexAllocated)
                {
                    using (var storage = IsolatedStorageFile.GetStore(isoStorageContextScope, null, null))
                    {
                        if (!storage.GetDirectoryNames(isoStorageContextDirectory).Any())
                        {
                            storage.CreateDirectory(isoStorageContextDirectory);
                        }

                        CurrentContextDatas ctxDatas = null;

                        // Requires an existing record. FileMode.Open throws on a missing file, the
                        // exception is swallowed and false is returned. The reader's using block
                        // closes the handle before the file is reopened for writing.
                        using (var reader = new StreamReader(new IsolatedStorageFileStream(Path.Combine(isoStorageContextDirectory, CurrentContextFileName), FileMode.Open, FileAccess.Read, FileShare.Read, storage), Encoding.Unicode))
                        {
                            ctxDatas = JsonConvert.DeserializeObject<CurrentContextDatas>(reader.ReadToEnd());
                        }

                        using (var writer = new IsolatedStorageFileStream(Path.Combine(isoStorageContextDirectory, CurrentContextFileName), FileMode.Create, FileAccess.Write, FileShare.Read, storage))
                        {
                            // True is returned only after an existing record has been updated and
                            // rewritten.
                            if (ctxDatas != null)
                            {
                                if (connected)
                                {
                                    // Adds or removes applicationName in the record's list; the
                                    // record's other fields are written back as they were read.
                                    ctxDatas.AddConnectedApplication(applicationName);
                                }
                                else
                                {
                                    ctxDatas.RemoveConnectedApplication(applicationName);
                                }

                                string ctxDatasString = JsonConvert.SerializeObject(ctxDatas);
                                byte[] ctxDatasBytes = Encoding.Unicode.GetBytes(ctxDatasString);

                                writer.Write(ctxDatasBytes, 0, ctxDatasBytes.Count());
                                writer.Flush();
                                writer.Close();

                                returnValue = true;
                            }
                        }

                        storage.Close();
                    }
                }
            }
            catch (System.Exception)
            {
            }

            if (mutexAllocated)
            {
                isoStorageMutex.CustomReleaseMutex();
            }

            return returnValue;
        }

        public static string[] GetConnectedApp()
        {
            // An empty array is the result for a missing file, an empty file, any exception, or a
            // mutex that could not be acquired.
            string[] returnValue = new string[0];

            bool mutexAllocated = false;
            try
            {
                mutexAllocated = isoStorageMutex.CustomAllocateMutex(1500);
                if (mutexAllocated)
                {
                    using (var storage = IsolatedStorageFile.GetStore(isoStorageContextScope, null, null))
                    {
                        using (var reader = new StreamReader(new IsolatedStorageFileStream(Path.Combine(isoStorageContextDirectory, CurrentContextFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite, storage), Encoding.Unicode))
                        {
                            string contextInfo = reader.ReadToEnd();

                            if (!string.IsNullOrEmpty(contextInfo))
                            {
                                returnValue = JsonConvert.DeserializeObject<CurrentContextDatas>(contextInfo).ConnectedApplications;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            if (mutexAllocated)
            {
                isoStorageMutex.CustomReleaseMutex();
            }

            return returnValue;
        }

        #endregion

        #region Methods : Static Login

        /// <summary>
        /// Stores the context and the password, does not rethrow, and uses a timeout of 100000.
        /// </summary>
        public static void Login(ConnectionInfo ConnInfoReference)
        {
            if (ConnInfoReference == null)
            {
                throw new ArgumentNullException("ConnInfoReference");
            }

            Context.Login(ConnInfoReference.ServerUrl,
                          ConnInfoReference.DatabaseName,
                          ConnInfoReference.DatabaseLanguage,
                          ConnInfoReference.Login,
                          ConnInfoReference.Password,
                          ConnInfoReference.OnBehalfOf,
                          true,
                          true,
                          false,
                          100000,
						  ConnInfoReference.Mode);
        }

        /// <summary>
        /// Connect to the Engine
        /// </summary>
        /// <param name="serverAddress"></param>
        /// <param name="databaseName"></param>	
        /// <param name="databaseLanguage"></param>	
        /// <param name="userLogin"></param>
        /// <param name="userPassword"></param>
        public static void Login(string serverAddress, string databaseName, string databaseLanguage, string userLogin, string userPassword, ConnectionMode mode)
        {
            // Defaults: no on-behalf-of user, store the context and the password, swallow
            // exceptions, timeout 100000.
            Context.Login(serverAddress, databaseName, databaseLanguage, userLogin, userPassword, null, true, true, false, 100000, mode);
        }

        /// <summary>
        /// Connect to the Engine and indicate if Context must be stored in IsolatedStorage 
        /// </summary>
        /// <param name="serverAddress"></param>
        /// <param name="databaseName"></param>
        /// <param name="userLogin"></param>
        /// <param name="userPassword"></param>
        /// <param name="storeContext"></param>
        public static void Login(string serverAddress, string databaseName, string databaseLanguage, string userLogin, string userPassword, bool storeContext, ConnectionMode mode)
        {
            // Same defaults as the short overload, except that the caller decides whether to store
            // the context.
            Context.Login(serverAddress, databaseName, databaseLanguage, userLogin, userPassword, null, storeContext, true, false, 100000, mode);
        }

        /// <summary>
        /// Connect to the Engine and indicate if the password must be saved
        /// </summary>
        /// <param name="serverAddress"></param>
        /// <param name="databaseName"></param>
        /// <param name="userLogin"></param>
        /// <param name="userPassword"></param>
        /// <param name="storeContext"></param>
        public static void Login(string serverAddress, string databaseName, string databaseLanguage, string userLogin, string userPassword, bool storeContext, bool storePassword, ConnectionMode mode)
        {
            // The caller also decides whether the password is stored; exceptions are still
            // swallowed.
            Context.Login(serverAddress, databaseName, databaseLanguage, userLogin, userPassword, null, storeContext, storePassword, false, 100000, mode);
        }

        public static void LoginOnBehalfOf(string onBehalfOf, bool storeContext, bool throwException, int timeout)
        {
            // Reconnects with the current session's credentials, server, language and mode, adding
            // an on-behalf-of user. Needs a current context with a session.
            Context.Login(Current.Session.Database.Server.Url.OriginalString, Current.Session.Database.Name, Current.Session.Database.Language.Code, Current.Session.User.Login, Current.Session.User.Password, onBehalfOf, storeContext, Current.Session.User.StorePassword, throwException, timeout, Current.Session.Database.Mode);
        }

        public static void LoginBackToNormalSession(bool storeContext, bool throwException, int timeout)
        {
            if (Current == null)
            {
                // Both checks throw plain exceptions before any reconnect is attempted.
                throw new Exception("The current context is null : nobody is connected");
            }

            if (string.IsNullOrEmpty(Current.Session.User.OnBehalfOf))
            {
                throw new Exception("The current user is not connected on behalf of someone");
            }

            // Same call as LoginOnBehalfOf, but with a null on-behalf-of user, which returns the
            // context to the login's own identity.
            Context.Login(Current.Session.Database.Server.Url.OriginalString, Current.Session.Database.Name, Current.Session.Database.Language.Code, Current.Session.User.Login, Current.Session.User.Password, null, storeContext, Current.Session.User.StorePassword, throwException, timeout, Current.Session.Database.Mode);
        }

        /// <summary>
        /// Connect to the Engine and indicate if the exception must be propagate
        /// </summary>
        /// <param name="serverAddress"></param>
        /// <param name="databaseName"></param>
        /// <param name="userLogin"></param>
        /// <param name="userPassword"></param>
        /// <param name="storeContext"></param>
        /// <param name="throwExceptions"></param>
        public static void Login(string serverAddress, string databaseName, string databaseLanguage, string userLogin, string userPassword, bool storeContext, bool storePassword, bool throwExceptions, int timeout, ConnectionMode mode)
        {
            // Same as the main overload with no on-behalf-of user; the caller sets storage,
            // exception and timeout options.
            Context.Login(serverAddress, databaseName, databaseLanguage, userLogin, userPassword, null, storeContext, storePassword, throwExceptions, timeout, mode);
        }

        public static void Login(string serverAddress, string databaseName, string databaseLanguage, string userLogin, string userPassword, string onBehalfOf, bool storeContext, bool storePassword, bool throwExceptions, int timeout, ConnectionMode mode)
        {
            Session session = null;
            Context context = null;
            IServiceFactory serviceFactory = null;

            // These checks run before the try block, so they throw regardless of throwExceptions
            // and raise no ContextException. A null databaseLanguage is not checked here.
            if (string.IsNullOrEmpty(serverAddress)) { throw new ArgumentNullException("serverAddress"); }
            if (string.IsNullOrEmpty(userLogin)) { throw new ArgumentNullException("userLogin"); }
            if (string.IsNullOrEmpty(databaseName)) { throw new ArgumentNullException("databaseName"); }

            try
            {
                // The SSO flag comes from ConnectionModeTools.IsSSO(mode); the large-file setting
                // comes from the static default.
                serviceFactory = InstanciateServiceFactory(new ConnectionInformations(serverAddress, databaseName, userLogin, userPassword, onBehalfOf, true, databaseLanguage, false), ConnectionModeTools.IsSSO(mode), UseLargeFileProtocolToUploadDefaultValue, timeout);

                if (serviceFactory != null && serviceFactory.IsConnected)
                {
                    // The caller's requested language is kept and passed to Session.Load in the
                    // next position after the database language, even when the database language
                    // falls back.
                    var origDatabaseLanguage = databaseLanguage;

                    MDatabaseInfo database = serviceFactory.GetCacheService<IDatabaseService>().Load(new MCode(databaseName));

                    // If the database does not offer the requested language, its first listed
                    // language is used. For example, a request for "DE" against a database
                    // offering ["EN","FR"] gets "EN", while "DE" is still passed along. An empty
                    // language list throws and is handled by the catch.
                    if (database.Languages.Where(lang => lang.Language == databaseLanguage).Count() <= 0)
                        databaseLanguage = database.Languages[0].Language;

                    session = Session.Load(userLogin, userPassword, onBehalfOf, databaseName, databaseLanguage, origDatabaseLanguage, serverAddress, storePassword, mode);
                    // The constructor loads or refreshes the connection configuration using the
                    // new factory, before the previous context is torn down.
                    context = new Context(serviceFactory, session);

                    // The old context is disconnected, raising CurrentContextDisconnected, before
                    // the new one is published as Current.
                    Context.DisconnectCurrent();
                    Context.Current = context;

                    if (storeContext)
                    {
                        // The result of storing is not checked. The property assignment that
                        // follows then records ApplicationName as connected in the stored record.
                        context.StoreInIsolatedStorage();

                        Context.IsLogicallyConnected = context.ServiceFactory != null ? context.ServiceFactory.IsConnected : false;
                    }
                    else
                    {
                        // Writing the field directly skips SaveConnectionState, so storage is left
                        // unchanged when the caller chose not to store the context.
                        Context.isLogicallyConnected = context.ServiceFactory != null ? context.ServiceFactory.IsConnected : false;
                    }

                    OnContextCreated(new ContextCreatedEventArgs(context));
                }
                else
                {
                    // A factory that did not connect produces a user-nature server error through
                    // ContextException only. Nothing is thrown even when throwExceptions is true,
                    // and the context argument is null.
                    MServerError torroVanServerError = new MServerError();
                    torroVanServerError.Nature = TorroVan.Messages.MServerError.NATURE_USER;
                    torroVanServerError.Message = "Unable to connect the server.";

                    OnContextException(new ContextErrorEventArgs(new TorroVanRestApiException(0, torroVanServerError), context));
                }
            }
            catch (Exception e)
            {
                // Depending on where the failure happened, the context reported here may be null
                // or a context that was already built.
                OnContextException(new ContextErrorEventArgs(e, context));
                if (throwExceptions)
                {
                    throw e;
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Context()
        {
            #region Connection Informations

            // Every instance, including a temporary one built by Current, gets its ID from KeyGen
            // here.
            this.ID = KeyGen.GetKeyValue();

            #endregion
        }

        /// <summary>
        /// Cretae a Context instance using given references of APIFactory and Session
        /// </summary>
        /// <param name="ServiceFactoryRef">A Reference of a APIFactory instance</param>
        /// <param name="SessionRef">A Reference of a Session instance</param>
        protected Context(IServiceFactory ServiceFactoryRef, Session SessionRef)
            : this()
        {
            // Fields are set directly rather than through the property setters, which would
            // disconnect, so the supplied factory is kept as it is.
            this._serviceFactory = ServiceFactoryRef;
            IsConnectedAsReadonlyUser = this._serviceFactory != null ? ServiceFactoryRef.GetCacheService<ISecurityService>().HasReadOnlyRights() : false;

            this._session = SessionRef;
            // Gives the session a back-reference to its owning context. SessionRef must not be
            // null.
            this._session.ParentContext = this;

            // Looks up the connection entry matching this session. The ServiceFactory reads below
            // return the factory just assigned, because it is already non-null.
            if (Context.Connections.TryGetValue(SessionRef, out _connection))
            {
                // si la config n'est pas local, il faut la recharger.
                if (!_connection.LocalConfig)
                {
                    // The server's office-integration options are mapped onto the entry's reserve,
                    // release, version, attachment and mail-format settings, then the whole
                    // collection is saved.
                    MDatabaseOfficeIntegrationOptions conf = ServiceFactory.GetCacheService<IConfigurationService>().LoadOfficeIntegrationConfiguration();

                    _connection.Reserve = ConfigurationHelper.GetTorroVanOptionToStandardOptions(conf.Reservation);
                    _connection.Unreserve = ConfigurationHelper.GetTorroVanOptionToStandardOptions(conf.Release);
                    _connection.Version = ConfigurationHelper.GetTorroVanOptionToVersionOptions(conf.Version);
                    _connection.Attachment = ConfigurationHelper.GetTorroVanOptionToStandardOptions(conf.Attachment);
                    _connection.AttachmentIndex = ConfigurationHelper.GetTorroVanOptionToStandardOptions(conf.AttachmentIndex);
                    _connection.MailFormat = ConfigurationHelper.GetTorroVanOptionToMailFormatOptions(conf.Format);

                    Context.Connections.Save();
                }
            }
            else
            {
                // No entry yet: a new one is created from the session and added, filled from the
                // server and marked non-local, so later contexts for it refresh again from the
                // server.
                _connection = new ConnectionInfo(SessionRef);
                Context.Connections.Add(_connection);

                // on charge les données depuis le serveur.
                MDatabaseOfficeIntegrationOptions conf = ServiceFactory.GetCacheService<IConfigurationService>().LoadOfficeIntegrationConfiguration();

                _connection.Reserve = ConfigurationHelper.GetTorroVanOptionToStandardOptions(conf.Reservation);
                _connection.Unreserve = ConfigurationHelper.GetTorroVanOptionToStandardOptions(conf.Release);
                _connection.Version = ConfigurationHelper.GetTorroVanOptionToVersionOptions(conf.Version);
                _connection.Attachment = ConfigurationHelper.GetTorroVanOptionToStandardOptions(conf.Attachment);
                _connection.AttachmentIndex = ConfigurationHelper.GetTorroVanOptionToStandardOptions(conf.AttachmentIndex);
                _connection.MailFormat = ConfigurationHelper.GetTorroVanOptionToMailFormatOptions(conf.Format);
                _connection.LocalConfig = false;

                Context.Connections.Save();
            }

            // Each context built for the same entry adds another handler, and every one of them
            // saves the shared collection when the entry raises Saving.
            _connection.Saving += new EventHandler(this.Configuration_Saving);
        }

        public Context GetContext(string contextId)
        {
            throw new ContextNotFoundException();
        }
    }
}
