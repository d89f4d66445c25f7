/*
 * Geometry helpers for IpsRect, a rectangle held as Top, Left, Bottom and Right edges, plus
 * conversions to IDRS, Int32Rect and Rect. Two special values run through the code: all four edges
 * at -1 means anywhere (the whole page), and all four at 0 means empty; the containment and
 * overlap tests treat anywhere as matching, and several formatters and converters return early for
 * it. The void methods overwrite the rectangle's own fields, so code that needs the old edges
 * clones first, as Rotate does. Coordinates are pixels or centi-inches; the conversion methods and
 * Adjust move between the two.
 */
using System.Linq;
using System.Windows;
using System.Drawing.Imaging;

using Int32Rect = System.Windows.Int32Rect;


namespace IPSxCore
{
    public static class IpsRectExtensions
    {
        /// <summary>
        /// Negative edges, including the -1 of an anywhere rectangle, are raised to 0; the IDRS
        /// rectangle takes the same top, left, bottom, right order.
        /// </summary>
        public static IDRSNET.CIDRSRect ToIdrs(this IpsRect ipsRect)
        {
            return new IDRSNET.CIDRSRect((ipsRect.Top < 0 ? 0 : ipsRect.Top),
                                         (ipsRect.Left < 0 ? 0 : ipsRect.Left),
                                         (ipsRect.Bottom < 0 ? 0 : ipsRect.Bottom),
                                         (ipsRect.Right < 0 ? 0 : ipsRect.Right));
        }

        public static bool IsEmpty(this IpsRect rect) { return rect.Top == 0 && rect.Left == 0 && rect.Right == 0 && rect.Bottom == 0; }
        public static bool IsAnywhere(this IpsRect rect) { return rect.Top == -1 && rect.Left == -1 && rect.Right == -1 && rect.Bottom == -1; }

        /// <summary>
        /// Valid means anywhere, or a non-negative origin with strictly positive width and height;
        /// a zero-area rectangle such as the empty one fails.
        /// </summary>
        public static bool IsValid(this IpsRect rect) { return rect.IsAnywhere() || (rect.Top >= 0 && rect.Left >= 0 && rect.Bottom > rect.Top && rect.Right > rect.Left); }
        /// <summary>
        /// Also requires the far edges to fit the page; an edge equal to the size passes, e.g.
        /// Right 100 on width 100.
        /// </summary>
        public static bool IsValid(this IpsRect rect, int width, int height) { return rect.IsAnywhere() || (rect.IsValid() && rect.Bottom <= height && rect.Right <= width); }
        /// <summary>
        /// Widens the allowed page by epsilon on the right and bottom only, e.g. Right 102 on width
        /// 100 passes with epsilon 2.
        /// </summary>
        public static bool IsValid(this IpsRect rect, int width, int height, int epsilon) { return rect.IsValid(width + epsilon, height + epsilon); }

        public static int GetWidth(this IpsRect rect) { return rect.Right - rect.Left; }
        public static int GetHeight(this IpsRect rect) { return rect.Bottom - rect.Top; }

        /// <summary>
        /// True when both the width and the height of rect lie within tolerance of the given size.
        /// </summary>
        public static bool AreClose(this IpsRect rect, int width, int height, int tolerance) { return IPSxCore.Extensions.Values.AreClose(width, rect.GetWidth(), tolerance) && IPSxCore.Extensions.Values.AreClose(height, rect.GetHeight(), tolerance); }
        /// <summary>
        /// Anywhere overlaps everything; otherwise the comparisons are strict, so two rectangles
        /// that only share an edge (one's Right equals the other's Left) do not intersect.
        /// </summary>
        public static bool Intersect(this IpsRect rect, IpsRect other, int tolerance = 0)
        {
            if (rect.IsAnywhere() || other.IsAnywhere()) return true;
            else return rect.Left < other.Right && rect.Right > other.Left && rect.Top < other.Bottom && rect.Bottom > other.Top;
        }

