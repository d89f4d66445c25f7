/*
 * Exposes a COM-visible FTP output API that builds on a fresh FTP Config, opens the setup dialog
 * on request, and accepts but ignores signal registration.
 */
using DrareNo.Base;

namespace DrareNo.FTP
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi() : base(new Config(), "a6ea83ac-ff4b-4fd5-84f1-30f15b63f2d8")
        {
        }

        public override bool Setup()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            // Without initialization no dialog is shown and the setup counts as not done.
            if (!IsInitialized()) return false;
            var dlgSetup = new DlgSetup();
            dlgSetup.Init((Config) Config);
            // Only an OK close of the dialog counts as a completed setup; cancelling returns
            // false.
            return dlgSetup.ShowDialog() == System.Windows.Forms.DialogResult.OK;
        }

        public override bool AddSignal(string currentType, string currentName)
        {
            // The call only records a warning and still returns true, so callers carry on as if
            // the signal were accepted.
            Config.Warn(ErrorCode.NOTIMPLEMENTED, "Not supported", "FTP.OutputApi.AddSignal:: AddSignal is not supported");
            return true;
        }
    }
}
