/*
 * Static callbacks for SPAP customization. The system-config, creditor-search and debitor-search
 * hooks do nothing. The two booster-function hooks write the mode and instruction from their
 * arguments to the XBooster log.
 */
using DCore = Zendelor.AddIn.DCore;
using Zendelor.AddIn;
using IRIS.X4D.SPAP;
using IRIS.X4D.SPCore;
using System.Windows.Forms;

namespace Zendelor.AddIn
{
	public class CustomSPAPHandler
	{
		public static void SetCustomSystemConfig()
		{

		}


		// CustomCreditorSearch


		public static void CustomCreditorSearch(object sender, IRIS.X4D.SPAP.Project_CustomSearchArgs args)
		{
		}

		// CustomDebitorSearch


		public static void CustomDebitorSearch(object sender, IRIS.X4D.SPCore.Project_CustomSearchArgs args)
		{
		}

		public static void Region_CustomBoosterFunc(object sender, CXBoostFuncRegionArgs args)
		{
			// Both booster hooks pass the same log source, the same true flag and the dlmcXBooster
			// category; only the message text differs.
			XGlobals.SPAP.XBooster.LogMessage("CustomBoosterFunctions", "Project Region_CustomBoosterFunc" + args.Mode.ToString() + " - " + args.Instruction, true, DCore.ELogMsgCategory.dlmcXBooster);
		}

		public static void Document_CustomBoosterFunc(object sender, CXBoostFuncDocumentArgs args)
		{
			XGlobals.SPAP.XBooster.LogMessage("CustomBoosterFunctions", "Document_CustomBoosterFunc: " + args.Mode.ToString() + " - " + args.Instruction, true, DCore.ELogMsgCategory.dlmcXBooster);

		}
	}
}
