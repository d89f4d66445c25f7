using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.Evernote
{
    /// <summary>
    /// Export side of the Evernote connector for the host; COM-visible with no class interface.
    /// The string passed to the base is the connector's fixed product id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "4e8b1f27-90ac-4d65-b3e8-52f1c7a9d006")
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
