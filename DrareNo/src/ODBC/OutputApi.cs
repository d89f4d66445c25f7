using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.ODBC
{
    /// <summary>
    /// Export API of the ODBC connector; the string given to the base is the product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "0b6e2f57-93a4-4c1d-b8e0-7a5f3d2c1e69")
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
