using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.Therefore
{
    /// <summary>
    /// Export side of the Therefore connector for the host; COM-visible with no class interface.
    /// The string passed to the base is the connector's fixed product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "b5f2c9d1-6e08-4a37-91cd-3f7a28e0b415")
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
