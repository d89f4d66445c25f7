/*
 * Registers the image-processing plugin. The constructor sets the shared Instance that
 * OperationStack and the parameterless OperationStackSettings constructor read. The create methods
 * return those two types and, except for the "Mini" view, an OperationStackControl that stretches
 * horizontally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IPSxCore;

namespace DraneTia
{
    public class OperationStackFactory : PluginFactory
    {
        /// <summary>
        /// This is null until a factory is constructed, and the last one constructed replaces
        /// earlier ones.
        /// </summary>
        internal static PluginFactory Instance { get; private set; }

        public OperationStackFactory()
        {
            Instance = this;

            Description = new PluginDescription("ImageProcessing", "ImageProcessing", "Image processing", "Toolbox of image manipulations to enhance the image quality", 1, 0);
        }

        public override Plugin CreateInstance(IService service)
        {
            return new OperationStack();
        }

        public override Settings CreateSettings()
        {
            return new OperationStackSettings();
        }

        public override Control CreateUserInterface(Settings settings, object parameter = null)
        {
            if (String.Equals(parameter as string, "Mini", StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            // Setting Settings in the initializer runs its setter, which wires events and builds
            // the element list.
            return new OperationStackControl { Settings = settings as OperationStackSettings, HorizontalAlignment = HorizontalAlignment.Stretch };
        }
    }
}
