/*
 * Pairs a message with the plugin it concerns; DisplayName reads the plugin's name and gives an
 * empty string when no plugin is set.
 */
using IPSxCore;

namespace SydaDor
{
    public class CompilationError
    {
        public IHierarchicalData Plugin { get; set; }

        public string DisplayName
        {
            get { return Plugin == null ? "" : Plugin.DisplayName; }
        }

        public string Message { get; set; }

        public CompilationError(IHierarchicalData plugin, string message)
        {
            Plugin = plugin;
            Message = message;
        }
    }
}
