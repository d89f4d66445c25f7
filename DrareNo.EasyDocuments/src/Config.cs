/*
 * Holds the EasyDocuments settings model on top of ConfigBase. The two label lists tell the base
 * which connection and rule attributes exist, and the nested Connection, RuleSet and Rule classes
 * map those labels to typed properties. Each connection attribute written through SetAttribute is
 * also forwarded to the connection's Wrapper, so the wrapper's server, credentials, database and
 * language track the stored settings. Passwords are held decrypted in memory: they are decrypted
 * when set and encrypted again when read back as an attribute. CheckSoftwareKey compares a licence
 * key against one derived from the machine's hardware key.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;


namespace DrareNo.EasyDocuments
{
    internal class Config : ConfigBase
    {
        /// <summary>
        /// Connection attribute labels passed to ConfigBase; the Connection copy constructor also
        /// walks this list in order to push each non-empty value into its new Wrapper.
        /// </summary>
        private static readonly List<string> ConnectionAttrs = new List<string>
        {
            "proxyHost",
            "proxyPort",
            "proxyBypass",
            "proxyBypassList",
            "server",
            "database",
            "username",
            "password",
            "language"
        };

        private static readonly List<string> RuleAttrs = new List<string>
        {
            "name",
            "type"
        };

        /// <summary>
        /// One rule: ObjectType is the file type that documents are created as, and Name is the
        /// template that Wrapper.CreateObject evaluates into the uploaded document's name.
        /// </summary>
        public class Rule : RuleBase
        {
            public Rule(ConfigBase config) : base(config)
            {
                ObjectType = "";
                // The literal "name" stands for an unset name: GetAttribute reports it as null,
                // and SetAttribute restores it for a null or empty value.
                Name = "name";
            }

            public Rule(Rule rule) : base(rule)
            {
                ObjectType = rule.ObjectType;
                Name = rule.Name;
            }

            internal string Name { get; set; }
            internal string ObjectType { get; set; }

            /// <summary>
            /// Matching ignores case. The result is null for unknown labels and when a property
            /// holds its placeholder value ("name" for Name, "Document" for ObjectType).
            /// </summary>
            protected override string GetAttribute(string label)
            {
                if (label.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Name != "name" ? Name : null;
                }

                if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                {
                    return ObjectType != "Document" ? ObjectType : null;
                }

                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                if (label.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Null or empty input falls back to the placeholder, so Name is never empty
                    // after this call; e.g. SetAttribute("NAME", "") leaves Name == "name". The
                    // type branch below falls back to "Document" the same way.
                    Name = string.IsNullOrEmpty(value) ? "name" : value;
                }
                else if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                {
                    ObjectType = string.IsNullOrEmpty(value) ? "Document" : value;
                }
            }
        }

        /// <summary>
        /// Creates and copies Config.Rule instances, so the casts to Rule in Wrapper hold for every
        /// rule this set produces.
        /// </summary>
        public class RuleSet : RuleSetBase
        {
            internal Wrapper.Context Context;

            public RuleSet(ConfigBase config) : base(config)
            {
                Context = new Wrapper.Context();
            }

            public RuleSet(RuleSet ruleSet) : base(ruleSet)
            {
            }

            public override RuleBase CreateRule() => new Rule(Config);
            protected override RuleBase CopyRule(RuleBase rule) => new Rule((Rule) rule);
        }

        /// <summary>
        /// Connection settings whose Target wrapper receives every value that SetAttribute stores,
        /// keeping the two in step.
        /// </summary>
        public class Connection : ConnectionBase
        {
            #region Fields

            private string _proxyHost = "";
            private string _proxyPort = "";
            private string _proxyBypass = "";
            private string _proxyBypassList = "";

            #endregion

            #region Properties

            internal string Server { get; set; } = "";
            internal string Database { get; set; } = "";
            internal string Username { get; set; } = "";
            internal string Password { get; set; } = "";
            internal string Language { get; set; } = "EN";

            #endregion

            #region Constructors

            /// <summary>
            /// A new connection gets a fresh Wrapper; settings reach it only through later
            /// SetAttribute calls.
            /// </summary>
            public Connection(Config config) : base(config)
            {
                Target = new Wrapper(config);
            }

            /// <summary>
            /// Copies every field, builds a new Wrapper for the given config, then replays each
            /// non-empty value into it, so the copy's wrapper matches the source's settings.
            /// </summary>
            public Connection(Config config, Connection connection) : base(connection)
            {
                _proxyHost = connection._proxyHost;
                _proxyPort = connection._proxyPort;
                _proxyBypass = connection._proxyBypass;
                _proxyBypassList = connection._proxyBypassList;
                Server = connection.Server;
                Database = connection.Database;
                Username = connection.Username;
                Password = connection.Password;
                Language = connection.Language;
                Target = new Wrapper(config);
                foreach (var attr in ConnectionAttrs)
                {
                    // The password is read from the property rather than through GetAttribute,
                    // because GetAttribute returns the encrypted form while the wrapper is given
                    // the decrypted one.
                    var value = attr == "password" ? Password : GetAttribute(attr);
                    if (!string.IsNullOrEmpty(value))
                        Target.SetParameter(attr, value);
                }
            }

            #endregion

            #region Methods

            public override RuleSetBase CreateRuleSet() => new RuleSet(Config);
            protected override RuleSetBase CopyRuleSet(RuleSetBase ruleSet) => new RuleSet((RuleSet) ruleSet);

            /// <summary>
            /// Matching ignores case. The password comes back encrypted, every other value as
            /// stored, and unknown labels give null.
            /// </summary>
            protected override string GetAttribute(string label)
            {
                if (label.Equals("proxyHost", StringComparison.InvariantCultureIgnoreCase))
                {
                    return _proxyHost;
                }

                if (label.Equals("proxyPort", StringComparison.InvariantCultureIgnoreCase))
                {
                    return _proxyPort;
                }

                if (label.Equals("proxyBypass", StringComparison.InvariantCultureIgnoreCase))
                {
                    return _proxyBypass;
                }

                if (label.Equals("proxyBypassList", StringComparison.InvariantCultureIgnoreCase))
                {
                    return _proxyBypassList;
                }

                if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Server;
                }

                if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Database;
                }

                if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Username;
                }

                if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Crypto.Encrypt(Password);
                }

                if (label.Equals("language", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Language;
                }

                return null;
            }

            /// <summary>
            /// Stores the value in the field that matches the label, then always forwards the label
            /// to Target.SetParameter. This includes labels not handled here, which reach the
            /// wrapper unchanged.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                if (label.Equals("proxyHost", StringComparison.InvariantCultureIgnoreCase))
                {
                    _proxyHost = value;
                }
                else if (label.Equals("proxyPort", StringComparison.InvariantCultureIgnoreCase))
                {
                    _proxyPort = value;
                }
                else if (label.Equals("proxyBypass", StringComparison.InvariantCultureIgnoreCase))
                {
                    _proxyBypass = value;
                }
                else if (label.Equals("proxyBypassList", StringComparison.InvariantCultureIgnoreCase))
                {
                    _proxyBypassList = value;
                }

                // This is a separate if chain, but no proxy label matches any of its branches, so
                // each label still sets at most one field.
                if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                {
                    Server = value;
                }
                else if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase))
                {
                    Database = value;
                }
                else if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
                {
                    Username = value;
                }
                else if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (value != null)
                    {
                        // The incoming value is encrypted text, and its decrypted form is both
                        // stored and forwarded to the wrapper. A null password leaves Password
                        // unchanged, but null is still forwarded.
                        Password = value = Crypto.Decrypt(value);
                    }
                }
                else if (label.Equals("language", StringComparison.InvariantCultureIgnoreCase))
                {
                    Language = value;
                }

                Target.SetParameter(label, value);
            }

            #endregion
        }

        public Config() : base("EasyDocuments", "EasyDocuments", ConnectionAttrs, RuleAttrs)
        {
        }

        #region ConfigBase members

        protected override ConnectionBase CreateConnection(ConfigBase config) => new Connection((Config) config);

        /// <summary>
        /// Derives two 32-bit values from the hardware key with Lrotl and Lrotr, choosing each
        /// formula by whether the offset key is odd. Each value is formatted as eight hex digits,
        /// and the 16-character result is compared with key ignoring case. A null or mismatched key
        /// gives false.
        /// </summary>
        public override bool CheckSoftwareKey(string key)
        {
            var hwKey = GetHardwareKey();
            var buffer = (uint) hwKey + 11u + 69705u;

            var val1 = (buffer % 2 != 0) ? Lrotl(buffer + 10u, 2) : Lrotl(buffer, 2);
            var val2 = (buffer % 2 != 0) ? ~Lrotr(buffer, 4) : ~Lrotr(buffer - 5u, 4);
            var generatedKey = string.Format("{0:x8}{1:x8}", val1, val2);

            return string.Compare(generatedKey, key, StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion
    }
}
