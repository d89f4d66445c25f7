/*
 * Approves GrossAmount through SPAP.OnApprove_Payment with flags false, false, unlike most amount
 * handlers, which pass false, true.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
    [X4DHandler(DCore.EDataHandlerType.Region, "GrossAmount")]
    public class GrossAmountFieldHandler : AddInManager.FieldHandler
    {
        public override bool OnApprove(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnApprove_Payment(Result, (Field)Region, false, false);
        }
    }
    

}
