using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.EvvaTro
{
    /// <summary>
    /// Export API of the EvvaTro hot folder; the string given to the base is the product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "5d3c8a2e-6b41-4f0a-9e57-1c2f7a8b9d04")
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
