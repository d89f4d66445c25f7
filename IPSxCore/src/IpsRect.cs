/*
 * Mutable rectangle of four int edges with no ordering check; IsEmpty is true only when every edge
 * is zero, not for any zero-area rectangle.
 */
namespace IPSxCore
{
    public class IpsRect
    {
        public int Top { get; set; }
        public int Left { get; set; }
        public int Bottom { get; set; }
        public int Right { get; set; }

        public IpsRect(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public IpsRect()
        {
        }

        public bool IsEmpty => Top == 0 && Left == 0 && Bottom == 0 && Right == 0;
    }
}
