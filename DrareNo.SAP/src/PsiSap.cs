/*
 * Connects to a remote SAP system through the RFC connector and uploads key/value fields and file
 * contents by calling a remote function module. Connect parses a connection URI into a
 * SapConnectionConfig, a connector parameter dictionary, and validates it against the keys allowed
 * for its connection type. It then stores the Logsys, OcrDocumentType and Mode option values on
 * the instance and obtains an RfcDestination. Upload depends on that stored state: it chooses the
 * function module from the mode, fills the IT_FIELDS and IT_FILES tables, invokes the module and
 * turns connector exceptions into ICException error codes. Connect must therefore succeed on an
 * instance before Upload is called on it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DrareNo.Base;
using SAP.Middleware.Connector;

namespace DrareNo.SAP
{
    /// <summary>
    /// Implementation of ISap interface for the PSI function modules
    /// </summary>
    internal class PsiSap : ISap
    {
        #region CONSTANTS

        /// <summary>
        /// Query option names that Parse stores in properties instead of adding as connector
        /// parameters. Unlike the other options they are matched with key.Equals, so their case
        /// must be exactly as written here.
        /// </summary>
        private const string LogsysFromUriParam = "Logsys";
        private const string DokarExUriParam = "OcrDocumentType";
        private const string ModeUriParam = "Mode";

        #endregion

        #region NESTED CLASSES

        /// <summary>
        /// A connector parameter dictionary with the parsed connection type and three extra option
        /// values added. The constructor is private, so every instance comes from ParseAndValidate
        /// and has passed both parsing and validation.
        /// </summary>
        internal class SapConnectionConfig : RfcConfigParameters
        {
            #region ENUM

            /// <summary>
            /// Chosen from the URI host part: "A", "B" and "D", in any case, map to the first three
            /// members. Any other host becomes TypeUnknown, which Parse accepts and Validate then
            /// rejects.
            /// </summary>
            public enum ConnectionType
            {
                TypeA,
                TypeB,
                TypeD,
                TypeUnknown
            }

            #endregion

            #region PROPERTIES

            public ConnectionType Type { get; private set; }

            /// <summary>
            /// These three stay null when their query option is absent, and Connect copies them
            /// unchanged into the PsiSap fields.
            /// </summary>
            public string LogsysFrom { get; private set; }

            public string DokarEx { get; private set; }

            public string Mode { get; private set; }

            #endregion

            #region CONSTRUCTOR

            private SapConnectionConfig() { }

            #endregion

            #region METHODS

            /// <summary>
            /// Parse and Validate throw ICExceptions of their own, and Uri or Boolean.Parse can
            /// throw format errors. This method wraps all of them in one InvalidConfiguration
            /// ICException that keeps the original as the inner exception.
            /// </summary>
            public static SapConnectionConfig ParseAndValidate(string uriString)
            {
                SapConnectionConfig config;
                try
                {
                    config = Parse(uriString);
                    config.Validate();
                }
                catch (Exception e)
                {
                    throw new ICException(ErrorCode.InvalidConfiguration, "Invalid configuration", "Error parsing and validating connection URI.", e);
                }
                return config;
            }

            private static SapConnectionConfig Parse(string uriString)
            {
                // Null or empty input is rejected here, before the Uri constructor can fail with
                // an exception of its own.
                if(String.IsNullOrEmpty(uriString))
                {
                    throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", "Empty connection URI.");
                }
                SapConnectionConfig config = new SapConnectionConfig();
                // A relative or malformed string makes the Uri constructor throw, and
                // ParseAndValidate wraps that exception. The scheme is never checked.
                Uri uri = new Uri(uriString);
                // UserInfo is the part before '@'. It must be present because the settings loop
                // below reads it.
                if (String.IsNullOrEmpty(uri.UserInfo))
                {
                    throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", "Malformed connection URI. Missing user informations");
                }
                if (String.IsNullOrEmpty(uri.Host))
                {
                    throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", "Malformed connection URI. Missing type");
                }
                if (String.IsNullOrEmpty(uri.LocalPath))
                {
                    throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", "Malformed connection URI. Missing host informations");
                }
                config.Type =
                    String.Equals(uri.Host, "A", StringComparison.InvariantCultureIgnoreCase) ? ConnectionType.TypeA :
                    String.Equals(uri.Host, "B", StringComparison.InvariantCultureIgnoreCase) ? ConnectionType.TypeB :
                    String.Equals(uri.Host, "D", StringComparison.InvariantCultureIgnoreCase) ? ConnectionType.TypeD :
                    ConnectionType.TypeUnknown;
                 
                // With the leading slash, pathParts[0] is the empty string, so host data always
                // starts at index 1 in the switch below.
                if (!uri.LocalPath.StartsWith("/"))
                {
                    throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", "Malformed connection URI. Missing leading \"/\" in host informations");
                }

                // Example: LocalPath "/host1/00/3300" splits into "", "host1", "00", "3300".
                string[] pathParts = uri.LocalPath.Split(new char[] { '/' });

                switch (config.Type)
                {
                    // For TypeA, segment 1 gives ASHOST, segment 2 gives SYSNR and segment 3 gives
                    // ASSERV. When there is no segment 3, an explicit URI port is used; failing
                    // that, ASSERV becomes "33" followed by the system number, so SYSNR "00" gives
                    // "3300".
                    case ConnectionType.TypeA:
                        if (pathParts.Length > 1)
                            config.Add("ASHOST", pathParts[1]);
                        if (pathParts.Length > 2)
                            config.Add("SYSNR", pathParts[2]);
                        if (pathParts.Length > 3)
                            config.Add("ASSERV", pathParts[3]);
                        else if (uri.Port > -1)
                            config.Add("ASSERV", uri.Port.ToString());
                        else
                            config.Add("ASSERV", String.Format("33{0}", pathParts[2]));
                        break;
                    // For TypeB, segment 1 gives MSHOST and segment 2 gives SYSID. Any further
                    // segments are ignored.
                    case ConnectionType.TypeB:
                        if (pathParts.Length > 1)
                            config.Add("MSHOST", pathParts[1]);
                        if (pathParts.Length > 2)
                            config.Add("SYSID", pathParts[2]);
                        break;
                    // TypeD reads nothing from the path. Connect later looks up its destination by
                    // NAME alone.
                    case ConnectionType.TypeD:break;
                }


                // User info such as "CLIENT=100;LANG=EN;UseSnc=true" is split on ';' and then on
                // '='. An entry without '=' throws when index 1 is read. Only the text between the
                // first and second '=' becomes the value. Keys that are not recognised are skipped
                // without error.
                var userInfos = uri.UserInfo.Split(new char[] {';'});
                foreach (var userInfo in userInfos)
                {
                    var splitUserInfo = userInfo.Split(new char[] { '=' });
                    var key = splitUserInfo[0].Trim();
                    var value = splitUserInfo[1].Trim();
                    if (String.Equals(key, "UseSnc", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Boolean.Parse accepts "true" or "false" in any case and throws on
                        // anything else, so UseSnc=True becomes SNC_MODE "1".
                        config.Add("SNC_MODE", Boolean.Parse(value) ? "1" : "0");
                    }
                    else if (String.Equals(key, "CLIENT", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "CLIENT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        config.Add("CLIENT", value);
                    }
                    else if (String.Equals(key, "LANG", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "LANG", StringComparison.InvariantCultureIgnoreCase))
                    {
                        config.Add("LANG", value);
                    }
                }

                // Uri.Query includes the leading '?', which Substring(1) removes. For example,
                // "?NAME=DEV&Mode=DC" yields the options "NAME=DEV" and "Mode=DC". Unlike user
                // info keys, an unrecognised query key ends parsing with an exception.
                if (!String.IsNullOrEmpty(uri.Query))
                {
                    var options = uri.Query.Substring(1).Split(new char[] { '&' });
                    foreach (var option in options)
                    {
                        var splitOption = option.Split(new char[]{'='});
                        var key = splitOption[0].Trim();
                        var value = splitOption[1].Trim();
                        // Connector option names are matched case-insensitively but stored in
                        // upper case, which is the form Validate compares against.
                        if (String.Equals(key, "NAME", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "NAME", StringComparison.InvariantCultureIgnoreCase))
                            config.Add("NAME", value);
                        else if (String.Equals(key, "GROUP", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "GROUP", StringComparison.InvariantCultureIgnoreCase))
                            config.Add("GROUP", value);
                        else if (String.Equals(key, "MSSERV", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "MSSERV", StringComparison.InvariantCultureIgnoreCase))
                            config.Add("MSSERV", value);
                        else if (String.Equals(key, "ASSERV", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "ASSERV", StringComparison.InvariantCultureIgnoreCase))
                            config.Add("ASSERV", value);
                        else if (String.Equals(key, "SAPROUTER", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "SAPROUTER", StringComparison.InvariantCultureIgnoreCase))
                            config.Add("SAPROUTER", value);
                        else if (String.Equals(key, "TRACE", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "TRACE", StringComparison.InvariantCultureIgnoreCase))
                            config.Add("TRACE", Boolean.Parse(value) ? "1" : "0");
                        else if (String.Equals(key, "ABAP_DEBUG", StringComparison.InvariantCultureIgnoreCase) || String.Equals(key, "ABAP_DEBUG", StringComparison.InvariantCultureIgnoreCase))
                            config.Add("ABAP_DEBUG", Boolean.Parse(value) ? "1" : "0");
                        else if (key.Equals(PsiSap.LogsysFromUriParam))
                            config.LogsysFrom = value;
                        else if (key.Equals(PsiSap.DokarExUriParam))
                            config.DokarEx = value;
                        else if (key.Equals(PsiSap.ModeUriParam))
                            config.Mode = value;
                        else
                        {
                            // Any key that matches none of the branches above ends up here,
                            // including a case variant such as "mode" of the three property
                            // options.
                            throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", String.Format("Malformed connection URI. Invalid option \"{0}\" for connection type: \"{1}\"", key, config.GetType()));
                        }
                    }
                }
                return config;
            }

            /// <summary>
            /// Validate works on the finished dictionary. NAME is required for every type, then
            /// each type checks its mandatory keys and rejects any key outside a fixed list. As a
            /// result, a query option Parse accepted, such as GROUP, can still fail here for TypeA.
            /// USER and PASSWD are absent from the lists because Connect adds them only after
            /// validation.
            /// </summary>
            private void Validate()
            {
                if (!ContainsKey("NAME"))
                {
                    throw new ICException(ErrorCode.InvalidUrl, "Invalid URL",
                        "Malformed connection URI. Parameter \"Name\" has to be specified");
                }

                switch (Type)
                {
                    case ConnectionType.TypeA:
                        if (!ContainsKey("ASHOST"))
                        {
                            throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", string.Format("Malformed connection URI. \"Application Server Host\" has to be specified for connection type \"AS Host\" (type \"{0}\")", ConnectionType.TypeB));
                        }
                        if (!ContainsKey("SYSNR"))
                        {
                            throw new ICException(ErrorCode.InvalidUrl, "Invalid URL",
                                String.Format("Malformed connection URI. \"SAP System Number\" has to be specified for connection type \"AS Host\" (type \"{0}\")", ConnectionType.TypeB));
                        }
                        // Key names are compared case-sensitively, which works because Parse
                        // always adds them in upper case.
                        foreach (var name in Keys)
                        {
                            if (!String.Equals(name, "NAME") &&
                                !String.Equals(name, "ASHOST") &&
                                !String.Equals(name, "SYSNR") &&
                                !String.Equals(name, "ASSERV") &&
                                !String.Equals(name, "SAPROUTER") &&
                                !String.Equals(name, "CLIENT") &&
                                !String.Equals(name, "LANG") &&
                                !String.Equals(name, "SNC_MODE") &&
                                !String.Equals(name, "ABAP_DEBUG") &&
                                !String.Equals(name, "TRACE"))
                            {
                                throw new ICException(ErrorCode.InvalidUrl, "Invalid URL",
                                    String.Format("Malformed connection URI. Option \"{0}\" is not available for connection type \"AS Host\" (type \"{1}\")", name, ConnectionType.TypeA));
                            }
                        }
                        break;
                    case ConnectionType.TypeB:
                        if (!ContainsKey("MSHOST"))
                        {
                            throw new ICException(ErrorCode.InvalidUrl, "Invalid URL",
                                String.Format("Malformed connection URI. \"Message Server Host\" has to be specified for connection type \"MS HOST\" (type \"{0}\")", ConnectionType.TypeB));
                        }
                        // The message server needs either SYSID from the path or MSSERV from the
                        // query.
                        if (!ContainsKey("SYSID") && !ContainsKey("MSSERV") )
                        {
                            throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", String.Format("Malformed connection URI. \"SAP System ID\" or \"Message Server Service\" has to be specified for connection type \"MS Host\" (type \"{0}\")", ConnectionType.TypeB));
                        }
                        foreach (var name in Keys)
                        {
                            if (!String.Equals(name, "NAME") &&
                                !String.Equals(name, "MSHOST") &&
                                !String.Equals(name, "SYSID") &&
                                !String.Equals(name, "MSSERV") &&
                                !String.Equals(name, "GROUP") &&
                                !String.Equals(name, "SAPROUTER") &&
                                !String.Equals(name, "CLIENT") &&
                                !String.Equals(name, "LANG") &&
                                !String.Equals(name, "SNC_MODE") &&
                                !String.Equals(name, "ABAP_DEBUG") &&
                                !String.Equals(name, "TRACE"))
                            {
                                throw new ICException(ErrorCode.InvalidUrl, "Invalid URL",
                                    string.Format("Malformed connection URI. Option \"{0}\" is not available for connection type \"MS Host\" (type \"{1}\")", name, ConnectionType.TypeB));
                            }
                        }

                        break;
                    // TypeD allows only NAME. Because Parse still requires non-empty user info, a
                    // TypeD URI passes only when its user info holds keys that Parse ignores.
                    case ConnectionType.TypeD:
                        foreach (var name in Keys)
                        {
                            if (!String.Equals(name, "NAME"))
                                throw new ICException(ErrorCode.InvalidUrl, "Invalid URL",
                                    String.Format("Malformed connection URI. Option \"{0}\" is not available for connections preconfigured in app.config (type \"{1}\")", name, ConnectionType.TypeD));
                        }
                        break;
                    // The unknown type is rejected here instead of in Parse, so a bad type letter
                    // is reported only after the rest of the URI has been parsed.
                    case ConnectionType.TypeUnknown:
                    default:
                        throw new ICException(ErrorCode.InvalidUrl, "Invalid URL",
                            "Malformed connection URI. Unknown connection type");
                        
                }
            }

            #endregion
        }

        #endregion

        #region MEMBERS

        /// <summary>
        /// These fields are set from the URI parsed by Connect. Each PsiSap instance uses the
        /// values from its own most recently parsed URI.
        /// </summary>
        private string _logsysFrom;
        private string _dokarEx;
        private string _mode;
        /// <summary>
        /// Set by Connect and used by Upload for both CreateFunction and Invoke.
        /// </summary>
        private RfcDestination _rfcDestination;

        #endregion

        #region CONSTANTS

        /// <summary>
        /// Extra keys that Upload appends to IT_FIELDS outside DC mode.
        /// </summary>
        private const string ExternalDocumentTypeKeyName = "EXTERNALDOCUMENTTYPE";
        private const string ExternalSourceKeyName = "EXTERNALSOURCE";
        /// <summary>
        /// Remote function modules. Upload chooses between them from the Mode option: DDI, or no
        /// mode, uses the first, and DC uses the second.
        /// </summary>
        private const string PsiDdiFunctionName = "/PSIDDI/CONNECT";
        private const string PsiDcFunctionName = "/PSIDC/IRIS_EXPORT_FINAL";

        #endregion

        #region METHODS

        /// <summary>
        /// Connect either returns true or throws. Parse errors are wrapped twice, first by
        /// ParseAndValidate and then here. The three option fields are overwritten before the
        /// destination is retrieved, so they change even if retrieval then fails.
        /// </summary>
        public bool Connect(ConfigBase config, string server, string username, string password)
        {
            SapConnectionConfig rfcConfig;

            try
            {
                config.Debug(String.Format("Parse and validate connection URI '{0}'", server));
                rfcConfig = SapConnectionConfig.ParseAndValidate(server);
                this._logsysFrom = rfcConfig.LogsysFrom;
                this._dokarEx = rfcConfig.DokarEx;
                this._mode = rfcConfig.Mode;
            }
            catch (Exception e)
            {
                throw new ICException(ErrorCode.InvalidConfiguration, "Invalid configuration", "Bad connection URI", e);
            }

            try
            {
                string nameFromServerUri;
                // Validation guarantees NAME is a key, so TryGetValue always finds it here,
                // although its value may be empty.
                rfcConfig.TryGetValue("NAME", out nameFromServerUri);
                config.Debug(
                    String.Format("Try to retrieve RFC destination using configuration '{0}' type '{1}'", nameFromServerUri, rfcConfig.Type));
                switch (rfcConfig.Type)
                {
                    case SapConnectionConfig.ConnectionType.TypeA:
                    case SapConnectionConfig.ConnectionType.TypeB:
                        // Credentials go into the parameters only for types A and B, and only
                        // after validation, which would otherwise reject USER and PASSWD. TypeD
                        // ignores username and password and uses whatever its named destination
                        // defines.
                        rfcConfig.Add("USER", username);
                        rfcConfig.Add("PASSWD", password);
                        this._rfcDestination = RfcDestinationManager.GetDestination(rfcConfig);
                        break;
                    case SapConnectionConfig.ConnectionType.TypeD:
                        // With an empty NAME value, such as "NAME=", no lookup happens and
                        // _rfcDestination keeps its previous value, which is null on a new
                        // instance.
                        if (!String.IsNullOrEmpty(nameFromServerUri))
                        {
                            this._rfcDestination = RfcDestinationManager.GetDestination(nameFromServerUri);
                        }
                        break;
                }
            }
            catch (RfcConfigurationException rfce)
            {
                // Configuration errors from the connector map to InvalidConfiguration; any other
                // connector exception maps to Internal in the next clause.
                throw new ICException(ErrorCode.InvalidConfiguration, "Invalid configuration", "Destination could not be retrieved because the configuration is invalid ", rfce);
            }
            catch(RfcBaseException rbe)
            {
                throw new ICException(ErrorCode.Internal, "Internal error", "Destination could not be retrieved due to an unexpected exception", rbe);
            }

            config.Debug("RFC destination initialized successfully");
            return true;
        }

        /// <summary>
        /// Upload requires an earlier successful Connect, because it uses _rfcDestination and the
        /// stored option values. It returns true or throws an ICException, so a false result never
        /// comes back.
        /// </summary>
        public bool Upload(ConfigBase config, Dictionary<string, string> files, Dictionary<string, string> fields)
        {
            config.Debug("Entering 'Wrapper.UploadToSAP'");

            IRfcFunction function;
            IRfcTable tableFields;
            IRfcTable tableFiles;

            try
            {
                // An empty mode is written back to _mode as "DDI". Later checks in this call and
                // later calls on this instance then see DDI.
                if (String.IsNullOrEmpty(_mode))
                {
                    config.Debug("No Mode URI param specified, so mode = DDI set as standard");
                    _mode = "DDI";
                    function = _rfcDestination.Repository.CreateFunction(PsiDdiFunctionName);
                }
                else if (_mode.ToUpper().Equals("DC"))
                {
                    function = _rfcDestination.Repository.CreateFunction(PsiDcFunctionName);
                }
                else if (_mode.ToUpper().Equals("DDI"))
                {
                    function = _rfcDestination.Repository.CreateFunction(PsiDdiFunctionName);
                }
                else
                {
                    // This ICException is thrown inside the try, so the general catch below
                    // catches it and rethrows it as NotSupported "Unexpected error", keeping it as
                    // the inner exception.
                    throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", "Only Mode DC, DDI or (no URI param Mode) are supported");
                }
            }
            catch (RfcFunctionNotFoundException rfne)
            {
                // _mode already holds "DDI" if it was empty, so the module named in the message is
                // the one that was requested.
                string function_name = _mode.ToUpper().Equals("DDI") ? PsiDdiFunctionName : PsiDcFunctionName;
                throw new ICException(ErrorCode.NotSupported, "Not supported", String.Format("Function module {0} is missing in the SAP system", function_name),rfne);
            }
            catch(Exception e)
            {
                throw new ICException(ErrorCode.NotSupported, "Not supported", "Unexpected error", e);
            }

            if(function == null)
            {
                throw new ICException(ErrorCode.Internal, "Not supported", "Function is 'null'");
            }

            tableFields = function.GetTable("IT_FIELDS");

            if(tableFields == null)
            {
                throw new ICException(ErrorCode.Internal, "Internal error", "IRfcTable 'IT_FIELDS' is 'null'");
            }

            // The mandatory DC or DDI rows are appended only in the else branch. With null or
            // empty fields, the table stays empty.
            if (fields == null || fields.Keys.Count == 0)
            {
                config.Debug("No fields to copy into IRfcTable");
            }
            else
            {
                config.Debug(String.Format("Copying {0} field(s) into IRfcTable", fields.Keys.Count));
                foreach (var fieldKey in fields.Keys)
                {
                    // Append adds a row and makes it the current row, so the SetValue calls that
                    // follow write into that new row.
                    tableFields.Append();
                    tableFields.SetValue("KEY", fieldKey);
                    tableFields.SetValue("VALUE", fields[fieldKey]);
                    config.Debug(String.Format("Field '{0}' -> '{1}' appended to IRfcTable", fieldKey, fields[fieldKey]));
                }
                // DC mode adds one fixed document type row. Any other mode, which can only be DDI
                // here, adds the OcrDocumentType and Logsys option values; these are null when
                // those options were missing from the URI.
                if (_mode.ToUpper().Equals("DC"))
                {
                    tableFields.Append();
                    tableFields.SetValue("KEY", "SAP_DocumentType");
                    tableFields.SetValue("VALUE", "/PSIIC/IR");
                    config.Debug(String.Format("Mandatory doc type: Field 'SAP_DocumentType' -> '/PSIIC/IR' appended to IRfcTable"));
                }
                else
                {
                    // Logsys is written twice, under EXTERNALSOURCE and under DUMMY.
                    tableFields.Append();
                    tableFields.SetValue("KEY", ExternalDocumentTypeKeyName);
                    tableFields.SetValue("VALUE", _dokarEx);
                    config.Debug(String.Format("Mandatory {0}: Field '{1}' -> '{2}' appended to IRfcTable", ExternalDocumentTypeKeyName, ExternalDocumentTypeKeyName, _dokarEx));
                    tableFields.Append();
                    tableFields.SetValue("KEY", ExternalSourceKeyName);
                    tableFields.SetValue("VALUE", _logsysFrom);
                    tableFields.Append();
                    tableFields.SetValue("KEY", "DUMMY");
                    tableFields.SetValue("VALUE", _logsysFrom);
                    config.Debug(String.Format("Mandatory {0}: Field '{1}' -> '{2}' appended to IRfcTable", ExternalSourceKeyName, ExternalSourceKeyName, _logsysFrom));
                }
            }

            // File rows go into IT_FILES regardless of whether any field rows were written.
            tableFiles = function.GetTable("IT_FILES");

            if (tableFiles == null)
            {
                throw new ICException(ErrorCode.Internal, "Internal error",
                    "IRfcTable 'LT_FILES' is null");
            }

            if (files == null || files.Keys.Count == 0)
            {
                config.Debug("No file to copy into IRfcTable");
            }
            else
            {
                config.Debug(String.Format("Copying {0} files(s) into IRfcTable", files.Keys.Count));
                // Each key is a local path whose whole content is read into memory, and its value
                // is the name sent with it. For example, the entry "scan.pdf" → "doc1.pdf" sends
                // the bytes of scan.pdf under NAME "doc1.pdf".
                foreach (var file in files.Keys)
                {
                    byte[] content;
                    try{
                        // If a read fails, the upload stops before Invoke. Rows already appended
                        // are never sent.
                        content = File.ReadAllBytes(file);
                    }
                    catch(Exception e)
                    {
                        throw new ICException(ErrorCode.Internal, "Internal error", String.Format("Error trying to load the file {0}", file), e);
                    }
                    tableFiles.Append();
                    tableFiles.SetValue("NAME", files[file]);
                    tableFiles.SetValue("CONTENT", content);
                    config.Debug(String.Format("File '{0}' ({1} bytes) appended to IRfcTable", files[file], content.Length));
                }
            }

            try
            {
                // Invoke sends both tables in one remote call. Each catch below maps one connector
                // exception type to an ICException code, and the final RfcBaseException clause
                // covers any other connector error.
                function.Invoke(_rfcDestination);
            }
            catch (RfcLogonException rle)
            {
                throw new ICException(ErrorCode.InvalidCredentials, "Invalid credentials",
                    "Logon to the SAP system failed", rle);
            }
            catch (RfcUnsupportedPartnerException rupe)
            {
                throw new ICException(ErrorCode.NotSupported, "Not supported", "Connecting to non SAP RFC servers is not supported", rupe);
            }
            catch (RfcCommunicationException rce)
            {
                throw new ICException(ErrorCode.Unavailable, "Unavailable server", "CPIC or network error", rce);
            }
            catch (RfcCommunicationCanceledException rcce)
            {
                throw new ICException(ErrorCode.Unavailable, "Unavailable server", "Communication cancelled by peer", rcce);
            }
            catch (RfcAbapException rae)
            {
                // Without an ABAP message number the text stays generic; with one, it includes the
                // formatted message and its T100 text.
                throw new ICException(ErrorCode.Internal, "Internal error", String.Format("A classic ABAP exception was raised in the remote function module{0}", String.IsNullOrEmpty(rae.AbapMessageNumber) ? "" : String.Format(" with message: '{0}' -> '{1}'",
                    AbapMessageToString(rae), rae.AbapT100Message)), rae);
            }
            catch (RfcAbapMessageException rame)
            {
                throw new ICException(ErrorCode.Internal, "Internal error", String.Format("A classic ABAP exception was raised in the remote function module: '{0}' -> '{1}'",
                    AbapMessageToString(rame), rame.AbapT100Message), rame);
            }
            catch (RfcAbapClassException raae)
            {
                throw new ICException(ErrorCode.Internal, "Internal error", String.Format("A class based exception was thrown in the remote function module. Stacktrace: \n{0}\n", raae.StackTrace), raae);
            }
            catch (RfcAbapRuntimeException raae)
            {
                throw new ICException(ErrorCode.Internal, "Internal error",
                    "A runtime exception occured in the remote function module - check transaction 'ST22'", raae);
            }
            catch (RfcBaseException rbe)
            {
                throw new ICException(ErrorCode.Unexpected, "Unexpected error",
                    "An unexpected error occured", rbe);
            }

            config.Debug("Upload to SAP finished successfully");
            return true;
        }

        /// <summary>
        /// Builds "MESSAGE &lt;type&gt;&lt;number&gt;(&lt;class&gt;) WITH " followed by up to four
        /// parameters, each with a trailing space. For example, type E, number 001, class ZX and
        /// parameters "a","b" give "MESSAGE E001(ZX) WITH a b ". Parameters after the fourth are
        /// left out.
        /// </summary>
        public string AbapMessageToString(RfcAbapClassicException ex)
        {
            return string.Format("MESSAGE {0}{1}({2}) WITH {3}{4}{5}{6}", ex.AbapMessageType, ex.AbapMessageNumber, ex.AbapMessageClass,
                   ex.AbapMessageParameters.Length > 0 ? String.Format("{0} ",ex.AbapMessageParameters[0]) : "",
                   ex.AbapMessageParameters.Length > 1 ? String.Format("{0} ",ex.AbapMessageParameters[1]) : "",
                   ex.AbapMessageParameters.Length > 2 ? String.Format("{0} ",ex.AbapMessageParameters[2]) : "",
                   ex.AbapMessageParameters.Length > 3 ? String.Format("{0} ",ex.AbapMessageParameters[3]) : "");
        }
        #endregion
    }
}
