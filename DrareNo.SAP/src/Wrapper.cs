/*
 * Adapts SAP uploads to the Base.Wrapper model. SetParameter collects the server, the credentials
 * and the emulation flag, and it clears Connected and Logged when a credential changes. Connect
 * creates the backend on first use (EmulationSap or PsiSap) and connects it. AddObject rewrites
 * the incoming fields into the upload key format and sends one upload per rule, so Connect must
 * run before it because _sap is assigned only there. GetParameter returns descriptor or
 * configuration XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DrareNo.Base;
using FileError = DrareNo.ErrorCode;
using System.IO;

namespace DrareNo.SAP
{
	internal class Wrapper : Base.Wrapper
	{
		private string _server;
		private ISap _sap;
		/// <summary>
		/// Set to true whenever an "emulation" label arrives, whatever its value, and never set
		/// back to false in this class.
		/// </summary>
		private bool _emulation;
		private string _username = "";
		private string _password = "";

		public Wrapper(ConfigBase config)
			: base(config)
		{ }

		public override string GetParameter(string label)
		{
			Logger.TraceVerbose(String.Format("SAP.Wrapper.GetParameter:: \"{0}\"", label));
			string configXml = "";

			// A null or empty label yields an empty string.
			if (String.IsNullOrEmpty(label))
			{
				return configXml;
			}
			label = label.ToLower();
			if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
			{
				configXml += "<descriptor>";
				configXml += "<step name=\"connection\">";
				configXml += "<parameter name=\"server\" type=\"server\"/>";
				configXml += "<parameter name=\"username\" type=\"username\"/>";
				configXml += "<parameter name=\"password\" type=\"password\"/>";
				configXml += "</step>";
				configXml += "<step name=\"objectType\" optional=\"true\"/>";
				configXml += "</descriptor>";

			}
			// The password goes out encrypted, in the same form Config.Connection.GetAttribute
			// produces.
			if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
			{
				var password = Crypto.Encrypt(_password);

				configXml += "<config target=\"DrareNo.SAP.dll\">";
				configXml += "<connection name=\"(Default)\"";
				configXml += String.Format(" server=\"{0}\"", _server);
				configXml += String.Format(" username=\"{0}\"", _username);
				configXml += String.Format(" password=\"{0}\">", password);
				configXml += "<ruleset name=\"(Default)\">";
				configXml += "<rule";
				// The name attribute is left out when ObjectName is "name" in any case.
				if (!ObjectName.Equals("name", StringComparison.InvariantCultureIgnoreCase))
				{
					configXml += String.Format(" name=\"{0}\"", ObjectName);
				}
				if (!String.IsNullOrEmpty(ObjectType))
				{
					configXml += String.Format(" type=\"{0}\"", ObjectType);
				}
				configXml += ">";
				configXml += WriteFields();
				configXml += "</rule>";
				configXml += "</ruleset>";
				configXml += "</connection>";
				configXml += "</config>";
			}
			return configXml;
		}

		/// <summary>
		/// Dropping the backend makes the next Connect create a new one and read _emulation again.
		/// </summary>
		protected override void Reset()
		{
			_sap = null;
		}

		public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
		{
			Logger.TraceVerbose("SAP.Wrapper.AddObject::");
			Config.Debug(String.Format("Config XML: '{0}'", Config.ConfigurationXml));

			var fieldsString = new StringBuilder();
			fieldsString.Append("Fields contains");
			foreach (string key in fields.Keys)
			{
				fieldsString.Append(String.Format("\nKey: '{0}' -> Value: '{1}'", key, fields[key]));
			}
			Config.Debug(fieldsString.ToString());
			// Materialised once because the file list is enumerated again for every rule.
			var fileList = files as IList<string> ?? files.ToList();
			var filesString = new StringBuilder();
			filesString.Append("Files contains ");
			foreach (string file in fileList)
			{
				filesString.Append(String.Format("\nFile: '{0}'", file));
			}
			Config.Debug(filesString.ToString());

			var ruleSet = ruleSetBase as SAP.Config.RuleSet;
			if (ruleSet == null)
			{
				throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Provided ruleset is incompatible");
			}
			// Each rule sends one upload containing all fields and all files. A failed upload
			// stops the remaining rules and returns false, while earlier rules stay uploaded.
			foreach (RuleBase ruleBase in ruleSet.Rules)
			{
				var rule = (SAP.Config.Rule)ruleBase;
				var fieldsToAdd = new Dictionary<string, string>();
				var filesToAdd = new Dictionary<string, string>();

				Config.Debug("Add fields...");
				foreach (string key in fields.Keys)
				{
					// Keys have the form docType.header. For example, "Invoice.Number", with a
					// type named Invoice, becomes "Invoice.Header.0.Number". A pos below 1 covers
					// keys with no dot (-1) and keys with a leading dot (0).
					var pos = key.IndexOf(".", StringComparison.Ordinal);
					if (pos < 1)
					{
						continue; // Skip
					}
					string docType = key.Substring(0, pos);
					if (Config.Types.FirstOrDefault(t => t.Name == docType) == null)
					{
						continue; // Skip
					}
					string header = key.Substring(pos + 1);
					// Headers that contain '#' are skipped here, and line items are taken from
					// Parser.GetLineItems below.
					if (header.Contains("#"))
					{
						continue; // Skip
					}
					string value = fields[key];
					fieldsToAdd.Add(String.Format("{0}.Header.0.{1}", docType, header), value);
				}
				var lineItems = Parser.GetLineItems(fields);
				foreach (int counter in lineItems.Keys)
				{
					foreach (string key in lineItems[counter].Keys)
					{
						var pos = key.IndexOf(".", StringComparison.Ordinal);
						if (pos < 1)
						{
							continue; // Skip
						}
						string docType = key.Substring(0, pos);
						if (Config.Types.FirstOrDefault(t => t.Name == docType) == null)
						{
							continue; // Skip
						}
						string lineItem = key.Substring(pos + 1);
						string value = lineItems[counter][key];
						// For example, counter 2 with key "Invoice.Qty" becomes
						// "Invoice.LineItem.2.Qty".
						fieldsToAdd.Add(String.Format("{0}.LineItem.{1}.{2}", docType, counter, lineItem), value);
					}
				}
				Config.Debug(String.Format("Number of fields to upload: {0}", fieldsToAdd.Count));
				Config.Debug("...Add fields");

				foreach (string file in fileList)
				{
					Config.Debug(String.Format("File: '{0}'...", file));
					// Variables
					evaluator.Variables["counter"] = String.Format("{0}", rule.Counter);
					evaluator.Variables["filename"] = Path.GetFileName(file);
					evaluator.Variables["filepath"] = Path.GetFullPath(file);
					evaluator.Variables["extension"] = GetFileExtension(file);

					var variables = new StringBuilder();
					foreach (string variable in evaluator.Variables.Keys)
					{
						variables.Append(String.Format("\nKey '{0}' -> '{1}'", variable, evaluator.Variables[variable]));
					}
					Config.Debug(variables.ToString());

					// Dictionary.Add throws if the same path appears twice in files.
					filesToAdd.Add(file, Path.GetFileName(file));
					Config.Debug(String.Format("...File '{0}'", file));
				}
				Config.Debug(String.Format("Number of files to upload: {0}", filesToAdd.Count));
				Config.Debug("...Add files");

				Config.Debug("Upload to SAP...");
				// This needs Connect to have assigned _sap first.
				if (!_sap.Upload(Config, filesToAdd, fieldsToAdd))
				{
					Config.Debug("...Upload to SAP failed");
					return false;
				}
				Config.Debug("...Upload to SAP successful");
				// Counter advances only after a successful upload, so a failed rule keeps its
				// number.
				rule.Counter++;
			}
			return true;
		}

		public override bool SetParameter(string label, string value)
		{
			Logger.TraceVerbose(String.Format("SAP.Wrapper.SetParameter:: \"{0}\"", label));
			// Labels the base handles never reach the SAP-specific branches below.
			if (base.SetParameter(label, value))
			{
				return true;
			}
			if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
			{
				// The comparison ignores case, so changing only letter case keeps the connection,
				// while a null value always resets it.
				if ((value == null) || (!value.Equals(_server, StringComparison.InvariantCultureIgnoreCase)))
				{
					Connected = Logged = false;
				}
				_server = value;
				return true;
			}
			if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
			{
				if ((value == null) || (!value.Equals(_username, StringComparison.InvariantCultureIgnoreCase)))
				{
					Connected = Logged = false;
				}
				_username = value;
				return true;
			}
			if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
			{
				if ((value == null) || (!value.Equals(_password, StringComparison.InvariantCultureIgnoreCase)))
				{
					Connected = Logged = false;
				}
				_password = value;
				return true;
			}
			if (label.Equals("emulation", StringComparison.InvariantCultureIgnoreCase))
			{
				_emulation = true;
				return true;
			}
			return false;
		}

		public override bool Connect()
		{
			Logger.TraceVerbose("SAP.Wrapper.Connect::");
			// An existing backend is reused, and only the first Connect (or the first after Reset)
			// chooses between emulation and the real backend.
			Disconnect();
			if (_sap == null)
			{
				if (_emulation)
				{
					_sap = new EmulationSap();
				}
				else
				{
					_sap = new PsiSap();
				}
			}
			// A failed connect throws instead of returning false.
			if (!_sap.Connect(Config, _server, _username, _password))
			{
				throw new ICException(FileError.INVALID_DATA, "Invalid connection",
									  String.Format("Unable to connect to " + "{0}", _server));
			}
			Config.Debug("Connected to SAP");
			return Connected = Logged = true;
		}

		public override List<ObjectType> GetObjectTypes(string id)
		{
			Logger.TraceVerbose(String.Format("SAP.Wrapper.GetObjectTypes:: \"{0}\"", id));
			// When Prepare fails, an empty list is returned instead of the single Document type.
			if (!Prepare())
			{
				return new List<ObjectType>();
			}
			return new List<ObjectType> { new ObjectType { Id = "Document", Name = "Document" } };
		}

		#region Nested classes

		#region Context

		public class Context
		{
		}

		#endregion Context
		#endregion Nested classes

	}
}
