/*
 * Approves Search1 through the generic XGlobals.SPAP.OnApprove_Field, passing the region as a
 * Field (false, true).
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Region, "Search1")]
  public class Search1FieldHandler : AddInManager.FieldHandler
  {
    public override bool OnApprove(RID Result, Region Region)
    {
      return XGlobals.SPAP.OnApprove_Field(Result, (Field)Region, false, true);
    }
  }
}
