using System;


namespace TorroVan.SDK
{
    /// <summary>
    /// How the client authenticates when it connects.
    /// </summary>
    public enum ConnectionMode
    {
        Normal,
        Spnego,
        Keycloak
    }

    /// <summary>
    /// Placeholder tokens are substituted into the URL templates below before a URL is used.
    /// </summary>
    public static class CONSTS
    {
        #region LanreLio URL`s

        /// <summary>
        /// Server URL
        /// </summary>
        public const string DUMMY_SERVER_ADDRESS = "{%SRV%}";

        /// <summary>
        /// Database name
        /// </summary>
        public const string DUMMY_DATABASE_NAME = "{%DBN%}";

        /// <summary>
        /// Database language
        /// </summary>
        public const string DUMMY_DATABASE_LANGUAGE = "{%DBL%}";

        /// <summary>
        /// Object identification number
        /// </summary>
        public const string DUMMY_OBJECT_ID = "{%OID%}";

        /// <summary>
        /// Identification user name
        /// </summary>
        public const string DUMMY_USER_NAME = "{%USR%}";

        /// <summary>
        /// Identification ticket
        /// </summary>
        public const string DUMMY_TICKET_ID = "{%TCK%}";

        /// <summary>
        /// In LogIn request redirects to URL.
        /// </summary>
        public const string DUMMY_URL = "{%URL%}";

        /// <summary>
        /// Version identification number
        /// </summary>
        public const string DUMMY_VERSION_ID = "{%VID%}";

        /// <summary>
        /// TORROVAN object url
        /// </summary>
        public const string OBJECT_URL_TEMPLATE = DUMMY_SERVER_ADDRESS + "idx/" + DUMMY_DATABASE_NAME + "/" + DUMMY_DATABASE_LANGUAGE + "/api/url/dcobject/download.dcw" + "?obid=" + DUMMY_OBJECT_ID;

        /// <summary>
        /// Protocol handler url
        /// </summary>
        public const string PROTOCOL_HANDLER_URL_TEMPLATE = @"torrovan://" + DUMMY_SERVER_ADDRESS + @"?database=" + DUMMY_DATABASE_NAME + @"&lang=" + DUMMY_DATABASE_LANGUAGE + @"&oid=" + DUMMY_OBJECT_ID + @"&vid=" + DUMMY_VERSION_ID;

        /// <summary>
        /// Login ticket url
        /// </summary>
        public const string LOGIN_TICKET_URL = @"" + DUMMY_SERVER_ADDRESS + @"idx/" + DUMMY_DATABASE_NAME + @"/" + DUMMY_DATABASE_LANGUAGE + @"/ticket.dcw?" + @"u=" + DUMMY_USER_NAME + @"&t=" + DUMMY_TICKET_ID + @"&n=" + DUMMY_URL;

        /// <summary>
        /// Pages size by default for the paging in grids
        /// </summary>
        public const int DEFAULT_PAGE_SIZE = 20;

        /// <summary>
        /// Name of iris next protocol
        /// </summary>
        public const string TORROVAN_PROTOCOL = "torrovan";

        #endregion LanreLio URL`s 
    }
}
