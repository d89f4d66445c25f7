using System.Xml;

namespace DraneTia
{
    public partial class ConnectorDrareNoSettings
    {
        /// <summary>The older pages' spelling of Config (ConnectToBoxNet/DropBox/GoogleDocs/SkyDrive).</summary>
        internal DrareNo.Api.Config config => Config;

        /// <summary>A field's value as the input file's text.</summary>
        private void WriteInput(XmlWriter xml, string label, object value)
        {
            WriteInput(xml, label, value?.ToString() ?? string.Empty);
        }
    }
}
