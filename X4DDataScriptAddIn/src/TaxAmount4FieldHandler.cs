/*
 * Approves TaxAmount4 through XGlobals.SPAP.OnApprove_Payment, passing the region as a Field with
 * flags false, true.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Region, "TaxAmount4")]
  public class TaxAmount4FieldHandler : AddInManager.FieldHandler
  {
    public override bool OnApprove(RID Result, Region Region)
    {
      return XGlobals.SPAP.OnApprove_Payment(Result, (Field)Region, false, true);
    }

  }
}
