using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.SAP
{
    /// <summary>
    /// Export API of the SAP connector; the string given to the base is the product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "e1a47c3b-25d8-4f6e-a093-6bd2c4f81e57")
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
