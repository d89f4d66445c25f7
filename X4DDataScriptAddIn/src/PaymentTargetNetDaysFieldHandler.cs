/*
 * Approves PaymentTargetNetDays through the generic XGlobals.SPAP.OnApprove_Field, passing the
 * region as a Field with flags false, true.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Region, "PaymentTargetNetDays")]
  public class PaymentTargetNetDaysFieldHandler : AddInManager.FieldHandler
  {
    public override bool OnApprove(RID Result, Region Region)
    {
      return XGlobals.SPAP.OnApprove_Field(Result, (Field)Region, false, true);
    }
  }
}