        /// <summary>
        /// Edges are inclusive, so a point exactly on Right or Bottom counts as inside; anywhere is
        /// not special-cased here and acts as the box -1..-1.
        /// </summary>
        public static bool Contains(this IpsRect rect, int x, int y) { return rect.Top <= y && y <= rect.Bottom && rect.Left <= x && x <= rect.Right; }
        /// <summary>
        /// Grows the box by tolerance on every side before the inclusive test, e.g. with tolerance
        /// 5 a point 4 units left of Left still counts.
        /// </summary>
        public static bool Contains(this IpsRect rect, int x, int y, int tolerance)
        {
            return rect.Top - tolerance <= y && y <= rect.Bottom + tolerance && rect.Left - tolerance <= x && x <= rect.Right + tolerance;
        }
        public static bool Contains(this IpsRect rect, IpsPoint pt, int tolerance) { return rect.Contains(pt.X, pt.Y, tolerance); }

        /// <summary>
        /// Inclusive containment; an anywhere container holds everything, while an anywhere other
        /// is compared as the -1 box.
        /// </summary>
        public static bool Contains(this IpsRect rect, IpsRect other)
        {
            if (rect.IsAnywhere()) return true;
            else return rect.Top <= other.Top && other.Bottom <= rect.Bottom && rect.Left <= other.Left && other.Right <= rect.Right;

        }
        /// <summary>
        /// Same test with the container grown by tolerance on each side.
        /// </summary>
        public static bool Contains(this IpsRect rect, IpsRect other, int tolerance) 
        {
            if (rect.IsAnywhere()) return true;
            else return rect.Top - tolerance <= other.Top && other.Bottom <= rect.Bottom + tolerance && rect.Left - tolerance <= other.Left && other.Right <= rect.Right + tolerance;
        }

        /// <summary>
        /// Null or empty gives null. Anywhere uses the page centre; otherwise the midpoint is found
        /// with integer division, e.g. Left 10 and Right 15 give X 12.
        /// </summary>
        public static IpsPoint GetCenter(this IpsRect rect, IDRSNET.CPage page)
        {
            if (rect == null || rect.IsEmpty()) return null;
            else if (rect.IsAnywhere()) return new IpsPoint((int)page.Width / 2, (int)page.Height / 2);
            else return new IpsPoint(rect.Left + (rect.Right - rect.Left) / 2, rect.Top + (rect.Bottom - rect.Top) / 2);
        }

        public static IpsRect Clone(this IpsRect rect) { return new IpsRect(rect.Top, rect.Left, rect.Bottom, rect.Right); }

        public static void Set(this IpsRect rect, int top, int left, int bottom, int right)
        {
            rect.Bottom = bottom;
            rect.Left = left;
            rect.Right = right;
            rect.Top = top;
        }
        public static void Set(this IpsRect rect, IpsPoint start, IpsPoint end)
        {
            rect.Bottom = end.Y;
            rect.Left = start.X;
            rect.Right = end.X;
            rect.Top = start.Y;
        }

        public static void Translate(this IpsRect rect, int x, int y)
        {
            rect.Bottom += y;
            rect.Left += x;
            rect.Right += x;
            rect.Top += y;
        }

        /// <summary>
        /// Keeps the size and puts the top-left corner at (x, y). Bottom and Right are computed
        /// before Top and Left are overwritten because they need the old origin: Left 10, Top 20,
        /// Right 30, Bottom 50 moved to 0,0 becomes Left 0, Top 0, Right 20, Bottom 30.
        /// </summary>
        public static void Move(this IpsRect rect, int x, int y)
        {
            rect.Bottom = (rect.Bottom + y) - rect.Top;
            rect.Right = (rect.Right + x) - rect.Left;
            rect.Left = x;
            rect.Top = y;
        }
        /// <summary>
        /// Each side moves out by value, so width and height each grow by twice value; a negative
        /// value shrinks the rectangle.
        /// </summary>
        public static void Inflate(this IpsRect rect, int value)
        {
            rect.Bottom += value;
            rect.Left -= value;
            rect.Right += value;
            rect.Top -= value;
        }

        /// <summary>
        /// Turns rect into the bounding box of both; the new edges are held in locals and written
        /// at the end, so every comparison sees the original rect.
        /// </summary>
        public static void Union(this IpsRect rect, IpsRect other)
        {
            int top = rect.Top, left = rect.Left, right = rect.Right, bottom = rect.Bottom;
            if (other.Top < rect.Top) top = other.Top;
            if (other.Left < rect.Left) left = other.Left;
            if (other.Right > rect.Right) right = other.Right;
            if (other.Bottom > rect.Bottom) bottom = other.Bottom;
            rect.Bottom = bottom;
            rect.Left = left;
            rect.Right = right;
            rect.Top = top;
        }

