/*
 * Approves NetAmount1 through SPAP.OnApprove_Payment with flags false, false, unlike NetAmount2 to
 * 4, which pass false, true.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
    [X4DHandler(DCore.EDataHandlerType.Region, "NetAmount1")]
    public class NetAmount1FieldHandler : AddInManager.FieldHandler
    {
        public override bool OnApprove(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnApprove_Payment(Result, (Field)Region, false, false);
        }
    }
}
