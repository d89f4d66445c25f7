/*
 * Approves Currency1 at once when its text is exactly "USD" (case-sensitive); any other value goes
 * to SPAP.OnApprove_Currency1.
 */
using Microsoft.VisualBasic;
using static Microsoft.VisualBasic.Strings;
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Region, "Currency1")]
  public class Currency1FieldHandler : AddInManager.FieldHandler
  {
    public override bool OnApprove(RID Result, Region Region)
    {
      if (StrComp(Region.ToField().Value.Text, "USD", CompareMethod.Binary) == 0) return true;
      return XGlobals.SPAP.OnApprove_Currency1(Result, (Field)Region, false, true);
    }
  }
}
