/*
 * Registers the crop plugin with the host. The constructor records itself as the shared factory
 * and builds its description. The create methods return a Crop plugin, its CropSettings and,
 * unless a "Mini" view is requested, a CropControl for those settings.
 */
using System;
using System.Windows.Controls;
using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    public class CropFactory : PluginFactory
    {
        /// <summary>
        /// Starts as null and is set by the constructor, so the last factory constructed replaces
        /// any earlier one.
        /// </summary>
        internal static PluginFactory Instance { get; private set; } = null;

        public CropFactory()
        {
            Instance = this;

            // The display name is looked up with LocalizeDictionary.GetString when the factory is constructed,
            // not each time it is shown.
            Description = new PluginDescription("ImageProcessing", "Crop", LocalizeDictionary.GetString("Crop"), "", 1, 0);
        }

        public override Plugin CreateInstance(IService service)
        {
            return new Crop();
        }

        public override Settings CreateSettings()
        {
            return new CropSettings();
        }

        public override Control CreateUserInterface(Settings settings, object parameter = null)
        {
            // The "Mini" match ignores case, and that view gets no control at all.
            if (String.Equals(parameter as string, "Mini", StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            // If settings is not a CropSettings, the cast yields null and the control is built
            // with null.
            return new CropControl(settings as CropSettings);
        }
    }
}
