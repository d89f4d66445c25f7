using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.WorkSite
{
    /// <summary>
    /// Export side of the WorkSite connector for the host; COM-visible with no class interface.
    /// The string passed to the base is the connector's fixed product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "9d3e6a10-7c42-4b8f-8e15-a0c5f2b7d643")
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
