/*
 * Declares the connector's configuration. The four connection attributes and the two rule
 * attributes are passed to the base class, and nested Rule, RuleSet and Connection types hold
 * their values. A Connection creates a Wrapper from this configuration and forwards each attribute
 * it is given, so the wrapper logs on with the same server, user, password and tenant that are
 * stored here.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.Therefore
{
    /// <summary>
    /// Configuration for the Therefore connector: server, user, password and tenant of the
    /// connection, and per rule the node (folder or case definition) and the object type
    /// (category) documents are archived in.
    /// </summary>
    internal class Config : ConfigBase
    {
        /// <summary>
        /// These labels must match the strings Wrapper.SetParameter tests. Both sides compare them
        /// ignoring case.
        /// </summary>
        private static readonly List<string> ConnectionAttrs = new List<string> { "server", "username", "password", "tenant" };
        /// <summary>
        /// GetAttribute and SetAttribute below map "path" to Path and "type" to ObjectType.
        /// </summary>
        private static readonly List<string> RuleAttrs = new List<string> { "path", "type" };

        public Config() : base("Therefore", "Therefore", ConnectionAttrs, RuleAttrs)
        {
        }

        /// <summary>
        /// The cast back to Config throws InvalidCastException if another ConfigBase type is
        /// passed.
        /// </summary>
        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            return new Connection((Config)config);
        }

        public class Rule : RuleBase
        {
            internal string Path { get; set; }
            internal string ObjectType { get; set; }

            public Rule(ConfigBase config) : base(config)
            {
                Path = "";
                ObjectType = "";
            }

            public Rule(Rule rule) : base(rule)
            {
                Path = rule.Path;
                ObjectType = rule.ObjectType;
            }

            protected override string GetAttribute(string label)
            {
                if (label.Equals("path", StringComparison.InvariantCultureIgnoreCase)) return Path;
                if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase)) return ObjectType;
                // An unknown label gives null, not an empty string.
                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                // A null value is stored as empty, so both properties stay non-null. Labels other
                // than path and type are ignored.
                if (label.Equals("path", StringComparison.InvariantCultureIgnoreCase)) Path = value ?? "";
                else if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase)) ObjectType = value ?? "";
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
                // The copy gets a new Context rather than sharing the source rule set's instance.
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
            /// Keys ignore case, so "Password" and "password" share one entry.
            /// </summary>
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public Connection(Config config) : base(config)
            {
                Target = new Wrapper(config);
            }

            public Connection(Config config, Connection connection) : base(connection)
            {
                // Only the stored values are copied. The new Wrapper below gets none of them
                // through SetParameter, so its own parameters start unset.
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
                if (label.Equals("password", StringComparison.OrdinalIgnoreCase) && value != null)
                    value = Crypto.Decrypt(value);
                _values[label] = value;
                // Target is the Wrapper built in the constructor. There, a changed server, user
                // name, password or tenant clears the login flags.
                Target.SetParameter(label, value);
            }
        }
    }
}
