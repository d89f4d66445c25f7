/*
 * Registers the indexing-field output plugin and picks its settings editor by the settings' Format
 * value.
 */
using System;
using IPSxCore;
using IDRSNET;
using System.Windows.Controls;
using IPSxCore.Extensions;
using IdrsProcessing;

namespace DraneTia
{
  public class OutputIndexingXmlFactory : PluginFactory
  {
    public OutputIndexingXmlFactory()
    {
      // Kept in a static so other code can reach the factory that was constructed last.
      Instance = this;
      Description = new PluginDescription("Output", "OutputIndexingXml", "Output indexing fields", "", 1, 0);
    }
    internal static PluginFactory Instance { get; private set; }

    public override Plugin CreateInstance(IService service)
    {
      return new OutputIndexingXml();
    }
    public override Settings CreateSettings()
    {
      return new OutputIndexingXmlSettings();
    }

    public override System.Windows.Controls.Control CreateUserInterface(Settings settings, object parameter = null)
    {
      var outputIndexingXmlSettings = settings as OutputIndexingXmlSettings;
      // CSV and XLSX get their own editors. Any other format, or settings of another type, fall
      // through to the generic editor, which receives null in the latter case.
      if(outputIndexingXmlSettings != null && outputIndexingXmlSettings.Format.Equals("CSV"))
        return new OutputIndexingCsvControl(outputIndexingXmlSettings);
      if(outputIndexingXmlSettings != null && outputIndexingXmlSettings.Format.Equals("XLSX"))
        return new OutputIndexingExcelControl(outputIndexingXmlSettings);

      return new IPSxOutputIndexingXmlControl(outputIndexingXmlSettings);
    }
  }
}
