/*
 * Connects the SAP target to the ConfigBase framework. The constructor hands the base a name and
 * the attribute labels that connections and rules accept. The base then creates a Connection
 * through CreateConnection, the connection creates RuleSets, and each rule set creates Rules.
 * Every GetAttribute and SetAttribute matches its label ignoring case. Connection.SetAttribute
 * also passes each value on to its own Wrapper, so the Wrapper keeps its own copy of the server,
 * the credentials and the emulation flag. The password is held in plain text in memory and
 * encrypted only when it is read back as an attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using DrareNo.Base;
using FileError = DrareNo.ErrorCode;

namespace DrareNo.SAP
{
	internal class Config : ConfigBase
	{
		/// <summary>
		/// These connection labels are the ones handled by Connection.GetAttribute and
		/// Connection.SetAttribute below.
		/// </summary>
		private static readonly List<string> ConnectionAttrs = new List<string>
		{
			"server",
			"username",
			"password",
			"emulation"
		};

		/// <summary>
		/// Only "type" is a rule label, and Rule maps it to ObjectType.
		/// </summary>
		private static readonly List<string> RuleAttrs = new List<string>
		{
			"type"
		};

		#region Constructors

		public Config()
			: base("SAP", "SAP", ConnectionAttrs, RuleAttrs)
		{
		}

		#endregion Constructors

		#region Overrides
		protected override ConnectionBase CreateConnection(ConfigBase config)
		{
			return new Connection((Config)config);
		}

		/// <summary>
		/// The expected key is built from the hardware key plus two fixed offsets. The sum is split
		/// into two rotated words, formatted as 16 hex digits and compared with the given key,
		/// ignoring case.
		/// </summary>
		public override bool CheckSoftwareKey(string key)
		{
			uint sw_key = (uint)GetHardwareKey() + 96 + 135234;
			// Parity picks the variant: an odd value is adjusted before the left rotation, and an
			// even value is adjusted before the right rotation.
			uint x1 = (sw_key % 2 != 0) ? Lrotl((sw_key + 5), 4) : Lrotl(sw_key, 4);
			uint x2 = (sw_key % 2 != 0) ? Lrotr(sw_key, 2) : Lrotr((sw_key - 10), 2);
			// "x8" always gives 8 lowercase hex digits per word, zero-padded. Because the
			// comparison ignores case, an uppercase key is accepted too.
			var final = String.Format("{0:x8}{1:x8}", x1, x2);
			return String.Compare(final, key, StringComparison.OrdinalIgnoreCase) == 0;
		}
		#endregion Overrides
		#region Nested classes

		#region Rule

		public class Rule : RuleBase
		{
			/// <summary>
			/// Starts as "Document", which is the only object type that Wrapper.GetObjectTypes
			/// reports.
			/// </summary>
			internal string ObjectType { get; set; }

			public Rule(ConfigBase config)
				: base(config)
			{
				ObjectType = "Document";
			}

			public Rule(Rule rule)
				: base(rule)
			{
				ObjectType = rule.ObjectType;
			}

			/// <summary>
			/// Any label other than "type" returns null.
			/// </summary>
			protected override string GetAttribute(string label)
			{
				if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
				{
					return ObjectType;
				}
				return null;
			}

			/// <summary>
			/// Any label other than "type" is ignored.
			/// </summary>
			public override void SetAttribute(string label, string value)
			{
				if (label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
				{
					ObjectType = value;
				}
			}
		}
		#endregion Rule
		#region RuleSet

		public class RuleSet : RuleSetBase
		{
			/// <summary>
			/// Only the constructor that takes a config assigns this, and the copy constructor
			/// leaves it null.
			/// </summary>
			internal Wrapper.Context Context;

			public RuleSet(ConfigBase config)
				: base(config)
			{
				Context = new Wrapper.Context();
			}

			public RuleSet(RuleSet ruleSet)
				: base(ruleSet)
			{ }

			public override RuleBase CreateRule()
			{
				return new Rule(Config);
			}

			protected override RuleBase CopyRule(RuleBase rule)
			{
				return new Rule((Rule)rule);
			}
		}

		#endregion RuleSet
		#region Connection

		public class Connection : ConnectionBase
		{
			internal string Server { get; set; }
			internal string Username { get; set; }
			internal string Password { get; set; }
			internal string Emulation { get; set; }

			public Connection(Config config)
				: base(config)
			{
				Server = "";
				Username = "";
				Password = "";
				Emulation = "";
				// Each connection owns a separate Wrapper, which receives its parameters through
				// SetAttribute.
				Target = new Wrapper(config);
			}

			/// <summary>
			/// The copy takes the server and credentials into its properties but resets Emulation
			/// to "". It also gets a new Wrapper, which receives values only through later
			/// SetAttribute calls.
			/// </summary>
			public Connection(Config config, Connection connection)
				: base(connection)
			{
				Server = connection.Server;
				Username = connection.Username;
				Password = connection.Password;
				Emulation = "";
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
				if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
				{
					return Server;
				}
				if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
				{
					return Username;
				}
				if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
				{
					// Reading the password returns the encrypted form, which is the reverse of the
					// decryption in SetAttribute.
					return Crypto.Encrypt(Password);
				}
				if (label.Equals("emulation", StringComparison.InvariantCultureIgnoreCase))
				{
					return Emulation;
				}
				return null;
			}

			public override void SetAttribute(string label, string value)
			{
				if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
				{
					Server = value;
				}
				else if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
				{
					Username = value;
				}
				else if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
				{
					// A null password leaves Password as it was. Otherwise value is replaced by
					// the decrypted text, so the Wrapper gets plain text.
					if (value != null)
						value = Password = Crypto.Decrypt(value);
				}
				else if (label.Equals("emulation", StringComparison.InvariantCultureIgnoreCase))
				{
					Emulation = value;
				}
				// Every label, including unknown ones, is forwarded to the Wrapper, and its
				// boolean result is ignored.
				Target.SetParameter(label, value);
			}
		}
		#endregion Connection
		#endregion Nested classes
	}
}
