/*
 * Sets up the ODBC connector's configuration: the attribute names of its connections and rules,
 * and the classes that hold those values. Connection stores the server, user, password and
 * database as strings. It keeps the password decrypted in memory and encrypted when read back, and
 * it passes every attribute it receives on to a wrapper it creates itself. Rule stores six string
 * attributes, with empty strings standing for unset values. RuleSet creates and copies rules of
 * this type and gives each instance its own context.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.ODBC
{
    /// <summary>
    /// Configuration of the ODBC connector: a data source (database "Dsn=&lt;name&gt;") with its
    /// credentials, and rules naming a table (type) and how to use it (class: insert by default,
    /// "select", "script", "raw", "sage:bob50"), or a file-system step (type "fs:folder",
    /// "fs:file").
    /// </summary>
    internal class Config : ConfigBase
    {
        /// <summary>
        /// Labels that Connection.GetAttribute and Connection.SetAttribute match,
        /// case-insensitively, so this list and those branches must change together.
        /// </summary>
        private static readonly List<string> ConnectionAttrs = new List<string> { "server", "username", "password", "database" };

        /// <summary>
        /// Labels of the Rule attributes; each one has a branch in both Rule.GetAttribute and
        /// Rule.SetAttribute.
        /// </summary>
        private static readonly List<string> RuleAttrs = new List<string> { "name", "type", "class", "path", "command", "variable" };

        public Config()
            : base("ODBC", "ODBC", ConnectionAttrs, RuleAttrs)
        {
        }

        /// <summary>
        /// The cast assumes the config passed in is this connector's Config; any other ConfigBase
        /// throws InvalidCastException.
        /// </summary>
        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            return new Connection((Config)config);
        }

        public class Rule : RuleBase
        {
            internal string Name { get; set; }
            internal string ObjectType { get; set; }
            internal string ObjectClass { get; set; }
            internal string Path { get; set; }
            internal string Command { get; set; }
            internal string Variable { get; set; }

            /// <summary>
            /// Every attribute starts as an empty string, so the Length checks in GetAttribute
            /// never meet null.
            /// </summary>
            public Rule(ConfigBase config)
                : base(config)
            {
                Name = "";
                ObjectType = "";
                ObjectClass = "";
                Path = "";
                Command = "";
                Variable = "";
            }

            public Rule(Rule rule)
                : base(rule)
            {
                Name = rule.Name;
                ObjectType = rule.ObjectType;
                ObjectClass = rule.ObjectClass;
                Path = rule.Path;
                Command = rule.Command;
                Variable = rule.Variable;
            }

            /// <summary>
            /// An empty attribute reads as null, except type, which reads as "" when empty. An
            /// unknown label also gives null.
            /// </summary>
            protected override string GetAttribute(string label)
            {
                if (label.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                    return Name.Length > 0 ? Name : null;
                if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                    return ObjectType;
                if (label.Equals("class", StringComparison.InvariantCultureIgnoreCase))
                    return ObjectClass.Length > 0 ? ObjectClass : null;
                if (label.Equals("path", StringComparison.InvariantCultureIgnoreCase))
                    return Path.Length > 0 ? Path : null;
                if (label.Equals("command", StringComparison.InvariantCultureIgnoreCase))
                    return Command.Length > 0 ? Command : null;
                if (label.Equals("variable", StringComparison.InvariantCultureIgnoreCase))
                    return Variable.Length > 0 ? Variable : null;
                return null;
            }

            /// <summary>
            /// Null values are stored as "", which keeps the non-null rule that GetAttribute relies
            /// on; unknown labels are ignored.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                if (label.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                    Name = value ?? "";
                else if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                    ObjectType = value ?? "";
                else if (label.Equals("class", StringComparison.InvariantCultureIgnoreCase))
                    ObjectClass = value ?? "";
                else if (label.Equals("path", StringComparison.InvariantCultureIgnoreCase))
                    Path = value ?? "";
                else if (label.Equals("command", StringComparison.InvariantCultureIgnoreCase))
                    Command = value ?? "";
                else if (label.Equals("variable", StringComparison.InvariantCultureIgnoreCase))
                    Variable = value ?? "";
            }
        }

        public class RuleSet : RuleSetBase
        {
            /// <summary>
            /// Wrapper context owned by this rule set alone.
            /// </summary>
            internal Wrapper.Context Context;

            public RuleSet(ConfigBase config)
                : base(config)
            {
                Context = new Wrapper.Context();
            }

            /// <summary>
            /// A copied rule set gets a fresh context rather than the source's, so state kept in
            /// one never shows in the other.
            /// </summary>
            public RuleSet(RuleSet ruleSet)
                : base(ruleSet)
            {
                Context = new Wrapper.Context();
            }

            public override RuleBase CreateRule()
            {
                return new Rule(Config);
            }

            /// <summary>
            /// Assumes the rule is this connector's Rule; its copy constructor carries over all six
            /// attributes.
            /// </summary>
            protected override RuleBase CopyRule(RuleBase rule)
            {
                return new Rule((Rule)rule);
            }
        }

        public class Connection : ConnectionBase
        {
            internal string Server { get; set; }
            internal string Username { get; set; }
            internal string Password { get; set; }
            internal string Database { get; set; }

            /// <summary>
            /// Each connection creates its own wrapper as Target, so SetAttribute can forward
            /// values to it from the first call.
            /// </summary>
            public Connection(Config config)
                : base(config)
            {
                Server = "";
                Username = "";
                Password = "";
                Database = "";
                Target = new Wrapper(config);
            }

            /// <summary>
            /// Copies the four attributes but builds a new wrapper from config; nothing here passes
            /// the copied values or earlier parameters to that wrapper.
            /// </summary>
            public Connection(Config config, Connection connection)
                : base(connection)
            {
                Server = connection.Server;
                Username = connection.Username;
                Password = connection.Password;
                Database = connection.Database;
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

            /// <summary>
            /// Reading the password returns Crypto.Encrypt of the plain value, so what is read back
            /// is encrypted while the Password property holds the decrypted text.
            /// </summary>
            protected override string GetAttribute(string label)
            {
                if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                    return Server;
                if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
                    return Username;
                if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
                    return Crypto.Encrypt(Password);
                if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase))
                    return Database;
                return null;
            }

            /// <summary>
            /// Labels other than these four still reach the wrapper unchanged. With a null password
            /// the condition fails, so Password keeps its old value and the wrapper is given null.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                    Server = value;
                else if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
                    Username = value;
                else if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase) && value != null)
                    value = Password = Crypto.Decrypt(value);
                else if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase))
                    Database = value;
                // The wrapper gets every attribute, the password decrypted.
                Target.SetParameter(label, value);
            }
        }
    }
}
