/*
 * Holds the settings a plugin run uses, plus an assignable stream context.
 */
namespace IPSxCore
{
    public class IPluginContext
    {
        public StreamContext Stream;

        public IPluginContext(Settings settings)
        {
            Settings = settings;
        }

        public Settings Settings { get; private set; }
    }
}
