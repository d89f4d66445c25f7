using System.Collections.Generic;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// What a connection needs to reach and log in to a server.
    /// </summary>
    public class ConnectionInformations
    {
        /// <param name="server">Server address (the REST API is under it at api/rest)</param>
        /// <param name="dataBase">Database code</param>
        /// <param name="login">User login</param>
        /// <param name="password">Password, or the shared password / ticket</param>
        /// <param name="onBehalfOf">Login of the user acted for, or null</param>
        /// <param name="clearPassword">The password is given in clear (sent as it is)</param>
        /// <param name="language">Session language</param>
        /// <param name="trusted">Log in as a trusted application with a shared password</param>
        public ConnectionInformations(string server, string dataBase, string login, string password, string onBehalfOf, bool clearPassword, string language, bool trusted)
        {
            this.Server = server;
            this.DataBase = dataBase;
            this.Login = login;
            this.Password = password;
            this.OnBehalfOf = onBehalfOf;
            this.Language = language;
            this.Trusted = trusted;
            this.TrustedCertificates = new List<string>();
        }

        public string Server { get; set; }
        public string DataBase { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string OnBehalfOf { get; set; }
        public string Language { get; set; }
        public bool Trusted { get; set; }

        /// <summary>
        /// Thumbprints of the server certificates accepted for this connection.
        /// </summary>
        public List<string> TrustedCertificates { get; private set; }
    }
}
