/*
 * Registers the Extract color step under the Indexing group. The constructor stores the factory in
 * Instance, and each call returns a new ExtractColor plug-in or a new settings object.
 */
namespace DraneTia
{
    using IPSxCore;

    public class ExtractColorFactory : PluginFactory
    {
        public ExtractColorFactory()
        {
            Instance = this;
            Description = new PluginDescription("Indexing", "ExtractColor", "Extract color", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new ExtractColor();
        }

        public override Settings CreateSettings()
        {
            return new ExtractColorSettings();
        }
    }
}
