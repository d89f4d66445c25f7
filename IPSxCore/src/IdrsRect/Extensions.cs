/*
 * Geometry helpers for IDRS rectangles stored as Top, Left, Bottom and Right, plus conversions to
 * and from WPF Int32Rect and Rect. All four sides at -1 is the "anywhere" sentinel meaning the
 * whole page, and all four at 0 means empty; most checks handle these first. Most methods change
 * the rectangle in place. Adjust chains the others to turn a centi-inch zone into a clamped pixel
 * rectangle, offset and rotated on the page image; the unit converters and ToRect move between
 * centi-inches, pixels and display units.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using IdrsLanguage;
using IdrsPage;
using IDRSNET;
using IPSxCore;
using static IPSxCore.Options;
using Int32Rect = System.Windows.Int32Rect;           


namespace IdrsRect
{
  public static class Extensions
  {

    public static IpsRect  ToIps(this IDRSNET.CIDRSRect ipsRect)
    {
      return new IpsRect ( ipsRect.Top, ipsRect.Left, ipsRect.Bottom, ipsRect.Right );
    }

    public static bool IsEmpty(this CIDRSRect rect)
    {
      return rect.Top == 0 && rect.Left == 0 && rect.Right == 0 && rect.Bottom == 0;
    }
      
    public static bool IsAnywhere(this CIDRSRect rect)
    {
      return rect.Top == -1 && rect.Left == -1 && rect.Right == -1 && rect.Bottom == -1;
    }

    /// <summary>
    /// Anywhere is always valid. Otherwise the origin must be non-negative with positive width and
    /// height, so (top 0, left 0, bottom 10, right 10) passes and a zero-area rect fails.
    /// </summary>
    public static bool IsValid(this CIDRSRect rect)
    {
      return IsAnywhere(rect) || ( IsEmpty(rect) == false && rect.Top >= 0 && rect.Left >= 0 && rect.Bottom > rect.Top && rect.Right > rect.Left );
    }

    /// <summary>
    /// Right may equal width and Bottom may equal height, so a rect covering the whole image fits.
    /// </summary>
    public static bool IsValid(this CIDRSRect rect, int width, int height)
    {
      return IsAnywhere(rect) || ( rect.IsValid() && rect.Bottom <= height && rect.Right <= width );
    }

    /// <summary>
    /// Widens the allowed bounds by epsilon on the right and bottom only.
    /// </summary>
    public static bool IsValid(this CIDRSRect rect, int width, int height, int epsilon)
    {
      return rect.IsValid(width + epsilon, height + epsilon);
    }

    public static int GetWidth(this CIDRSRect rect)
    {
      return rect.Right - rect.Left;
    }

    public static int GetHeight(this CIDRSRect rect)
    {
      return rect.Bottom - rect.Top;
    }

    public static bool AreClose(this CIDRSRect rect, int width, int height, int tolerance)
    {
      return IPSxCore.Extensions.Values.AreClose(width, rect.GetWidth(), tolerance) && IPSxCore.Extensions.Values.AreClose(height, rect.GetHeight(), tolerance);
    }

    /// <summary>
    /// Anywhere on either side always intersects. The comparisons are strict, so rects that only
    /// share an edge do not count.
    /// </summary>
    public static bool Intersect(this CIDRSRect rect, CIDRSRect other, int tolerance = 0)
    {
      if (IsAnywhere(rect) || IsAnywhere(other))
        return true;
      return ( rect.Left < other.Right && rect.Right > other.Left && rect.Top < other.Bottom && rect.Bottom > other.Top );
    }

    /// <summary>
    /// All four edges are inclusive.
    /// </summary>
    public static bool Contains(this CIDRSRect rect, int x, int y)
    {
      return rect.Top <= y && y <= rect.Bottom && rect.Left <= x && x <= rect.Right;
    }

    public static bool Contains(this CIDRSRect rect, int x, int y, int tolerance)
    {
      return rect.Top - tolerance <= y && y <= rect.Bottom + tolerance && rect.Left - tolerance <= x && x <= rect.Right + tolerance;
    }

    public static bool Contains(this CIDRSRect rect, IDRSNET.CIDRSPoint pt, int tolerance)
    {
      return rect.Contains(pt.X, pt.Y, tolerance);
    }

    public static bool Contains(this CIDRSRect rect, CIDRSRect other)
    {
      if (IsAnywhere(rect))
        return true;
      return rect.Top <= other.Top && other.Bottom <= rect.Bottom && rect.Left <= other.Left && other.Right <= rect.Right;
    }

    /// <summary>
    /// The tolerance widens this rect by the same amount on every side before testing containment.
    /// </summary>
    public static bool Contains(this CIDRSRect rect, CIDRSRect other, int tolerance)
    {
      if (IsAnywhere(rect))
        return true;
      return rect.Top - tolerance <= other.Top && other.Bottom <= rect.Bottom + tolerance && rect.Left - tolerance <= other.Left && other.Right <= rect.Right + tolerance;
    }

    public static IDRSNET.CIDRSPoint GetCenter(this CIDRSRect rect, IDRSNET.CPage page)
    {
      // Null and empty both return null; the comparison with false covers the null case of the
      // conditional call.
      if (rect?.IsEmpty() != false)
        return null;
      if (rect.IsAnywhere())
        return new IDRSNET.CIDRSPoint((int)page.Width / 2, (int)page.Height / 2);
      // Integer halves round down: left 0, right 11 gives x = 5.
      return new IDRSNET.CIDRSPoint (rect.Left + (rect.Right - rect.Left) / 2, rect.Top + (rect.Bottom - rect.Top) / 2);
    }

    public static CIDRSRect Clone(this CIDRSRect rect)
    {
      return new IDRSNET.CIDRSRect(rect.Top, rect.Left, rect.Bottom, rect.Right);
    }

    public static void Set(this CIDRSRect rect, int top, int left, int bottom, int right)
    {
      rect.Bottom = bottom;
      rect.Left = left;
      rect.Right = right;
      rect.Top = top;
    }

    public static void Set(this CIDRSRect rect, CIDRSPoint start, CIDRSPoint end)
    {
      rect.Bottom = end.Y;
      rect.Left = start.X;
      rect.Right = end.X;
      rect.Top = start.Y;
    }

    public static void Translate(this CIDRSRect rect, int x, int y)
    {
      rect.Bottom += y; 
      rect.Left += x; 
      rect.Right += x;
      rect.Top += y;
    }

    /// <summary>
    /// Unlike Translate, Move places the top-left at (x, y) and keeps the size: left 10, top 20,
    /// right 30, bottom 50 moved to (0, 0) becomes right 20, bottom 30.
    /// </summary>
    public static void Move(this CIDRSRect rect, int x, int y)
    {
      rect.Bottom += y - rect.Top; 
      rect.Right += x - rect.Left;
      rect.Left = x; 
      rect.Top = y;
    }

    /// <summary>
    /// Grows every side by value; a negative value shrinks the rect.
    /// </summary>
    public static void Inflate(this CIDRSRect rect, int value)
    {
      rect.Bottom += value; 
      rect.Left -= value; 
      rect.Right += value;
      rect.Top -= value;
    }

    /// <summary>
    /// Grows this rect in place to the bounding box of both; the sentinels get no special handling
    /// here.
    /// </summary>
    public static void Union(this CIDRSRect rect, CIDRSRect other)
    {
      var top = rect.Top;
      var left = rect.Left;
      var right = rect.Right;
      var bottom = rect.Bottom;
      if (other.Top < rect.Top)
        top = other.Top;
      if (other.Left < rect.Left)
        left = other.Left;
      if (other.Right > rect.Right)
        right = other.Right;
      if (other.Bottom > rect.Bottom)
        bottom = other.Bottom;
      rect.Bottom = bottom;
      rect.Left = left;
      rect.Right = right;
      rect.Top = top;
    }

    /// <summary>
    /// Each edge is clamped to 0..w or 0..h. A side that collapses is reopened to one pixel: left =
    /// right = w becomes left w - 1, and left = right = 0 becomes right 1.
    /// </summary>
    public static void Clamp(this CIDRSRect rect, int w, int h)
    {
      var top = rect.Top;
      var left = rect.Left;
      var right = rect.Right;
      var bottom = rect.Bottom;
      rect.Bottom = bottom > h ? h : bottom < 0 ? 0 : bottom;
      rect.Left = left < 0 ? 0 : left > w ? w : left;
      rect.Right = right > w ? w : right < 0 ? 0 : right;
      rect.Top = top < 0 ? 0 : top > h ? h : top;
      if (rect.Left == rect.Right)
      {
        if (rect.Left == 0)
          rect.Right = 1;
        else
          rect.Left = rect.Right - 1;
      }
      if (rect.Top == rect.Bottom)
      {
        if (rect.Top == 0)
          rect.Bottom = 1;
        else
          rect.Top = rect.Bottom - 1;
      }
    }

    /// <summary>
    /// The casts truncate toward zero.
    /// </summary>
    public static void Scale(this CIDRSRect rect, float scale)
    {
      rect.Bottom = (int)(rect.Bottom * scale); 
      rect.Left = (int)(rect.Left * scale); 
      rect.Right = (int)(rect.Right * scale);
      rect.Top = (int)(rect.Top * scale);
    }

    /// <summary>
    /// Works in long so coordinate times scale cannot overflow int before the division. sizeX and
    /// sizeY only cap coordinates from above, and -1 turns a cap off. Example: 150 * 300 / 100 =
    /// 450.
    /// </summary>
    public static void MulDiv(this CIDRSRect rect, int scale, int divide, int sizeX = -1, int sizeY = -1)
    {
      long top = rect.Top;
      long left = rect.Left;
      long right = rect.Right;
      long bottom = rect.Bottom;
      top *= scale;
      top /= divide;
      left *= scale;
      left /= divide;
      right *= scale;
      right /= divide;
      bottom *= scale;
      bottom /= divide;
      if (sizeY > -1 && top > sizeY) top = sizeY;
      if (sizeX > -1 && left > sizeX) left = sizeX;
      if (sizeX > -1 && right > sizeX) right = sizeX;
      if (sizeY > -1 && bottom > sizeY) bottom = sizeY;
      rect.Bottom = (int)bottom;
      rect.Left = (int)left;
      rect.Right = (int)right;
      rect.Top = (int)top;
    }

    /// <summary>
    /// Multiplies before dividing to keep precision: X = 5 with 3/2 gives 7, not 5.
    /// </summary>
    public static Int32Rect GetScaled(this Int32Rect rect, int scale, int divide)
    {
      var scaled = new Int32Rect(rect.X * scale / divide, rect.Y * scale / divide, rect.Width * scale / divide, rect.Height * scale / divide);
      return scaled;
    }

    /// <summary>
    /// scaleX and scaleY are percentages, so 50 halves a coordinate and 200 doubles it.
    /// </summary>
    public static void Scale(this CIDRSRect rect, int scaleX, int scaleY)
    {
      long top = rect.Top;
      long left = rect.Left;
      long right = rect.Right;
      long bottom = rect.Bottom;
      top *= scaleY;
      top /= 100;
      left *= scaleX;
      left /= 100;
      right *= scaleX;
      right /= 100;
      bottom *= scaleY;
      bottom /= 100;
      rect.Bottom = (int)bottom;
      rect.Left = (int)left;
      rect.Right = (int)right;
      rect.Top = (int)top;
    }

    /// <summary>
    /// The angle is normalised into 0..359 first, so -90 is treated as 270. width and height
    /// describe the image before rotation. The clone holds the old edges while the fields are
    /// overwritten. Example at 90: width 100, left 10, right 30, top 5, bottom 15 becomes top 70,
    /// bottom 90, left 5, right 15.
    /// </summary>
    public static void Rotate(this CIDRSRect rect, int angle, int width, int height)
    {
      angle %= 360;
      if (angle < 0)
        angle += 360;
      if (angle == 0)
        return;
      var clone = rect.Clone();
      switch(angle)
      {
        case 90:
          rect.Bottom = width - clone.Left;
          rect.Left = clone.Top;
          rect.Right =  clone.Bottom;
          rect.Top = width - clone.Right;
          break;
        case 180:
          rect.Bottom = height  - clone.Top;
          rect.Left = width - clone.Right;
          rect.Right = width - clone.Left;
          rect.Top = height - clone.Bottom;
          break;
        case 270:
          rect.Bottom =  clone.Right;
          rect.Left = height - clone.Bottom;
          rect.Right = height - clone.Top;
          rect.Top = clone.Left;
          break;
        default:
          throw new ArgumentException("angle must be 0, 90, 180 or 270");
      }
    }

    /// <summary>
    /// Pixels times 100 over resolution: at 300 dpi, 600 px becomes 200. Anywhere is left as is.
    /// </summary>
    public static void ConvertToCentiInch(this CIDRSRect rect, int resolution)
    {
      if (IsAnywhere(rect))
        return;
      rect.Scale(100f / resolution);
    }
    /// <summary>
    /// Inverse of ConvertToCentiInch, done with integer MulDiv: 200 at 300 dpi becomes 600 px.
    /// </summary>
    public static void ConvertCentiInchToPixel(this CIDRSRect rect, int resolution)
    {
      if (IsAnywhere(rect))
        return;
      rect.MulDiv(resolution, 100);
    }

    /// <summary>
    /// A resolution of 1 or less returns false before the rect is touched. Otherwise centi-inch
    /// values become pixels, are offset by (x, y) and clamped to the image, and false comes back if
    /// the clamped rect is inverted. Rotation runs last, on pixel coordinates.
    /// </summary>
    public static bool Adjust(this CIDRSRect rect, int angle, int x, int y, int width, int height, int resolution)
    {
      // probably evil but I need 'anywhere' zone to form default layout with the rest of OcrZone anyway
      if (IsAnywhere(rect))
      {
        rect.Bottom = height;
        rect.Left = 0;
        rect.Right = width;
        rect.Top = 0;
        // no cropping
      }
      else
      {
        if (resolution <= 1)
          return false;
        // scale
        rect.Scale(resolution / 100f);
        rect.Translate(x, y);
        rect.Clamp(width, height);
        if (rect.Top >= rect.Bottom)
          return false;
        if (rect.Left >= rect.Right)
          return false;
      }
      rect.Rotate(angle, width, height);
      return true;
    }

    public static bool Adjust(this CIDRSRect rect, int angle, int width, int height, int resolution)
    {
      return rect.Adjust ( angle, 0, 0, width, height, resolution );
    }

    /// <summary>
    /// Sets a band of a page in pixels with 30-pixel margins. The band is 3.75 inches wide, e.g.
    /// 1125 px at 300 dpi. None keeps the page minus a right-hand strip of that width; the other
    /// locations place a strip of that size against the named edge. A location with no case leaves
    /// the rect as it was, and the IsValid result reports whether the page was large enough.
    /// </summary>
    public static bool Assign(this CIDRSRect rect, Location location, int width, int height, int resolution)
    {
      int margin = 30;
      int ixMargin = 30;
      if (width <= ixMargin || height <= margin)
        return false;
      int ixSize = (int)(3.75 * resolution);
      switch (location)
      {
        case Location.None:
          if (ixSize > width)
            ixSize = width - ixMargin;
          rect.Set(margin, ixMargin, height - margin, width - ixSize);
          break;
        case Location.Left:
          int ixMid = width / 2;
          if (ixMid > ixSize)
            ixMid = ixSize;
          rect.Set(margin, ixMargin, height, ixMid);
          break;
        case Location.Right:
          int ixRight = width - ixMargin;
          int ixLeft = ixRight - ixSize;
          if (ixLeft < 0)
            ixLeft = 0;
          rect.Set(margin, ixLeft, height, ixRight);
          break;
        case Location.Top:
          if (ixSize > height)
            ixSize = height;
          rect.Set(margin, ixMargin, ixSize, width - ixMargin);
          break;
        case Location.Bottom:
          int ixBottom = height - margin;
          int ixTop = ixBottom - ixSize;
          if (ixTop < 0)
            ixTop = 0;
          rect.Set(ixTop, ixMargin, ixBottom, width - ixMargin);
          break;
      }
      return rect.IsValid();
    }
    /// <summary>
    /// Formats as "left,top-widthxheight", e.g. "10,20-30x40".
    /// </summary>
    public static string GetString(this CIDRSRect rect)
    {
      if (rect == null || rect.IsEmpty())
        return "empty";
      if (rect.IsAnywhere())
        return "anywhere";
      return string.Format("{0},{1}-{2}x{3}", rect.Left, rect.Top, rect.GetWidth(), rect.GetHeight());
    }
    /// <summary>
    /// Values go through ToRect, so they appear in the requested unit using the format Options
    /// gives for it.
    /// </summary>
    public static string GetString(this CIDRSRect rect, Unit unit, ImageInfo info)
    {
      if (rect == null || rect.IsEmpty())
        return "empty";
      if (rect.IsAnywhere())
        return "anywhere";
      var roi = rect.ToRect(unit, info);
      return string.Format(Options.GetFormat(unit), roi.X, roi.Y, roi.Width, roi.Height);
    }
    public static string GetLocation(this CIDRSRect rect)
    {
      if (rect == null || rect.IsEmpty())
        return "empty";
      if (rect.IsAnywhere())
        return "anywhere";
      return string.Format("{0}, {1}", rect.Left, rect.Top);
    }
    public static string GetDimension(this CIDRSRect rect)
    {
      if (rect == null || rect.IsEmpty())
        return "empty";
      // The anywhere sentinel reads as "page" here, where the other formatters say "anywhere".
      if (rect.IsAnywhere())
        return "page";
      return string.Format("{0}x{1}", rect.GetWidth(), rect.GetHeight());
    }

    public static Int32Rect ToInt32(this CIDRSRect rect)
    {
      // A null rect gives Int32Rect.Empty; otherwise right and bottom become width and height.
      return rect == null ? Int32Rect.Empty : new Int32Rect(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
    }

    /// <summary>
    /// Without info the raw values pass through. With info the values are read as centi-inches;
    /// Percent is split into a horizontal and a vertical percent so each axis uses its own page
    /// size.
    /// </summary>
    public static Rect ToRect(this CIDRSRect rect, Unit unit, ImageInfo info)
    {
      if (info == null)
        return new Rect(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
      if (unit == Unit.Percent)
        return new Rect(info.CentiInchTo(rect.Left, Unit.HorizontalPercent), info.CentiInchTo(rect.Top, Unit.VerticalPercent), info.CentiInchTo(rect.GetWidth(), Unit.HorizontalPercent), info.CentiInchTo(rect.GetHeight(), Unit.VerticalPercent));
      return new Rect(info.CentiInchTo(rect.Left, unit), info.CentiInchTo(rect.Top, unit), info.CentiInchTo(rect.GetWidth(), unit), info.CentiInchTo(rect.GetHeight(), unit));
    }

    /// <summary>
    /// For a WPF Rect the anywhere sentinel is X = Y = -1 with zero size, not all four values at
    /// -1.
    /// </summary>
    public static bool IsAnywhere(this Rect rect)
    {
      return rect.X == -1 && rect.Y == -1 && rect.Width == 0 && rect.Height == 0;
    }

    /// <summary>
    /// Inclusive test with a 20-pixel margin by default on every side.
    /// </summary>
    public static bool Contains(this Int32Rect rect, int x, int y, int tolerance = 20)
    {
      return rect.Y - tolerance <= y && y <= rect.Y + rect.Height + tolerance && rect.X - tolerance <= x && x <= rect.X + rect.Width + tolerance;
    }

    /// <summary>
    /// Inverse of ToInt32: width and height become right and bottom edges.
    /// </summary>
    public static CIDRSRect ToIdrs(this Int32Rect rect)
    {
      return new IDRSNET.CIDRSRect(rect.Y, rect.X, rect.Y + rect.Height, rect.X + rect.Width);
    }
  }
}
