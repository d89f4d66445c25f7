/*
 * Holds one saved server connection's settings as an XML-serializable record: server URL,
 * database, login, mode and per-action option sets. The backing fields are public so XmlSerializer
 * writes them under the given element names, while their wrapper properties are marked XmlIgnore.
 * The password is kept encrypted in its field and decrypted on each read. Save persists nothing
 * itself; it only raises Saving so subscribers can store the record.
 */
#region

using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using TorroVan.SDK.Tools;

#endregion

namespace TorroVan.SDK
{
    [Serializable]
    [XmlRoot(ElementName = "ConnectionInfo", IsNullable = false)]
    public class ConnectionInfo
    {
        #region ID

        /// <summary>
        /// Public so it is serialized; the ID property is read-only. The constructor assigns a new
        /// GUID, and XmlSerializer replaces it with the stored value on load.
        /// </summary>
        [XmlElement(ElementName = "ID")]
        public string _id;

        [XmlIgnore]
        public string ID
        {
            get { return _id; }
        }

        #endregion

        #region Name

        [XmlElement(ElementName = "Name")]
        public string _name;

        [XmlIgnore]
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    return ServerUrl.EndsWith("/") ? ServerUrl + DatabaseName : ServerUrl + "/" + DatabaseName;
                }

                return _name;
            }
            set { _name = value; }
        }

        #endregion

        #region ConnectOnStartup

        [XmlElement]
        public bool ConnectOnStartup { get; set; }

        #endregion

        #region LastConnection

        public bool LastConnection { get; set; }

        #endregion

        #region SSO

        [XmlIgnore]
        public bool SSO
        {
            // Derived from Mode on each read and never serialized.
            get { return Mode.IsSSO(); }
        }

        #endregion

        #region Mode

        public ConnectionMode Mode { get; set; }

        #endregion

        #region DatabaseLanguage

        public string DatabaseLanguage { get; set; }

        #endregion

        #region DatabaseName

        public string DatabaseName { get; set; }

        #endregion

        #region ServerUrl

        public string ServerUrl { get; set; }

        #endregion

        #region Login

        public string Login { get; set; }

        #endregion

        #region Password

        /// <summary>
        /// Holds the ciphertext from EncryptStringUsingECB with the KeyGen key; this encrypted form
        /// is what goes into the XML.
        /// </summary>
        [XmlElement(ElementName = "Password")]
        public string _password;

        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(_password))
                {
                    return string.Empty;
                }

                try
                {
                    return EncryptionHelper.DecryptStringUsingECB(_password,KeyGen.GetEncriptionKeyValue(), true);
                }
                catch (FormatException ex)
                {
                    // Stored text that cannot be decrypted is cleared, so later reads return empty
                    // without retrying and the next save writes an empty password.
                    _password = string.Empty;
                    
                    return string.Empty;
                }
                catch (CryptographicException ex)
                {
                    _password = string.Empty;

                    return string.Empty;
                }
            }
            set
            {
                // A null or empty password clears the field instead of being encrypted.
                if (string.IsNullOrEmpty(value))
                {
                    _password = string.Empty;

                    return;
                }
                _password = EncryptionHelper.EncryptStringUsingECB(value,KeyGen.GetEncriptionKeyValue(), true);
            }
        }

        #endregion

        #region OnBehalfOf

        public string OnBehalfOf { get; set; }

        #endregion

        #region SavePassword

        public bool SavePassword { get; set; }

        #endregion

        #region LocalConfig

        public bool LocalConfig { get; set; }

        #endregion

        #region Version

        public VersionOptions Version { get; set; }

        #endregion

        #region Reserve

        public StandardOptions Reserve { get; set; }

        #endregion

        #region Unreserve

        public StandardOptions Unreserve { get; set; }

        #endregion

        #region Attachment

        public StandardOptions Attachment { get; set; }

        #endregion

        #region AttachmentIndex

        public StandardOptions AttachmentIndex { get; set; }

        #endregion

        #region MailFormat

        public MailFormatOptions MailFormat { get; set; }

        #endregion

        public ConnectionInfo()
        {
            _id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Only the server URL and database name come from the session, so Name falls back to the
        /// derived form until it is set.
        /// </summary>
        public ConnectionInfo(Session SessionRef) : this()
        {
            ServerUrl = SessionRef.Database.Server.Url.ToString();
            DatabaseName = SessionRef.Database.Name;
        }

        public event EventHandler Saving;

        private void OnSaving()
        {
            // With no subscribers Save does nothing.
            if (Saving != null) Saving(this, new EventArgs());
        }

        public void Save()
        {
            OnSaving();
        }
    }
}
