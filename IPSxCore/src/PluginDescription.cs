namespace IPSxCore
{
    using System;
    using Extensions;
    using WPFLocalizeExtension.Engine;

    /// <summary>
    /// Attributes describing a plugin
    /// </summary>
    /// <remarks>
    /// Both IBR-E and IPS-E applications may include various plugins that IPSxNet identifies.
    /// IPSxNet needs a number of attributes in order to visualize the different plugins that are available for use,
    /// and this class includes those attributes. In addition, an instance of this class also serves to disseminate common information
    /// shared by all the instances of  Plugin classes, and a number of those derived-classes also share a number of generic services
    /// offered by IPSxNet.
    /// A reference to an object derived by this base class is passed on to a number of plugins instances framework in order to:
    /// 1) Access/mutate parameters values
    /// 2) To reach actual host IPSxNet process and communicate with it as needed.
    /// Only the implementation of IService can be transferred on to a client: it can be an in-process (in the client's AppDomain) instance of 
    /// IPSxNet, or an out-of-process instance (i.e. a dedicated process) of IPSxNet's 'behavior' implementation. When used in its latter form, the
    /// client has no way of knowing that the instance's behavior is actually delegated to another process
    /// </remarks>
    public class PluginDescription
    {
        private string _niceName;
        private readonly string _description;

        public PluginDescription(string category, string name, string description, int major, int minor) : this(category, name, name, description, major, minor)
        {
        }

        public PluginDescription(string category, string name, string description, int major) : this(category, name, description, major, 0)
        {
        }

        public PluginDescription(string category, string name, string niceName, string description, int major, int minor)
        {
            Category = category;
            _description = description;
            Name = name;
            _niceName = niceName ?? name;
            // The version is packed as major * 256 + minor, for example 2.3 becomes 515. The minor
            // part must stay between 0 and 255, or it runs into the major part.
            Version = (major << 8) + minor;
        }

        public PluginDescription(string category, string name, string niceName, string description, PluginKind kind, PluginGroup group) : this(category, name, niceName, description, 1, 0)
        {
            Kind = kind;
            Group = group;
        }

        public PluginKind Kind { get; }

        public PluginGroup Group { get; }

        public string Name { get; }

        /// <summary>
        /// Rename plugin to be more human friendly
        /// </summary>
        public string NiceName
        {
            // The constructor never leaves this null, but assigning null later falls back to a
            // readable form of Name.
            get => _niceName ?? Name.ToHuman();
            set => _niceName = value;
        }

        /// <summary>
        /// Group of related of component
        /// </summary>
        public string Category { get; }

        public string Description
        {
            // An empty or null description shows a localized placeholder text instead.
            get => !string.IsNullOrEmpty(_description) ? _description : LocalizeDictionary.GetString("NoDescriptionError");
        }

        public int Version { get; }
        public int MajorVersion { get => Version >> 8; }
        public int MinorVersion { get => Version & 0xFF; }
    }

    /// <summary>Kind of a plug-in, given by its factory's description.</summary>
    public enum PluginKind
    {
        Normal
    }

    /// <summary>Group a plug-in is shown in; Mini steps have no editor of their own in the mini view.</summary>
    public enum PluginGroup
    {
        Mini
    }
}
