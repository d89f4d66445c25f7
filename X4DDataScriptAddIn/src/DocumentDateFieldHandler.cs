/*
 * Approves DocumentDate through SPAP.OnApprove_Field (false, true). Validation goes through SPAP's
 * invoice-date routine, OnValidate_InvoiceDate.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
    [X4DHandler(DCore.EDataHandlerType.Region, "DocumentDate")]
    public class DocumentDateFieldHandler : AddInManager.FieldHandler
    {
        public override bool OnApprove(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnApprove_Field(Result, (Field)Region, false, true);
        }

        public override bool OnValidate(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnValidate_InvoiceDate(Result, (Field)Region);
        }

    }

}