        /// <summary>
        /// Clamps every edge into 0..w and 0..h, then keeps at least one unit of width and height:
        /// if the horizontal edges collapse to one value, Right becomes 1 when they sit at 0,
        /// otherwise Left moves one below Right. With w 100, Left 150 and Right 200 both clamp to
        /// 100, then Left becomes 99.
        /// </summary>
        public static void Clamp(this IpsRect rect, int w, int h)
        {
            int top = rect.Top, left = rect.Left, right = rect.Right, bottom = rect.Bottom;
            rect.Bottom = bottom > h ? h : bottom < 0 ? 0 : bottom;
            rect.Left = left < 0 ? 0 : left > w ? w : left;
            rect.Right = right > w ? w : right < 0 ? 0 : right;
            rect.Top = top < 0 ? 0 : top > h ? h : top;
            if (rect.Left == rect.Right)
            {
                if (rect.Left == 0) rect.Right = 1; else rect.Left = rect.Right - 1;
            }
            if (rect.Top == rect.Bottom)
            {
                if (rect.Top == 0) rect.Bottom = 1; else rect.Top = rect.Bottom - 1;
            }
        }

        /// <summary>
        /// Lighter clamp: near edges are only raised to 0 and far edges only lowered to the page
        /// size, so a Left above w or a Top above h stays as it is; the same one-unit minimum then
        /// applies.
        /// </summary>
        public static void ClampDimOnPage(this IpsRect rect, int w, int h)
        {
            int top = rect.Top, left = rect.Left, right = rect.Right, bottom = rect.Bottom;
            rect.Bottom = bottom > h ? h : bottom;
            rect.Left = left < 0 ? 0 : left;
            rect.Right = right > w ? w : right;
            rect.Top = top < 0 ? 0 : top;
            if (rect.Left == rect.Right)
            {
                if (rect.Left == 0) rect.Right = 1; else rect.Left = rect.Right - 1;
            }
            if (rect.Top == rect.Bottom)
            {
                if (rect.Top == 0) rect.Bottom = 1; else rect.Top = rect.Bottom - 1;
            }
        }

        /// <summary>
        /// Each edge is multiplied by a float factor and truncated toward zero, e.g. 0.5 turns 15
        /// into 7.
        /// </summary>
        public static void Scale(this IpsRect rect, float scale)
        {
            rect.Bottom = (int)(rect.Bottom * scale);
            rect.Left = (int)(rect.Left * scale);
            rect.Right = (int)(rect.Right * scale);
            rect.Top = (int)(rect.Top * scale);
        }

        /// <summary>
        /// Scales by scale/divide in 64-bit arithmetic, so the product cannot overflow an int
        /// before the division; e.g. 50 centi-inches at resolution 300 gives 50*300/100 = 150.
        /// sizeX and sizeY cap only the upper side of the results, and -1 means no cap.
        /// </summary>
        public static void MulDiv(this IpsRect rect, int scale, int divide, int sizeX = -1, int sizeY = -1)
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
        /// Worked case of the order: X 7 with scale 3 and divide 2 gives 21/2 = 10, whereas
        /// dividing first would give 3*3 = 9.
        /// </summary>
        public static Int32Rect GetScaled(this Int32Rect rect, int scale, int divide)
        {
            //Crucial for clone search; must be multiplied first and divided last
            var scaled = new Int32Rect(rect.X * scale / divide, rect.Y * scale / divide, rect.Width * scale / divide, rect.Height * scale / divide);
            return scaled;
        }
        /// <summary>
        /// Percentage scaling per axis, where 100 leaves an axis unchanged; X edges use scaleX and
        /// Y edges use scaleY, e.g. scaleX 150 turns Right 40 into 60.
        /// </summary>
        public static void Scale(this IpsRect rect, int scaleX, int scaleY)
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
        /// Rotates within a width by height page after reducing the angle to 0..359, so -90 acts as
        /// 270. A clone keeps the old edges because each new edge is derived from them. An angle
        /// that is not a multiple of 90 throws.
        /// </summary>
        public static void Rotate(this IpsRect rect, int angle, int width, int height)
        {
            angle %= 360;
            if (angle < 0) angle += 360;
            if (angle == 0) return;
            var clone = rect.Clone();
            switch (angle)
            {
                // On a 100 by 50 page, Left 10, Top 5, Right 30, Bottom 20 becomes Left 5, Top 70,
                // Right 20, Bottom 90; the old vertical extent becomes the horizontal one.
                case 90:
                    rect.Bottom = width - clone.Left;
                    rect.Left = clone.Top;
                    rect.Right = clone.Bottom;
                    rect.Top = width - clone.Right;
                    break;
                case 180:
                    rect.Bottom = height - clone.Top;
                    rect.Left = width - clone.Right;
                    rect.Right = width - clone.Left;
                    rect.Top = height - clone.Bottom;
                    break;
                case 270:
                    rect.Bottom = clone.Right;
                    rect.Left = height - clone.Bottom;
                    rect.Right = height - clone.Top;
                    rect.Top = clone.Left;
                    break;
                default: throw new System.ArgumentException("angle must be 0, 90, 180 or 270");
            }
        }

