/*
 * Holds the settings for the content server connector: the connection labels, the per-rule labels,
 * and classes that read and write them by label. A Connection keeps its attributes in memory and
 * hands each one to a Wrapper target as it is set. A RuleSet creates and copies Rule objects and
 * carries a Context that is shared by the rules it runs. Rule values are read and written through
 * the same label switch, so they go out as text and come back in the same form.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.ContentServer
{
    /// <summary>
    /// Configuration for the content server connector: the server connection (with proxy) and,
    /// per rule, the node to work under, the name, object type, overwrite mode, anchor, comment
    /// and nickname.
    /// </summary>
    internal class Config : ConfigBase
    {
        /// <summary>
        /// These labels go to the base constructor. Connection.GetAttribute looks up any label in
        /// its dictionary, so these names need no switch.
        /// </summary>
        private static readonly List<string> ConnectionAttrs = new List<string> { "proxyHost", "proxyPort", "proxyBypass", "proxyBypassList", "server", "username", "password" };
        /// <summary>
        /// The label "type" maps to the ObjectType property. GetAttribute and SetAttribute must
        /// list the same labels as here.
        /// </summary>
        private static readonly List<string> RuleAttrs = new List<string> { "path", "name", "type", "overwrite", "anchor", "comment", "nickname" };

        public Config() : base("ContentServer", "Content Server", ConnectionAttrs, RuleAttrs)
        {
        }

        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            return new Connection((Config)config);
        }

        public class Rule : RuleBase
        {
            /// <summary>Id of the node to work under; empty for the current one.</summary>
            internal string Path { get; set; }
            /// <summary>Name expression; empty for the file name (documents) or "name" (folders).</summary>
            internal string Name { get; set; }
            internal string ObjectType { get; set; }
            internal OverWrite Overwrite { get; set; }
            /// <summary>How the name finds an existing item: <see cref="ContentServer.Anchor"/>.</summary>
            internal string Anchor { get; set; }
            internal string Comment { get; set; }
            internal string Nickname { get; set; }

            public Rule(ConfigBase config) : base(config)
            {
                // Every text setting starts empty rather than null. SetAttribute also turns null
                // into empty, so callers can read Length without a null check.
                Path = "";
                Name = "";
                ObjectType = "";
                Overwrite = OverWrite.No;
                Anchor = ContentServer.Anchor.None;
                Comment = "";
                Nickname = "";
            }

            public Rule(Rule rule) : base(rule)
            {
                Path = rule.Path;
                Name = rule.Name;
                ObjectType = rule.ObjectType;
                Overwrite = rule.Overwrite;
                Anchor = rule.Anchor;
                Comment = rule.Comment;
                Nickname = rule.Nickname;
            }

            protected override string GetAttribute(string label)
            {
                // Labels are matched without regard to case. An unknown label returns null.
                switch (label.ToLowerInvariant())
                {
                    case "path": return Path;
                    case "name": return Name;
                    case "type": return ObjectType;
                    // The mode is written as its number. SetAttribute reads it back through
                    // Enum.TryParse, which accepts a number as well as a name.
                    case "overwrite": return ((int)Overwrite).ToString();
                    case "anchor": return Anchor;
                    case "comment": return Comment;
                    case "nickname": return Nickname;
                }
                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                switch (label.ToLowerInvariant())
                {
                    case "path": Path = value ?? ""; break;
                    case "name": Name = value ?? ""; break;
                    case "type": ObjectType = value ?? ""; break;
                    // A null, empty or unparsable value falls back to OverWrite.No rather than
                    // keeping the previous mode.
                    case "overwrite": Overwrite = Enum.TryParse(value, true, out OverWrite mode) ? mode : OverWrite.No; break;
                    case "anchor": Anchor = value ?? ""; break;
                    case "comment": Comment = value ?? ""; break;
                    case "nickname": Nickname = value ?? ""; break;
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
                // A copied rule set gets a new Context, so it does not start at the source set's
                // current node.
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
            /// Keys ignore case, so "Password" and "password" refer to the same entry.
            /// </summary>
            private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public Connection(Config config) : base(config)
            {
                // The Wrapper is built from the same config. SetAttribute forwards each value to
                // it.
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
                // A missing label gives null. A missing password instead gives the encryption of
                // an empty string.
                _attributes.TryGetValue(label, out var value);
                // Kept decrypted in memory, written encrypted.
                return label.Equals("password", StringComparison.OrdinalIgnoreCase) ? Crypto.Encrypt(value ?? "") : value;
            }

            /// <summary>
            /// Every attribute goes on to the wrapper, the password decrypted.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                // A null password skips decryption and is stored and forwarded as null.
                if (label.Equals("password", StringComparison.OrdinalIgnoreCase) && value != null)
                {
                    value = Crypto.Decrypt(value);
                }
                _attributes[label] = value;
                // Every label is forwarded, including the proxy labels. The target's SetParameter
                // decides which ones it uses.
                Target.SetParameter(label, value);
            }
        }
    }
}
