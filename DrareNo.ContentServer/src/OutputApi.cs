using DrareNo.Base;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DrareNo.ContentServer
{
	[ClassInterface(ClassInterfaceType.None)]
	public class OutputApi : OutputBaseApi
	{
		/// <summary>
		/// Constructor for the Content Server API, and initialization of its configuration. 
		/// </summary>
		public OutputApi() : base(new Config(),"19c19f0a-2a0c-4db1-9db7-9e7666c1fa4e")
		{
		}

		/// <summary>
		/// Obtain the setup GUI.
		/// </summary>
		public override bool Setup()
		{
			Application.EnableVisualStyles();
			// Returns false without showing the dialog when the base reports it is not
			// initialized.
			if (!IsInitialized()) return false;
			var setup = new DlgSetup();
			setup.Init((Config)Config);
			return (setup.ShowDialog() == DialogResult.OK);
		}
		/// <summary>
		/// Sending a single value is not supported; only a warning is issued.
		/// </summary>
		public override bool AddSignal(string currentType, string currentName)
		{
			Config.Warn(ErrorCode.ErrorCode12level3, "Not supported", "ContentServer.OutputApi.AddSignal:: AddSignal is not supported");
			// Returns true even though nothing is sent, so callers do not treat the warning as a
			// failure.
			return true;
		}
	}
}
