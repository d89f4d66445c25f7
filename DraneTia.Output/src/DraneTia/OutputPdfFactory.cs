/*
 * Registers the PDF output plugin: it supplies the plugin description, creates the OutputPdf
 * worker and its OutputPdfSettings, and picks which WPF control edits those settings.
 */
using System;
using System.Windows.Controls;
using IdrsProcessing;
using IPSxCore;

namespace DraneTia
{
  public class OutputPdfFactory : PluginFactory
  {
    internal static PluginFactory Instance { get; private set; }

    static OutputPdfFactory() { Instance = null; }

    public OutputPdfFactory()
    {
      // Instance always points at the most recently constructed factory.
      Instance = this;
      Description = new PluginDescription
      (
        "Output",
        "OutputPdf",
        "Output pdf",
        "Output document in .pdf file format",
        1,
        0
      );
    }

    public override Plugin CreateInstance(IService service) { return new OutputPdf(); }

    public override Settings CreateSettings() { return new OutputPdfSettings(); }

    public override Control CreateUserInterface(IPSxCore.Settings settings, object parameter)
    {
      // Either of the two names, in any letter case, selects the iHQC control. Any other
      // parameter, including null or a non-string, gets the general PDF control.
      if (String.Equals(parameter as string,
        "OutputPdfiHqcControl", StringComparison.InvariantCultureIgnoreCase)
        || String.Equals(parameter as string
        , "IPSxOutputPdfiHqcControl", StringComparison.InvariantCultureIgnoreCase))
      {
        return new OutputPdfiHQCControl(settings as OutputPdfSettings);
      }
      return new OutputPdfControl(settings as OutputPdfSettings);
    }
  }
}
