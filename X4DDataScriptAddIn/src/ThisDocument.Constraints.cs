/*
 * Registers a DocSplitter document handler whose completion step delegates to the SPAP DocSplitter
 * routine and then returns false.
 */
using Zendelor.AddIn.DCore;
using DCore = Zendelor.AddIn.DCore;
using Zendelor.AddIn.AddInManager;

namespace Zendelor.AddIn
{
	[X4DHandlerAttribute(DCore.EDataHandlerType.dh_DocSplitter, "DocSplitter")]
	public class DocSplitterDocumentTemplateHandler : DocumentHandler
	{

		public override bool OnComplete(Zendelor.AddIn.DCore.SuperDoc SuperDoc, Zendelor.AddIn.DRID.RID Result)
		{
			XGlobals.SPAP.OnComplete_DocSplitter(SuperDoc, Result);
			return false;
		}
	}
}