        /// <summary>
        /// Pixels to centi-inches through the float factor 100/resolution, e.g. 150 pixels at 300
        /// become 50. Anywhere returns early so its -1 edges stay unchanged.
        /// </summary>
        public static void ConvertToCentiInch(this IpsRect rect, int resolution)
        {
            if (rect.IsAnywhere()) return;
            rect.Scale(100.0f / resolution);
        }
        /// <summary>
        /// The reverse direction uses MulDiv with no size cap, e.g. 50 centi-inches at 300 become
        /// 150 pixels.
        /// </summary>
        public static void ConvertCentiInchToPixel(this IpsRect rect, int resolution)
        {
            if (rect.IsAnywhere()) return;
            rect.MulDiv(resolution, 100, -1, -1);
        }

        /// <summary>
        /// Turns a centi-inch rectangle into page pixels: anywhere becomes the full page, and any
        /// other rectangle is scaled by resolution/100, shifted by (x, y) and clamped. Both paths
        /// then rotate by angle. Returns false without rotating when resolution is 1 or less, or
        /// when the clamped edges leave no area.
        /// </summary>
        public static bool Adjust(this IpsRect rect, int angle, int x, int y, int width, int height, int resolution)
        {
            if (rect.IsAnywhere())
            {
                rect.Bottom = height;
                rect.Left = 0;
                rect.Right = width;
                rect.Top = 0;
            }
            else
            {
                if (resolution <= 1) return false;
                rect.Scale(resolution / 100.0f);
                rect.Translate(x, y);
                rect.Clamp(width, height);
                if (rect.Top >= rect.Bottom) return false;
                if (rect.Left >= rect.Right) return false;
            }
            // Rotation comes last, so it works on page pixels and receives the unrotated width and
            // height.
            rect.Rotate(angle, width, height);
            return true;
        }

        public static bool Adjust(this IpsRect rect, int angle, int width, int height, int resolution) { return rect.Adjust(angle, 0, 0, width, height, resolution); }

        /// <summary>
        /// Places a strip 3.75 times resolution wide inside 30-unit margins along one side of the
        /// page, then reports whether the result is valid. At resolution 200 the strip is 750, so
        /// for Left on a 2000-wide page the right edge is min(1000, 750) = 750. Returns false at
        /// once when the page is no larger than the margins.
        /// </summary>
        public static bool Assign(this IpsRect rect, Location location, int width, int height, int resolution)
        {
            const int vertMargin = 30, leftMargin = 30;
            if ((width - leftMargin) <= 0 || (height - vertMargin) <= 0) return false;
            int Height = (int)(3.75 * resolution);
            switch (location)
            {
                // If the strip is wider than the page, it is first cut to the width minus the left
                // margin, which puts Right at 30.
                case Location.None:
                    if (Height > width) Height = width - leftMargin;
                    rect.Set(vertMargin, leftMargin, height - vertMargin, width - Height);
                    break;
                case Location.Left:
                    int rightMost = width / 2;
                    if (rightMost > Height) rightMost = Height;
                    rect.Set(vertMargin, leftMargin, height, rightMost);
                    break;
                // The strip ends 30 units in from the right edge, and its left edge is floored at
                // 0.
                case Location.Right:
                    int RightMost = width - leftMargin;
                    int LeftMost = RightMost - Height;
                    if (LeftMost < 0) LeftMost = 0;
                    rect.Set(vertMargin, LeftMost, height, RightMost);
                    break;
                // Top and Bottom both span the width between the margins; the strip height is
                // capped by the page height, or floored at 0 for Bottom.
                case Location.Top:
                    if (Height > height) Height = height;
                    rect.Set(vertMargin, leftMargin, Height, width - leftMargin);
                    break;
                case Location.Bottom:
                    int TopMost = height - vertMargin;
                    int BottomMost = TopMost - Height;
                    if (BottomMost < 0) BottomMost = 0;
                    rect.Set(BottomMost, leftMargin, TopMost, width - leftMargin);
                    break;
            }
            // A Location outside these five cases leaves rect untouched, and only its existing
            // edges are tested; a Top strip shorter than the 30-unit top margin also fails here.
            return rect.IsValid();
        }

