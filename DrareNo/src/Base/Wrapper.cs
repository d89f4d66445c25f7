using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace DrareNo.Base
{
    /// <summary>
    /// The connector's access to its target: connection state, browsing, and the creation of
    /// objects for each signal and object the host sends. Each connector overrides what its
    /// target offers; the rest answers empty.
    /// </summary>
    public abstract class Wrapper
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        public ConfigBase Config { get; }

        protected bool Connected { get; set; }
        protected bool Logged { get; set; }

        /// <summary>
        /// Expression of the name of the objects the configuration being built creates.
        /// </summary>
        public string ObjectName { get; set; } = "name";
        public string ObjectType { get; set; } = "";
        public string ObjectClass { get; set; } = "";

        /// <summary>
        /// Path or id of the node the configuration being built writes into.
        /// </summary>
        public string Node { get; set; } = "";

        /// <summary>
        /// Overwrite code of the configuration being built.
        /// </summary>
        public string Overwrite { get; set; } = "";

        /// <summary>
        /// Whether GetNodes lists documents as well as folders.
        /// </summary>
        public bool ShowFiles { get; set; }

        protected Wrapper(ConfigBase config)
        {
            Config = config;
        }

        #region Parameters

        /// <summary>
        /// Takes the parameters common to all connectors and returns true for them; a connector
        /// calls it first and handles the rest.
        /// </summary>
        public virtual bool SetParameter(string label, string value)
        {
            if (string.IsNullOrEmpty(label))
                return false;
            switch (label.ToLowerInvariant())
            {
                case "showfiles":
                    ShowFiles = Tools.CreateLogical(value);
                    return true;
                case "objectname":
                    ObjectName = string.IsNullOrEmpty(value) ? "name" : value;
                    return true;
                case "objecttype":
                    ObjectType = value ?? "";
                    return true;
                case "objectclass":
                    ObjectClass = value ?? "";
                    return true;
                case "node":
                    Node = value ?? "";
                    return true;
                case "overwrite":
                    Overwrite = value ?? "";
                    return true;
                case "basedirectory":
                    Config.BaseDirectory = value;
                    return true;
                case "interactive":
                    Config.IsInteractive = Tools.CreateLogical(value);
                    return true;
            }
            // "field.<label>" sets the expression of a field of the configuration being built.
            if (label.StartsWith("field.", StringComparison.OrdinalIgnoreCase))
            {
                var name = label.Substring(6);
                if (value == null)
                    _fields.Remove(name);
                else
                    _fields[name] = value;
                return true;
            }
            return false;
        }

        public virtual string GetParameter(string label)
        {
            return "";
        }

        /// <summary>
        /// The fields set by "field.&lt;label&gt;" parameters as &lt;field&gt; elements of a rule.
        /// </summary>
        protected string WriteFields()
        {
            var result = "";
            foreach (var field in _fields)
                result += $"<field label=\"{SecurityElement.Escape(field.Key)}\"><![CDATA[{field.Value}]]></field>";
            return result;
        }

        #endregion

        #region Connection

        public virtual bool Connect()
        {
            return Connected = Logged = true;
        }

        /// <summary>
        /// Drops the connection state; the connector's Reset releases what it holds.
        /// </summary>
        public virtual void Disconnect()
        {
            Reset();
            Connected = Logged = false;
        }

        protected virtual void Reset()
        {
        }

        public bool IsConnected()
        {
            return Connected;
        }

        protected virtual bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Connects when not connected and logged in yet. A failing connection throws.
        /// </summary>
        public bool Prepare()
        {
            if (!Connected || !Logged)
                Connect();
            return Connected && IsValid();
        }

        #endregion

        #region Browsing

        public virtual string GetPath(string id) => id;

        public virtual DrareNo.Node GetNode(string id) => null;

        public virtual List<DrareNo.Node> GetNodes(string id) => new List<DrareNo.Node>();

        public virtual List<Database> GetDatabases() => new List<Database>();

        public virtual List<ObjectType> GetObjectTypes(string id) => new List<ObjectType>();

        public virtual List<ObjectClass> GetObjectClasses(string id) => new List<ObjectClass>();

        public virtual List<IndexField> GetIndexFields(string id) => new List<IndexField>();

        /// <summary>
        /// The fields of the type after the value of one of them changed (dependent fields).
        /// </summary>
        public virtual List<IndexField> SetIndexFields(string objectType, string label, string value) => GetIndexFields(objectType);

        public virtual List<string> GetList(string id) => new List<string>();

        public virtual List<DataSource> GetDataSources() => new List<DataSource>();

        public virtual List<string> GetData(string id) => new List<string>();

        #endregion

        #region Objects

        public virtual bool Upload(string id, string name, string type, string path)
        {
            throw new ICException(ErrorCode.NotSupported, "Not supported", $"{Config.Name}: Upload is not supported");
        }

        public virtual bool Download(string id, string target)
        {
            throw new ICException(ErrorCode.NotSupported, "Not supported", $"{Config.Name}: Download is not supported");
        }

        public virtual bool Delete(string id)
        {
            throw new ICException(ErrorCode.NotSupported, "Not supported", $"{Config.Name}: Delete is not supported");
        }

        /// <summary>
        /// Creates what the rules of the ruleset say for one object and its files. The evaluator
        /// holds the variables "type" and "name" of the object.
        /// </summary>
        public virtual bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files) where T : RuleSetBase
        {
            throw new ICException(ErrorCode.NotSupported, "Not supported", $"{Config.Name}: AddObject is not supported");
        }

        /// <summary>
        /// Handles a signal ("StartBatch", "EndDocument"...), found in the variable "signal".
        /// Connectors that have nothing to do for signals keep this answer.
        /// </summary>
        public virtual bool AddSignal<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields) where T : RuleSetBase
        {
            return true;
        }

        /// <summary>
        /// The extension of the file with its dot (".tif"), as the "extension" variable holds it.
        /// </summary>
        protected string GetFileExtension(string file)
        {
            return Path.GetExtension(file);
        }

        #endregion
    }
}
