/*
 * Approves ExtraCharges1 through XGlobals.SPAP.OnApprove_Payment, passing the region as a Field
 * with flags false, true.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Region, "ExtraCharges1")]
  public class ExtraCharges1FieldHandler : AddInManager.FieldHandler
  {
    public override bool OnApprove(RID Result, Region Region)
    {
      
      return XGlobals.SPAP.OnApprove_Payment(Result, (Field)Region, false, true);
    }
  }
}
