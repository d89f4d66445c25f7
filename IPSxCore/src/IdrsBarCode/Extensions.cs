/*
 * Extension helpers that read a barcode zone's patch type, barcode type and orientation; the last
 * two fall back to their default values when the zone is null.
 */
using IdrsPatch;
using IdrsText;
using IPSxCore;

namespace IdrsBarCode
{
    public static class Extensions
    {
        public static Patch GetPatchType(this IDRSNET.CBarcode zone)
        {
           return zone.GetText(null, 0, Flag.None, 256).GetTypeFromValue();
        }

        public static IDRSNET.BarcodeType GetBarCodeType(this IDRSNET.CBarcode zone)
        {
            return zone?.BarcodeType ?? default(IDRSNET.BarcodeType);
        }

        public static int GetOrientation(this IDRSNET.CBarcode zone)
        {
            return (int)(zone?.Orientation ?? 0);
        }
    }
}
