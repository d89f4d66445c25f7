/*
 * Holds the Evernote connector's settings: connection attributes in a case-insensitive table that
 * is mirrored into a Wrapper, and per rule a notebook path, name expression, object type and
 * overwrite mode. Connection values are decrypted as they come in and encrypted again as they are
 * read out, so the table and the wrapper hold plain text. Each rule set carries its own
 * Wrapper.Context, whose current node the wrapper moves between the rule set's rules.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.Evernote
{
    /// <summary>
    /// Configuration for the Evernote connector: proxy and OAuth settings of the connection, and
    /// per rule the notebook path, the object type (Document or Folder), the name expression and
    /// the overwrite mode.
    /// </summary>
    internal class Config : ConfigBase
    {
        /// <summary>
        /// Passed to the base as the connection's attribute labels; the three labels in Encrypted
        /// are among them.
        /// </summary>
        private static readonly List<string> ConnectionAttrs = new List<string>
        {
            "proxyHost", "proxyPort", "proxyBypass", "proxyBypassList",
            "oauthPath", "oauthUser", "oauthAppKey", "oauthAppSecret", "oauthCallback", "oauthString"
        };

        /// <summary>Attributes written encrypted, as the wrapper's "configuration" writes them.</summary>
        private static readonly List<string> Encrypted = new List<string> { "oauthAppKey", "oauthAppSecret", "oauthString" };

        private static readonly List<string> RuleAttrs = new List<string> { "path", "name", "type", "overwrite" };

        public Config() : base("Evernote", "Evernote", ConnectionAttrs, RuleAttrs)
        {
        }

        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            return new Connection((Config)config);
        }

        public class Rule : RuleBase
        {
            internal string Path { get; set; }
            internal string Name { get; set; }
            internal string ObjectType { get; set; }
            internal OverWrite Overwrite { get; set; }

            public Rule(ConfigBase config) : base(config)
            {
                // A new rule starts with an empty path and name, the Document type and
                // OverWrite.No.
                Path = "";
                Name = "";
                ObjectType = "Document";
                Overwrite = OverWrite.No;
            }

            public Rule(Rule rule) : base(rule)
            {
                Path = rule.Path;
                Name = rule.Name;
                ObjectType = rule.ObjectType;
                Overwrite = rule.Overwrite;
            }

            protected override string GetAttribute(string label)
            {
                switch (label.ToLowerInvariant())
                {
                    case "path": return Path;
                    case "name": return Name;
                    case "type": return ObjectType;
                    // Written as its integer code, which the int branch of SetAttribute reads
                    // back.
                    case "overwrite": return ((int)Overwrite).ToString();
                }
                // Labels other than the four rule attributes give null.
                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                switch (label.ToLowerInvariant())
                {
                    case "path": Path = value ?? ""; break;
                    case "name": Name = value ?? ""; break;
                    // An empty type is a document, as in the wrapper's configuration.
                    case "type": ObjectType = string.IsNullOrEmpty(value) ? "Document" : value; break;
                    case "overwrite":
                        // A number is cast directly, so "2" gives (OverWrite)2. Otherwise the text
                        // is matched to a member name ignoring case, so "no" gives OverWrite.No.
                        // Anything else falls back to No.
                        Overwrite = int.TryParse(value, out var code) ? (OverWrite)code
                            : Enum.TryParse(value, true, out OverWrite mode) ? mode : OverWrite.No;
                        break;
                }
            }
        }

        public class RuleSet : RuleSetBase
        {
            internal Wrapper.Context Context;

            public RuleSet(ConfigBase config) : base(config)
            {
                Context = new Wrapper.Context();
            }

            public RuleSet(RuleSet ruleSet) : base(ruleSet)
            {
                // The copy gets a fresh context instead of the source's, so it starts from the
                // default current node.
                Context = new Wrapper.Context();
            }

            public override RuleBase CreateRule()
            {
                return new Rule(Config);
            }

            protected override RuleBase CopyRule(RuleBase rule)
            {
                return new Rule((Rule)rule);
            }
        }

        public class Connection : ConnectionBase
        {
            /// <summary>
            /// Ignoring case lets "OAUTHAPPKEY" and "oauthAppKey" share one entry, matching the
            /// case-insensitive Encrypted check.
            /// </summary>
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public Connection(Config config) : base(config)
            {
                Target = new Wrapper(config);
            }

            public Connection(Config config, Connection connection) : base(connection)
            {
                foreach (var value in connection._values)
                    _values[value.Key] = value.Value;
                // The new Wrapper is built after the copy and is not given the copied values here.
                Target = new Wrapper(config);
            }

            public override RuleSetBase CreateRuleSet()
            {
                return new RuleSet(Config);
            }

            protected override RuleSetBase CopyRuleSet(RuleSetBase ruleSet)
            {
                return new RuleSet((RuleSet)ruleSet);
            }

            protected override string GetAttribute(string label)
            {
                // A label that was never set gives null.
                if (!_values.TryGetValue(label, out var value))
                    return null;
                // Encrypted labels are encrypted again on the way out, since the table holds their
                // decrypted text.
                return Encrypted.Exists(e => e.Equals(label, StringComparison.OrdinalIgnoreCase)) ? Crypto.Encrypt(value) : value;
            }

            /// <summary>
            /// Every attribute goes on to the wrapper, the encrypted ones decrypted.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                // A null value skips decryption and is stored and forwarded as null.
                if (value != null && Encrypted.Exists(e => e.Equals(label, StringComparison.OrdinalIgnoreCase)))
                    value = Crypto.Decrypt(value);
                _values[label] = value;
                // The table is updated before the wrapper, so GetAttribute reflects the value even
                // if SetParameter reports failure.
                Target.SetParameter(label, value);
            }
        }
    }
}
