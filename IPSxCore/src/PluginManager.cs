namespace IPSxCore
{
    using IPSxCore.Exceptions;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows;
    using System.Linq;

    /// <summary>
    /// PluginManager is a singleton class
    /// As such it should contain only static methods that should be used to build IPSx plugins instances.
    /// Another role of this class is to inform the caller of services IPSxNet is providing (the IService instance)
    /// </summary>
    /// <remarks>
    /// Our interest is to offer a mean to encapsulate IToolChainOperation instances into a Plugin class and thereafter 
    /// insert the plugin into a regular toolchain.
    /// To this end, we define a family of classes derived from PluginFactory, each class in the family is dedicated to 
    /// building plugins of a specific type.
    /// Each plugin class being 'hosted' in an assembly must use the file naming convention of 'DraneTia.*.dll':
    /// each plugin class 'lives' in its own assembly file.
    /// </remarks>
    /// <seealso cref="Plugin"/>
    /// <seealso cref="PluginFactory"/>
    public class PluginManager
    {
        /// <summary>
        /// Keyed by PluginDescription.Name; at most one factory per name, and AddFactory decides
        /// which version is kept.
        /// </summary>
        static readonly Dictionary<string, PluginFactory> Factories = new Dictionary<string, PluginFactory>();
        /// <summary>
        /// One cached instance per factory name; GetPlugin reuses it rather than creating a second
        /// one.
        /// </summary>
        static readonly Dictionary<string, Plugin> Plugins = new Dictionary<string, Plugin>();
        /// <summary>
        /// Paths already passed to Load, used to skip loading the same path twice,
        /// case-insensitively.
        /// </summary>
        static readonly List<string> Assemblies = new List<string>();

        static PluginManager()
        {
            // The null factory is registered first, so "NullPlugin" always resolves, even before
            // any DLL is loaded.
            AddFactory(new NullPluginFactory(), null);
            Assemblies.Clear();
        }

        /// <summary>
        /// Application dispatcher
        /// </summary>
        /// <remarks>
        /// This should be the main scheduler instance, only statements that use direct UI manipulations should
        /// be put inside a delegate that is invoked on this dispatcher
        /// </remarks>
        public static Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Main application object
        /// </summary>
        /// <remarks>
        /// This allows plugins to access main application
        /// </remarks>
        public static IApplication Application { get; set; }

        /// <summary>
        /// Dialog window handle
        /// </summary>
        public static IntPtr DialogHandle { get; set; }

        /// <summary>
        /// Owner window handle
        /// </summary>
        public static IntPtr WindowHandle
        {
            get
            {
                var hwnd = DialogHandle;
                return hwnd;
            }
        }

        /// <summary>
        /// Send an event
        /// </summary>
        /// <param name="appEvent"></param>
        public static void SendEvent(AppEvent appEvent)
        {
            if (Application != null)
                Application.SendEvent(appEvent);
        }

        /// <summary>
        /// Post an event for later processing
        /// </summary>
        /// <param name="appEvent"></param>
        public static void PostEvent(AppEvent appEvent)
        {
            if (Application != null)
                Application.PostEvent(appEvent);
        }

        /// <summary>
        /// DLL search scope
        /// </summary>
        public static string Folder { get; set; }

        /// <summary>
        /// Get an ordered collection of available factories where their category match 
        /// </summary>
        public static IEnumerable<PluginFactory> GetFactories(string category)
        {
            // The result is sorted by factory name using the default string comparer; the query is
            // lazy and runs when it is enumerated.
            return
                Factories.Where(pair => pair.Value.Category == category)
                    .OrderBy(pair => pair.Key)
                    .Select(pair => pair.Value);
        }

        public static PluginFactory GetFactory(string name)
        {
            PluginFactory factory;
            // If the factory is not known yet, the name is treated as a path and loaded, then the
            // lookup is tried again. This covers bridged DLLs, which register a factory without
            // returning an instance.
            if (!Factories.TryGetValue(name, out factory))
            {
                var plugin = Load(name);
                if (plugin != null)
                    factory = plugin.Factory;
                else Factories.TryGetValue(name, out factory);

            }
            return factory;
        }

        public static Settings CreateSettings(string name)
        {
            var factory = PluginManager.GetFactory(name);
            return factory != null ? factory.CreateSettings() : null;
        }

        static Plugin CreatePlugin(PluginFactory factory, IService service = null)
        {
            // Create instance
            Plugin plugin = factory.CreateInstance(service);

            // Add instance to managed plugins
            if (plugin != null)
            {
                plugin.Initialize(Application);
                // Keyed by the factory's name, so a later creation under the same name replaces
                // the earlier cached instance.
                Plugins[factory.Description.Name] = plugin;
            }

            return plugin;
        }

        public static Plugin GetPlugin(PluginFactory factory)
        {
            Plugin plugin;
            if (!Plugins.TryGetValue(factory.Name, out plugin))
            {
                plugin = PluginManager.CreatePlugin(factory);
            }
            return plugin;
        }

        public static void LoadAll()
        {
            // Load DLL
            string[] files = Directory.GetFiles(Folder, "DraneTia.*.dll");
            foreach (string file in files)
            {
                // Plugin already exists?
                string fileName = Path.GetFileName(file);
                // The check is against the file name without extension, so it only skips files
                // whose name equals a registered factory name.
                if (!Factories.ContainsKey(Path.GetFileNameWithoutExtension(fileName)))
                {
                    Load(file);
                }
            }
        }

        private static bool IsFactory(System.Type type)
        {
            // Can only handle public types
            if (type.Namespace == "IPSx" || !type.Name.EndsWith("Factory"))
                return false;

            // Should have a method with the following signature
            // public PluginInstance CreateInstance()
            MethodInfo method = type.GetMethod("CreateInstance");
            return method != null;
        }

        public static void AddFactory(PluginFactory factory, string path, bool force = false)
        {
            // Check for duplicate match to verify which is the most recent one
            var description = factory.Description;
            if (Factories.TryGetValue(description.Name, out var match))
            {
                var matchDescription = match.Description;
                var matchPath = match.GetType().Assembly.Location;

                // If it's a DLL or not
                bool isNewer;

                // Last one in Factories is older, replace it, or Same version but file is newer
                if (description.Version == matchDescription.Version && !string.IsNullOrWhiteSpace(path))
                {
                    // Overwrite only if same version, but DLL is more recente
                    isNewer = File.GetLastWriteTimeUtc(path) > File.GetLastWriteTimeUtc(matchPath);
                }
                else
                {
                    // Check versions
                    isNewer = description.Version >= matchDescription.Version;
                }

                // Replace with newest version
                if (isNewer || force)
                {
                    // force replaces the factory even when it is older.
                    Factories[description.Name] = factory;
                }
            }
            else
                Factories.Add(description.Name, factory);
        }

        public static Plugin Load(string path)
        {
            // Exact duplicate paths return null. The path is recorded before it is normalized, so
            // "X" and "X.dll" count as different entries.
            if (Assemblies.Any(assembly => assembly.Equals(path, StringComparison.InvariantCultureIgnoreCase)))
                return null;

            // This is a DLL
            Assemblies.Add(path);

            Plugin instance = null;
            bool isPlugin = false;

            if (!Path.HasExtension(path))
                path = Path.ChangeExtension(path, ".dll");
            // Relative names are resolved against Folder. If Folder is null, the path is left
            // relative to the current directory.
            if (!Path.IsPathRooted(path) && Folder != null)
                path = Path.Combine(Folder, path);

            try
            {
                Assembly assembly = null;
                var fileName = Path.GetFileName(path);
                // The four scan DLLs are never loaded into this process; they go through the
                // bridge branch below.
                if (null != fileName 
                    && !fileName.Equals("DraneTia.Input.Scan.dll", StringComparison.CurrentCultureIgnoreCase) 
                    && !fileName.Equals("DraneTia.Input.ScanIsis.dll", StringComparison.CurrentCultureIgnoreCase) 
                    && !fileName.Equals("DraneTia.Input.ScanIsis32.dll", StringComparison.CurrentCultureIgnoreCase) 
                    && !fileName.Equals("DraneTia.Input.Scan32.dll", StringComparison.CurrentCultureIgnoreCase))
                {
                    // We can't load a dll that was compiled using a special scan dll
                    // This trigget an error, but the error is check in the LOAD
                    assembly = Assembly.LoadFrom(path);
                }
                else
                    isPlugin = true;

                if (assembly != null)
                {
                    System.Type[] types = assembly.GetExportedTypes();
                    foreach (System.Type type in types)
                    {
                        if (!PluginManager.IsFactory(type))
                        {
                            continue;
                        }

                        try
                        {
                            PluginFactory factory = (PluginFactory)Activator.CreateInstance(type);
                            PluginManager.AddFactory(factory, path);

                            // Create, or reuse the cached instance when another factory was kept
                            var kept = Factories[factory.Description.Name];
                            if (kept == factory || !Plugins.TryGetValue(kept.Description.Name, out instance))
                                instance = CreatePlugin(kept);
                        }
                        catch (Exception ex)
                        {
                            Log.TraceException(ex);
                            // The rethrow is caught by the outer handler, so Load logs the error
                            // and returns null instead of failing.
                            throw;
                        }
                    }
                }
            }
            // Looks like there is a problem with the dll (will use BridgeC)
            // Compile for x64 and trying to run in install for x32?
            catch(BadImageFormatException)
            {
                // A DLL that cannot be loaded into this process, for example because it targets
                // another bitness, is handled by the bridge branch.
                isPlugin = true;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, path);
                return null;
            }


            try
            {
                if (isPlugin)
                {
                    var name = Path.GetFileNameWithoutExtension(path);
                    var nameInner = name;
                    // The scan DLL names map to fixed factory keys; every other name uses its file
                    // name as the key.
                    if(string.Equals(name, "DraneTia.Input.Scan"))
                        nameInner = "InputScan";
                    else if (string.Equals(name, "DraneTia.Input.ScanIsis"))
                        nameInner = "InputScanIsis";
                    else if (string.Equals(name, "DraneTia.Input.Scan32"))
                        nameInner = "InputScan32";
                    else if (string.Equals(name, "DraneTia.Input.ScanIsis32"))
                        nameInner = "InputScanIsis32";

                    // Get or create factory
                    PluginFactory factory;
                    if (!Factories.TryGetValue(nameInner, out factory))
                    {
                        // Create factory
                        if (nameInner != "InputScan32" && nameInner != "InputScanIsis32")
                            factory = new BridgeCFactory(path);
                        else
                            factory = new Scan32Factory(nameInner);
                        Factories.Add(nameInner, factory);
                    }

                    // Scan factories are only registered here; their instances are not created
                    // during loading.
                    if (nameInner != "InputScan"
                        && nameInner != "InputScanIsis"
                        && nameInner != "InputScan32"
                        && nameInner != "InputScanIsis32")
                        instance = CreatePlugin(factory);
                }
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
                instance = null;
            }

            return instance;
        }

        // Note that in a fashion similar to MFC, destructors should be demanded to Plugin factory classes
        public static void DisposeAll()
        {
            // One plugin failing to dispose is logged and does not stop the others from being
            // disposed.
            foreach (var pair in Plugins)
            {
                try
                {
                    pair.Value.Dispose();
                }
                catch (Exception ex)
                {
                    Log.TraceException(ex);
                }
            }
            Plugins.Clear();
            // Clearing the path list lets the same DLLs be loaded again later, while Factories is
            // kept.
            Assemblies.Clear();
        }
    }
}
