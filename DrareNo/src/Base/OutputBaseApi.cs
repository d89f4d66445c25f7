using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DrareNo.Base
{
    /// <summary>
    /// Export side of a connector, what the host's DrareNo.Api.Output drives: load the
    /// configuration, collect fields, then send signals and objects through the rulesets of the
    /// configuration's connection. Failures are kept as the last error and answered false.
    /// </summary>
    public abstract class OutputBaseApi
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Evaluator _evaluator = new Evaluator();
        private ConnectionBase _connection;
        private string _key;
        private bool _initialized;

        public ConfigBase Config { get; }

        /// <summary>
        /// Product id of the connector, under which its software key is given.
        /// </summary>
        public string ProductId { get; }

        protected OutputBaseApi(ConfigBase config, string productId)
        {
            Config = config;
            ProductId = productId;
        }

        public bool IsInitialized()
        {
            return _initialized;
        }

        /// <summary>
        /// Whether the software key given as "magickey" (or "key") opens this connector.
        /// </summary>
        public bool IsRegistered()
        {
            return Config.CheckSoftwareKey(_key);
        }

        /// <summary>
        /// "magickey"/"key" give the software key, "baseDirectory" and "interactive" go to the
        /// configuration, "option.&lt;name&gt;" becomes the variable &lt;name&gt;; the others go to
        /// the connection's wrapper (kept until Initialize when none is loaded yet).
        /// </summary>
        public virtual bool SetParameter(string label, string value)
        {
            if (string.IsNullOrEmpty(label))
                return false;
            if (label.Equals("magickey", StringComparison.OrdinalIgnoreCase) || label.Equals("key", StringComparison.OrdinalIgnoreCase))
            {
                _key = value;
                return true;
            }
            if (label.Equals("baseDirectory", StringComparison.OrdinalIgnoreCase))
            {
                Config.BaseDirectory = value;
                return true;
            }
            if (label.Equals("interactive", StringComparison.OrdinalIgnoreCase))
            {
                Config.IsInteractive = Tools.CreateLogical(value);
                return true;
            }
            if (label.StartsWith("option.", StringComparison.OrdinalIgnoreCase))
            {
                _evaluator.Variables[label.Substring(7)] = value;
                return true;
            }
            _parameters[label] = value;
            return _connection?.Target?.SetParameter(label, value) ?? true;
        }

        public virtual string GetParameter(string label)
        {
            return _connection?.Target?.GetParameter(label) ?? "";
        }

        /// <summary>
        /// Loads the configuration file and picks its connection by name (the first when the
        /// name is empty or unknown). Refused when the connector's software key is missing.
        /// </summary>
        public virtual bool Initialize(string configPath, string connection, string tracePath)
        {
            try
            {
                _initialized = false;
                if (!IsRegistered())
                    throw new ICException(ErrorCode.NoAccess, "Not registered", $"{Config.Title}: no valid software key for product {ProductId}");
                Config.TracePath = string.IsNullOrEmpty(tracePath) ? null : tracePath;
                Config.LoadFile(configPath);
                _connection = Config.Connections.FirstOrDefault(c => !string.IsNullOrEmpty(connection) && connection.Equals(c.Name, StringComparison.OrdinalIgnoreCase))
                              ?? Config.Connections.FirstOrDefault();
                if (_connection == null)
                    throw new ICException(ErrorCode.InvalidConfiguration, "Invalid configuration", $"No connection in {configPath}");
                foreach (var parameter in _parameters)
                    _connection.Target.SetParameter(parameter.Key, parameter.Value);
                return _initialized = true;
            }
            catch (Exception e)
            {
                SetError(e);
                return false;
            }
        }

        /// <summary>
        /// Sets a field for the next signals and objects; null removes it. The values of
        /// "Batch.Type" and "Document.Type" are kept as the types fields may be prefixed with.
        /// </summary>
        public void SetField(string label, string value)
        {
            if (value == null)
            {
                _fields.Remove(label);
                return;
            }
            _fields[label] = value;
            if ((label.Equals("Batch.Type") || label.Equals("Document.Type")) && value.Length > 0 && Config.Types.All(t => t.Name != value))
                Config.Types.Add(new ObjectType { Id = value, Name = value });
        }

        public virtual bool AddSignal(string currentType, string currentName)
        {
            return Run(currentType, null, currentName, (target, ruleSet) => target.AddSignal(ruleSet, _evaluator, new Dictionary<string, string>(_fields)));
        }

        public bool AddObject(string type, string name, string file)
        {
            return AddObject(type, name, new[] { file });
        }

        public bool AddObject(string type, string name, IEnumerable<string> files)
        {
            var list = files.ToList();
            return Run(type, name, null, (target, ruleSet) => target.AddObject(ruleSet, _evaluator, new Dictionary<string, string>(_fields), list));
        }

        /// <summary>
        /// Runs the action on each ruleset of the connection made for the type (type "" serves
        /// every type), after connecting when needed.
        /// </summary>
        private bool Run(string type, string name, string signal, Func<Wrapper, RuleSetBase, bool> action)
        {
            if (!_initialized)
            {
                // The error Initialize recorded (the connector's own refusal), when there is one, stands.
                if (Config.LastError.Level != ErrorLevel.Error)
                    Config.Err(ErrorCode.InvalidConfiguration, "Not initialized", $"{Config.Title}: Initialize was not called or failed");
                return false;
            }
            try
            {
                var target = _connection.Target;
                var lastError = Config.LastError;
                if (!target.Prepare())
                {
                    // The connector's own error, when it logged one, stands.
                    if (Config.LastError != lastError && Config.LastError.Level == ErrorLevel.Error)
                        return false;
                    throw new ICException(ErrorCode.InvalidConnection, "Invalid connection", $"{Config.Title}: cannot connect");
                }
                _evaluator.Variables["type"] = type ?? "";
                if (signal != null)
                    _evaluator.Variables["signal"] = signal;
                else
                {
                    _evaluator.Variables["name"] = name ?? "";
                    _evaluator.Variables.Remove("signal");
                }
                var result = true;
                foreach (var ruleSet in _connection.RuleSets)
                {
                    if (!string.IsNullOrEmpty(ruleSet.Type) && !ruleSet.Type.Equals(type, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (!action(target, ruleSet))
                        result = false;
                }
                return result;
            }
            catch (Exception e)
            {
                SetError(e);
                return false;
            }
        }

        private void SetError(Exception e)
        {
            if (e is ICException ic)
                Config.Err(ic.Code, ic.Title, ic.Message, ic.InnerException);
            else
                Config.Err(ErrorCode.Internal, "Internal error", e.Message, e);
        }

        public ErrorMessage GetLastError()
        {
            return Config.LastError;
        }

        public void ClearLastError()
        {
            Config.LastError = new ErrorMessage();
        }

        /// <summary>
        /// Disconnects every connection of the configuration.
        /// </summary>
        public void Release()
        {
            foreach (var connection in Config.Connections)
            {
                try
                {
                    connection.Target?.Disconnect();
                }
                catch (Exception e)
                {
                    Logger.TraceException(e);
                }
            }
        }

        /// <summary>
        /// Opens the setup dialog on the loaded configuration; true when the user saved it.
        /// </summary>
        public virtual bool Setup()
        {
            Application.EnableVisualStyles();
            if (!IsInitialized())
                return false;
            var dlg = new DlgSetup();
            dlg.Init(Config);
            return dlg.ShowDialog() == DialogResult.OK;
        }
    }
}
