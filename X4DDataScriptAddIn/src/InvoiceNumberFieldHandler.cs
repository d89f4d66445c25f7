/*
 * Approves InvoiceNumber through SPAP.OnApprove_InvoiceNumber, passing the region as a Field with
 * the single flag true.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
    [X4DHandler(DCore.EDataHandlerType.Region, "InvoiceNumber")]
    public class InvoiceNumberFieldHandler : AddInManager.FieldHandler
    {
        public override bool OnApprove(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnApprove_InvoiceNumber(Result, (Field)Region, true);
        }

    }
}
