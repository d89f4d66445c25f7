/*
 * Load resolves the target with Find, loads that assembly at most once per path into a cache
 * shared by all instances, and creates the first exported non-abstract type assignable to ApiType.
 * It then replays the parameters saved before loading. SetParameter works in two phases: before
 * there is an instance it only stores values (and baseDirectory, which Find reads); after that it
 * forwards to the subclass through SetLoadedParameter. Load never throws. Failures become an
 * ErrorMessage that GetLastError returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DrareNo.Base;

namespace DrareNo.Api
{
    /// <summary>
    /// Host side of a connector: loads "DrareNo.&lt;Name&gt;.dll" by file name from the base
    /// directory (or beside this library, or beside the program) and creates its API class.
    /// File names are matched without regard to case, as the hosts spell them in several cases.
    /// </summary>
    public abstract class Core
    {
        /// <summary>
        /// Static, so every Core in the process shares one assembly per path; paths are compared
        /// ignoring case.
        /// </summary>
        private static readonly Dictionary<string, Assembly> Loaded = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        protected string BaseDirectory;
        /// <summary>
        /// Starts as an empty ErrorMessage, and ClearLastError returns it to that state.
        /// </summary>
        protected ErrorMessage LastError = new ErrorMessage();
        /// <summary>
        /// Holds the values given before Load; a label repeated before loading keeps only its last
        /// value.
        /// </summary>
        protected readonly Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The connector's API class: OutputBaseApi or ConfigBaseApi.
        /// </summary>
        protected abstract Type ApiType { get; }

        protected object Instance { get; private set; }

        public string Target { get; private set; }

        public bool Load(string target)
        {
            try
            {
                // Set before the search, so Target names the requested connector even when loading
                // fails.
                Target = target;
                var path = Find(target);
                if (path == null)
                    throw new ICException(ErrorCode.InvalidConfiguration, "Invalid target", $"Connector {target} not found");
                Assembly assembly;
                // The lookup and the insert sit under one lock, so two threads cannot both load
                // the same path.
                lock (Loaded)
                {
                    if (!Loaded.TryGetValue(path, out assembly))
                        Loaded[path] = assembly = Assembly.LoadFrom(path);
                }
                // If several exported types qualify, the first one GetExportedTypes returns is
                // used.
                var type = assembly.GetExportedTypes().FirstOrDefault(t => ApiType.IsAssignableFrom(t) && !t.IsAbstract);
                if (type == null)
                    throw new ICException(ErrorCode.InvalidConfiguration, "Invalid target", $"{target} holds no {ApiType.Name}");
                // Activator wraps an exception thrown by the constructor in a
                // TargetInvocationException; SetError unwraps it.
                Instance = Activator.CreateInstance(type);
                // This hook runs before the stored parameters are replayed.
                OnLoaded();
                // Instance is set by now, so each replayed value goes through SetLoadedParameter.
                foreach (var parameter in Parameters)
                    SetParameter(parameter.Key, parameter.Value);
                return true;
            }
            catch (Exception e)
            {
                SetError(e);
                return false;
            }
        }

        private string Find(string target)
        {
            if (string.IsNullOrEmpty(target))
                return null;
            // A rooted path that exists is used as it is. Any other target is searched by file
            // name alone, so "x\DrareNo.SAP.dll" looks for "DrareNo.SAP.dll".
            if (Path.IsPathRooted(target) && File.Exists(target))
                return target;
            // Searched in this order; a null BaseDirectory is skipped.
            var folders = new[]
            {
                BaseDirectory,
                Path.GetDirectoryName(typeof(Core).Assembly.Location),
                AppDomain.CurrentDomain.BaseDirectory
            };
            var name = Path.GetFileName(target);
            foreach (var folder in folders)
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    continue;
                // The exact name is tried first. Only if it is missing are the folder's DLLs
                // scanned for a match that ignores case.
                var exact = Path.Combine(folder, name);
                if (File.Exists(exact))
                    return exact;
                var match = Directory.EnumerateFiles(folder, "*.dll")
                    .FirstOrDefault(f => Path.GetFileName(f).Equals(name, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                    return match;
            }
            return null;
        }

        protected virtual void OnLoaded()
        {
        }

        protected void SetError(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            // An ICException keeps its code and title; any other exception is reported as Internal
            // with its message.
            LastError = e is ICException ic
                ? new ErrorMessage(ic.Code, ErrorLevel.Error, ic.Title, ic.Message)
                : new ErrorMessage(ErrorCode.Internal, ErrorLevel.Error, "Internal error", e.Message);
            Logger.TraceException(e);
        }

        /// <summary>
        /// Before Load, "baseDirectory" says where to look for connectors; other parameters are
        /// kept and given to the connector once it is loaded.
        /// </summary>
        public virtual bool SetParameter(string label, string value)
        {
            // baseDirectory is also stored, or forwarded, like any other parameter.
            if ("baseDirectory".Equals(label, StringComparison.OrdinalIgnoreCase))
                BaseDirectory = value;
            if (Instance == null)
            {
                Parameters[label] = value;
                return true;
            }
            return SetLoadedParameter(label, value);
        }

        protected abstract bool SetLoadedParameter(string label, string value);

        public virtual ErrorMessage GetLastError()
        {
            return LastError;
        }

        public virtual void ClearLastError()
        {
            LastError = new ErrorMessage();
        }
    }
}
