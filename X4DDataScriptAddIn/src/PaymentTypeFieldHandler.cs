/*
 * Approves PaymentType through the dedicated SPAP.OnApprove_PaymentType, which takes no extra
 * flags.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Region, "PaymentType")]
  public class PaymentTypeFieldHandler : AddInManager.FieldHandler
  {
    public override bool OnApprove(RID Result, Region Region)
    {
      return XGlobals.SPAP.OnApprove_PaymentType(Result, (Field)Region);
    }
  }
}
