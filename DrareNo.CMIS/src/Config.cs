/*
 * Holds the CMIS connector's settings and hands them to the wrapper. Config registers the
 * connection and rule attribute names with its base and builds a Connection, whose target is a new
 * Wrapper. Each connection attribute set on the Connection is kept in a case-insensitive
 * dictionary and passed at once to the wrapper through SetParameter. Rules keep the per-rule
 * folder, type, class and overwrite mode. Rule sets create and copy Rules and carry a Context that
 * holds the current folder during export.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.CMIS
{
    /// <summary>
    /// Configuration for the CMIS connector: the repository connection (with proxy and message
    /// encoding) and, per rule, the folder path, object type and class, and overwrite mode.
    /// </summary>
    internal class Config : ConfigBase
    {
        /// <summary>
        /// Connection labels given to the base. The rule list below holds the labels that Rule's
        /// GetAttribute and SetAttribute switch on.
        /// </summary>
        private static readonly List<string> ConnectionAttrs = new List<string> { "proxyHost", "proxyPort", "proxyBypass", "proxyBypassList", "server", "username", "password", "encoding", "database" };
        private static readonly List<string> RuleAttrs = new List<string> { "path", "type", "class", "overwrite" };

        public Config() : base("CMIS", "CMIS", ConnectionAttrs, RuleAttrs)
        {
        }

        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            return new Connection((Config)config);
        }

        public class Rule : RuleBase
        {
            /// <summary>Id of the folder to create objects in; empty for the current one.</summary>
            internal string Path { get; set; }
            internal string ObjectType { get; set; }
            internal string ObjectClass { get; set; }
            internal OverWrite Overwrite { get; set; }

            public Rule(ConfigBase config) : base(config)
            {
                Path = "";
                ObjectType = "";
                ObjectClass = "";
                Overwrite = OverWrite.No;
            }

            public Rule(Rule rule) : base(rule)
            {
                Path = rule.Path;
                ObjectType = rule.ObjectType;
                ObjectClass = rule.ObjectClass;
                Overwrite = rule.Overwrite;
            }

            protected override string GetAttribute(string label)
            {
                switch (label.ToLowerInvariant())
                {
                    case "path": return Path;
                    case "type": return ObjectType;
                    case "class": return ObjectClass;
                    // Written as the enum's number, which SetAttribute can read back because
                    // Enum.TryParse accepts numeric strings as well as names.
                    case "overwrite": return ((int)Overwrite).ToString();
                }
                // Any label outside the rule list gives null.
                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                switch (label.ToLowerInvariant())
                {
                    // Null is stored as an empty string, so the wrapper's Path.Length and string
                    // checks never meet null.
                    case "path": Path = value ?? ""; break;
                    case "type": ObjectType = value ?? ""; break;
                    case "class": ObjectClass = value ?? ""; break;
                    // Matching ignores case. A null or unparsable value falls back to No instead
                    // of failing.
                    case "overwrite": Overwrite = Enum.TryParse(value, true, out OverWrite mode) ? mode : OverWrite.No; break;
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
                // The copy gets a fresh Context instead of sharing the source's, so two rule sets
                // never move each other's current folder.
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
            private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public Connection(Config config) : base(config)
            {
                // Every attribute set on this connection goes on to this Wrapper.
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
                // A label never set leaves value null. For the password this becomes the
                // encryption of an empty string.
                _attributes.TryGetValue(label, out var value);
                // Kept decrypted in memory, written encrypted.
                return label.Equals("password", StringComparison.OrdinalIgnoreCase) ? Crypto.Encrypt(value ?? "") : value;
            }

            /// <summary>
            /// Every attribute goes on to the wrapper, the password decrypted.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                if (label.Equals("password", StringComparison.OrdinalIgnoreCase) && value != null)
                {
                    // The dictionary keeps the plain password, which is why GetAttribute encrypts
                    // it again on the way out.
                    value = Crypto.Decrypt(value);
                }
                _attributes[label] = value;
                // The wrapper gets the same decrypted value that was stored, so the dictionary and
                // the wrapper stay in step.
                Target.SetParameter(label, value);
            }
        }
    }
}
