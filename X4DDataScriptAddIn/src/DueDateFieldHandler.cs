/*
 * Approves DueDate through the dedicated SPAP.OnApprove_DueDate, passing the region as a Field
 * with flags false, true.
 */
using Zendelor.AddIn.DRID;
using Zendelor.AddIn;

namespace Zendelor.AddIn
{
    [X4DHandler(DCore.EDataHandlerType.Region, "DueDate")]
    public class DueDateFieldHandler : AddInManager.FieldHandler
    {
        public override bool OnApprove(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnApprove_DueDate(Result, (Field)Region, false, true);
        }
    }

}
