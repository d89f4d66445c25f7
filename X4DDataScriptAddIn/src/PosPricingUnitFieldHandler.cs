/*
 * Overrides only validation for PosPricingUnit, which it passes to SPAP.OnValidate_PosPriceUnit;
 * approval keeps the base FieldHandler behaviour.
 */
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
    [X4DHandler(DCore.EDataHandlerType.Region, "PosPricingUnit")]
    public class PosPricingUnitFieldHandler : AddInManager.FieldHandler
    {
        public override bool OnValidate(RID Result, Region Region)
        {
            return XGlobals.SPAP.OnValidate_PosPriceUnit(Result, (Field)Region);
        }
    }

}
