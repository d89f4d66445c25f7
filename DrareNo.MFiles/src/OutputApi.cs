using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.MFiles
{
    /// <summary>
    /// Export side of the M-Files connector for the host; COM-visible with no class interface.
    /// The string passed to the base is the connector's fixed product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "c2a71e94-58d3-4f0b-a6e1-7b93d04f52c8")
        {
        }

        public override bool Setup()
        {
            Application.EnableVisualStyles();
            if (!IsInitialized()) return false;
            var dlgSetup = new DlgSetup();
            dlgSetup.Init(Config);
            return dlgSetup.ShowDialog() == DialogResult.OK;
        }
    }
}
