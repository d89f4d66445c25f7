/*
 * Holds the ToolBox's configuration types and the attribute names that connections and rules
 * accept. ConfigBase creates and copies Rule, RuleSet and Connection objects through the overrides
 * here. A rule keeps its attributes as typed properties, and any attribute named after a signal
 * goes into a case-insensitive fragment table. Each connection owns its own Wrapper as Target and
 * forwards every attribute it receives to it. Each rule set carries its own Wrapper.Context, which
 * the wrapper uses to track the current folder from one rule to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareNo.Base;

namespace DrareNo.ToolBox {
	/// <summary>
	/// Configuration of the ToolBox: a folder (server) with optional share credentials, and rules
	/// of type folder, file, signal, command or connector. A signal rule carries one text fragment
	/// per signal, as an attribute named after it (StartBatch="..."), written when that signal
	/// comes.
	/// </summary>
	internal class Config : ConfigBase {
		/// <summary>
		/// SetAttribute stores a fragment only for a label that matches one of these names,
		/// ignoring case. The wrapper later looks up the fragment by the current "signal" variable.
		/// </summary>
		static readonly List<string> Signals = new List<string> {
			"StartBatch", "EndBatch", "StartDocument", "EndDocument", "StartPage", "EndPage", "AddObject", "AddFile"
		};

		/// <summary>
		/// These are the only attributes a connection reads back; any other label gives null.
		/// </summary>
		static readonly List<string> ConnectionAttrs = new List<string> { "server", "username", "password" };

		/// <summary>
		/// The fixed rule attributes come first, followed by every signal name, so each fragment
		/// can be read and written like any other rule attribute.
		/// </summary>
		static readonly List<string> RuleAttrs = new List<string> (new[] {
			"name", "type", "path", "overwrite", "command", "on", "synchronous"
		}.Concat (Signals));

		public Config () : base ("Toolbox", "ToolBox", ConnectionAttrs, RuleAttrs) {
		}

		/// <summary>
		/// The cast assumes the config passed in is this Config.
		/// </summary>
		protected override ConnectionBase CreateConnection (ConfigBase config) {
			return new Connection ((Config)config);
		}

		public class Rule : RuleBase {
			internal string Name { get; set; }
			internal string ObjectType { get; set; }
			internal string Path { get; set; }
			internal string Command { get; set; }
			internal string On { get; set; }
			internal bool Synchronous { get; set; }
			internal OverWrite Overwrite { get; set; }
			internal Dictionary<string, string> Fragments { get; }

			/// <summary>
			/// A new rule defaults to type "file" and overwrite Reject. Its string properties start
			/// empty rather than null, so callers can test their Length without a null check.
			/// </summary>
			public Rule (ConfigBase config) : base (config) {
				Name = "";
				ObjectType = "file";
				Path = "";
				Command = "";
				On = "";
				Overwrite = OverWrite.Reject;
				Fragments = new Dictionary<string, string> (StringComparer.InvariantCultureIgnoreCase);
			}

			/// <summary>
			/// Copies every property. The fragment table is rebuilt as a new dictionary, so
			/// changing the copy's fragments leaves the source rule's fragments unchanged.
			/// </summary>
			public Rule (Rule rule) : base (rule) {
				Name = rule.Name;
				ObjectType = rule.ObjectType;
				Path = rule.Path;
				Command = rule.Command;
				On = rule.On;
				Synchronous = rule.Synchronous;
				Overwrite = rule.Overwrite;
				Fragments = new Dictionary<string, string> (rule.Fragments, StringComparer.InvariantCultureIgnoreCase);
			}

			/// <summary>
			/// An empty string and a false synchronous flag read back as null, while type and
			/// overwrite always return a value. Overwrite comes back as the enum's integer value.
			/// Any other label is looked up in the fragment table and gives null when it is absent.
			/// </summary>
			protected override string GetAttribute (string label) {
				if (label.Equals ("name", StringComparison.InvariantCultureIgnoreCase))
					return Name.Length > 0 ? Name : null;
				if (label.Equals ("type", StringComparison.InvariantCultureIgnoreCase))
					return ObjectType;
				if (label.Equals ("path", StringComparison.InvariantCultureIgnoreCase))
					return Path.Length > 0 ? Path : null;
				if (label.Equals ("overwrite", StringComparison.InvariantCultureIgnoreCase))
					return ((int)Overwrite).ToString ();
				if (label.Equals ("command", StringComparison.InvariantCultureIgnoreCase))
					return Command.Length > 0 ? Command : null;
				if (label.Equals ("on", StringComparison.InvariantCultureIgnoreCase))
					return On.Length > 0 ? On : null;
				if (label.Equals ("synchronous", StringComparison.InvariantCultureIgnoreCase))
					return Synchronous ? "true" : null;
				return Fragments.TryGetValue (label, out var fragment) ? fragment : null;
			}

			/// <summary>
			/// A null string value resets the property to empty, and a null or empty type becomes
			/// "file". A label that matches neither a fixed attribute nor a signal name is ignored.
			/// A signal fragment is stored even when the value is null.
			/// </summary>
			public override void SetAttribute (string label, string value) {
				if (label.Equals ("name", StringComparison.InvariantCultureIgnoreCase))
					Name = value ?? "";
				else if (label.Equals ("type", StringComparison.InvariantCultureIgnoreCase))
					ObjectType = String.IsNullOrEmpty (value) ? "file" : value;
				else if (label.Equals ("path", StringComparison.InvariantCultureIgnoreCase))
					Path = value ?? "";
				else if (label.Equals ("overwrite", StringComparison.InvariantCultureIgnoreCase))
					// The code ("0".."6") or the name ("Rename"); anything else rejects.
					Overwrite = Enum.TryParse (value, true, out OverWrite overwrite) ? overwrite : OverWrite.Reject;
				else if (label.Equals ("command", StringComparison.InvariantCultureIgnoreCase))
					Command = value ?? "";
				else if (label.Equals ("on", StringComparison.InvariantCultureIgnoreCase))
					On = value ?? "";
				else if (label.Equals ("synchronous", StringComparison.InvariantCultureIgnoreCase))
					Synchronous = Tools.CreateLogical (value);
				else if (Signals.Exists (s => s.Equals (label, StringComparison.InvariantCultureIgnoreCase)))
					Fragments[label] = value;
			}
		}

		public class RuleSet : RuleSetBase {
			internal Wrapper.Context Context;

			public RuleSet (ConfigBase config) : base (config) {
				Context = new Wrapper.Context ();
			}

			/// <summary>
			/// A copied rule set starts with a fresh Context, so it does not share the source's
			/// current folder.
			/// </summary>
			public RuleSet (RuleSet ruleSet) : base (ruleSet) {
				Context = new Wrapper.Context ();
			}

			public override RuleBase CreateRule () {
				return new Rule (Config);
			}

			protected override RuleBase CopyRule (RuleBase rule) {
				return new Rule ((Rule)rule);
			}
		}

		public class Connection : ConnectionBase {
			internal string Server { get; set; }
			internal string Username { get; set; }
			internal string Password { get; set; }

			public Connection (Config config) : base (config) {
				Server = "";
				Username = "";
				Password = "";
				// Each connection gets its own wrapper, which receives the attributes through
				// SetAttribute.
				Target = new Wrapper (config);
			}

			/// <summary>
			/// The copy gets a new Wrapper rather than sharing the source connection's wrapper.
			/// </summary>
			public Connection (Config config, Connection connection) : base (connection) {
				Server = connection.Server;
				Username = connection.Username;
				Password = connection.Password;
				Target = new Wrapper (config);
			}

			public override RuleSetBase CreateRuleSet () {
				return new RuleSet (Config);
			}

			protected override RuleSetBase CopyRuleSet (RuleSetBase ruleSet) {
				return new RuleSet ((RuleSet)ruleSet);
			}

			/// <summary>
			/// The password is held decrypted and is encrypted again each time it is read.
			/// </summary>
			protected override string GetAttribute (string label) {
				if (label.Equals ("server", StringComparison.InvariantCultureIgnoreCase))
					return Server;
				if (label.Equals ("username", StringComparison.InvariantCultureIgnoreCase))
					return Username;
				if (label.Equals ("password", StringComparison.InvariantCultureIgnoreCase))
					return Crypto.Encrypt (Password);
				return null;
			}

			/// <summary>
			/// A null password leaves Password unchanged, and the null is passed on to the wrapper.
			/// </summary>
			public override void SetAttribute (string label, string value) {
				if (label.Equals ("server", StringComparison.InvariantCultureIgnoreCase))
					Server = value;
				else if (label.Equals ("username", StringComparison.InvariantCultureIgnoreCase))
					Username = value;
				else if (label.Equals ("password", StringComparison.InvariantCultureIgnoreCase) && value != null)
					value = Password = Crypto.Decrypt (value);
				// The wrapper gets every attribute, the password decrypted.
				Target.SetParameter (label, value);
			}
		}
	}
}
