/*
 * Holds the FileNet connector's settings as text attributes and turns them into typed values.
 * Config hands the base class its two attribute lists and creates its Connection. Each Connection
 * owns a Wrapper as its Target and forwards every attribute it is given to that wrapper. Rules
 * carry the per-object settings that the wrapper's AddObject reads in order. Each RuleSet, copies
 * included, gets its own Wrapper.Context, so no two sets share a current folder.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.FileNet
{
    /// <summary>
    /// Configuration for the FileNet connector: the object store connection and, per rule, the
    /// object to create (folder or document), its class, place, name, check-in and overwrite mode.
    /// </summary>
    internal class Config : ConfigBase
    {
        /// <summary>
        /// These labels match the cases in Connection.GetAttribute and SetAttribute; a label that
        /// has no case reads back as null.
        /// </summary>
        private static readonly List<string> ConnectionAttrs = new List<string> { "server", "username", "password", "database", "transactional" };
        /// <summary>
        /// These labels match the cases in Rule.GetAttribute and SetAttribute, which compare them
        /// in lower case.
        /// </summary>
        private static readonly List<string> RuleAttrs = new List<string> { "path", "name", "type", "class", "overwrite", "anchor", "autoclassify", "checkin" };

        public Config() : base("FileNet", "FileNet", ConnectionAttrs, RuleAttrs)
        {
        }

        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            return new Connection((Config)config);
        }

        /// <summary>
        /// The overwrite attribute holds the code the wrapper lists ("0" to "4"); a name such as
        /// "Rename" is read as well.
        /// </summary>
        internal static OverWrite ParseOverwrite(string value)
        {
            // A numeric string is cast straight to the mode, so "3" gives the mode whose code is
            // 3. Other text is parsed as a mode name ignoring case, and null, empty or unknown
            // text gives No.
            if (int.TryParse(value, out var code)) return (OverWrite)code;
            return Enum.TryParse(value, true, out OverWrite mode) ? mode : OverWrite.No;
        }

        public class Rule : RuleBase
        {
            internal string Path { get; set; }
            internal string Name { get; set; }
            internal string ObjectType { get; set; }
            internal string ObjectClass { get; set; }
            internal OverWrite Overwrite { get; set; }
            /// <summary>1: the name is an object id, not a name under the current folder.</summary>
            internal int Anchor { get; set; }
            internal bool AutoClassify { get; set; }
            /// <summary>Above 0 checks documents in as major versions, otherwise as minor ones.</summary>
            internal int Checkin { get; set; }

            /// <summary>
            /// A new rule stores a document of class Document under the current folder, with no
            /// overwrite, no anchor and no auto-classify, checked in as a major version.
            /// </summary>
            public Rule(ConfigBase config) : base(config)
            {
                Path = "";
                Name = "";
                ObjectType = "document";
                ObjectClass = "Document";
                Overwrite = OverWrite.No;
                Checkin = 1;
            }

            /// <summary>
            /// The eight rule properties are copied one by one, so a rule set copied through
            /// CopyRule keeps every rule's settings.
            /// </summary>
            public Rule(Rule rule) : base(rule)
            {
                Path = rule.Path;
                Name = rule.Name;
                ObjectType = rule.ObjectType;
                ObjectClass = rule.ObjectClass;
                Overwrite = rule.Overwrite;
                Anchor = rule.Anchor;
                AutoClassify = rule.AutoClassify;
                Checkin = rule.Checkin;
            }

            protected override string GetAttribute(string label)
            {
                // Each value is returned in the form SetAttribute reads back: overwrite as its
                // numeric code and autoclassify as "1" or "0". For example, a rule with Overwrite
                // Rename and AutoClassify true writes both back as codes.
                switch (label.ToLowerInvariant())
                {
                    case "path": return Path;
                    case "name": return Name;
                    case "type": return ObjectType;
                    case "class": return ObjectClass;
                    case "overwrite": return ((int)Overwrite).ToString();
                    case "anchor": return Anchor.ToString();
                    case "autoclassify": return AutoClassify ? "1" : "0";
                    case "checkin": return Checkin.ToString();
                }
                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                switch (label.ToLowerInvariant())
                {
                    // Null becomes an empty string because the wrapper reads Path.Length and
                    // Name.Length without a null check.
                    case "path": Path = value ?? ""; break;
                    case "name": Name = value ?? ""; break;
                    case "type": ObjectType = value ?? ""; break;
                    case "class": ObjectClass = value ?? ""; break;
                    case "overwrite": Overwrite = ParseOverwrite(value); break;
                    // Text that is not a number gives Anchor 0, so the name is looked up as a name
                    // under the current folder, not as an id.
                    case "anchor": Anchor = int.TryParse(value, out var anchor) ? anchor : 0; break;
                    case "autoclassify": AutoClassify = Tools.CreateLogical(value); break;
                    // A missing or non-numeric value gives 0, so documents are checked in as minor
                    // versions, unlike the default of 1 for a new rule.
                    case "checkin": Checkin = int.TryParse(value, out var checkin) ? checkin : 0; break;
                }
            }
        }

        public class RuleSet : RuleSetBase
        {
            /// <summary>
            /// Holds the folder that the rules of one AddObject call build under; a folder rule
            /// moves it and later rules use it.
            /// </summary>
            internal Wrapper.Context Context;

            public RuleSet(ConfigBase config) : base(config)
            {
                Context = new Wrapper.Context();
            }

            public RuleSet(RuleSet ruleSet) : base(ruleSet)
            {
                // The copy starts with an empty Context and does not take the source's current
                // folder.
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
            internal string Server { get; set; }
            internal string Username { get; set; }
            internal string Password { get; set; }
            internal string Database { get; set; }
            internal string Transactional { get; set; }

            public Connection(Config config) : base(config)
            {
                Server = "";
                Username = "";
                Password = "";
                Database = "";
                // This wrapper receives every attribute through SetAttribute and does the server
                // work for this connection.
                Target = new Wrapper(config);
            }

            public Connection(Config config, Connection connection) : base(connection)
            {
                Server = connection.Server;
                Username = connection.Username;
                Password = connection.Password;
                Database = connection.Database;
                Transactional = connection.Transactional;
                // The copied values are not passed to the new wrapper here; it only learns them
                // through SetAttribute.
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
                switch (label.ToLowerInvariant())
                {
                    case "server": return Server;
                    case "username": return Username;
                    // Kept decrypted in memory, written encrypted.
                    case "password": return Crypto.Encrypt(Password);
                    case "database": return Database;
                    case "transactional": return Transactional;
                }
                return null;
            }

            /// <summary>
            /// Every attribute goes on to the wrapper, the password decrypted. Transactional mode
            /// is on as soon as the attribute is there, whatever its value.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                switch (label.ToLowerInvariant())
                {
                    case "server": Server = value; break;
                    case "username": Username = value; break;
                    case "password":
                        // A null password leaves the stored one as it was, but null is still
                        // passed to the wrapper, which treats it as a change.
                        if (value != null)
                            value = Password = Crypto.Decrypt(value);
                        break;
                    case "database": Database = value; break;
                    case "transactional": Transactional = value; break;
                }
                // Every label is forwarded, even one with no case above, and the password arrives
                // decrypted. The wrapper compares each new value with its own copy to decide
                // whether to drop the session.
                Target.SetParameter(label, value);
            }
        }
    }
}
