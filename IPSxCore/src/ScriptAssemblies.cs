/*
 * Caches compiled script assemblies and the objects created from them, keyed by the
 * semicolon-joined full paths of a script list in list order. ScriptAssembly records a signature
 * of its source files' last-write times whenever its assembly is set. Get returns a cached
 * assembly only while that signature still matches the disk. Set stores a new assembly and drops
 * the cached instances that belong to that path. GetInstance builds on Get and caches each created
 * object under the path plus the type name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace IPSxCore
{
    public class ScriptAssembly
    {
        /// <summary>
        /// Semicolon-separated list of source files; the same string is the dictionary key in
        /// ScriptAssemblies.
        /// </summary>
        private string path;
        private string date;
        private Assembly assembly;

        public Assembly Assembly
        {
            get { return assembly; }
            // Setting the assembly takes a new signature, so NeedUpdate stays false until a file
            // changes again.
            set { assembly = value; date = getDate(); }
        }

        public bool NeedUpdate
        {
            get { return date != getDate(); }
        }

        public ScriptAssembly(string path, Assembly assembly)
        {
            this.path = path;
            Assembly = assembly;
        }

        /// <summary>
        /// Appends each existing file's invariant-culture write time followed by ';', while a
        /// missing file adds only ';'. For "a;b" with only b present the result is ";&lt;time of
        /// b&gt;;", so deleting or restoring a file also changes it.
        /// </summary>
        private string getDate()
        {
            string result = "";

            string[] paths = path.Split(';');
            foreach(string item in paths)
            {
                if (File.Exists(item))
                {
                    FileInfo fileInfo = new FileInfo(item);
                    result += fileInfo.LastWriteTime.ToString(CultureInfo.InvariantCulture);
                }
                result += ";";
            }

            return result;
        }
    }

    public class ScriptAssemblies
    {
        private Dictionary<string, ScriptAssembly> assemblies = new Dictionary<string, ScriptAssembly>();
        private Dictionary<string, object> instances = new Dictionary<string, object>();

        private static ScriptAssemblies instance;

        public static ScriptAssemblies Instance
        {
            get
            {
                return instance ?? (instance = new ScriptAssemblies());
            }
        }

        public Assembly Get(List<ScriptType> scripts)
        {
            string path = GetPath(scripts);
            if (!assemblies.ContainsKey(path))
                return null;

            ScriptAssembly sa = assemblies[path];

            return sa.NeedUpdate ? null : sa.Assembly;
        }

        public void Set(List<ScriptType> scripts, Assembly assembly)
        {
            string path = GetPath(scripts);
            if (assemblies.ContainsKey(path))
                assemblies[path].Assembly = assembly;
            else
                assemblies[path] = new ScriptAssembly(path, assembly);

            // The keys are copied first so entries can be removed during the loop; the
            // case-insensitive prefix test matches every key that begins with this path string.
            foreach (string key in new List<string>(instances.Keys))
                if (key.StartsWith(path, StringComparison.InvariantCultureIgnoreCase))
                    instances.Remove(key);
        }

        public object GetInstance(List<ScriptType> scripts, string name)
        {
            string path = GetPath(scripts) + ";" + name;
            // A cached instance is returned without checking NeedUpdate; only Set removes it.
            if (instances.ContainsKey(path))
                return instances[path];

            Assembly assembly = Get(scripts);
            if (assembly == null)
                return null;

            object instance = assembly.CreateInstance(name);
            if (instance == null)
                return null;

            instances[path] = instance;

            return instance;
        }

        private static string GetPath(List<ScriptType> scripts)
        {
            string result = "";

            foreach (ScriptType item in scripts)
            {
                result += string.IsNullOrEmpty(result) ? item.FullPath : ";" + item.FullPath;
            }

            return result;
        }
    }
}
