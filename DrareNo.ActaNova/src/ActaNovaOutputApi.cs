/*
 * Exposes the ActaNova output to COM clients by building the base output API around a fresh
 * Config, showing a setup dialog bound to that Config, and rejecting signals with a warning.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrareNo.Base;

namespace DrareNo.ActaNova
{
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputApi : OutputBaseApi
    {
        public OutputApi()
            : base(new Config(), "ac340a5f-583e-42e5-ae45-18cb22cf75e6")
        {
        }

        public override bool Setup()
        {
            Application.EnableVisualStyles();
            if (!IsInitialized()) return false;
            var dlgSetup = new DlgSetup();
            dlgSetup.Init((Config)Config);
            // Setup succeeds only when the dialog is confirmed with OK; cancelling or closing it
            // returns false.
            return dlgSetup.ShowDialog() == DialogResult.OK;
        }

        public override bool AddSignal(string currentType, string currentName)
        {
            Config.Warn(ErrorCode.NotSupported, "Not supported", "Actanova.OutputApi.AddSignal:: AddSignal is not supported", null);
            return true;
        }
    }
}
