using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// Factory of the "OutputPrinter" plug-in: prints the pages of the processed items.
    /// </summary>
    public class OutputPrinterFactory : PluginFactory
    {
        internal static PluginFactory Instance { get; private set; }

        public OutputPrinterFactory()
        {
            Instance = this;
            Description = new PluginDescription("Output", "OutputPrinter", "Output printer", "Print pages on a printer", 1, 0);
        }

        public override Plugin CreateInstance(IService service)
        {
            return new OutputPrinter();
        }

        public override Settings CreateSettings()
        {
            return new OutputPrinterSettings();
        }
    }
}
