/*
 * Creates the counter plugin, its settings and its editor. The last factory constructed is kept in
 * a static field, which the plugin and the settings read through Instance.
 */
namespace DraneTia
{
    using System;
    using System.Windows.Controls;

    using IPSxCore;

    public class SetCounterFactory : PluginFactory
    {
        private static PluginFactory instance;

        public SetCounterFactory()
        {
            instance = this;
            this.Description = new PluginDescription("Indexing", "SetCounter", "Set counter", "Store a counter in a variable", PluginKind.Normal, PluginGroup.Mini);
        }

        internal static PluginFactory Instance
        {
            get
            {
                return instance;
            }
        }

        public override Plugin CreateInstance(IService service)
        {
            return new SetCounter();
        }

        public override Settings CreateSettings()
        {
            return new SetCounterSettings();
        }

        public override Control CreateUserInterface(Settings settings, object parameter)
        {
            // The mini view gets no editor, and any other parameter gets the full control. The
            // control receives null settings when the given settings are of another type.
            if (string.Equals(parameter as string, "Mini", StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            return new SetCounterControl(settings as SetCounterSettings);
        }
    }
}
