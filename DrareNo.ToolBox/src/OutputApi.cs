using System.Runtime.InteropServices;
using System.Windows.Forms;

using DrareNo.Base;


namespace DrareNo.ToolBox {
	/// <summary>
	/// 
	/// Output API
	/// 
	/// This interface class acts as the proxy for the host application to access the DrareNo.Toolbox
	/// functionality. Objects of this class are created by the host application to access the DrareNo.Toolbox
	/// functionalities.
	/// 
	/// Note: All APIs are merged into a single one.
	/// 
	/// </summary>
	/// 
	/// <remarks>
	/// 
	/// COM Interface
	/// 
	/// </remarks>

	[ClassInterface (ClassInterfaceType.None)]
	public class OutputApi : OutputBaseApi {
		#region Public Methods 

		public OutputApi () : base (new Config (), "899baf2b-72b9-473b-8e46-ce4673e20b3e") {
		}

		#endregion

		#region OutputBaseApi Members

		/*************************************************/
		/*                 Public Methods                */
		/*************************************************/

		public override bool Setup () {
			// Called before the dialog is created, so its controls get visual styles.
			Application.EnableVisualStyles ();

			// An uninitialized instance returns false before any dialog is created.
			if (!IsInitialized ()) {
				return false;
			}

			DlgSetup dlg = new DlgSetup ();
			dlg.Init ((Config)Config);

			// Only OK reports success; Cancel or closing the window returns false.
			return dlg.ShowDialog () == DialogResult.OK;
		}

		#endregion
	}
}
