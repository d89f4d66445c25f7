/*
 * Approves ServiceDate through the dedicated SPAP.OnApprove_ServiceDate, passing the region as a
 * Field with flags false, true.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Region, "ServiceDate")]
  public class ServiceDateFieldHandler : AddInManager.FieldHandler
  {
    public override bool OnApprove(RID Result, Region Region)
    {
      return XGlobals.SPAP.OnApprove_ServiceDate(Result, (Field)Region, false, true);
    }
  }
}
