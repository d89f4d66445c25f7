/*
 * Approves PaymentTarget2Percent through the generic SPAP.OnApprove_Field (false, true).
 * Validation goes through SPAP.OnValidate_Percentage, which PaymentTarget1Percent also uses.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Region, "PaymentTarget2Percent")]
  public class PaymentTarget2PercentFieldHandler : AddInManager.FieldHandler
  {
    public override bool OnApprove(RID Result, Region Region)
    {
      return XGlobals.SPAP.OnApprove_Field(Result, (Field)Region, false, true);
    }
    public override bool OnValidate(RID Result, Region Region)
    {
      return XGlobals.SPAP.OnValidate_Percentage(Result, (Field)Region);
    }
  }
}
