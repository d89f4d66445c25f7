/*
 * Holds the FTP connector's saved settings and turns them into a live Wrapper. Config passes its
 * ten connection attribute names and four rule attribute names to ConfigBase, and builds a
 * Connection from a ConfigBase. A Connection keeps each attribute in a property for saving and
 * also forwards it through Target.SetParameter, so the Wrapper holds the same values with the
 * password decrypted. GetAttribute reads the properties back and encrypts the password. Each
 * Connection makes RuleSets whose Rules carry type, name, path and overwrite. Each RuleSet owns a
 * Wrapper.Context whose CurrentNode the Wrapper moves while it runs the rules.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;
using Protocol = DrareNo.FTP.ConnectionType;

namespace DrareNo.FTP
{
    /// <summary>
    /// Configuration of the FTP connector: a server reached by FTP, FTPS or SFTP, and rules of type
    /// folder (create a folder, later rules go inside it) or document (upload the files).
    /// </summary>
    internal class Config : ConfigBase
    {
        /// <summary>
        /// Connection attribute names handed to ConfigBase; Connection.GetAttribute and
        /// SetAttribute match labels against the same Metadata constants, ignoring case. The
        /// alternate name "authenticationmode" is not in this list; in the shown code only
        /// Wrapper.SetParameter matches it.
        /// </summary>
        static readonly List<string> ConnectionAttrs = new List<string>
        {
            Metadata.Config.Connection.Attribute.Protocol,
            Metadata.Config.Connection.Attribute.Server,
            Metadata.Config.Connection.Attribute.Port,
            Metadata.Config.Connection.Attribute.HostKeyFingerprint,
            Metadata.Config.Connection.Attribute.DisableStrictHostKeyVerification,
            Metadata.Config.Connection.Attribute.Username,
            Metadata.Config.Connection.Attribute.AuthMode,
            Metadata.Config.Connection.Attribute.Password,
            Metadata.Config.Connection.Attribute.KeyPath,
            Metadata.Config.Connection.Attribute.CertPath,
        };

        /// <summary>
        /// Rule attribute names, matched case-insensitively by Rule.GetAttribute and
        /// Rule.SetAttribute.
        /// </summary>
        static readonly List<string> RuleAttrs = new List<string> { "type", "name", "path", "overwrite" };

        public Config() : base("FTP", "FTP", ConnectionAttrs, RuleAttrs)
        {
        }

        protected override ConnectionBase CreateConnection(ConfigBase config)
        {
            // The cast requires the ConfigBase passed in to be this Config type; any other type
            // throws InvalidCastException.
            return new Connection((Config) config);
        }

        public class Rule : RuleBase
        {
            internal string ObjectType { get; set; }
            internal string Name { get; set; }
            internal string Path { get; set; }
            internal OverWrite Overwrite { get; set; }

            public Rule(ConfigBase config) : base(config)
            {
                // The defaults give a document rule with empty name and path that rejects an
                // existing target.
                ObjectType = "document";
                Name = "";
                Path = "";
                Overwrite = OverWrite.Reject;
            }

            public Rule(Rule rule) : base(rule)
            {
                // All four rule fields are copied, so the copy behaves the same in
                // Wrapper.AddObject.
                ObjectType = rule.ObjectType;
                Name = rule.Name;
                Path = rule.Path;
                Overwrite = rule.Overwrite;
            }

            protected override string GetAttribute(string label)
            {
                // An empty name or path returns null rather than "". Overwrite returns its integer
                // code, not its name, so a value set as "Rename" reads back as a number.
                if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                    return ObjectType;
                if (label.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                    return Name.Length > 0 ? Name : null;
                if (label.Equals("path", StringComparison.InvariantCultureIgnoreCase))
                    return Path.Length > 0 ? Path : null;
                if (label.Equals("overwrite", StringComparison.InvariantCultureIgnoreCase))
                    return ((int) Overwrite).ToString();
                return null;
            }

            public override void SetAttribute(string label, string value)
            {
                // A null or empty type falls back to "document", as in the constructor. Any other
                // text is kept as is, and Wrapper.AddObject throws on anything but folder or
                // document.
                if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                    ObjectType = string.IsNullOrEmpty(value) ? "document" : value;
                else if (label.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                    Name = value ?? "";
                else if (label.Equals("path", StringComparison.InvariantCultureIgnoreCase))
                    Path = value ?? "";
                else if (label.Equals("overwrite", StringComparison.InvariantCultureIgnoreCase))
                    // The code ("0".."2") or the name ("Rename"); anything else rejects.
                    Overwrite = Enum.TryParse(value, true, out OverWrite overwrite) ? overwrite : OverWrite.Reject;
            }
        }

        public class RuleSet : RuleSetBase
        {
            /// <summary>
            /// Wrapper.AddObject resets CurrentNode at the start of each run, and folder rules move
            /// it, so the state lasts for one rule set's pass.
            /// </summary>
            internal Wrapper.Context Context;

            public RuleSet(ConfigBase config) : base(config)
            {
                Context = new Wrapper.Context();
            }

            public RuleSet(RuleSet ruleSet) : base(ruleSet)
            {
                // The copy gets a new Context instead of sharing the source's, so two rule sets
                // never move the same CurrentNode.
                Context = new Wrapper.Context();
            }

            public override RuleBase CreateRule()
            {
                return new Rule(Config);
            }

            protected override RuleBase CopyRule(RuleBase rule)
            {
                return new Rule((Rule) rule);
            }
        }

        /// <summary>
        /// One server login. The properties hold what is saved in the configuration; SetParameter
        /// hands a value to the wrapper only, as DlgConnection does before a test Connect.
        /// </summary>
        public class Connection : ConnectionBase
        {
            /// <summary>
            /// Protocol and AuthenticationMode start at code 0 and Port at 0 until SetAttribute
            /// fills them.
            /// </summary>
            internal Protocol Protocol { get; set; }
            internal string Host { get; set; }
            internal int Port { get; set; }
            internal string HostKeyFingerprint { get; set; }
            internal bool DisableStrictHostKeyVerification { get; set; }
            internal string Username { get; set; }
            internal AuthenticationMode AuthenticationMode { get; set; }
            internal string Password { get; set; }
            internal string KeyPath { get; set; }
            internal string CertificatePath { get; set; }

            public Connection(Config config) : base(config)
            {
                // The strings start empty so GetAttribute can read Length without null checks. The
                // Wrapper created here is the Target that receives every SetAttribute value and
                // runs Connect.
                Host = "";
                HostKeyFingerprint = "";
                Username = "";
                Password = "";
                KeyPath = "";
                CertificatePath = "";
                Target = new Wrapper(config);
            }

            public override RuleSetBase CreateRuleSet()
            {
                return new RuleSet(Config);
            }

            protected override RuleSetBase CopyRuleSet(RuleSetBase ruleSet)
            {
                return new RuleSet((RuleSet) ruleSet);
            }

            internal bool SetParameter(string label, string value)
            {
                // Returns the wrapper's answer, false for a label it does not handle; the saved
                // properties stay as they were.
                return Target.SetParameter(label, value);
            }

            /// <summary>
            /// Connects the wrapper with the parameters given so far; a failure is logged on the
            /// configuration and gives false.
            /// </summary>
            internal bool Connect()
            {
                try
                {
                    // Wrapper.Connect drops any open session first. It throws
                    // ArgumentOutOfRangeException on an unknown protocol, which the general catch
                    // below logs as an internal error.
                    return Target.Connect();
                }
                catch (ICException e)
                {
                    // An ICException keeps its own code and title; its inner exception, not e
                    // itself, is passed on.
                    Config.Err(e.Code, e.Title, e.Message, e.InnerException);
                }
                catch (Exception e)
                {
                    Config.Err(ErrorCode.ERROR_INTERNAL, "Internal error", e.Message, e);
                }
                return false;
            }

            internal bool IsReady()
            {
                // Reports only the wrapper's connection flag, which any changed connection
                // parameter clears.
                return Target.IsConnected();
            }

            protected override string GetAttribute(string label)
            {
                if (label.Equals(Metadata.Config.Connection.Attribute.Protocol, StringComparison.InvariantCultureIgnoreCase))
                    return ((int) Protocol).ToString();
                if (label.Equals(Metadata.Config.Connection.Attribute.Server, StringComparison.InvariantCultureIgnoreCase))
                    return Host;
                if (label.Equals(Metadata.Config.Connection.Attribute.Port, StringComparison.InvariantCultureIgnoreCase))
                    return Port > 0 ? Port.ToString() : null;
                if (label.Equals(Metadata.Config.Connection.Attribute.HostKeyFingerprint, StringComparison.InvariantCultureIgnoreCase))
                    return HostKeyFingerprint.Length > 0 ? HostKeyFingerprint : null;
                if (label.Equals(Metadata.Config.Connection.Attribute.DisableStrictHostKeyVerification, StringComparison.InvariantCultureIgnoreCase))
                    return DisableStrictHostKeyVerification ? true.ToString() : null;
                if (label.Equals(Metadata.Config.Connection.Attribute.Username, StringComparison.InvariantCultureIgnoreCase))
                    return Username;
                if (label.Equals(Metadata.Config.Connection.Attribute.AuthMode, StringComparison.InvariantCultureIgnoreCase))
                    return ((int) AuthenticationMode).ToString();
                if (label.Equals(Metadata.Config.Connection.Attribute.Password, StringComparison.InvariantCultureIgnoreCase))
                    return Crypto.Encrypt(Password);
                if (label.Equals(Metadata.Config.Connection.Attribute.KeyPath, StringComparison.InvariantCultureIgnoreCase))
                    return KeyPath.Length > 0 ? KeyPath : null;
                if (label.Equals(Metadata.Config.Connection.Attribute.CertPath, StringComparison.InvariantCultureIgnoreCase))
                    return CertificatePath.Length > 0 ? CertificatePath : null;
                return null;
            }

            /// <summary>
            /// An attribute of the configuration: kept in its property and handed to the wrapper,
            /// the password decrypted. An empty host key flag counts as absent.
            /// </summary>
            public override void SetAttribute(string label, string value)
            {
                if (label.Equals(Metadata.Config.Connection.Attribute.Protocol, StringComparison.InvariantCultureIgnoreCase))
                    Protocol = (Protocol) Convert.ToInt32(value);
                else if (label.Equals(Metadata.Config.Connection.Attribute.Server, StringComparison.InvariantCultureIgnoreCase))
                    Host = value ?? "";
                else if (label.Equals(Metadata.Config.Connection.Attribute.Port, StringComparison.InvariantCultureIgnoreCase))
                    Port = int.TryParse(value, out var port) ? port : 0;
                else if (label.Equals(Metadata.Config.Connection.Attribute.HostKeyFingerprint, StringComparison.InvariantCultureIgnoreCase))
                    HostKeyFingerprint = value ?? "";
                else if (label.Equals(Metadata.Config.Connection.Attribute.DisableStrictHostKeyVerification, StringComparison.InvariantCultureIgnoreCase))
                {
                    // For example, null, "", " False " and "0" give false, while "yes" or "1" give
                    // true.
                    DisableStrictHostKeyVerification = !string.IsNullOrEmpty(value) && !bool.FalseString.Equals(value.Trim(), StringComparison.InvariantCultureIgnoreCase) && value.Trim() != "0";
                    // When the flag is false, the wrapper receives null, which it also reads as
                    // false, so both sides agree.
                    value = DisableStrictHostKeyVerification ? value : null;
                }
                else if (label.Equals(Metadata.Config.Connection.Attribute.Username, StringComparison.InvariantCultureIgnoreCase))
                    Username = value ?? "";
                else if (label.Equals(Metadata.Config.Connection.Attribute.AuthMode, StringComparison.InvariantCultureIgnoreCase))
                    AuthenticationMode = (AuthenticationMode) Convert.ToInt32(value);
                else if (label.Equals(Metadata.Config.Connection.Attribute.Password, StringComparison.InvariantCultureIgnoreCase))
                    value = Password = Crypto.Decrypt(value);
                else if (label.Equals(Metadata.Config.Connection.Attribute.KeyPath, StringComparison.InvariantCultureIgnoreCase))
                    KeyPath = value ?? "";
                else if (label.Equals(Metadata.Config.Connection.Attribute.CertPath, StringComparison.InvariantCultureIgnoreCase))
                    CertificatePath = value ?? "";
                // This line runs for every label, unknown ones included, which the wrapper turns
                // down by returning false; the result is ignored.
                Target.SetParameter(label, value);
            }
        }
    }
}
