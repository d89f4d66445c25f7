using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.FileNet
{
    /// <summary>
    /// Export side of the FileNet connector for the host; COM-visible with no class interface.
    /// The string passed to the base is the connector's fixed product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "6f0c2d8e-3b1a-4c57-9e2f-1d8a7b5c4e31")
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
