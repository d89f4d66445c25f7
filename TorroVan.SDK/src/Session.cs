using System;

namespace TorroVan.SDK
{
    /// <summary>
    /// What a context is connected to and as whom: the server and database, and the user.
    /// </summary>
    public class Session
    {
        public SessionDatabase Database { get; private set; }

        public SessionUser User { get; private set; }

        /// <summary>
        /// The context holding this session.
        /// </summary>
        public Context ParentContext { get; set; }

        /// <param name="databaseLanguage">Data language of the database used by the session</param>
        /// <param name="uiLanguage">Language asked for by the user (for the user interface)</param>
        public static Session Load(string login, string password, string onBehalfOf, string databaseName, string databaseLanguage, string uiLanguage, string serverAddress, bool storePassword, ConnectionMode mode)
        {
            var session = new Session();
            session.Database = new SessionDatabase
            {
                Server = new SessionServer { Url = new Uri(serverAddress) },
                Name = databaseName,
                Language = new DatabaseLanguageInfo(databaseLanguage),
                UILanguage = uiLanguage,
                Mode = mode
            };
            session.User = new SessionUser
            {
                Login = login,
                Password = password,
                OnBehalfOf = onBehalfOf,
                StorePassword = storePassword
            };
            return session;
        }
    }

    public class SessionServer
    {
        public Uri Url { get; set; }
    }

    public class SessionDatabase
    {
        public SessionServer Server { get; set; }
        public string Name { get; set; }
        public DatabaseLanguageInfo Language { get; set; }
        public string UILanguage { get; set; }
        public ConnectionMode Mode { get; set; }

        /// <summary>
        /// The connection logs in by single sign-on.
        /// </summary>
        public bool SSO
        {
            get { return ConnectionModeTools.IsSSO(Mode); }
        }
    }

    public class SessionUser
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string OnBehalfOf { get; set; }
        public bool StorePassword { get; set; }

        /// <summary>
        /// Page size the user chose, if any.
        /// </summary>
        public int? DefinedPageSize { get; set; }
    }

    /// <summary>
    /// A language of the database.
    /// </summary>
    public class DatabaseLanguageInfo
    {
        public DatabaseLanguageInfo(string code)
        {
            this.Code = code;
        }

        public string Code { get; private set; }
    }

    /// <summary>
    /// The machine and user the SDK runs for.
    /// </summary>
    public class LocalEnvironmentInfo
    {
    }
}
