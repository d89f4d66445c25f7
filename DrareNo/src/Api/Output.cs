using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.Api
{
    /// <summary>
    /// Export through a connector: Load, SetParameter, Initialize with the configuration file,
    /// then SetField, AddSignal and AddObject; GetLastError after a false answer.
    /// </summary>
    public class Output : Core
    {
        protected override Type ApiType => typeof(OutputBaseApi);

        private OutputBaseApi Api => (OutputBaseApi)Instance;

        protected override bool SetLoadedParameter(string label, string value) => Api.SetParameter(label, value);

        public string GetParameter(string label) => Api?.GetParameter(label) ?? "";

        /// <summary>
        /// Whether the connector's software key was given; false when none is loaded.
        /// </summary>
        public bool IsRegistered() => Api != null && Api.IsRegistered();

        public bool Initialize(string configPath, string connection, string tracePath)
        {
            if (Api == null)
                return false;
            Api.ClearLastError();
            return Api.Initialize(configPath, connection, tracePath);
        }

        public void SetField(string label, string value) => Api?.SetField(label, value);

        public bool AddSignal(string type, string name) => Api != null && Api.AddSignal(type, name);

        public bool AddObject(string type, string name, string file) => Api != null && Api.AddObject(type, name, file);

        public bool AddObject(string type, string name, IEnumerable<string> files) => Api != null && Api.AddObject(type, name, files);

        public bool Setup() => Api != null && Api.Setup();

        public void Release() => Api?.Release();

        public override ErrorMessage GetLastError() => Api != null ? Api.GetLastError() : base.GetLastError();

        public override void ClearLastError()
        {
            base.ClearLastError();
            Api?.ClearLastError();
        }
    }
}
