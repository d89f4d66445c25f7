/*
 * Logs a plugin run as image processing, appending the image held by the plugin context's stream.
 */
namespace IPSxCore
{
    public sealed class RunPluginData : LogData
    {
        private readonly IPluginContext _context;

        /// <summary>
        /// The activity is parsed from the plugin factory's name. A null plugin, a null factory or
        /// a name that matches no member gives a null activity instead of an exception.
        /// </summary>
        public RunPluginData(Plugin plugin, IPluginContext context)
            : base(ActivityCategory.ImageProcessing, System.Enum.TryParse(plugin?.Factory?.Name, out ActivityId id) ? id : (ActivityId?)null, null) => _context = context;

        public override string Layout() { return $"{base.Layout()}|{_context?.Stream?.IdrsImage}"; }
    }
}
