using System;
using System.Collections.Generic;
using System.Linq;
using TorroVan.SDK.Tools;

namespace TorroVan.SDK
{
    /// <summary>
    /// Every mode other than Normal counts as single sign-on.
    /// </summary>
    public static class ConnectionModeTools
    {
        public static bool IsSSO(this ConnectionMode value)
        {
            return value != ConnectionMode.Normal;
        }
    }

    /// <summary>
    /// Permit to transmit informations between current context.
    /// </summary>
    public class CurrentContextDatas
    {
        /// <summary>
        /// Deduplicated list of applications that share this context.
        /// </summary>
        readonly List<String> connectedApps = new List<String>();
        /// <summary>
        /// Copies session details into plain properties. A null context, session, user or database
        /// leaves the matching properties at their defaults.
        /// </summary>
        public CurrentContextDatas(Context c)
        {
            if (c != null && c.Session != null)
            {
                if (c.Session.User != null)
                {
                    LoginName = c.Session.User.Login;
                    // The password is kept only in its DPAPI-protected form. Use
                    // GetDecryptedPassword to get the clear text.
                    Password = EncryptionHelper.EncryptStringUsingDPAPI(c.Session.User.Password);
                    StorePassword = c.Session.User.StorePassword;
                    OnBehalfOf = c.Session.User.OnBehalfOf;
                }
                if (c.Session.Database != null)
                {
                    DatabaseLanguage = c.Session.Database.Language.Code;
                    DatabaseName = c.Session.Database.Name;
                    Mode = c.Session.Database.Mode;
                    UiLanguage = c.Session.Database.UILanguage;
                    ServerAddress = c.Session.Database.Server.Url.ToString();
                }
            }
        }

        /// <summary>
        /// Gets or sets user login.
        /// </summary> 
        public String LoginName { get; set; }

        /// <summary>
        /// Gets or sets user password.
        /// </summary>
        public String Password { get; set; }

        /// <summary>
        /// Gets or sets user alier login.
        /// </summary>
        public String OnBehalfOf { get; set; }

        /// <summary>
        /// Gets or sets database name.
        /// </summary>
        public String DatabaseName { get; set; }

        /// <summary>
        /// Gets or sets database language.
        /// </summary>
        public String DatabaseLanguage { get; set; }

        /// <summary>
        /// Gets or sets database ui language.
        /// </summary>
        public String UiLanguage { get; set; }

        /// <summary>
        /// Gets or sets server address.
        /// </summary>
        public String ServerAddress { get; set; }

        /// <summary>
        /// Indicates whether password must be saved or not.
        /// </summary>
        public bool StorePassword { get; set; }

        /// <summary>
        /// Indicates the connection mode.
        /// </summary>
        public ConnectionMode Mode { get; set; }

        /// <summary>
        /// Gets applications using the context.
        /// </summary>
        public string[] ConnectedApplications
        {
            // Returns a copy, so changing the array does not change the list.
            get
            { 
                return connectedApps.ToArray(); 
            }
            // The setter adds names to the current list instead of replacing it. Duplicates are
            // skipped and a null array changes nothing.
            set
            {
                if (value!=null)
                {
                    foreach (var val in value)
                        AddConnectedApplication(val);
                }
            }
        }

        /// <summary>
        /// Add application name to ConnectedApplications.
        /// </summary>
        /// <param name="AppName">application name</param>
        public void AddConnectedApplication(string AppName)
        {
            // A name is added only once.
            if (!connectedApps.Contains(AppName))
            {
                connectedApps.Add(AppName);
            }
        }

        /// <summary>
        /// Remove an application from Connected Application list.
        /// </summary>
        /// <param name="AppName">application name</param>
        /// <returns></returns>
        public bool RemoveConnectedApplication(string AppName)
        {
            // Returns false when the name was not in the list.
            var result = connectedApps.Remove(AppName);
            return result;
        }

        /// <summary>
        /// Get decrypted password
        /// </summary>
        /// <returns></returns>
        public string GetDecryptedPassword()
        {
            // A missing password gives an empty string without a call to DPAPI.
            if (string.IsNullOrEmpty(Password))
                return string.Empty;
            return EncryptionHelper.DecryptStringUsingDPAPI(Password);
        }
    }
}
