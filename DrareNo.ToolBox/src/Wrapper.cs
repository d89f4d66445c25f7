/*
 * Carries out the ToolBox rules against a folder tree under a local or network root. The wrapper
 * holds the root and share credentials and answers descriptor and configuration queries. It runs
 * each rule of a rule set when a signal or an object arrives. AddObject resets the rule set's
 * Context.CurrentNode to the root. A folder rule then moves CurrentNode into the folder it
 * creates, so later rules without a path work inside that folder. Signal rules write text
 * fragments to files, file rules copy the incoming files, command rules start programs, and
 * connector rules pass the fields to another output that is loaded from its config file and cached
 * by path.
 */
using System;
using System.IO;
using System.Text;
using System.Timers;
using System.Xml;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Threading;
using System.Net;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

using DrareNo.Base;
using DrareNo.Api;


namespace DrareNo.ToolBox {
	internal class Wrapper : DrareNo.Base.Wrapper {
		#region Protected Members

		/// <summary>
		/// The root folder or UNC share. Every rule set's CurrentNode starts here.
		/// </summary>
		string _server;
		string _username;
		string _password;
		/// <summary>
		/// The last name a Renamer produced. CreateSignal reuses it to append to a file that an
		/// earlier signal renamed. The field is shared by every rule of this wrapper.
		/// </summary>
		string _rename;

		/// <summary>
		/// Connector outputs keyed by config file path. GetOutput creates the table on first use.
		/// </summary>
		Dictionary<string, Output> _outputs;

		#endregion

		#region Local Types

		public class Context {
			/// <summary>
			/// The folder where rules without a path create their objects. It is null until
			/// AddSignal or AddObject first sets it to the root.
			/// </summary>
			public string CurrentNode;
		}

		#endregion

		#region Constructor and Destructor

