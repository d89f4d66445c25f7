/*
 * A do-nothing plugin set: the factory records itself as the static Instance, the settings bind to
 * it, and the plugin's Run does nothing.
 */
namespace IPSxCore
{
    public class NullPluginFactory : PluginFactory
    {
        public NullPluginFactory()
        {
            // NullSettings and NullPlugin read Instance, so a factory must be built before either
            // is used.
            Instance = this;
            Description = new PluginDescription("NullPlugin", "NullPlugin", "NullPlugin", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service) => new NullPlugin();

        public override Settings CreateSettings() => new NullSettings();
    }

    public class NullSettings : Settings
    {
        internal NullSettings() : base(NullPluginFactory.Instance)
        {
        }

        public override object Clone()
        {
            NullSettings nullSettings = new NullSettings();
            // CopyBase copies the base settings onto the new copy.
            nullSettings.CopyBase(this);
            return nullSettings;
        }
    }

    class NullPlugin : Plugin
    {
        public override PluginFactory Factory { get => NullPluginFactory.Instance; }

        public override IPluginContext Begin(Settings settings) => new IPluginContext(settings);

        public override void Run(IPluginContext context)
        {
        }
    }
}
