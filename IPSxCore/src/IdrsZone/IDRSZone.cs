/*
 * Maps zone type numbers to localized names and back, and flattens OCR page zones into child
 * lists. For a text zone, GetChildren walks paragraph groups, paragraphs, lines and words. It
 * interleaves CIDRSFormatting line and word markers and CIDRSTabulation entries with the raw text
 * elements, while building one Blob per word into the caller's CaptureOptions.Blobs. Table zones
 * yield their cells, and a barcode list yields only its first barcode. Each GetChildren call on a
 * non-null input clears the supplied Blobs first, so Blobs holds results of the latest such call
 * only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WPFLocalizeExtension.Engine;
using IDRSNET;
using System.Drawing;
using IPSxCore;

namespace IdrsZone
{
    public static class ZoneNames
    {
        /// <summary>
        /// Display names, parallel to keys by index: TryParse matches against these, while GetName
        /// looks up the entry of keys at the same index. Both arrays hold 12 entries.
        /// </summary>
        static readonly string[] names = { "Text" , "Graphic" , "Table" , "BarCode" , "HandPrinted" , "Patch" , 
                                           "FingerPrint" , "Anchor shape" , "Check Mark" , "Check Mark Group" , "Hole",
                                           "Auto detect" };
        static readonly string[] keys = { "Text", "Graphic", "Table", "Barcode", "HandPrint", "Patchcode", 
                                          "FingerPrint", "AnchorShape", "Checkmark", "CheckmarkGroup", "Hole", "AutoDetect" };

        /// <summary>
        /// Indexes keys by the type byte and returns its localized string; any value of 12 or more
        /// gives the literal "Unknown" instead of throwing.
        /// </summary>
        public static string GetName(byte type)
        {
            return type<names.Length ? LocalizeDictionary.GetString(keys[type]) : "Unknown";
        }

        /// <summary>
        /// Matches against the display names, not the keys, so "check mark" yields 8 while
        /// "Checkmark" fails.
        /// </summary>
        public static bool TryParse(string name, out byte type)
        {
            if (!string.IsNullOrEmpty(name))
                for (byte i = 0; i < names.Length; i++)
                {
                    // Comparison ignores case under the invariant culture, so "TEXT" and "text"
                    // both give 0.
                    if (names[i].Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        type = i;
                        return true;
                    }
                }
            // On null, empty or unmatched input the out value falls back to ZoneType.Graphic and
            // the result is false.
            type = (byte)ZoneType.Graphic;
            return false;
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Returns null for a null zone before touching options, so Blobs keeps its earlier content
        /// in that case. Otherwise it returns a list, which is empty unless the zone is a text or
        /// table zone of the matching class.
        /// </summary>
        public static List<object> GetChildren(this CPageZone zone, CaptureOptions options = null)
        {
            if (zone == null)
                return null;
			
			// Blobs is reset on every non-null call, so after return it holds only this zone's
			// word blobs.
			if (options != null)
                options.Blobs.Clear();

            List<object> list = new List<object>();

            // Both the ZoneType and the runtime class must agree; a text-typed zone of another
            // class contributes nothing.
            if (zone.ZoneType == ZoneType.Text && zone is CPageZoneText)
            {
                CPageZoneText pageZoneText = zone as CPageZoneText;
                foreach (CPageParagraphsGroup group in pageZoneText.ParagraphsGroups)
                {
                    foreach (CPageParagraph paragraph in group.Paragraphs)
                    {
                        foreach (CPageTextLine textLine in paragraph.TextLines)
                        {
                            // For a line of two words "ab" and "cd", with one element per letter,
                            // the list gets LineStart, WordStart, a, b, WordEnd, WordStart, c, d,
                            // WordEnd, LineEnd.
                            list.Add(new CIDRSFormatting(eFormatType.LineStart));
                            foreach (CPageWord word in textLine.Words)
                            {
                                // A word whose style carries tab stops is preceded by one
                                // CIDRSTabulation holding their count, placed before its WordStart
                                // marker.
                                if (word.Style?.PageStyleTabulations != null && (word.Style?.PageStyleTabulations.Count ?? 0) > 0)
                                    list.Add(new CIDRSTabulation(word.Style.PageStyleTabulations.Count));
                                // One Blob per word accumulates its elements' text, box and style;
                                // it is added to Blobs after WordEnd even when the word has no
                                // elements.
                                Blob blob = new Blob();
                                list.Add(new CIDRSFormatting(eFormatType.WordStart));
                                foreach (CPageTextElement textElement in word.TextElements)
                                {
                                    list.Add(textElement);
                                    blob.Type = "Text";
                                    int confidence = (int)textElement.OcrConfidence;
                                    // Confidence only ever drops, so the blob keeps the lowest
                                    // element confidence that is below its starting value.
                                    if (blob.Confidence > confidence)
                                        blob.Confidence = confidence;
                                    // When the element has no bounding box, a default IpsRect
                                    // takes part in the extent update.
                                    IpsRect rect = new IpsRect();
                                    if (textElement.BoundingPolygon.BoundingBox != null)
                                        rect = new IpsRect(textElement.BoundingPolygon.BoundingBox.Top, textElement.BoundingPolygon.BoundingBox.Left,
                                            textElement.BoundingPolygon.BoundingBox.Bottom, textElement.BoundingPolygon.BoundingBox.Right);
                                    // Coordinates are converted to centi-inches only when the
                                    // reader's resolution is positive; otherwise they stay in the
                                    // element's own units.
                                    int resolution = (int)IPSxCore.PageReader.Instance.Resolution;
                                    if (resolution > 0)
                                        rect.ConvertToCentiInch(resolution);
                                    // Negative sides count as unset; Top and Left take the minimum
                                    // and Right and Bottom the maximum, so the blob grows to the
                                    // union box of its elements.
                                    if (blob.Top < 0 || blob.Top > rect.Top)
                                        blob.Top = rect.Top;
                                    if (blob.Left < 0 || blob.Left > rect.Left)
                                        blob.Left = rect.Left;
                                    if (blob.Right < 0 || blob.Right < rect.Right)
                                        blob.Right = rect.Right;
                                    if (blob.Bottom < 0 || blob.Bottom < rect.Bottom)
                                        blob.Bottom = rect.Bottom;
                                    if (textElement.Style != null)
                                    {
                                        // Style flags are sticky: one bold element makes the whole
                                        // word's blob bold.
                                        if (textElement.Style != null && textElement.Style.Bold)
                                            blob.Bold = true;
                                        if (textElement.Style != null && textElement.Style.Italic)
                                            blob.Italic = true;
                                        if (textElement.Style != null && textElement.Style.Subscript)
                                            blob.Subscript = true;
                                        if (textElement.Style != null && textElement.Style.Superscript)
                                            blob.Supscript = true;
                                        if (textElement.Style != null && textElement.Style.Underlined)
                                            blob.Underlined = true;
                                        // Colors become #RRGGBB hex, e.g. red 255, green 0, blue
                                        // 16 gives #FF0010. Colors, font and direction are
                                        // overwritten by each styled element, so the last one
                                        // wins.
                                        blob.Background = string.Format("#{0:X2}{1:X2}{2:X2}", textElement.Style.BackgroundColor.Red, textElement.Style.BackgroundColor.Green, textElement.Style.BackgroundColor.Blue);
                                        blob.Foreground = string.Format("#{0:X2}{1:X2}{2:X2}", textElement.Style.ForegroundColor.Red, textElement.Style.ForegroundColor.Green, textElement.Style.ForegroundColor.Blue);
                                        if (textElement.Style.FontStyle != null)
                                        {
                                            blob.Font = textElement.Style.FontStyle.PageFont.FontFamilyName;
                                            blob.FontSize = (int)textElement.Style.FontStyle.FontSize;
                                        }
                                        // Directions other than these three leave the blob's
                                        // previous direction unchanged.
                                        switch (textElement.Style.TextDirection)
                                        {
                                            case TextDirection.Down: blob.TextDirection = "TopToBottom"; break;
                                            case TextDirection.Right: blob.TextDirection = "LeftToRight"; break;
                                            case TextDirection.Up: blob.TextDirection = "RightToLeft"; break;
                                        }
                                    }
                                    // Element text values are concatenated in order into the
                                    // word's value.
                                    blob.Value += textElement.TextValue;
                                }
                                list.Add(new CIDRSFormatting(eFormatType.WordEnd));
								if (options != null) options.Blobs.Add(blob);
                            }
                            list.Add(new CIDRSFormatting(eFormatType.LineEnd));
                        }
                    }
                }
            }
            // Table zones contribute their cells as they are, with no markers and no blobs.
            if (zone.ZoneType == ZoneType.Table && zone is CPageZoneTable)
            {
                CPageZoneTable pageZoneTable = zone as CPageZoneTable;
                foreach (CPageTableCell cell in pageZoneTable.Cells)
                    list.Add(cell);
            }
            return list;
        }

        /// <summary>
        /// Returns null for a null list; otherwise it clears Blobs and returns a list holding only
        /// the first barcode, or an empty list when there are none. No blobs are added.
        /// </summary>
        public static List<object> GetChildren(this List<CBarcode> zone, CaptureOptions options = null)
        {
            if (zone == null)
                return null;

            if (options != null)
                options.Blobs.Clear();

            List<object> list = new List<object>();

            if (zone.Count > 0)
            {
                list.Add(zone[0]);
            }
            return list;
        }
    }
}
