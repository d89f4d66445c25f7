using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.CMIS
{
    /// <summary>
    /// Export side of the CMIS connector for the host; COM-visible with no class interface. The
    /// string passed to the base is the connector's fixed product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "3d5b8f41-7c2e-4a96-b0d3-58e1f9a2c647")
        {
        }

        public override bool Setup()
        {
            Application.EnableVisualStyles();
            if (!IsInitialized()) return false;
            var dlgSetup = new DlgSetup();
            dlgSetup.Init((Config)Config);
            return dlgSetup.ShowDialog() == DialogResult.OK;
        }
    }
}
