/*
 * Approves DocumentType through SPAP.OnApprove_DocTyp with the single flag true, and validates it
 * through SPAP.OnValidate_DocTyp.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
    [X4DHandler(DCore.EDataHandlerType.Region, "DocumentType")]
    public class DocumentTypeFieldHandler : AddInManager.FieldHandler
    {
        public override bool OnApprove(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnApprove_DocTyp(Result, (Field)Region, true);
        }

        public override bool OnValidate(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnValidate_DocTyp(Result, (Field)Region);
        }
    }

}