        /// <summary>
        /// Compact text of the form left,top-widthxheight, e.g. 10,20-30x40, or the word empty or
        /// anywhere.
        /// </summary>
        public static string GetString(this IpsRect rect) { return rect == null || rect.IsEmpty() ? "empty" : rect.IsAnywhere() ? "anywhere" : $"{rect.Left},{rect.Top}-{rect.GetWidth()}x{rect.GetHeight()}"; }
        /// <summary>
        /// Converts to the requested unit first, then fills that unit's format string from Options
        /// with X, Y, width and height.
        /// </summary>
        public static string GetString(this IpsRect rect, Unit unit, ImageInfo info) 
        {
            if (rect == null || rect.IsEmpty()) return "empty"; 
            else if (rect.IsAnywhere()) return "anywhere";
            else
            {
                var r = rect.ToRect(unit, info);
                return string.Format(Options.GetFormat(unit), r.X, r.Y, r.Width, r.Height);
            }
         }
        public static string GetLocation(this IpsRect rect) { return rect == null || rect.IsEmpty() ? "empty" : rect.IsAnywhere() ? "anywhere" : string.Format("{0}, {1}", rect.Left, rect.Top); }
        /// <summary>
        /// Here anywhere is shown as page, not as anywhere.
        /// </summary>
        public static string GetDimension(this IpsRect rect) { return rect == null || rect.IsEmpty() ? "empty" : rect.IsAnywhere() ? "page" : string.Format("{0}x{1}", rect.GetWidth(), rect.GetHeight()); }

        /// <summary>
        /// Null gives Int32Rect.Empty; otherwise the edges become an origin plus a size, with no
        /// special case for anywhere.
        /// </summary>
        public static Int32Rect ToInt32(this IpsRect rect) { return rect == null ? Int32Rect.Empty : new Int32Rect(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top); }

        /// <summary>
        /// Edges are treated as centi-inches and converted through info; without info the raw edges
        /// come back as x, y, width and height. Percent is split into a horizontal conversion for X
        /// and width and a vertical one for Y and height.
        /// </summary>
        public static Rect ToRect(this IpsRect rect, Unit unit, ImageInfo info)
        {
            if (info == null) return new Rect(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
            else if (unit == Unit.Percent) return new Rect(info.CentiInchTo(rect.Left, Unit.HorizontalPercent), info.CentiInchTo(rect.Top, Unit.VerticalPercent), info.CentiInchTo(rect.GetWidth(), Unit.HorizontalPercent), info.CentiInchTo(rect.GetHeight(), Unit.VerticalPercent));
            else return new Rect(info.CentiInchTo(rect.Left, unit), info.CentiInchTo(rect.Top, unit), info.CentiInchTo(rect.GetWidth(), unit), info.CentiInchTo(rect.GetHeight(), unit));
        }

        /// <summary>
        /// For Rect the anywhere marker is origin -1,-1 with zero size, unlike IpsRect's four -1
        /// edges.
        /// </summary>
        public static bool IsAnywhere(this Rect rect) { return rect.X == -1 && rect.Y == -1 && rect.Width == 0 && rect.Height == 0; }

        /// <summary>
        /// Inclusive point test with a default 20-unit margin on every side.
        /// </summary>
        public static bool Contains(this Int32Rect rect, int x, int y, int tolerance = 20) { return rect.Y - tolerance <= y && y <= rect.Y + rect.Height + tolerance && rect.X - tolerance <= x && x <= rect.X + rect.Width + tolerance; }

        /// <summary>
        /// Reverse of ToInt32: X, Y, width and height become top, left, bottom and right.
        /// </summary>
        public static IpsRect ToIps(this Int32Rect rect) { return new IpsRect(rect.Y, rect.X, rect.Y + rect.Height, rect.X + rect.Width); }
    }
}