		public Wrapper (ConfigBase config) : base (config) {
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The base class handles a label first. A server, username or password value that differs,
		/// or that is null, clears Connected and Logged. Values are compared ignoring case, so a
		/// change in letter case alone keeps the current state. Unknown labels return false.
		/// </summary>
		public override bool SetParameter (string label, string value) {
			Logger.TraceVerbose (String.Format ("Toolbox.Wrapper.SetParameter:: \"{0}\"", label));

			// Retain reference to core
			if (base.SetParameter (label, value)) {
				return true;
			}

			// Save local variables and reset connection
			if (label.Equals ("server", StringComparison.InvariantCultureIgnoreCase)) {
				if (value == null || !value.Equals (_server, StringComparison.InvariantCultureIgnoreCase)) {
					Connected = Logged = false;
				}

				_server = value;
				return true;
			}

			if (label.Equals ("username", StringComparison.InvariantCultureIgnoreCase)) {
				if (value == null || !value.Equals (_username, StringComparison.InvariantCultureIgnoreCase)) {
					Connected = Logged = false;
				}

				_username = value;
				return true;
			}

			if (label.Equals ("password", StringComparison.InvariantCultureIgnoreCase)) {
				if (value == null || !value.Equals (_password, StringComparison.InvariantCultureIgnoreCase)) {
					Connected = Logged = false;
				}

				_password = value;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The label is lowercased first. For example, "Overwrite.File" gives "0;1;2;6", which are
		/// the overwrite codes offered for that object type. An overwrite query for any other type,
		/// and any unknown label, gives an empty string.
		/// </summary>
		public override string GetParameter (string label) {
			Logger.TraceVerbose (String.Format ("Toolbox.Wrapper.GetParameter:: \"{0}\"", label));

			string parameter = "";

			// Return empty string for null parameter
			if (String.IsNullOrEmpty (label)) {
				return parameter;
			}
		
			// Overwrite
			label = label.ToLower ();
			if (label.StartsWith ("overwrite.")) {
				// The offset 10 is the length of "overwrite.".
				string type = label.Substring (10);
				if (String.IsNullOrEmpty (type)) {
					return parameter;
				}
				
				if (type.ToLower ().Equals ("folder")) {
					return new StringBuilder ().Append ("0;")
											   .Append ("1;")
											   .Append ("2").ToString ();
				}
				else if (type.ToLower ().Equals ("file")) {
					return new StringBuilder ().Append ("0;")
											   .Append ("1;")
											   .Append ("2;")
											   .Append ("6").ToString ();
				}
				else if (type.ToLower ().Equals ("signal")) {
					return new StringBuilder ().Append ("0;")
											   .Append ("1;")
											   .Append ("2;")
											   .Append ("6").ToString ();
				}
			}
			
			// Descriptor
			if ("descriptor".Equals (label, StringComparison.InvariantCultureIgnoreCase)) {
				// Lists the setup steps and the connection parameters with their input types.
				parameter += "<descriptor>";

				parameter += "<step name=\"objectType\"/>";

				parameter += "<step name=\"connection\">";
				parameter += "<parameter name=\"server\" type=\"url\"/>";
				parameter += "<parameter name=\"username\" type=\"username\"/>";
				parameter += "<parameter name=\"password\" type=\"password\"/>";
				parameter += "</step>";

				parameter += "<step name=\"node\"/>";
				parameter += "<step name=\"indexFields\"/>";

				parameter += "</descriptor>";
			}

			// Configuration
			if ("configuration".Equals (label, StringComparison.InvariantCultureIgnoreCase)) {
				// Builds a one-rule configuration from the current server, credentials and
				// base-class selections, with the password encrypted.
				string password = Crypto.Encrypt (_password);

				parameter += "<config target=\"DrareNo.Toolbox.dll\">";

				parameter += "<connection name=\"(Default)\"";
				parameter += String.Format (" server=\"{0}\"", _server);
				parameter += String.Format (" username=\"{0}\"", _username);
				parameter += String.Format (" password=\"{0}\">", password);

				parameter += "<ruleset name=\"(Default)\">";

				parameter += "<rule";
				if (!String.IsNullOrEmpty (Node)) {
					parameter += String.Format (" path=\"{0}\"", Node);
				}
				// The name attribute is left out when ObjectName is "name", which is the same
				// expression the create methods use when a rule has no name.
				if (!ObjectName.Equals ("name", StringComparison.InvariantCultureIgnoreCase)) {
					parameter += String.Format (" name=\"{0}\"", ObjectName);
				}
				if (!String.IsNullOrEmpty (ObjectType)) {
					parameter += String.Format (" type=\"{0}\"", ObjectType);
				}
				if (!String.IsNullOrEmpty (Overwrite)) {
					parameter += String.Format (" overwrite=\"{0}\"", Overwrite);
				}
				parameter += ">";

				parameter += WriteFields ();

				parameter += "</rule>";

				parameter += "</ruleset>";
				
				parameter += "</connection>";
				
				parameter += "</config>";
			}

			// Done
			return parameter;
		}

		/// <summary>
		/// A UNC root with a username is tried with those credentials only, and the call throws if
		/// the folder is not found. Without a username, it tries the default credentials and then
		/// the default network credentials. Any other URI root counts as local. A root that Uri
		/// cannot parse, such as a relative path, is checked as a local folder; if that folder is
		/// missing, the parse error is rethrown. Each share connection is released once the check
		/// is done.
		/// </summary>
		public override bool Connect () {
			Logger.TraceVerbose ("Toolbox.Wrapper.Connect::");

			// Disconnect before (in case we were not!)
			Disconnect ();
			
			// Try to connect to local or mounted drive (and fallback to network)
			try {
				// UNC?
				if (new Uri (_server).IsUnc) {
					// Username?
					if (!String.IsNullOrEmpty (_username)) {
						// Network connection
						using (new NetworkConnection (_server, _username, _password)) {
							// Check
							if (Directory.Exists (_server)) {
								return Connected = Logged = true;
							}
							throw new ICException (ErrorCode.IO_INVALID_URL, "Invalid URL", "Directory doesn't exist");
						}
					}

					// Default credentials
					using (new NetworkConnection (_server, CredentialCache.DefaultCredentials)) {
						if (Directory.Exists (_server)) {
							return Connected = Logged = true;
						}
					}

					// Default network credentials
					using (new NetworkConnection (_server, CredentialCache.DefaultNetworkCredentials)) {
						if (Directory.Exists(_server)) {
							return Connected = Logged = true;
						}
						throw new ICException (ErrorCode.IO_INVALID_URL, "Invalid URL", "Directory doesn't exist");
					}
				}
				// Local
				if (Directory.Exists (_server)) {
					return Connected = Logged = true;
				}

				throw new ICException (ErrorCode.IO_INVALID_URL, "Invalid URL", "Directory doesn't exist");
			}
			catch (UriFormatException) {
				if (Directory.Exists (_server)) {
					return Connected = Logged = true;
				}
				throw;
			}
		}
		
		/// <summary>
		/// Returns only the immediate subfolders of the root, or of the root combined with id. Each
		/// node's Id is the bare folder name, not a path.
		/// </summary>
		public override List<Node> GetNodes (string id) {
			Logger.TraceVerbose (String.Format ("Toolbox.Wrapper.GetNodes:: \"{0}\"", id));
			
			List<Node> nodes = new List<Node> ();

			// Ready?
			if (!Prepare ()) {
				return nodes;
			}

			string path = _server;
			if (!String.IsNullOrEmpty (id)) {
				path = Path.Combine (path, id);
			}
		
			DirectoryInfo di = new DirectoryInfo (path);
			
			DirectoryInfo[] directories = di.GetDirectories ();
			foreach (DirectoryInfo directory in directories) {			
				Node node = new Node {
					Id = directory.Name,
					Name = directory.Name,
					Type = "folder"
				};
				nodes.Add (node);
			}

			return nodes;
		}

		/// <summary>
		/// Command and connector rules are run by AddSignal and AddObject but are not listed here.
		/// </summary>
		public override List<ObjectType> GetObjectTypes (string id) {
			Logger.TraceVerbose (String.Format ("Toolbox.Wrapper.GetObjectTypes:: \"{0}\"", id));

			// Ready?
			if (!Prepare ()) {			
				return new List<ObjectType> ();
			}

			return new List<ObjectType> {
				new ObjectType {
					Id = "folder",
					Name = "folder"
				},
				new ObjectType {
					Id = "file",
					Name = "file"
				},
				new ObjectType {
					Id = "signal",
					Name = "(signal)"
				}
			};
		}

		/// <summary>
		/// CurrentNode is set only when it is still null, so signals keep the folder the last
		/// AddObject left. Only signal, command and connector rules run here; type matching is
		/// case-sensitive. A failing rule makes the result false without stopping the later rules.
		/// An exception from CreateSignal, such as an existing file under Reject, is not caught
		/// here.
		/// </summary>
		public override bool AddSignal<T> (T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields) {
			Logger.TraceVerbose ("Toolbox.Wrapper.AddSignal::");

			// Default result
			bool success = true;
			
			var ruleSet = ruleSetBase as Config.RuleSet;
			if (ruleSet == null) {
				throw new ICException (ErrorCode.INVALID_CONFIGURATION, "Internal error", "Provided ruleset is incompatible");
			}

			// Reset
			if (ruleSet.Context.CurrentNode == null) {
				ruleSet.Context.CurrentNode = _server;
			}
		
			// Execute rules
			foreach (var ruleBase in ruleSet.Rules) {
				var rule = (Config.Rule)ruleBase;
				Config.Debug (String.Format ("Wrapper.AddSignal(): running '{0}' rule", rule.ObjectType));

				if (rule.ObjectType.Equals ("signal")) {
					if (!CreateSignal (ruleSet, rule, evaluator, fields)) {
						success = false;
					}
				} 
				else if (rule.ObjectType.Equals ("command")) {
					try {
						ExecuteCommand (rule, evaluator, fields);
					}
					catch (Exception e) {
						Logger.TraceException (e);
						success = false;
					}
				} 
				else if (rule.ObjectType.Equals ("connector")) {
					try {
						if (!CallConnector (true, rule, evaluator, fields, null)) {
							success = false;
						}
					} catch (Exception e) {
						Logger.TraceException (e);
						success = false;
					}
				}
			}
			
			// Done
			return success;
		}

		public override bool AddObject<T> (T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string>files) {
			Logger.TraceVerbose ("Toolbox.Wrapper.AddObject::");

			// Default result
			bool success = false;
			
			// The file list is walked once per signal or file rule, so it is materialized once up
			// front.
			IList<string> filelist = files as IList<string> ?? files.ToList ();

			var ruleSet = ruleSetBase as Config.RuleSet;
			if (ruleSet == null) {
				throw new ICException (ErrorCode.INVALID_CONFIGURATION, "Internal error", "Provided ruleset is incompatible");
			}

			// Reset
			ruleSet.Context.CurrentNode = _server;
			Config.Debug (string.Format ("Wrapper.AddObject(): ruleSet.Context.CurrentNode == '{0}'", ruleSet.Context.CurrentNode));

			// Execute rules
			foreach (var ruleBase in ruleSet.Rules) {
				var rule = (Config.Rule)ruleBase;
				Config.Debug (String.Format ("Wrapper.AddObject(): running rule '{0}'", rule.ObjectType));

				// A failing command is only logged and leaves success as the earlier rules set it.
				// Apart from a failing connector, the result comes from the last rule that sets
				// it.
				if (rule.ObjectType.Equals ("command")) {
					try {
						ExecuteCommand (rule, evaluator, fields);
						success = true;
					}
					catch (Exception e) {
						Logger.TraceException (e);
					}
				} 
				else if (rule.ObjectType.Equals ("connector")) {
					try {
						success = CallConnector (false, rule, evaluator, fields, filelist);
					}
					catch (Exception e) {
						Logger.TraceException (e);
						success = false;
					}
					// A failing chained connector fails the object: later rules would hide it
					if (!success) {
						return false;
					}
				}
				else if (rule.ObjectType.Equals ("signal")) {
					// Create base object
					var variables = evaluator.Variables;
					// CreateSignal picks the fragment by this variable. One "AddObject" write is
					// followed by one "AddFile" write per file.
					evaluator.Variables ["signal"] = "AddObject";
					CreateSignal (ruleSet, rule, evaluator, fields);

					// Create one signal per file
					foreach (var file in filelist) {
						// For each file, fragment expressions can use its file name, its full path
						// and its extension.
						evaluator.Variables ["signal"] = "AddFile";
						evaluator.Variables ["filename"] = Path.GetFileName (file);
						evaluator.Variables["filepath"] = Path.GetFullPath (file);
						evaluator.Variables ["extension"] = GetFileExtension (file);
						CreateSignal (ruleSet, rule, evaluator, fields);
					}
					
					// Restore variable
					evaluator.Variables = variables;
					success = true;
				}
				else if (rule.ObjectType.Equals ("folder")) {
					// A successful folder rule moves CurrentNode into the new folder.
					success = CreateFolder (ruleSet, rule, evaluator, fields);
				} 
				else if (rule.ObjectType.Equals ("file")) {
					success = CreateObject (ruleSet, rule, evaluator, fields, filelist);
				} 
				else {
					// An unknown type stops the remaining rules.
					throw new ICException (ErrorCode.INVALID_PARAMETER, "Invalid object type", string.Format ("Invalid object type '{0}'",
						rule.ObjectType));
				}
			}
			
			// Done
			return success;
		}

		#endregion

		#region Private Methods 

		/// <summary>
		/// The program is the evaluated Path combined with the evaluated Name, and Command holds
		/// its arguments. All three are evaluated before the empty check, so an evaluation error
		/// reaches the caller even when nothing would run. For example, Command -v "a b" "" gives
		/// three arguments, -v, a b and an empty one, which on Windows become "-v" "a b" "".
		/// </summary>
		static void ExecuteCommand (Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields) {
			string path = evaluator.Evaluate (rule.Path ?? "", fields);
			string name = evaluator.Evaluate (rule.Name ?? "", fields);
			string command = Path.Combine (path, name);
			string parameters = String.Join (" ", GetArguments (rule.Command ?? "", evaluator, fields).Select (QuoteArgument));
			if (String.IsNullOrEmpty (command)) {
				return;
			}

			if (rule.Synchronous) {
				ExecuteCommandSync (new[] { command, parameters });
			}
			else {
				ExecuteCommandAsync (new[] { command, parameters });
			}
		}

		/// <summary>
		/// Splits the parameters at spaces outside double quotes and outside expressions in braces,
		/// drops those quotes, and evaluates each part on its own into one argument. A part without
		/// quotes that evaluates to nothing gives no argument.
		/// </summary>
		static IEnumerable<string> GetArguments (string parameters, Evaluator evaluator, Dictionary<string, string> fields) {
			var argument = new StringBuilder ();
			bool kept = false, quoted = false;
			// The loop runs one step past the end so that the last argument is flushed.
			for (int i = 0; i <= parameters.Length; i++) {
				if (i == parameters.Length || !quoted && Char.IsWhiteSpace (parameters [i])) {
					string value = Parser.Evaluate (argument.ToString (), evaluator, fields);
					// A quoted part is kept even when it is empty, so "" passes an empty argument.
					if (value.Length > 0 || kept) {
						yield return value;
					}
					argument.Clear ();
					kept = false;
					continue;
				}
				char c = parameters [i];
				// A doubled brace is copied as it is and does not open an expression.
				if ((c == '{' || c == '}') && i + 1 < parameters.Length && parameters [i + 1] == c) {
					argument.Append (c, 2);
					i++;
				}
				else if (c == '{') {
					// An expression goes into the argument whole; one left open takes the rest.
					int end = Parser.FindEnd (parameters, i + 1);
					if (end < 0) {
						end = parameters.Length - 1;
					}
					argument.Append (parameters, i, end - i + 1);
					i = end;
				}
				else if (c == '"') {
					// Quotes are dropped and only toggle whether spaces split. Quotes inside a
					// brace expression are copied with it and do not toggle.
					quoted = !quoted;
					kept = true;
				}
				else {
					argument.Append (c);
				}
			}
		}

		/// <summary>
		/// Quotes an argument so that the program's command line gives it back unchanged: POSIX
		/// quoting under Mono, the Windows rules for backslashes and quotes elsewhere.
		/// </summary>
		static string QuoteArgument (string argument) {
			if (Environment.OSVersion.Platform == PlatformID.Unix) {
				return "'" + argument.Replace ("'", "'\\''") + "'";
			}
			// Backslashes before a quote are doubled and the quote is escaped. Trailing
			// backslashes are doubled so that they do not escape the closing quote. For example,
			// a\"b\ becomes "a\\\"b\\".
			argument = Regex.Replace (Regex.Replace (argument, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1");
			return "\"" + argument + "\"";
		}

		/// <summary>
		/// Takes an object so that it can also serve as the thread start. Reading all of the output
		/// blocks until the program closes its standard output.
		/// </summary>
		static void ExecuteCommandSync (object command) {
			// The program runs without a shell; its arguments come quoted one by one.
			var commandLine = (string[])command;
			var procStartInfo = new ProcessStartInfo (commandLine [0], commandLine [1]) {
				RedirectStandardOutput = true,
				UseShellExecute = false,
				CreateNoWindow = true
			};

			var proc = new Process {
				StartInfo = procStartInfo
			};
			proc.Start ();

			Logger.TraceVerbose (proc.StandardOutput.ReadToEnd ());
		}

		static void ExecuteCommandAsync (string[] command) {
			// A foreground thread, so the process does not end before the command's output has
			// been read.
			var thread = new Thread (ExecuteCommandSync) {
				IsBackground = false,
				Priority = ThreadPriority.AboveNormal
			};
			thread.Start (command);
		}

		/// <summary>
		/// Every path that does not throw returns true. An existing file under Reject and write
		/// errors surface as exceptions.
		/// </summary>
		bool CreateSignal (Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields) {
			string signal = (string)evaluator.Variables ["signal"];

			// Debug
			Config.Debug (String.Format ("Wrapper.CreateSignal(): {0}", signal));

			// Check for fragment
			if (!rule.Fragments.ContainsKey (signal)) {
				return true;
			}

			// Evaluation fragment
			string fragment = rule.Fragments[signal];
			if (String.IsNullOrEmpty (fragment)) {
				return true;
			}

			// Evaluate
			fragment = Parser.Evaluate (fragment, evaluator, fields);
			if (String.IsNullOrEmpty (fragment)) {
				return true;
			}

			// Evaluate name
			var name = rule.Name.Length > 0 ? rule.Name : "name";
			name = evaluator.Evaluate (name, fields);

			// Evaluate path
			string path = ruleSet.Context.CurrentNode;
			// If the rule's path fails to evaluate, the error is logged and the current folder is
			// used.
			if (!String.IsNullOrEmpty (rule.Path)) {
				try {
					path = evaluator.Evaluate (rule.Path, fields);
				}
				catch (Exception e) {
					Logger.TraceException (e);
				}
			}
			
			// Local?
			if (!Directory.Exists (path)) {
					Directory.CreateDirectory (path);
			}

			// Check existence
			string file = Path.Combine (path, name);
			var append = false;
			if (File.Exists (file)) {
				// Reject
				if (rule.Overwrite == ConfigBase.OverWrite.Reject) {
					throw new ICException (ErrorCode.OBJECT_EXISTS, "File already exists",
						               string.Format ("File already exists: {0} -> Cannot be created", name));
				}
				// Ignore
				if (rule.Overwrite == ConfigBase.OverWrite.Ignore) {
					Config.Debug (String.Format ("File already exists: {0} -> Creation ignored", name));
					return true;
				}
				// Rename
				if (rule.Overwrite == ConfigBase.OverWrite.Rename) {
					// Rename at first call within same rule
					if (signal.Equals (rule.On, StringComparison.InvariantCultureIgnoreCase)) {
						Config.Debug (String.Format ("File already exists: {0} -> Rename", name));
						Renamer renamer = Renamer.Init (name);
						do {
							_rename = renamer.Next ();
							file = Path.Combine (path, _rename);
						} while (File.Exists (file));
					}
					else {
						append = true;
						file = Path.Combine (path, _rename ?? name);
					}
				}
				// Update
				if (rule.Overwrite == ConfigBase.OverWrite.Update) {
					Config.Debug (String.Format ("File already exists: {0} -> Update", name));
					append = true;
				}
				// Replace
				if (rule.Overwrite == ConfigBase.OverWrite.Replace) {
					Config.Debug (String.Format ("File already exists: {0} -> Replace", name));
					// Replace rewrites the file on the On signal and appends on every other
					// signal. Any mode not handled here leaves append false, so the file is
					// rewritten.
					append = !signal.Equals (rule.On, StringComparison.InvariantCultureIgnoreCase);
				}
			}

			Config.Debug (String.Format ("Wrapper.CreateSignal(): writing {0} to {1}", fragment, file));
			// A share connection to the path root is opened only when both a username and a
			// password are set.
			if (String.IsNullOrEmpty (_username) || String.IsNullOrEmpty (_password)) {
				using (StreamWriter writer = new StreamWriter (file, append)) {
					writer.Write (fragment);
				}
			}
			else {
				using (new NetworkConnection (Path.GetPathRoot (file), _username, _password)) {
					using (StreamWriter writer = new StreamWriter (file, append)) {
						writer.Write (fragment);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Moves CurrentNode into the resulting folder, including an existing one under Ignore.
		/// Under Update or Replace, an existing folder is kept, because CreateDirectory does
		/// nothing when the folder is already there. The local and network branches differ only in
		/// the share connection around them.
		/// </summary>
		bool CreateFolder (Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields) {
			// Evaluate name
			var name = rule.Name.Length > 0 ? rule.Name : "name";
			name = evaluator.Evaluate (name, fields);

			// Evaluate path
			string path = ruleSet.Context.CurrentNode;
			if (!String.IsNullOrEmpty (rule.Path)) {
				path = evaluator.Evaluate (rule.Path, fields);
			}
			
			// Evaluate result
			string folder = Path.Combine (path, name);

			// Local?
			if (String.IsNullOrEmpty (_username) || String.IsNullOrEmpty (_password)) {
				// Check existence
				if (Directory.Exists (folder)) {
					// Reject
					if (rule.Overwrite == ConfigBase.OverWrite.Reject) {
						throw new ICException (ErrorCode.OBJECT_EXISTS, "Folder already exists",
							               string.Format ("Folder already exists: {0} -> Cannot be created", folder));
					}
					// Ignore
					if (rule.Overwrite == ConfigBase.OverWrite.Ignore) {
						Config.Debug (String.Format ("Folder already exists: {0} -> Creation ignored", folder));
						ruleSet.Context.CurrentNode = folder;
						return true;
					}
					// Rename
					if (rule.Overwrite == ConfigBase.OverWrite.Rename) {
						Config.Debug (string.Format ("Folder already exists: {0} -> Rename", folder));
						// Renamer proposes names until one is free, and the chosen name is kept in
						// _rename.
						Renamer renamer = Renamer.Init (name);
						do {
							_rename = renamer.Next ();
							folder = Path.Combine (path, _rename);
						} while (Directory.Exists (folder));
					}
				}

				// Create folder
				Config.Debug (String.Format ("Wrapper.CreateFolder(): path == {0}", folder));
				Directory.CreateDirectory (folder);
			}
			else {
				using (new NetworkConnection (Path.GetPathRoot (folder), _username, _password)) {
					// Check existence
					if (Directory.Exists (folder)) {
						// Reject
						if (rule.Overwrite == ConfigBase.OverWrite.Reject) {
							throw new ICException (ErrorCode.OBJECT_EXISTS, "Folder already exists",
								                   string.Format ("Folder already exists: {0} -> Cannot be created", folder));
						}
						// Ignore
						if (rule.Overwrite == ConfigBase.OverWrite.Ignore) {
							Config.Debug (String.Format ("Folder already exists: {0} -> Creation ignored", folder));
							ruleSet.Context.CurrentNode = folder;
							return true;
						}
						// Rename
						if (rule.Overwrite == ConfigBase.OverWrite.Rename) {
							Config.Debug (string.Format ("Folder already exists: {0} -> Rename", folder));
							Renamer renamer = Renamer.Init (name);
							do {
								_rename = renamer.Next ();
								folder = Path.Combine (path, _rename);
							} while (Directory.Exists (folder));
						}
					}

					// Create folder
					Config.Debug (String.Format ("Wrapper.CreateFolder(): path == {0}", folder));
					Directory.CreateDirectory (folder);
				}
			}

			// Update current node
			ruleSet.Context.CurrentNode = folder;
			
			// Done
			return true;
		}

		/// <summary>
		/// Copies each file into the folder given by its own evaluated path and name. The per-file
		/// variables stay set on the evaluator after the loop ends. Every path that does not throw
		/// returns true.
		/// </summary>
		bool CreateObject (Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string>files) {
			foreach (var file in files) {
				// Evaluate name
				var name = rule.Name.Length > 0 ? rule.Name : "name";
				evaluator.Variables ["filename"] = Path.GetFileName (file);
				evaluator.Variables ["filepath"] = Path.GetFullPath (file);
				evaluator.Variables ["extension"] = GetFileExtension (file);
				name = evaluator.Evaluate (name, fields);

				// Evaluate path
				string path = ruleSet.Context.CurrentNode;
				if (!String.IsNullOrEmpty (rule.Path)) {
					path = evaluator.Evaluate (rule.Path, fields);
				}
				
				// Local?
				if (!Directory.Exists (path)) {
					Directory.CreateDirectory (path);
				}

				// Evaluate result
				string filename = Path.Combine (path, name);

				// Check existence
				if (File.Exists (filename)) {
					// Reject
					if (rule.Overwrite == ConfigBase.OverWrite.Reject) {
						throw new ICException (ErrorCode.OBJECT_EXISTS, "File already exists",
										       string.Format ("File already exists: {0} -> Cannot be created", name));
					}
					// Ignore
					if (rule.Overwrite == ConfigBase.OverWrite.Ignore) {
						Config.Debug (String.Format ("File already exists: {0} -> Creation ignored", name));
						// Ignore skips only this file; the remaining files are still copied.
						continue;
					}
					// Rename
					if (rule.Overwrite == ConfigBase.OverWrite.Rename) {
						Config.Debug (string.Format ("File already exists: {0} -> Rename", name));
						Renamer renamer = Renamer.Init (name);
						do {
							_rename = renamer.Next ();
							filename = Path.Combine (path, _rename);
						} while (File.Exists (filename));
					}
				}	

				// Copy file
				Config.Debug (String.Format ("Wrapper.CreateObject(): path == {0}", filename));
				if (String.IsNullOrEmpty (_username) || String.IsNullOrEmpty (_password)) {
					// Only Replace and Update let File.Copy overwrite. With any other mode, an
					// existing target makes File.Copy throw.
					File.Copy (file, filename, rule.Overwrite == ConfigBase.OverWrite.Replace || rule.Overwrite == ConfigBase.OverWrite.Update);
				}
				else {
					using (new NetworkConnection (Path.GetPathRoot (filename), _username, _password)) {
						File.Copy (file, filename, rule.Overwrite == ConfigBase.OverWrite.Replace || rule.Overwrite == ConfigBase.OverWrite.Update);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns null when the config file is missing, cannot be read, or has no config element
		/// with a target. If there are several config elements, the target of the last one wins,
		/// even if it is missing. Each path's output is loaded and initialized only once, then
		/// reused from the cache.
		/// </summary>
		Output GetOutput (string path) {
			// Check
			if (!File.Exists (path)) {
				return null;
			}
					
			// Local buffer
			if (_outputs == null) {
				_outputs = new Dictionary<string, Output> ();
			}
			if (_outputs.ContainsKey (path)) {
				return _outputs [path];
			}

			// Read on disk
			string dll = null;
			try {
				XmlReaderSettings settings = new XmlReaderSettings {
					ConformanceLevel = ConformanceLevel.Fragment,
					IgnoreWhitespace = true,
					IgnoreComments = true
				};
				XmlReader reader = XmlReader.Create (path, settings);
				while (reader.Read ()) {
					if (reader.NodeType != XmlNodeType.Element) {
						continue;
					}
					if (String.Compare (reader.Name, "config", StringComparison.OrdinalIgnoreCase) != 0) {
						continue;
					}
					dll = reader.GetAttribute ("target");
				}
				reader.Close ();
			}
			catch (Exception e) {
				Logger.TraceException (e);
			}
			if (dll == null) {
				return null;
			}

			// Build output
			var output = new Output ();
			if (!String.IsNullOrEmpty (Config.BaseDirectory)) {
				output.SetParameter ("baseDirectory", Config.BaseDirectory);
			}
			output.Load (dll);
			output.Initialize (path, "", "");
		
			// Save to cache
			_outputs.Add (path, output);

			// Done
			return output;
		}

		/// <summary>
		/// Returns false when no output can be built for the evaluated path. The fields are copied
		/// to the output one by one. The object type and name come from the evaluator's "type" and
		/// "name" variables.
		/// </summary>
		bool CallConnector (bool signal, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files) {
			// Evaluate path
			string path = evaluator.Evaluate (rule.Path ?? "", fields);
			// ReSharper disable once InvertIf
			Output output = GetOutput (path);
			if (output != null) {
				// Copy fields
				foreach (string key in fields.Keys) {
					output.SetField (key, fields [key]);
				}

				string type = (string)evaluator.Variables ["type"];
				string name = (string)evaluator.Variables ["name"];
		
				if (!signal ? output.AddObject (type, name, files) : output.AddSignal (type, name)) {
					return true;
				}

				// Keep the chained connector's error as this one's
				var error = output.GetLastError ();
				Config.Err (error.Code, error.Text, error.Message);
			}

			return false;
		}

		#endregion
	}
}
