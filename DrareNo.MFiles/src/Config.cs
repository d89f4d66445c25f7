/*
 * Holds the connector's settings in two layers: connection attributes (server, protocol, port,
 * auth mode, user, password, vault) kept in a Connection, and per-rule attributes (object type,
 * class, overwrite mode) kept in each Rule inside a RuleSet. The base class receives both
 * attribute-name lists and builds the Connection through CreateConnection. Each Connection passes
 * every attribute it receives on to its Wrapper, so the wrapper's settings track the configuration
 * as it is read. Passwords are decrypted when set and encrypted again when read back.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.MFiles
{
    /// <summary>
    /// Configuration for the M-Files connector: the server connection and vault, and per rule
    /// the object type and class (their numeric ids) and what to do when the object exists.
    /// </summary>
    internal class Config : ConfigBase
    {
        private static readonly List<string> ConnectionAttrs = new List<string> { "server", "protocol", "port", "authmode", "username", "password", "database" };
        private static readonly List<string> RuleAttrs = new List<string> { "type", "class", "overwrite" };

        public Config() : base("MFiles", "M-Files", ConnectionAttrs, RuleAttrs)
        {
        }

        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            // The cast expects the base to pass a Config here. Any other ConfigBase throws
            // InvalidCastException.
            return new Connection((Config)config);
        }

        public class Rule : RuleBase
        {
            internal string ObjectType { get; set; }
            internal string ObjectClass { get; set; }
            internal OverWrite Overwrite { get; set; }

            public Rule(ConfigBase config) : base(config)
            {
                // Object type 0 is the document type of every vault.
                ObjectType = "0";
                ObjectClass = "";
                Overwrite = OverWrite.No;
            }

            public Rule(Rule rule) : base(rule)
            {
                ObjectType = rule.ObjectType;
                ObjectClass = rule.ObjectClass;
                Overwrite = rule.Overwrite;
            }

            protected override string GetAttribute(string label)
            {
                switch (label.ToLowerInvariant())
                {
                    case "type": return ObjectType;
                    case "class": return ObjectClass;
                    // Written as the integer code rather than the name, so SetAttribute reads it
                    // back through the int.TryParse branch.
                    case "overwrite": return ((int)Overwrite).ToString();
                }
                return null;
            }

            /// <summary>
            /// The overwrite attribute holds the code the wrapper lists ("0;1;2;4"); a name such
            /// as "Rename" is read as well.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                switch (label.ToLowerInvariant())
                {
                    case "type": ObjectType = value ?? ""; break;
                    case "class": ObjectClass = value ?? ""; break;
                    case "overwrite":
                        // Numbers are tried first and cast directly. Otherwise a name is matched
                        // ignoring case, e.g. "rename". Null or unrecognised text gives
                        // OverWrite.No.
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
                // The copy gets a new Context rather than sharing the one held by the source
                // ruleset.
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
            /// Keyed ignoring case, so "Server" and "server" are one entry. The password is held
            /// here in decrypted form.
            /// </summary>
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public Connection(Config config) : base(config)
            {
                Target = new Wrapper(config);
            }

            public Connection(Config config, Connection connection) : base(connection)
            {
                // The copy takes the other connection's stored values but gets a new Wrapper.
                // These values are not sent to that wrapper here, so it keeps its own defaults
                // until SetAttribute is called.
                foreach (var value in connection._values)
                    _values[value.Key] = value.Value;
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
                // A label that was never set returns null, not an empty string.
                if (!_values.TryGetValue(label, out var value))
                    return null;
                // Kept decrypted in memory, written encrypted.
                return label.Equals("password", StringComparison.OrdinalIgnoreCase) ? Crypto.Encrypt(value) : value;
            }

            /// <summary>
            /// Every attribute goes on to the wrapper, the password decrypted.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                // A null password skips decryption and is stored and forwarded as null.
                if (label.Equals("password", StringComparison.OrdinalIgnoreCase) && value != null)
                    value = Crypto.Decrypt(value);
                _values[label] = value;
                // The wrapper drops its connected or logged-in state when a value differs from the
                // current one. Setting an attribute can therefore force the next Connect to
                // reconnect or log in again.
                Target.SetParameter(label, value);
            }
        }
    }
}
