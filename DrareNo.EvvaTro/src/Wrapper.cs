using DrareNo.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DrareNo.EvvaTro
{
    class Wrapper : DrareNo.Base.Wrapper
    {
        /// <summary>
        /// These counters number the batches, documents and pages. Each one is reset to zero when
        /// its parent level starts, so numbering restarts in every batch and every document.
        /// </summary>
        private long _btcCount;
        private long _docCount;
        private long _pagCount;

        /// <summary>
        /// The root directory is set through SetParameter, and it must exist for Connect to
        /// succeed.
        /// </summary>
        private string _server = "";
        /// <summary>
        /// The batch name is read from the fields. It names the batch folder under data and the
        /// marker file under signal.
        /// </summary>
        private string _btcName = "";
        /// <summary>
        /// These are the field-name prefixes WriteParameters uses to pick out the batch's fields or
        /// the document's fields.
        /// </summary>
        private string _btcType = "";
        private string _docType = "";

        public Wrapper(ConfigBase config) : base(config) { }

        public class Context
        {
            public Context() { }
        }

        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose(String.Format("EvvaTro.Wrapper.SetParameter:: \"{0}\"", label));

            // Labels the base class handles take precedence. "server" is checked here only when
            // the base class declines.
            if (base.SetParameter(label, value))
            {
                return true;
            }

            if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value != null)
                {
                    // Switching to a different path (compared without case) clears the connected
                    // and logged flags, even if the new path is rejected just below.
                    if (!value.Equals(_server, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Connected = Logged = false;
                    }
                }
                // Null, empty and nonexistent directories are refused, and the previous server
                // value is kept.
                if (String.IsNullOrEmpty(value) || !Directory.Exists(value))
                {
                    return false;
                }

                _server = value;
                return true;
            }

            return false;
        }

        public override string GetParameter(string label)
        {
            Logger.TraceVerbose(String.Format("EvvaTro.Wrapper.GetParameter:: \"{0}\"", label));

            var result = "";
            // An empty label returns an empty string. Unknown labels also return empty, because
            // neither branch below matches them.
            if (String.IsNullOrEmpty(label))
            {
                return result;
            }

            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                result += @"<descriptor>";
                result += @"<step name=""connection"">";
                result += @"<parameter name=""server"" type=""url""/>";
                result += @"</step>";
                result += @"</descriptor>";
            }

            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                result += @"<config target=""DrareNo.EvvaTro.dll"">";
                result += @"<connection name=""(Default)""";
                // The default configuration embeds the current server value as the connection's
                // server attribute.
                result += String.Format(@" server=""{0}"">", _server);
                result += @"<ruleset name=""(Default)"">";
                result += @"<rule/>";
                result += @"</ruleset>";
                result += @"</connection>";
                result += @"</config>";
            }

            return result;
        }

        public override bool Connect()
        {
            Logger.TraceVerbose("EvvaTro.Wrapper.Connect::");

            // Any existing connection is dropped before the server is checked again.
            Disconnect();

            if (!Directory.Exists(_server))
            {
                throw new ICException(ErrorCode.INVALID_OBJECT, "Unavailable server", String.Format("Unavailable server: {0} doesn't exist", _server));
            }

            // The only check is that the directory exists. No further login takes place.
            Connected = Logged = true;

            return true;
        }

        /// <summary>
        /// Example: with server C:\out, batch name B1, batch count 3 and document count 12,
        /// batch=true gives C:\out\data\B1 and batch=false gives
        /// C:\out\data\B1\U00000003\D00000012.
        /// </summary>
        private string GetPath(bool batch)
        {
            var path = Path.Combine(_server, "data");
            path = CombineInside(path, _btcName);

            if (batch)
            {
                return path;
            }

            path = Path.Combine(path, String.Format(@"U{0:D8}", _btcCount));
            path = Path.Combine(path, String.Format(@"D{0:D8}", _docCount));
            return path;
        }

        /// <summary>
        /// Throws when name resolves outside folder. Both paths are normalized to full paths ending
        /// in exactly one separator, so a sibling such as "data2" cannot pass a prefix check
        /// against "data". Example: folder C:\out\data with name ..\x resolves to C:\out\x\, which
        /// does not start with C:\out\data\, so it throws. A rooted name also fails. An empty name
        /// resolves to the folder itself and passes.
        /// </summary>
        private static string CombineInside(string folder, string name)
        {
            var path = Path.Combine(folder, name);
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new ICException(ErrorCode.INVALID_OBJECT, "Invalid batch name", String.Format("Invalid batch name: {0}", name));
            }
            return path;
        }

        private void CreateFolder(bool batch)
        {
            var path = GetPath(batch);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        private void WriteParameters(Dictionary<string, string> fields, bool batch)
        {
            // The StreamWriter replaces any para.dat already in the target folder.
            var path = Path.Combine(GetPath(batch), "para.dat");
            var type = batch ? _btcType : _docType;

            using (var writer = new StreamWriter(path))
            {
                foreach (var key in fields.Keys)
                {
                    // Only keys starting with "<type>." are written, and that prefix is stripped.
                    // For example, with type "Invoice", "Invoice.Number" = "42" becomes
                    // <Number>42</Number>, while "Invoice.Type" is skipped. The prefix match is
                    // case-sensitive.
                    if (key.StartsWith(String.Format(@"{0}.", type)))
                    {
                        var label = key.Substring(type.Length + 1);
                        var value = fields[key];

                        if (!label.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                        {
                            writer.WriteLine(String.Format(@"<{0}>{1}</{2}>", label, value, label));
                        }
                    }
                }
            }
        }

        public override bool AddSignal<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields)
        {
            Logger.TraceVerbose("EvvaTro.Wrapper.AddSignal::");

            var evt = (string)evaluator.Variables["signal"];

            if (evt.Equals("StartBatch", StringComparison.InvariantCultureIgnoreCase))
            {
                // The counters change before the type is read. A StartBatch with an empty type
                // still advances the batch count and resets documents, then falls through and
                // returns false.
                _btcCount++;
                _docCount = 0;

                // The dictionary indexer throws if "Batch.Type" is absent.
                _btcType = fields["Batch.Type"];
                if (!String.IsNullOrEmpty(_btcType))
                {
                    // The name is read under the batch type's own prefix. For example, type "Box"
                    // reads "Box.Name".
                    _btcName = fields[_btcType + ".Name"];

                    CreateFolder(true);
                    return true;
                }
            }

            if (evt.Equals("EndBatch", StringComparison.InvariantCultureIgnoreCase))
            {
                // para.dat is written before the marker file is created.
                WriteParameters(fields, true);

                var path = Path.Combine(_server, "signal");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The marker <batch name>.scanned is created empty, replacing any earlier file.
                // CombineInside again rejects names that resolve outside the signal folder.
                path = CombineInside(path, String.Format(@"{0}.scanned", _btcName));
                using (File.Create(path))
                {
                    return true;
                }
            }

            if (evt.Equals("StartDocument", StringComparison.InvariantCultureIgnoreCase))
            {
                _docCount++;
                _pagCount = 0;

                // A missing "Document.Type" throws here. The new U.../D... folder is created with
                // the updated document count.
                _docType = fields["Document.Type"];

                CreateFolder(false);
                return true;
            }

            if (evt.Equals("EndDocument", StringComparison.InvariantCultureIgnoreCase))
            {
                WriteParameters(fields, false);
                return true;
            }

            if (evt.Equals("StartPage", StringComparison.InvariantCultureIgnoreCase))
            {
                // Pages only advance the counter, which is then used to name the image files added
                // for that page.
                _pagCount++;
                return true;
            }

            return false;
        }

        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            Logger.TraceVerbose("EvvaTro.Wrapper.AddObject::");

            // Only the first file is used. When there is no file, nothing is done and success is
            // reported.
            var sourceFile = files.FirstOrDefault();
            if (String.IsNullOrEmpty(sourceFile))
            {
                return true;
            }

            string destinationFile = null;

            var type = (string)evaluator.Variables["type"];

            // Each group of type aliases maps to one file name. For example, page 2 with type
            // "Front Color" gives P00000002FC.jpg. Types matching no group leave the name empty
            // and are skipped with success.
            if (type.Equals("FB", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("FX", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("FrontBitonal", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("Front Bitonal", StringComparison.InvariantCultureIgnoreCase))
            {
                destinationFile = String.Format(@"P{0:D8}FX.tif", _pagCount);
            }

            if (type.Equals("RB", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("RX", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("RearBitonal", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("Rear Bitonal", StringComparison.InvariantCultureIgnoreCase))
            {
                destinationFile = String.Format(@"P{0:D8}RX.tif", _pagCount);
            }

            if (type.Equals("FC", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("FG", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("FrontColor", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("FrontGrayScale", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("Front Color", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("Front GrayScale", StringComparison.InvariantCultureIgnoreCase))
            {
                destinationFile = String.Format(@"P{0:D8}FC.jpg", _pagCount);
            }

            if (type.Equals("RC", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("RG", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("RearColor", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("RearGrayScale", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("Rear Color", StringComparison.InvariantCultureIgnoreCase)
                || type.Equals("Rear GrayScale", StringComparison.InvariantCultureIgnoreCase))
            {
                destinationFile = String.Format(@"P{0:D8}RC.jpg", _pagCount);
            }

            if (String.IsNullOrEmpty(destinationFile))
            {
                return true;
            }

            // File.Copy without overwrite throws if the destination already exists, for example
            // when a page gets two front bitonal images.
            File.Copy(sourceFile, Path.Combine(GetPath(false), destinationFile));

            // Manage attached images
            var attachment = "AttachedImage".Equals((string)evaluator.Variables["name"]);
            // This name match is exact and case-sensitive, unlike the type checks above. The
            // page's .dat file is rewritten on each attached image, so it always holds a single
            // line.
            if (attachment)
            {
                var path = Path.Combine(GetPath(false), String.Format(@"P{0:D8}.dat", _pagCount));
                using (var writer = new StreamWriter(path))
                {
                    writer.WriteLine(String.Format(@"<Attachment>true</Attachment>"));
                }
            }

            return true;
        }
    }
}
