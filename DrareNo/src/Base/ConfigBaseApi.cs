using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DrareNo.Base
{
    /// <summary>
    /// Browsing side of a connector, what the host's DrareNo.Api.Config drives: parameters,
    /// connection and the lists of the target. Failures are kept as the last error and answered
    /// with false or an empty list.
    /// </summary>
    public abstract class ConfigBaseApi
    {
        private string _diffPath;

        public Wrapper Wrapper { get; }

        public ConfigBase Config => Wrapper.Config;

        protected ConfigBaseApi(Wrapper wrapper)
        {
            Wrapper = wrapper;
        }

        private T Call<T>(Func<T> action, T failed)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                if (e is ICException ic)
                    Config.Err(ic.Code, ic.Title, ic.Message, ic.InnerException);
                else if (e is UriFormatException)
                    Config.Err(ErrorCode.InvalidUrl, "Invalid URL", e.Message, e);
                else
                    Config.Err(ErrorCode.Internal, "Internal error", e.Message, e);
                return failed;
            }
        }

        /// <summary>
        /// "diffPath" names the file Diff keeps the listed nodes in; the others go to the
        /// wrapper.
        /// </summary>
        public bool SetParameter(string label, string value)
        {
            if ("diffPath".Equals(label, StringComparison.OrdinalIgnoreCase))
            {
                _diffPath = value;
                return true;
            }
            return Call(() => Wrapper.SetParameter(label, value), false);
        }

        public string GetParameter(string label) => Call(() => Wrapper.GetParameter(label), "");

        public bool Connect() => Call(() => Wrapper.Connect(), false);

        public void Disconnect() => Call(() => { Wrapper.Disconnect(); return true; }, false);

        public List<Database> GetDatabases() => Call(() => Wrapper.GetDatabases(), new List<Database>());

        public List<ObjectType> GetObjectTypes(string id) => Call(() => Wrapper.GetObjectTypes(id), new List<ObjectType>());

        public List<ObjectClass> GetObjectClasses(string id) => Call(() => Wrapper.GetObjectClasses(id), new List<ObjectClass>());

        public List<IndexField> GetIndexFields(string id) => Call(() => Wrapper.GetIndexFields(id), new List<IndexField>());

        public List<IndexField> SetIndexFields(string objectType, string label, string value) => Call(() => Wrapper.SetIndexFields(objectType, label, value), new List<IndexField>());

        public List<DrareNo.Node> GetNodes(string id) => Call(() => Wrapper.GetNodes(id), new List<DrareNo.Node>());

        public DrareNo.Node GetNode(string id) => Call(() => Wrapper.GetNode(id), null);

        public string GetPath(string id) => Call(() => Wrapper.GetPath(id), "");

        public List<string> GetList(string id) => Call(() => Wrapper.GetList(id), new List<string>());

        public List<DataSource> GetDataSources() => Call(() => Wrapper.GetDataSources(), new List<DataSource>());

        public List<string> GetData(string id) => Call(() => Wrapper.GetData(id), new List<string>());

        public bool Upload(string id, string name, string type, string path) => Call(() => Wrapper.Upload(id, name, type, path), false);

        public bool Download(string id, string target) => Call(() => Wrapper.Download(id, target), false);

        public bool Delete(string id) => Call(() => Wrapper.Delete(id), false);

        /// <summary>
        /// The nodes under id that were not there at the last Diff on the same "diffPath" file
        /// (all of them the first time); the file then holds the ids now listed.
        /// </summary>
        public List<DrareNo.Node> Diff(string id)
        {
            return Call(() =>
            {
                var nodes = Wrapper.GetNodes(id);
                if (string.IsNullOrEmpty(_diffPath))
                    return nodes;
                var known = File.Exists(_diffPath) ? new HashSet<string>(File.ReadAllLines(_diffPath)) : new HashSet<string>();
                var changes = nodes.Where(n => !known.Contains(n.Id)).ToList();
                File.WriteAllLines(_diffPath, nodes.Select(n => n.Id));
                return changes;
            }, new List<DrareNo.Node>());
        }

        public ErrorMessage GetLastError() => Config.LastError;

        public void ClearLastError() => Config.LastError = new ErrorMessage();
    }
}
