/*
 * Holds the ActaNova configuration model: connections carrying server, authentication mode,
 * credentials and timeout, which own rule sets of rules carrying an object type and class.
 * Attributes named in the two static label lists are read and written through GetAttribute and
 * SetAttribute. Every connection attribute that is set is also forwarded to that connection's own
 * Wrapper, which talks to the service. A software key check compares a user key with one derived
 * from the hardware key.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using DrareNo.ActaNova.ActaNova2;
using DrareNo.Base;

namespace DrareNo.ActaNova
{
    internal class Config : ConfigBase
    {
        /// <summary>
        /// The static label lists are initialised before any instance constructor runs, so they are
        /// already filled when passed to the base constructor.
        /// </summary>
        public Config() : base("ActaNova", "ActaNova", ConnectionAttrs, RuleAttrs)
        {
        }

        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            return new Connection((Config)config);
        }

        public override bool CheckSoftwareKey(string key)
        {
            // The expected key comes from the hardware key plus fixed offsets. Odd values add 10
            // before the left rotation, and even values subtract 5 before the right rotation. The
            // right-rotated word is inverted, and both words are joined as zero-padded hex of at
            // least eight digits each.
            var hardwareKey = (uint)GetHardwareKey() + 11 + 69727;
            var word1 = ((hardwareKey % 2) != 0) ? Lrotl(hardwareKey + 10, 2) : Lrotl(hardwareKey, 2);
            var word2 = ((hardwareKey % 2) != 0) ? ~Lrotr(hardwareKey, 4) : ~Lrotr(hardwareKey - 5, 4);
            var checkKey = $"{word1:x8}{word2:x8}";
            return String.Compare(checkKey, key, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// These labels must match the ones handled by GetAttribute and SetAttribute below; a label
        /// that no branch handles reads as null.
        /// </summary>
        private static readonly List<string> ConnectionAttrs = new List<string> { "server", "authMode", "username", "password", "timeout" };
        private static readonly List<string> RuleAttrs = new List<string> { "type", "class" };

        public class Rule : RuleBase
        {
            internal string ObjectType { get; set; }
            internal string ObjectClass { get; set; }

            public Rule(ConfigBase config)
                : base(config)
            {
                ObjectType = "";
                ObjectClass = "";
            }

            public Rule(Rule rule)
                : base(rule)
            {
                ObjectType = rule.ObjectType;
                ObjectClass = rule.ObjectClass;
            }

            protected override string GetAttribute(string label)
            {
                if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Mirrors SetAttribute, which stores "Document" for an empty or null type, so
                    // a type saved as empty reads back as null.
                    return ObjectType == "Document" ? null : ObjectType;
                }

                if (label.Equals("class", StringComparison.InvariantCultureIgnoreCase))
                {
                    return ObjectClass;
                }

                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                {
                    ObjectType = string.IsNullOrEmpty(value) ? "Document" : value;
                }
                else if (label.Equals("class", StringComparison.InvariantCultureIgnoreCase))
                {
                    ObjectClass = value;
                }
            }
        }

        public class RuleSet : RuleSetBase
        {
            internal Wrapper.Context Context;

            public RuleSet(ConfigBase config)
                : base(config)
            {
                Context = new Wrapper.Context();
            }

            public RuleSet(RuleSet ruleSet)
                : base(ruleSet)
            {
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

        /// <summary>
        /// Stores the connection attributes and owns a Wrapper as Target. Only SetAttribute
        /// forwards values to it, so properties assigned directly, as in the constructors, do not
        /// reach the Wrapper.
        /// </summary>
        public class Connection : ConnectionBase
        {
            private int _timeout;

            public Connection(Config config)
                : base(config)
            {
                Url = "";
                // AuthMode "1" is neither "0" nor "2", so the Wrapper authenticates new
                // connections with user name and password. Timeout -1 means 100 seconds there once
                // forwarded.
                AuthMode = "1";
                Username = "";
                Password = "";
                Timeout = -1;
                Target = new Wrapper(config);
            }

            public Connection(Config config, Connection connection)
                : base(connection)
            {
                Url = connection.Url;
                AuthMode = connection.AuthMode;
                Username = connection.Username;
                Password = connection.Password;
                Timeout = connection.Timeout;
                // The copy gets a Wrapper of its own rather than sharing the source's Wrapper
                // state.
                Target = new Wrapper(config);
            }

            public string Url { get; set; }
            internal string AuthMode { get; set; }
            internal string Username { get; set; }
            internal string Password { get; set; }
            internal int Timeout
            {
                get { return _timeout; }
                set { _timeout = value; }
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
                if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Url;
                }

                if (label.Equals("authMode", StringComparison.InvariantCultureIgnoreCase))
                {
                    return AuthMode;
                }

                if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Username;
                }

                if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The password is held in plain form and encrypted only when read out as an
                    // attribute; SetAttribute decrypts it on the way in.
                    return Crypto.Encrypt(Password);
                }

                if (label.Equals("timeout", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Timeout.ToString();
                }

                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                {
                    Url = value;
                }
                else if (label.Equals("authMode", StringComparison.InvariantCultureIgnoreCase))
                {
                    AuthMode = value;
                }
                else if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
                {
                    Username = value;
                }
                else if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase) && value != null)
                {
                    // A null password matches no branch, so Password stays unchanged, but the null
                    // still reaches Target.SetParameter. Otherwise value is reassigned to the
                    // decrypted text, so the Wrapper receives the plain password.
                    Password = value = Crypto.Decrypt(value);
                }
                else if (label.Equals("timeout", StringComparison.InvariantCultureIgnoreCase))
                {
                    // If parsing fails, TryParse sets _timeout to 0. The raw string is still
                    // forwarded, and the Wrapper ignores it and keeps its previous timeout.
                    int.TryParse(value, out _timeout);
                }

                // Every label, including unknown ones, is forwarded so the Wrapper can update its
                // own copy and drop its connection state when a value changes.
                Target.SetParameter(label, value);
            }
        }
    }
}
