/*
 * Forwards each browsing, transfer and error call to the ConfigBaseApi instance that Core holds,
 * and turns its sequences into arrays. When no instance is loaded, the public calls answer with an
 * empty array, "", false or null instead of calling it.
 */
using System;
using System.Linq;
using DrareNo.Base;

namespace DrareNo.Api
{
    /// <summary>
    /// Browsing through a connector: Load, SetParameter (server, username, password,
    /// database...), Connect, then the lists of the target as arrays.
    /// </summary>
    public class Config : Core
    {
        protected override Type ApiType => typeof(ConfigBaseApi);

        /// <summary>
        /// Casts on each access; a null Instance gives null, since casting null succeeds, which is
        /// what the null checks below rely on.
        /// </summary>
        private ConfigBaseApi Api => (ConfigBaseApi)Instance;

        protected override bool SetLoadedParameter(string label, string value) => Api.SetParameter(label, value);

        public string GetParameter(string label) => Api?.GetParameter(label) ?? "";

        public bool Connect() => Api != null && Api.Connect();

        public void Disconnect() => Api?.Disconnect();

        /// <summary>
        /// ToArray gives the caller its own array; with no connector loaded, GetDatabases() returns
        /// a zero-length array, not null.
        /// </summary>
        public Database[] GetDatabases() => Api?.GetDatabases().ToArray() ?? new Database[0];

        public ObjectType[] GetObjectTypes(string id) => Api?.GetObjectTypes(id).ToArray() ?? new ObjectType[0];

        public ObjectClass[] GetObjectClasses(string id) => Api?.GetObjectClasses(id).ToArray() ?? new ObjectClass[0];

        public IndexField[] GetIndexFields(string id) => Api?.GetIndexFields(id).ToArray() ?? new IndexField[0];

        public IndexField[] SetIndexFields(string objectType, string label, string value) => Api?.SetIndexFields(objectType, label, value).ToArray() ?? new IndexField[0];

        public Node[] GetNodes(string id) => Api?.GetNodes(id).ToArray() ?? new Node[0];

        /// <summary>
        /// Unlike the list calls, this returns null when no connector is loaded.
        /// </summary>
        public Node GetNode(string id) => Api?.GetNode(id);

        public string GetPath(string id) => Api?.GetPath(id) ?? "";

        public Node[] Diff(string id) => Api?.Diff(id).ToArray() ?? new Node[0];

        public string[] GetList(string id) => Api?.GetList(id).ToArray() ?? new string[0];

        public DataSource[] GetDataSources() => Api?.GetDataSources().ToArray() ?? new DataSource[0];

        public string[] GetData(string id) => Api?.GetData(id).ToArray() ?? new string[0];

        public bool Upload(string id, string name, string type, string path) => Api != null && Api.Upload(id, name, type, path);

        public bool Download(string id, string target) => Api != null && Api.Download(id, target);

        public bool Delete(string id) => Api != null && Api.Delete(id);

        /// <summary>
        /// The connector's error takes over from Core's own once a connector is loaded.
        /// </summary>
        public override ErrorMessage GetLastError() => Api != null ? Api.GetLastError() : base.GetLastError();

        public override void ClearLastError()
        {
            // Both are cleared because GetLastError reads one or the other depending on whether a
            // connector is loaded.
            base.ClearLastError();
            Api?.ClearLastError();
        }
    }
}
