using System.Globalization;
using System.Net;
using TorroVan.Messages;
using TorroVan.Tools;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Holds information about session created by SessionManager 
    /// </summary>
    public class SessionInformation
    {
        /// <summary>
        /// Mode which has be done the login into the session.
        /// See constant of SessionInformation class  
        /// </summary>
        private int mode;
        private string login;
        private string passwordRSA;
        private string onBehalfOf;
        private string language;
        private string dataLanguage;
        private CultureInfo locale;
        private MUserInfo userInfo;
        private MDatabaseInfo databaseInfo;
        private IPAddress clientAdress;
        private long creationTime;
        private long lastRequestTime;
        private int status;
        public static readonly int NORMAL_LOGIN = 1;
        public static readonly int TRUST_LOGIN = 2;
        public static readonly int DBSA_LOGIN = 3;
        public static readonly int TICKET_LOGIN = 4;
        public static readonly int TOKEN_LOGIN = 5;
        public static readonly int STATUS_IDLE = 0;
        public static readonly int STATUS_PROCESSING = 1;

        /// <summary>
        /// Default constructor 
        /// </summary>
        internal SessionInformation()
        {
            databaseInfo = null;
            login = null;
            passwordRSA = null;
            onBehalfOf = null;
            language = "EN";
            locale = CultureInfo.GetCultureInfo("en-US");
            clientAdress = null;
            creationTime = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            lastRequestTime = creationTime;
            status = STATUS_IDLE;			
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="old"></param>
        public SessionInformation(SessionInformation old)
            : base()
        {
            mode = old.mode;
            login = old.login;
            passwordRSA = old.passwordRSA;
            onBehalfOf = old.onBehalfOf;
            language = old.language;
            dataLanguage = old.dataLanguage;
            locale = old.locale;
            if (old.userInfo != null)
            {
                userInfo = new MUserInfo(old.userInfo);
            }
            if (old.databaseInfo != null)
            {
                databaseInfo = new MDatabaseInfo(old.databaseInfo);
            }
            clientAdress = old.clientAdress;
            creationTime = old.creationTime;
            lastRequestTime = old.lastRequestTime;
            status = old.status;			
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mode">Login mode</param>
        /// <param name="databaseInfo">Database information</param>
        /// <param name="login">Login</param>
        /// <param name="password">RSA password</param>
        /// <param name="onBehalfOf">"On Behalf of" user</param>
        /// <param name="language">UI language</param>
        public SessionInformation(int mode, MDatabaseInfo databaseInfo, string login, string password, string onBehalfOf, string language)
        {
            this.mode = mode;
            this.databaseInfo = databaseInfo;
            this.login = login;
            this.passwordRSA = password;
            this.onBehalfOf = onBehalfOf;
            this.clientAdress = null;
            this.setLanguage(language);
            this.creationTime = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            this.lastRequestTime = creationTime;
            this.status = STATUS_IDLE;
        }

        /// <summary>
        /// Returns if the session is anonymous
        /// </summary>
        /// <returns></returns>
        public bool IsAnonymous()
        {
            return login == null;
        }

        /// <summary>
        /// Check if is logged on Admin data base
        /// </summary>
        /// <returns>True if current session is login on admin data base</returns>
        public bool isLoggedOnAdminDatabase()
        {
            if (IsAnonymous())
            {
                return false;
            }

            if (databaseInfo != null)
            {
                return false;
            }

            return ReservedObjects.RESERVED_USER_DATABASES_SYSTEM_ADMINISTRATOR.Equals(login);
        }

        /// <summary>
        /// Overriden Object function to test the equality of the current SessionInformation with another
        /// </summary>
        /// <param name="o">SessionInformation to compare to</param>
        /// <returns>Equality of this with another SessionInformation</returns>
        public override bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }

            if (!o.GetType().Equals(this.GetType()))
            {
                return false;
            }

            SessionInformation s = (SessionInformation)o;

            bool sameDatabase = true;
            if (this.databaseInfo == null && s.databaseInfo != null)
            {
                return false;
            }
            if (this.databaseInfo != null && s.databaseInfo == null)
            {
                return false;
            }
            if (this.databaseInfo != null && s.databaseInfo != null)
            {
                sameDatabase = databaseInfo.Code.Equals(s.databaseInfo.Code);
            }

            return sameDatabase
                && this.EqualsString(this.login, s.login)
                && this.EqualsString(this.passwordRSA, s.passwordRSA)
                && this.EqualsString(this.onBehalfOf, s.onBehalfOf)
                && this.EqualsString(this.language, s.language);
        }

        /// <summary>
        /// Overriden Object function to return the session's hashcode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return this.GetStringHashCode(this.getDatabaseName()) ^ this.GetStringHashCode(this.login) ^ this.GetStringHashCode(this.passwordRSA) ^ this.GetStringHashCode(this.onBehalfOf) ^ this.GetStringHashCode(this.language);
        }

        private int GetStringHashCode(string a)
        {
            if (a == null)
            {
                return 0;
            }

            return a.GetHashCode();
        }
        private bool EqualsString(string a, string b)
        {
            if (a == null)
            {
                return b == null;
            }

            return a.Equals(b);
        }

        /// <summary>
        /// Returns the user interface language used in this session
        /// </summary>
        /// <returns></returns>
        public string getUILanguage()
        {
            return this.language;
        }

        /// <summary>
        /// Returns the database language used in this session
        /// </summary>
        /// <returns></returns>
        public string getDataLanguage()
        {
            return dataLanguage;
        }

        /// <summary>
        /// Sets the user interface language of this session
        /// </summary>
        /// <param name="language"></param>
        public void setLanguage(string language)
        {
            if (language == null)
            {
                if (databaseInfo != null)
                {
                    this.language = databaseInfo.Languages[0].Language;
                }
                else
                {
                    this.language = MLocalizedItem.LANGUAGE_ENGLISH;
                }
            }
            else
            {
                this.language = language;
            }

            this.locale = new CultureInfo(this.language);

            //Set data language
            dataLanguage = this.language;
            if (databaseInfo != null)
            {
                bool found = false;
                foreach (MDatabaseLanguage databaseLanguage in databaseInfo.Languages)
                {
                    if (this.language.Equals(databaseLanguage.Language))
                    {
                        this.dataLanguage = this.language;
                        found = true;
                        break;
                    }

                }
                if (!found)
                {
                    this.dataLanguage = databaseInfo.Languages[0].Language;
                }
            }
        }

        /// <summary>
        /// Returns the login used
        /// </summary>
        /// <returns></returns>
        public string getLogin()
        {
            return login;
        }

        /// <summary>
        /// The RSA password 
        /// </summary>
        /// <returns></returns>
        public string getPasswordRSA()
        {
            return passwordRSA;
        }

        /// <summary>
        /// The user being impersonated in this session
        /// </summary>
        /// <returns></returns>
        public string getOnBehalfOf()
        {
            return onBehalfOf;
        }

        /// <summary>
        /// Sets the user being impersonated
        /// </summary>
        /// <param name="onBehalfOf"></param>
        public void setOnBehalfOf(string onBehalfOf)
        {
            this.onBehalfOf = onBehalfOf;
        }
      
        /// <summary>
        /// Sets the RSA password used for this session (after login or loginTrust)
        /// </summary>
        /// <param name="ticket"></param>
        public void setTicket(string ticket)
        {
            this.passwordRSA = ticket;
        }

        /// <summary>
        /// Returns the locale (which is the UI language as a CultureInfo object)
        /// </summary>
        /// <returns></returns>
        public CultureInfo getLocale()
        {
            return this.locale;
        }       

        /// <summary>
        /// The mode of this session (NORMAL_LOGIN, TRUST_LOGIN,TICKET_LOGIN, TOKEN_LOGIN ...)
        /// </summary>
        /// <returns></returns>
        public int getMode()
        {
            return mode;
        }

        /// <summary>
        /// Sets the mode of this session
        /// </summary>
        /// <param name="mode"></param>
        public void setMode(int mode)
        {
            this.mode = mode;
        }      

        /// <summary>
        /// Returns the user information as a MUserInfo
        /// </summary>
        /// <returns></returns>
        public MUserInfo getUserInfo()
        {
            return userInfo;
        }

        /// <summary>
        /// Sets the MUserInfo
        /// </summary>
        /// <param name="userInfo"></param>
        public void setUserInfo(MUserInfo userInfo)
        {
            this.userInfo = userInfo;
        }

        /// <summary>
        /// Returns the database information as a MDatabaseInfo (or null if the login is a system login)
        /// </summary>
        /// <returns></returns>
        public MDatabaseInfo getDatabaseInfo()
        {
            return databaseInfo;
        }
      

        /// <summary>
        /// Returns the database name used as a string (or null if the login is a system login)
        /// </summary>
        /// <returns></returns>
        public string getDatabaseName()
        {
            if (databaseInfo == null)
            {
                return null;
            }
            return databaseInfo.Code.Code;
        }

        /// <summary>
        /// The client (application) adress (as an IPAddress object)
        /// </summary>
        /// <returns></returns>
        public IPAddress getClientAdress()
        {
            return clientAdress;
        }

        /// <summary>
        /// Sets the client (application's) address
        /// </summary>
        /// <param name="clientAdress"></param>
        public void setClientAdress(IPAddress clientAdress)
        {
            this.clientAdress = clientAdress;
        }
      

        /// <summary>
        /// The session's creation time (in milliseconds since 1/1/1970)
        /// </summary>
        /// <returns></returns>
        public long getCreationTime()
        {
            return this.creationTime;
        }


        /// <summary>
        /// The last request time (in milliseconds since 1/1/1970)
        /// </summary>
        /// <returns></returns>
        public long getLastRequestTime()
        {
            return this.lastRequestTime;
        }       
    }
}
