using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace DrareNo.Base
{
    /// <summary>
    /// A connector's configuration: &lt;config target&gt; holding &lt;connection&gt; elements,
    /// each with &lt;ruleset&gt; elements of &lt;rule&gt; elements whose &lt;field label&gt;
    /// children hold expressions. A ruleset may also follow its connection as a sibling, which
    /// is how the host writes it. Each connector names the connection and rule attributes it
    /// reads; the base reads "name" of connections and rulesets and "type" of rulesets.
    /// </summary>
    public abstract class ConfigBase : Config
    {
        /// <summary>
        /// What to do when the object to create already exists; the number is the code of the
        /// "overwrite" attribute and of the lists GetParameter("overwrite.&lt;type&gt;") returns.
        /// </summary>
        public enum OverWrite
        {
            Reject = 0,
            No = Reject,
            Ignore = 1,
            Skip = Ignore,
            Rename = 2,
            Version = 3,
            NewVersion = Version,
            New = Version,
            Replace = 4,
            Overwrite = Replace,
            Sync = 5,
            Update = 6,
        }

        public string Name { get; }
        public string Title { get; }
        public List<string> ConnectionAttributes { get; }
        public List<string> RuleAttributes { get; }
        public List<ConnectionBase> Connections { get; } = new List<ConnectionBase>();

        /// <summary>
        /// Target named by the loaded configuration ("DrareNo.ODBC.dll").
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// The configuration XML as loaded.
        /// </summary>
        public string ConfigurationXml { get; private set; }

        /// <summary>
        /// File the configuration was loaded from; the setup dialog saves back into it.
        /// </summary>
        public string ConfigurationPath { get; private set; }

        /// <summary>
        /// File where each created object is recorded as "&lt;ruleset&gt;#&lt;rule&gt;#&lt;path&gt;".
        /// A resent batch skips what is recorded there; the host reads created URLs from it.
        /// </summary>
        public string TracePath { get; set; }

        public ErrorMessage LastError { get; set; } = new ErrorMessage();

        private readonly StringBuilder _log = new StringBuilder();

        protected ConfigBase(string name, string title, List<string> connectionAttributes, List<string> ruleAttributes)
        {
            Name = name;
            Title = title;
            ConnectionAttributes = connectionAttributes ?? new List<string>();
            RuleAttributes = ruleAttributes ?? new List<string>();
        }

        protected abstract ConnectionBase CreateConnection(ConfigBase config);

        #region Licence

        /// <summary>
        /// Connectors sold with a key override this; the others need none.
        /// </summary>
        public virtual bool CheckSoftwareKey(string key)
        {
            return true;
        }

        /// <summary>
        /// A number derived from the machine name, the same on every run on that machine.
        /// </summary>
        protected int GetHardwareKey()
        {
            uint hash = 2166136261;
            foreach (var c in Environment.MachineName.ToUpperInvariant())
            {
                hash ^= c;
                hash *= 16777619;
            }
            return (int)hash;
        }

        protected static uint Lrotl(uint value, int shift)
        {
            shift &= 31;
            return (value << shift) | (value >> (32 - shift));
        }

        protected static uint Lrotr(uint value, int shift)
        {
            shift &= 31;
            return (value >> shift) | (value << (32 - shift));
        }

        #endregion

        #region Log

        public void Debug(string message, Exception exception = null)
        {
            Log("DEBUG", message, exception);
        }

        public void Warn(ErrorCode code, string title, string message, Exception exception = null)
        {
            LastError = new ErrorMessage(code, ErrorLevel.Warning, title, message);
            Log("WARN", $"{title}: {message}", exception);
        }

        public void Err(ErrorCode code, string title, string message, Exception exception = null)
        {
            LastError = new ErrorMessage(code, ErrorLevel.Error, title, message);
            Log("ERROR", $"{title}: {message}", exception);
        }

        /// <summary>
        /// Short forms some connectors use: the text is both title and message.
        /// </summary>
        public void Warn(string message) => Warn(ErrorCode.Error, message, message);

        public void Warn(ErrorCode code, string message) => Warn(code, message, message);

        public void Warn(ErrorCode code, string message, Exception exception) => Warn(code, message, exception?.Message ?? message, exception);

        public void Err(ErrorCode code, string message, Exception exception) => Err(code, message, exception?.Message ?? message, exception);

        private void Log(string level, string message, Exception exception)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}";
            if (exception != null)
                line += Environment.NewLine + exception;
            lock (_log)
                _log.AppendLine(line);
            Logger.TraceVerbose($"{Name}: {line}");
        }

        /// <summary>
        /// The messages logged by this configuration so far, in a window when a user is present,
        /// on the trace otherwise.
        /// </summary>
        public void DisplayLog()
        {
            string text;
            lock (_log)
                text = _log.ToString();
            if (IsInteractive && Environment.UserInteractive)
                System.Windows.Forms.MessageBox.Show(text, Title);
            else
                Logger.TraceInformation(text);
        }

        #endregion

        #region Trace

        public bool FindTrace(int ruleSetId, int ruleId, string path = null)
        {
            if (string.IsNullOrEmpty(TracePath) || !File.Exists(TracePath))
                return false;
            var line = FormatTrace(ruleSetId, ruleId, path);
            return File.ReadAllLines(TracePath).Any(l => l == line);
        }

        public void SaveTrace(int ruleSetId, int ruleId, string path = null)
        {
            if (string.IsNullOrEmpty(TracePath))
                return;
            File.AppendAllText(TracePath, FormatTrace(ruleSetId, ruleId, path) + Environment.NewLine);
        }

        private static string FormatTrace(int ruleSetId, int ruleId, string path)
        {
            return $"{ruleSetId}#{ruleId}#{path}";
        }

        #endregion

        #region XML

        public void LoadFile(string path)
        {
            ConfigurationPath = path;
            Load(File.ReadAllText(path));
        }

        /// <summary>
        /// Replaces the connections by those of the XML. Attributes the connector does not list
        /// are ignored; rule and ruleset ids count from 1 in document order.
        /// </summary>
        public void Load(string xml)
        {
            ConfigurationXml = xml;
            Connections.Clear();

            var document = new XmlDocument();
            document.LoadXml(xml);
            var root = document.DocumentElement;
            if (root == null || !root.Name.Equals("config", StringComparison.OrdinalIgnoreCase))
                throw new ICException(ErrorCode.InvalidConfiguration, "Invalid configuration", "Missing <config> element");
            Target = root.GetAttribute("target");

            ConnectionBase connection = null;
            var ruleSetId = 0;
            foreach (XmlNode node in root.ChildNodes)
            {
                if (!(node is XmlElement element))
                    continue;
                if (element.Name.Equals("connection", StringComparison.OrdinalIgnoreCase))
                {
                    connection = CreateConnection(this);
                    connection.Name = element.GetAttribute("name");
                    foreach (var label in ConnectionAttributes)
                    {
                        var attribute = FindAttribute(element, label);
                        if (attribute != null)
                            connection.SetAttribute(label, attribute.Value);
                    }
                    Connections.Add(connection);
                    foreach (XmlNode child in element.ChildNodes)
                        if (child is XmlElement ruleSet && ruleSet.Name.Equals("ruleset", StringComparison.OrdinalIgnoreCase))
                            connection.RuleSets.Add(LoadRuleSet(connection, ruleSet, ++ruleSetId));
                }
                else if (element.Name.Equals("ruleset", StringComparison.OrdinalIgnoreCase))
                {
                    if (connection == null)
                        throw new ICException(ErrorCode.InvalidConfiguration, "Invalid configuration", "<ruleset> before any <connection>");
                    connection.RuleSets.Add(LoadRuleSet(connection, element, ++ruleSetId));
                }
            }
        }

        private RuleSetBase LoadRuleSet(ConnectionBase connection, XmlElement element, int id)
        {
            var ruleSet = connection.CreateRuleSet();
            ruleSet.Id = id;
            ruleSet.Name = element.GetAttribute("name");
            ruleSet.Type = element.GetAttribute("type");
            var ruleId = 0;
            foreach (XmlNode node in element.ChildNodes)
            {
                if (!(node is XmlElement ruleElement) || !ruleElement.Name.Equals("rule", StringComparison.OrdinalIgnoreCase))
                    continue;
                var rule = ruleSet.CreateRule();
                rule.Id = ++ruleId;
                foreach (var label in RuleAttributes)
                {
                    var attribute = FindAttribute(ruleElement, label);
                    if (attribute != null)
                        rule.SetAttribute(label, attribute.Value);
                }
                foreach (XmlNode child in ruleElement.ChildNodes)
                    if (child is XmlElement field && field.Name.Equals("field", StringComparison.OrdinalIgnoreCase))
                        rule.Fields.Add(new Field(field.GetAttribute("label"), field.InnerText));
                ruleSet.Rules.Add(rule);
            }
            return ruleSet;
        }

        private static XmlAttribute FindAttribute(XmlElement element, string label)
        {
            foreach (XmlAttribute attribute in element.Attributes)
                if (attribute.Name.Equals(label, StringComparison.OrdinalIgnoreCase))
                    return attribute;
            return null;
        }

        /// <summary>
        /// Writes the connections back, each attribute as the connector gives it (passwords
        /// encrypted), rulesets nested in their connection.
        /// </summary>
        public string Save()
        {
            var text = new StringWriter();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                xml.WriteStartElement("config");
                xml.WriteAttributeString("target", Target ?? "");
                foreach (var connection in Connections)
                {
                    xml.WriteStartElement("connection");
                    xml.WriteAttributeString("name", connection.Name ?? "");
                    foreach (var label in ConnectionAttributes)
                    {
                        var value = connection.GetAttribute(label);
                        if (value != null)
                            xml.WriteAttributeString(label, value);
                    }
                    foreach (var ruleSet in connection.RuleSets)
                    {
                        xml.WriteStartElement("ruleset");
                        xml.WriteAttributeString("name", ruleSet.Name ?? "");
                        if (!string.IsNullOrEmpty(ruleSet.Type))
                            xml.WriteAttributeString("type", ruleSet.Type);
                        foreach (var rule in ruleSet.Rules)
                        {
                            xml.WriteStartElement("rule");
                            foreach (var label in RuleAttributes)
                            {
                                var value = rule.GetAttribute(label);
                                if (value != null)
                                    xml.WriteAttributeString(label, value);
                            }
                            foreach (var field in rule.Fields)
                            {
                                xml.WriteStartElement("field");
                                xml.WriteAttributeString("label", field.Label);
                                xml.WriteCData(field.Value ?? "");
                                xml.WriteEndElement();
                            }
                            xml.WriteEndElement();
                        }
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
            return text.ToString();
        }

        #endregion
    }
}
