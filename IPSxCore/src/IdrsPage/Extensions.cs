/*
 * Extension methods over IDRS pages and page content: reading barcode orientation, collecting
 * zones and text lines in order, clearing content and dropping text zones that overlap barcodes.
 * The zone helpers walk each section's column zones and then its own zones. MergeZones changes the
 * page in place, disposing each zone it removes.
 */
using IDRSNET;
using IdrsImage;
using IdrsRect;
using IPSxCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IdrsPage
{
  public static class Extensions
  {
    public static int GetBpp(this IDRSNET.CPage page)
    {
      return ImageFileFormats.GetBpp(page.SourceImage.ColorMode);
    }

    /// <summary>
    /// Failures while dumping are logged and not rethrown, so a debug dump never stops the caller.
    /// </summary>
    public static void Dump(this IDRSNET.CPage page)
    {
      if (page == null)
        return;
      try
      {
        var img = (page.SourceImage?.Clone());
        img.Dump();
      }
      catch (Exception ex)
      {
        Log.TraceException(ex);
      }
    }

    /// <summary>
    /// Returns the correction angle for the first barcode with a nonzero orientation, e.g. 90 gives
    /// 270. Without anyAngle, angles that are not multiples of 90 are skipped; 0 means no barcode
    /// needed turning.
    /// </summary>
    public static int GetBarCodeOrientation(this IDRSNET.CPageContent page, bool anyAngle = false)
    {
      foreach (var barcode in page.Metadata.Barcodes)
      {
        var angle = (int)barcode.Orientation;
        if (angle != 0 && (anyAngle || angle % 90 == 0))
          return (360 - angle);
      }
      return 0;
    }

    /// <summary>
    /// Null content yields an empty list; otherwise column zones are collected before section zones
    /// for each section, then sorted by ZoneOrder. OrderBy is stable, so zones with equal ZoneOrder
    /// keep that collection order.
    /// </summary>
    public static List<CPageZone> GetZonesInOrder(this CPageContent pagecontent)
    {
      var Zones = new List<CPageZone>();
      if (pagecontent == null)
        return Zones;

      foreach (var section in pagecontent.Sections)
      {
        foreach (var column in section.Columns)
        {
          foreach (var zone in column.Zones)
          {
            Zones.Add(zone);
          }
        }
        foreach (var zone in section.Zones)
        {
          Zones.Add(zone);
        }
      }

      if (Zones.Count > 0)
        Zones = Zones.OrderBy(c => c.ZoneOrder).ToList();
      return Zones;
    }

    public static List<CPageTextLine> GetLinesInTextZone(this CPageZoneText textZone)
    {
      var lines = new List<CPageTextLine>();

      // Flattens paragraph groups into paragraphs and then into text lines, keeping document
      // order.
      if (textZone != null)
        lines.AddRange(textZone.ParagraphsGroups.SelectMany(paragraphsGroup => paragraphsGroup.Paragraphs, (paragraphsGroup, paragraph) => new { paragraphsGroup, paragraph }).SelectMany(a => a.paragraph.TextLines, (a, line) => line));

      return lines;
    }

    public static void ClearPage(this IDRSNET.CPage page)
    {
      page.PageContent.Clear();
    }

    /// <summary>
    /// A negative tolerance becomes a tenth of the page resolution, e.g. 300 dpi gives 30 pixels.
    /// </summary>
    public static void MergeZones(this IDRSNET.CPage page, int pixelTolerance = -1)
    {
      if (pixelTolerance < 0)
        pixelTolerance = (int)page.Resolution / 10;
      foreach (var barcode in page.PageContent.Metadata.Barcodes)
      {
        var bc = barcode.BoundingBox;
        foreach (var section in page.PageContent.Sections)
        {
          foreach (var column in section.Columns)
            for (int z = 0; z < column.Zones.Count; z++)
            {
              var zone = column.Zones[z];
              var zbbox = zone.BoundingPolygon.BoundingBox;
              // A zone is dropped when either box contains the other within the tolerance; z--
              // keeps the loop on the element that slides into the freed index.
              if (bc.Contains(zbbox, pixelTolerance) || zbbox.Contains(bc, pixelTolerance))
              {
                zone.Dispose();
                column.Zones.RemoveAt(z);
                z--;
                continue;
              }
            }
          for (int z = 0; z < section.Zones.Count; z++)
          {
            var zone = section.Zones[z];
            var zbbox = zone.BoundingPolygon.BoundingBox;
            if (bc.Contains(zbbox, pixelTolerance) || zbbox.Contains(bc, pixelTolerance))
            {
              zone.Dispose();
              section.Zones.RemoveAt(z);
              z--;
              continue;
            }
          }
        }
      }
    }  
  }
}
