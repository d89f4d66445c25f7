/*
 * Implements ISap without contacting any server. Connect always succeeds. Upload renders the files
 * and fields it was given as an indented XML fragment, sends that to the config's debug output,
 * and always returns true.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using DrareNo.Base;
using System.Xml;
using FileError = DrareNo.ErrorCode;

namespace DrareNo.SAP
{
	internal class EmulationSap : ISap
	{
		public bool Connect(ConfigBase config, string server, string username, string password)
		{
			return true;
		}

		public bool Upload(ConfigBase config, Dictionary<string, string> files, Dictionary<string, string> fields)
		{
			var output = new StringBuilder();
			// There is no XML declaration and indentation uses tabs, so the fragment reads cleanly
			// inside debug logs.
			var settings2 = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, IndentChars = "\t" };
			var writer2 = XmlWriter.Create(output, settings2);
			writer2.WriteStartElement("output");

			writer2.WriteStartElement("files");
			foreach (var file in files)
			{
				writer2.WriteStartElement("file");
				// The key is the source path and the value is the bare file name, which is how
				// Wrapper.AddObject fills its file dictionary.
				writer2.WriteAttributeString("path", file.Key);
				writer2.WriteAttributeString("name", file.Value);
				writer2.WriteEndElement();
			}
			writer2.WriteEndElement();

			writer2.WriteStartElement("fields");
			foreach (var field in fields)
			{
				writer2.WriteStartElement("field");
				writer2.WriteAttributeString("name", field.Key);
				writer2.WriteAttributeString("value", field.Value);
				writer2.WriteEndElement();
			}
			writer2.WriteEndElement();

			writer2.WriteEndElement();
			writer2.Flush();
			writer2.Close();

			config.Debug(output.ToString());

			return true;
		}
	}
}
