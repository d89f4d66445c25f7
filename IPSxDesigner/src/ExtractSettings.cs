using IPSxCore;

namespace IPSxDesigner
{
    /// <summary>
    /// Settings of the "ExtractData" plug-in as the designer sees them: the zones it reads. The
    /// plug-in's factory creates it (PluginManager.CreateSettings("ExtractData")).
    /// </summary>
    public abstract class ExtractSettings : Settings
    {
        private ZoneCollection _zones;

        protected ExtractSettings(PluginFactory factory) : base(factory)
        {
        }

        public override ZoneCollection Zones => _zones ?? (_zones = new ZoneCollection(this));
    }
}
