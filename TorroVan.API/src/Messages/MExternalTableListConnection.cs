using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TorroVan.Messages
{
    /// <summary>
    /// Connection to an external database for using data items of referenced tables of populating list.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListConnection : IMessage
    {
        /// <summary>
        /// Accepted dialect values; ALL_DIALECT collects them for validation.
        /// </summary>
        public static readonly string DIALECT_MSSQL = "mssql";
        public static readonly string DIALECT_DB2 = "db2";
        public static readonly string DIALECT_POSTGRESQL = "postgresql";
        public static readonly string DIALECT_ORACLE = "oracle";
        public static readonly string[] ALL_DIALECT = new string[] {DIALECT_MSSQL, DIALECT_DB2, DIALECT_POSTGRESQL, DIALECT_ORACLE};

        // <p>[mssql, db2, postgresql, oracle].</p>
        [JsonProperty(PropertyName = "dialect")]
        public string Dialect;

        // JDBC driver class name.
        [JsonProperty(PropertyName = "driver")]
        public string Driver;

        // JDBC url.
        [JsonProperty(PropertyName = "url")]
        public string Url;

        // JDBC connection username.
        [JsonProperty(PropertyName = "username")]
        public string Username;

        // JDBC connection password. In responses, this field is always omitted.
        [JsonProperty(PropertyName = "password")]
        public string Password;


        #region Constructor
        /// <summary>
        /// No field defaults are set, so Dialect and the other strings stay null until they are
        /// assigned.
        /// </summary>
        public MExternalTableListConnection()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListConnection(MExternalTableListConnection toCopy)
        {
            // Strings are immutable, so copying the references gives an independent copy,
            // including Password.
            Dialect = toCopy.Dialect;
            Driver = toCopy.Driver;
            Url = toCopy.Url;
            Username = toCopy.Username;
            Password = toCopy.Password;
        }

        /// <summary>
        /// Resets this class's own fields, of which there are none.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
