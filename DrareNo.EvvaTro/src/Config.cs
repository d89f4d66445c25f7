/*
 * Plugs the EvvaTro target into the shared configuration framework. Config declares one connection
 * attribute, "server", and no rule attributes. Its factory methods create Connection, RuleSet and
 * Rule objects of this module's own types. Each Connection owns a Wrapper and forwards attribute
 * changes to it, so the server value is held both in the Connection's Server property and in the
 * Wrapper. CheckSoftwareKey derives the expected key from the hardware key and compares it with
 * the key it is given.
 */
using DrareNo.Base;
using System;
using System.Collections.Generic;

using C = DrareNo.EvvaTro.Config;

namespace DrareNo.EvvaTro
{
    class Config : ConfigBase
    {
        private static readonly List<string> ConnectionAttrs = new List<string>{ "server" };

        private static readonly List<string> RuleAttrs = new List<string>();

        public Config()
            : base("EvvaTro", "EvvaTro", ConnectionAttrs, RuleAttrs)
        {
        }

        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            return new Connection((Config)config);
        }

        public override bool CheckSoftwareKey(string key)
        {
            // The expected key starts from the hardware key plus two fixed offsets. Whether that
            // sum is odd or even decides how the high and low halves are adjusted before they are
            // rotated.
            uint crypted = (uint)GetHardwareKey() + uint.Parse("96") + uint.Parse("135226");
            uint reg_key_high = ((crypted % 2) != 0) ? Lrotl(crypted + uint.Parse("5"), 4) : Lrotl(crypted, 4);
            uint reg_key_low = ((crypted % 2) != 0) ? Lrotr(crypted, 2) : Lrotr(crypted - uint.Parse("10"), 2);

            // Each half is printed as eight zero-padded lowercase hex digits, so the expected key
            // is always 16 characters long.
            string soft_key = String.Format("{0:x8}{1:x8}", reg_key_high, reg_key_low);

            // The comparison ignores case, so a key entered in upper-case hex also matches.
            return String.Compare(soft_key, key, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public class RuleSet : RuleSetBase
        {

            /// <summary>
            /// Only the constructor that takes a config creates a Context. The copy constructor
            /// below leaves it null.
            /// </summary>
            internal Wrapper.Context Context;

            public RuleSet(ConfigBase config)
                : base(config)
            {
                Context = new Wrapper.Context();
            }

            public RuleSet(C.RuleSet ruleSet)
                : base(ruleSet)
            {
            }

            public override RuleBase CreateRule()
            {
                return new C.Rule(Config);
            }

            protected override RuleBase CopyRule(RuleBase rule)
            {
                return new C.Rule((C.Rule)rule);
            }
        }

        public class Rule : RuleBase
        {
            public Rule(ConfigBase config)
                : base(config)
            {
            }

            public Rule(C.Rule rule)
                : base(rule)
            {
            }
        }

        public class Connection : ConnectionBase
        {
            public string Server { get; set; }

            public Connection(C config)
                : base(config)
            {
                // A new connection starts with an empty server and its own Wrapper. Nothing
                // reaches the Wrapper until SetAttribute is called.
                Server = "";
                Target = new Wrapper(config);
            }

            public Connection(C config, C.Connection connection)
                : base(connection)
            {
                Server = connection.Server;
                // The copy gets a fresh Wrapper instead of sharing the source's one. The server is
                // pushed to it only when it is non-empty, because the Wrapper refuses empty values
                // anyway.
                Target = new Wrapper(config);
                if (!String.IsNullOrEmpty(Server))
                {
                    Target.SetParameter("server", Server);
                }
            }

            public override RuleSetBase CreateRuleSet()
            {
                return new C.RuleSet(Config);
            }

            protected override RuleSetBase CopyRuleSet(RuleSetBase ruleSet)
            {
                return new C.RuleSet((C.RuleSet)ruleSet);
            }

            protected override string GetAttribute(string label)
            {
                // "server" is the only label known here. Any other label returns null.
                if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Server;
                }

                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                // Server is updated before the Wrapper is told, and every label is forwarded,
                // including ones this class ignores. The Wrapper's result is discarded, so a path
                // that does not exist is still kept in Server.
                if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                {
                    Server = value;
                }

                Target.SetParameter(label, value);
            }
        }
    }
}
