/*
 * Checks whether OCR zones or barcodes hold text at a confidence threshold and pulls their text
 * out as strings. The text methods all hand off to Capture.CopyText, and GetText wraps it with a
 * fresh StringBuilder. The zone check instead walks paragraph groups, paragraphs, lines, words and
 * text elements itself.
 */
using System.Collections.Generic;
using System.Text;
using IPSxCore;
using WPFLocalizeExtension.Engine;
using IDRSNET;

namespace IdrsText
{
    public static class Extensions
    {
        /// <summary>
        /// Stops at the first text element whose OCR confidence reaches the threshold. Null zones,
        /// graphic zones and zones that are not CPageZoneText return false. The default of 0
        /// accepts any element with non-negative confidence.
        /// </summary>
        public static bool HasText(this CPageZone zone, int confidence = 0)
        {
            if (zone == null || zone.ZoneType == IdrsZone.ZoneType.Graphic)
                return false;
            CPageZoneText ct = zone as CPageZoneText;
            if (ct == null)
                return false;
            foreach (CPageParagraphsGroup pg in ct.ParagraphsGroups)
            {
                foreach (CPageParagraph p in pg.Paragraphs)
                {
                    foreach (CPageTextLine tl in p.TextLines)
                    {
                        foreach (CPageWord w in tl.Words)
                        {
                            foreach (CPageTextElement pe in w.TextElements)
                                if (pe.OcrConfidence >= confidence)
                                    return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool HasText(this CBarcode zone, int confidence = 0)
        {
            return HasBarcodeValue(zone, confidence);
        }

        public static bool HasBarcodeValue(this CBarcode barcode, int confidence = 0)
        {
            // Both conditions must hold, so a barcode that meets the confidence threshold but has
            // an empty value still has no text.
            if (barcode.Confidence >= confidence && !string.IsNullOrEmpty(barcode.Value))
                return true;
            return false;
        }

        public static string GetText(this CPageZone zone, CaptureOptions options = null, int minimumLineHeight = 0, Flag flags = Flag.None, int capacity = 0x100)
        {
            // capacity is only the builder's starting size, and longer text still fits.
            StringBuilder text = new StringBuilder(capacity);            
            Capture.CopyText(zone, text, options, flags, minimumLineHeight);
            return text.ToString();
        }

        public static string GetText(this CBarcode zone, CaptureOptions options = null, int minimumLineHeight = 0, Flag flags = Flag.None, int capacity = 0x100)
        {
            StringBuilder text = new StringBuilder(capacity);
            // The barcode is wrapped in a one-item list to reach the list overload, with start 0
            // and end -1 given explicitly, matching the CopyText defaults below.
            Capture.CopyText(new List<CBarcode> { zone }, text, 0, -1, options, flags, minimumLineHeight);
            return text.ToString();
        }

        public static void CopyText(this CPageZone zone, StringBuilder text, int start = 0, int end = -1, CaptureOptions options = null, Flag flags = Flag.None)
        {
            Capture.CopyText(zone, text, start, end, options, flags);
        }

        public static void CopyText(this List<CBarcode> barcodes, StringBuilder text, int start = 0, int end = -1, CaptureOptions options = null, Flag flags = Flag.None)
        {
            Capture.CopyText(barcodes, text, start, end, options, flags);
        }
    }
}
