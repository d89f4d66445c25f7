/*
 * Output entry point built on OutputBaseApi with a new Config and a fixed GUID string. Setup
 * returns false when not initialized; otherwise it shows the setup dialog for that config and
 * reports true only when the user confirms with OK. AddSignal logs a not-supported warning but
 * still returns true.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.EasyDocuments
{
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi() : base(new Config(), "6e89953d-1df0-43e3-87f2-9e92bbc75fd3")
        {
        }

        public override bool Setup()
        {
            Application.EnableVisualStyles();
            if (!IsInitialized()) return false;

            DlgSetup dlg = new DlgSetup();

            dlg.Init((Config)Config);

            return dlg.ShowDialog() == DialogResult.OK;
        }

        public override bool AddSignal(string currentType, string currentName)
        {
            Config.Warn(ErrorCode.NotSupported, "Not supported",
            "EasyDocuments.OutputApi.AddSignal:: AddSignal is not supported", null);
            return true;
        }
    }
}
