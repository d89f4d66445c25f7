namespace IPSxCore
{
    using System;
    using NLog.Targets;
    using System.Windows;
    using Extensions;
    using WPFLocalizeExtension.Engine;
    using WPFLocalizeExtension.Extensions;
    using System.Windows.Controls;

    /// <summary>
    /// Help IPSxNet create sourcing class instances
    /// </summary>
    /// <remarks>
    /// IPSxNet must have the ability to create customized components that are needed by the different
    /// tools available in IPS-E/IBR-E. These components are provided in the form of IPSxNet Plugins 
    /// framework-derived classes.
    /// In order to loosen the coupling between DraneTias and IPSx Framework, and create them according
    /// to needs - this class is used.
    /// A factory class is a plugin of its own, which serves to provide a mean to query (i.e. invoke the 
    /// instance's CreateInstance methods) or add (i.e. overriding an instance's 
    /// CreateInstance method) instances of IPSxNet to be directly used after being wired in a typical toolchain.
    /// </remarks>
    public abstract class PluginFactory : IComparable<PluginFactory>
    {
        public PluginDescription Description { get; protected set; }

        /// <summary>
        /// Name of plugin, this is unique and is used to store the plugins and retrieve it using this name
        /// </summary>
        public string Name => Description.Name;

        public string NiceName => Description.NiceName;

        /// <summary>
        /// Name of the plugin Category
        /// </summary>
        public string Category => Description.Category;

        /// <summary>
        /// A null or empty filter throws; otherwise the filter matches on the nice name or the
        /// category, ignoring case by default.
        /// </summary>
        public bool IsMatching(string filter, StringComparison comparaison = StringComparison.InvariantCultureIgnoreCase)
        {
            // Check if it has a name
            if (string.IsNullOrEmpty(filter)) throw new ArgumentNullException(LocalizeDictionary.GetString("Filter"));

            // Check if it has the text
            return NiceName.Contains(filter, comparaison) || Category.Contains(filter, comparaison);
        }

        /// <summary>
        /// Create a new plugin
        /// </summary>
        /// <param name="service">Optional shared plugin service</param>
        /// <remarks>
        /// When service is specified, plugin is created with a parent/child relationship.
        /// Child plugin can be closed without closing the parent.
        /// </remarks>
        public Plugin GetInstance(IService service = null)
        {
            // With a service, a new child plugin is created; otherwise this returns the instance
            // cached by the manager, creating it on first use.
            if (service != null) return CreateInstance(service);
            return PluginManager.GetPlugin(this);
        }

        /// <summary>
        /// Create a new plugin
        /// </summary>
        /// <param name="service">Optional shared plugin service.</param>
        /// <remarks>Instance creating follow this implementation</remarks>
        public abstract Plugin CreateInstance(IService service);

        /// <summary>
        /// Instantiate a settings parameter class for the associated plug-in
        /// </summary>
        /// <returns>Settings to be bound to Plugin</returns>
        public abstract Settings CreateSettings();

        /// <summary>
        /// Wait until a user interface is requested by this plugin to present its current settings
        /// an request their customization from the user interacting with it.
        /// </summary>
        public virtual Control CreateUserInterface(Settings settings, object parameter = null)
        {
            // Not supported
            return null;
        }

        public int CompareTo(PluginFactory other)
        {
            // Factories sort by category, then by nice name, ignoring case.
            int delta = string.Compare(Category, other.Category, StringComparison.InvariantCultureIgnoreCase);
            if(delta == 0)
                delta = string.Compare(NiceName, other.NiceName, StringComparison.InvariantCultureIgnoreCase);
            return delta;
        }

        public override string ToString()
        {
            return NiceName;
        }
    }
}
