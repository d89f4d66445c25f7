/*
 * Talks to the DOCUMENTS web service for one connection. SetParameter takes settings from
 * Config.Connection and clears the connected and logged flags whenever one changes, Connect builds
 * a new service client and logs in, and the query methods list file types and their fields.
 * AddObject uploads every file once per rule, naming each document and filling its index card from
 * the rule's templates, and records a trace per rule set, rule and path so that files already
 * uploaded are skipped. GetParameter returns XML that describes either the setup steps or the
 * current configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DrareNo.Base;
using static DrareNo.EasyDocuments.Config;

namespace DrareNo.EasyDocuments
{
    internal class Wrapper : WebWrapper
    {
        public class Context
        {
        }

        /// <summary>
        /// Each Wrapper instance has its own service client, and Connect on an instance
        /// replaces only that instance's client.
        /// </summary>
        private DOCUMENTS _doc = new DOCUMENTS();

        /// <summary>
        /// These are the last values received through SetParameter, read by Connect and by the
        /// configuration XML.
        /// </summary>
        private string _server = "";
        private string _username = "";
        private string _password = "";
        private string _database = "";
        private string _language = "EN";

        public Wrapper(ConfigBase config) : base(config)
        {
        }

        public override string GetProxyUrl()
        {
            return _server;
        }

        /// <summary>
        /// Gives the base class the label first and returns true if it handles it. The five
        /// connection labels are then matched ignoring case, and unknown labels return false. A
        /// null value, or one that differs from the stored value ignoring case, clears Connected
        /// and Logged; e.g. after server "srvA", the value "SRVA" keeps the flags while "srvB"
        /// clears them.
        /// </summary>
        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose(string.Format("EasyDocuments.Wrapper.SetParameter:: \"{0}\"", label));
            if (base.SetParameter(label, value))
            {
                return true;
            }

            if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_server, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _server = value;
                return true;
            }

            if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _username = value;
                return true;
            }

            if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _password = value;
                return true;
            }

            if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_database, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _database = value;
                return true;
            }

            if (label.Equals("language", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_language, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _language = value;
                return true;
            }

            return false;
        }

        public override string GetParameter(string label)
        {
            Logger.TraceVerbose(string.Format("EasyDocuments.Wrapper.GetParameter:: \"{0}\"", label));
            // An empty or unknown label yields an empty string.
            var retval = "";
            if (string.IsNullOrEmpty(label))
            {
                return retval;
            }

            label = label.ToLower();
            // Fixed XML listing the setup steps: the connection parameters with their input types,
            // then the object type and index fields steps.
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                retval += "<descriptor>";
                retval += "<step name=\"connection\">";
                retval += "<parameter name=\"server\" type=\"url\"/>";
                retval += "<parameter name=\"language\" type=\"language\"/>";
                retval += "<parameter name=\"username\" type=\"username\"/>";
                retval += "<parameter name=\"password\" type=\"password\"/>";
                retval += "<parameter name=\"database\" type=\"database\"/>";
                retval += "</step>";
                retval += "<step name=\"objectType\"/>";
                retval += "<step name=\"indexFields\"/>";
                retval += "</descriptor>";
            }

            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                // Only the password is encrypted; the other values are inserted into the
                // attributes as stored.
                var encryptedPassword = Crypto.Encrypt(_password);

                retval += "<config target=\"DrareNo.EasyDocuments.dll\">";
                retval += "<connection name=\"(Default)\"";
                retval += string.Format(" server=\"{0}\"", _server);
                retval += string.Format(" username=\"{0}\"", _username);
                retval += string.Format(" password=\"{0}\"", encryptedPassword);
                retval += string.Format(" language=\"{0}\"", _language);
                retval += string.Format(" database=\"{0}\">", _database);
                retval += "<ruleset name=\"(Default)\">";
                retval += "<rule";
                // The rule name is written only when it differs from the placeholder "name", and
                // the type only when it is non-empty; WriteFields supplies the rule's inner
                // content.
                if (!ObjectName.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                {
                    retval += string.Format(" name=\"{0}\"", ObjectName);
                }

                if (!string.IsNullOrEmpty(ObjectType))
                {
                    retval += string.Format(" type=\"{0}\"", ObjectType);
                }

                retval += ">";
                retval += WriteFields();
                retval += "</rule>";
                retval += "</ruleset>";
                retval += "</connection>";
                retval += "</config>";
            }

            return retval;
        }

        public override bool Connect()
        {
            Logger.TraceVerbose("EasyDocuments.Wrapper.Connect::");
            // The old client is dealt with by Disconnect before a new one is built from the
            // current server URL and proxy.
            Disconnect();

            _doc = new DOCUMENTS
            {
                Url = _server,
                Proxy = GetProxy()
            };

            // An empty language falls back to "en", and the fallback is kept in _language for
            // later calls.
            if (string.IsNullOrEmpty(_language))
            {
                _language = "en";
            }

            // Any login result other than "0" counts as success and sets both Connected and
            // Logged.
            var auth_result = _doc.login(_username, _database, _password, string.Empty, _language);
            Connected = Logged = !auth_result.Equals("0");
            return Connected;
        }

        protected override void Reset()
        {
            // Logs out only while connected; the client object stays in place until the next
            // Connect replaces it.
            if (Connected)
            {
                _doc.logout();
            }
        }

        public override List<ObjectType> GetObjectTypes(string id)
        {
            Logger.TraceVerbose(string.Format("EasyDocuments.Wrapper.GetObjectTypes:: \"{0}\"", id));
            var retval = new List<ObjectType>();
            // If the connection cannot be prepared, the result is an empty list rather than an
            // error.
            if (!Prepare()) return retval;

            var types = _doc.getFileTypes(false);
            // The file type name serves as both Id and Name, so GetIndexFields and Rule.ObjectType
            // work with type names.
            foreach (var row in types)
            {
                var doc = new ObjectType
                {
                    Id = row.name,
                    Name = row.name
                };
                retval.Add(doc);
            }

            return retval;
        }

        /// <summary>
        /// id is a file type name. The flags ask describeFileType for fields, enumerations and
        /// labels. A null description or field list gives an empty list, and every field is marked
        /// not required.
        /// </summary>
        public override List<IndexField> GetIndexFields(string id)
        {
            Logger.TraceVerbose(string.Format("EasyDocuments.Wrapper.GetIndexFields:: \"{0}\"", id));
            var retval = new List<IndexField>();
            if (!Prepare()) return retval;

            var flags = "fields,enum,fieldlabel";
            var description = _doc.describeFileType(id, string.Empty, flags);
            if (description != null)
            {
                var fields = description.fields;
                if (fields == null) return retval;

                foreach (var row in fields)
                {
                    var indexField = new IndexField
                    {
                        Id = row.id,
                        Name = row.name,
                        Type = row.type,
                        Required = false
                    };
                    retval.Add(indexField);
                }
            }

            return retval;
        }

        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields,
            IEnumerable<string> files)
        {
            Logger.TraceVerbose("EasyDocuments.Wrapper.AddObject::");
            // The files are materialized once because they are enumerated again for each rule.
            var filesList = files as IList<string> ?? files.ToList();
            var ruleSet = ruleSetBase as RuleSet;
            if (ruleSet == null)
            {
                throw new ICException(ErrorCode.InternalError, "Internal error", "Provided ruleset is incompatible");
            }

            // Every file is processed once per rule, so two rules and three files make six
            // CreateObject calls. An exception stops the loop and propagates to the caller.
            foreach (var ruleBase in ruleSet.Rules)
            {
                var rule = (Rule) ruleBase;
                foreach (var filesFile in filesList)
                {
                    CreateObject(ruleSet, rule, evaluator, fields, filesFile);
                }
            }

            return true;
        }

        public bool CreateObject(RuleSetBase ruleSet, Rule rule, Evaluator evaluator, Dictionary<string, string> fields,
            string path)
        {
            // A saved trace for this rule set, rule and path means the file was already uploaded,
            // so it is skipped and reported as success.
            if (Config.FindTrace(ruleSet.Id, rule.Id, path))
            {
                return true;
            }

            // An empty rule name falls back to the literal template "filename".
            var objectName = rule.Name.Length > 0 ? rule.Name : "filename";

            // The counter, file name, full path and extension are exposed to the evaluator before
            // the name template is evaluated; e.g. counter 3 and path docs\a.pdf set counter to
            // "3" and filename to "a.pdf".
            evaluator.Variables["counter"] = string.Format("{0}", rule.Counter);
            evaluator.Variables["filename"] = Path.GetFileName(path);
            evaluator.Variables["filepath"] = Path.GetFullPath(path);
            evaluator.Variables["extension"] = GetFileExtension(path);
            objectName = evaluator.Evaluate(objectName, fields);

            var uploadData = new List<DocUploadData>();
            // The whole file is read into one byte array sized by the stream length, so memory use
            // grows with file size.
            using (var fs = File.OpenRead(path))
            {
                var data = new DocUploadData
                {
                    name = objectName,
                    register = "",
                    data = new byte[fs.Length]
                };
                fs.Read(data.data, 0, data.data.Length);

                uploadData.Add(data);
                // The index card is built while the file is still open, and building it fetches
                // the type's fields from the server again for each file.
                var info = CreateIndexCard(rule, evaluator, fields);

                _doc.createFile(rule.ObjectType, info.ToArray(), uploadData.ToArray());
            }

            // The trace and counter change only after createFile returns. If the upload throws,
            // neither is updated, so FindTrace will not skip this path on a later run.
            Config.SaveTrace(ruleSet.Id, rule.Id, path);
            rule.Counter++;
            return true;
        }

        /// <summary>
        /// Walks the server's field list for the rule's file type and, for each field, takes the
        /// first rule field whose Label equals the field Id exactly (case-sensitive). The evaluated
        /// value is sent under the server's field name. An empty result, or no matching rule entry,
        /// leaves that field out, and the output follows the server's field order.
        /// </summary>
        private List<FieldData> CreateIndexCard(Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            var objectFields = GetIndexFields(rule.ObjectType);
            var retval = new List<FieldData>();

            foreach (var field in objectFields)
            {
                foreach (var row in rule.Fields)
                {
                    if (row.Label == field.Id)
                    {
                        var value = evaluator.Evaluate(row.Value, fields);
                        if (string.IsNullOrEmpty(value))
                        {
                            break;
                        }

                        var item = new FieldData
                        {
                            name = field.Name,
                            value = value
                        };
                        retval.Add(item);
                        break;
                    }
                }
            }

            return retval;
        }
    }
}
