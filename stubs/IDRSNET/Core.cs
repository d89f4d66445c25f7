// Stand-in for the outside OCR/imaging SDK "IDRSNET": the engine handle, its exception, set-up and
// language helpers, the object array and the geometry types (rectangle, point, polygon).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IDRSNET
{
    /// <summary>The engine handle every SDK object is created with.</summary>
    public class CIDRS : IDisposable
    {
        public CIDRS() { }
        /// <summary>
        /// Dispose does nothing in this stub. The SDK's engine handle is disposed to release the
        /// engine it holds.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Base of the SDK objects that are created on an engine handle and disposed.</summary>
    public abstract class CIDRSObject : IDisposable
    {
        protected CIDRSObject() { }
        protected CIDRSObject(CIDRS idrs) { Idrs = idrs; }
        public CIDRS Idrs { get; protected set; }
        public virtual void Dispose() { }
    }

    public class CIDRSException : Exception
    {
        public CIDRSException(uint code, string message, string srcFile = null, int srcLine = 0, Exception inner = null)
            : base(message, inner)
        {
            ErCode = code;
            SrcFile = srcFile;
            SrcLine = srcLine;
            IdrsInnerException = inner;
        }

        public uint ErCode { get; }
        public Exception IdrsInnerException { get; }
        public string SrcFile { get; }
        public int SrcLine { get; }
    }

    /// <summary>Engine modules. Only the ones this stand-in implements report ready.</summary>
    public static class CIDRSSetup
    {
        public static bool IsExtensionReady(Extension extension)
        {
            // Barcode reading is done through ZXing.Net; there is no recognition engine for the
            // Arabic/Asian scripts or the optical barcode (OBR) module here.
            return extension == Extension.BARCODE;
        }
    }

    /// <summary>Language helpers: compatibility of languages and the character set they use.</summary>
    public static class CLngUtils
    {
        private const string Digits = "0123456789";
        private const string Latin = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        private const string Punctuation = " !\"#$%&'()*+,-./:;<=>?@[\\]_{}|~€£§°";

        private static readonly Dictionary<Language, string> Extras = new Dictionary<Language, string>
        {
            { Language.German, "ÄÖÜäöüß" },
            { Language.French, "ÀÂÆÇÈÉÊËÎÏÔŒÙÛÜŸàâæçèéêëîïôœùûüÿ" },
            { Language.Spanish, "ÁÉÍÑÓÚÜáéíñóúü¿¡" },
            { Language.Italian, "ÀÈÉÌÒÙàèéìòù" },
            { Language.Swedish, "ÅÄÖåäö" },
            { Language.Danish, "ÆØÅæøå" },
            { Language.Norwegian, "ÆØÅæøå" },
            { Language.Dutch, "ÉËÏÓÖÜéëïóöü" },
            { Language.Portuguese, "ÁÂÃÀÇÉÊÍÓÔÕÚáâãàçéêíóôõú" },
            { Language.Brazilian, "ÁÂÃÀÇÉÊÍÓÔÕÚáâãàçéêíóôõú" },
            { Language.Czech, "ÁČĎÉĚÍŇÓŘŠŤÚŮÝŽáčďéěíňóřšťúůýž" },
            { Language.Polish, "ĄĆĘŁŃÓŚŹŻąćęłńóśźż" },
            { Language.Hungarian, "ÁÉÍÓÖŐÚÜŰáéíóöőúüű" },
            { Language.Turkish, "ÇĞİÖŞÜçğıöşü" },
            { Language.Finnish, "ÄÖÅäöå" },
        };

        /// <summary>
        /// Two languages can be read together unless one needs a script of its own (Asian,
        /// Arabic/Farsi, Hebrew, Cyrillic-only or the banking fonts) that the other does not share.
        /// </summary>
        public static bool TestCompatibility(Language language, Language other)
        {
            return Script(language) == Script(other);
        }

        public static string ComputeCharset(Language language)
        {
            var n = (int)language;
            switch (language)
            {
                case Language.CMC7: return Digits + "ABCDE";
                case Language.E13BOptical: return Digits + "ABCD";
                case Language.OCRA1Numeric:
                case Language.OCRB1Numeric:
                case Language.Numeric: return Digits;
                case Language.OCRA1Eurobanking:
                case Language.OCRB1Eurobanking: return Digits + "+<>#";
                case Language.OCRA1Alphanumeric:
                case Language.OCRB1Alphanumeric: return Digits + "ABCDEFGHIJKLMNOPQRSTUVWXYZ<>+-/.,";
            }
            string extra;
            Extras.TryGetValue(language, out extra);
            if (Script(language) == 1)
                extra = "АБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдеёжзийклмнопрстуфхцчшщъыьэюя";
            else if (Script(language) == 2)
                extra = "ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩαβγδεζηθικλμνξοπρστυφχψω";
            return Digits + Latin + Punctuation + (extra ?? string.Empty);
        }

        public static string ComputeCharset(CIDRSObjArray<Language> languages)
        {
            var set = new StringBuilder();
            foreach (var language in languages)
                foreach (var c in ComputeCharset(language))
                    if (set.ToString().IndexOf(c) < 0) set.Append(c);
            return set.ToString();
        }

        // 0 Latin, 1 Cyrillic, 2 Greek, 3 Asian, 4 Arabic/Farsi, 5 Hebrew, 6 banking fonts.
        private static int Script(Language language)
        {
            var n = (int)language;
            if (n >= 47 && n <= 50) return 3;
            if (n == 126 || n == 127) return 4;
            if (language == Language.Hebrew) return 5;
            if (n >= 106 && n <= 114) return 6;
            if (language == Language.Greek) return 2;
            if (language == Language.Russian || language == Language.Byelorussian || language == Language.Ukrainian ||
                language == Language.Macedonian || language == Language.Bulgarian || language == Language.Serbian ||
                language == Language.BosnianCyrillic || language == Language.KazakhCyrillic || language == Language.MongolianCyrillic)
                return 1;
            return 0;
        }
    }

    /// <summary>The SDK's growable array.</summary>
    public class CIDRSObjArray<T> : List<T>, IDisposable
    {
        public CIDRSObjArray() { }
        public CIDRSObjArray(IEnumerable<T> items) : base(items) { }
        public uint GetCount() { return (uint)Count; }
        public T GetAt(uint index) { return this[(int)index]; }
        public void Dispose() { }
    }

    /// <summary>A rectangle in pixels, given as top, left, bottom, right.</summary>
    public class CIDRSRect
    {
        public CIDRSRect() { }

        public CIDRSRect(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public int Top { get; set; }
        public int Left { get; set; }
        public int Bottom { get; set; }
        public int Right { get; set; }
        public int Width { get { return Right - Left; } }
        public int Height { get { return Bottom - Top; } }

        public override string ToString()
        {
            return string.Format("({0},{1})-({2},{3})", Left, Top, Right, Bottom);
        }
    }

    public class CIDRSPoint
    {
        public CIDRSPoint() { }
        public CIDRSPoint(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>A closed polygon; its bounding box is kept in step with its points.</summary>
    public class CPolygon
    {
        public CPolygon() { Points = new List<CIDRSPoint>(); }

        public CPolygon(CIDRSRect rect) : this()
        {
            Points.Add(new CIDRSPoint(rect.Left, rect.Top));
            Points.Add(new CIDRSPoint(rect.Right, rect.Top));
            Points.Add(new CIDRSPoint(rect.Right, rect.Bottom));
            Points.Add(new CIDRSPoint(rect.Left, rect.Bottom));
        }

        public List<CIDRSPoint> Points { get; private set; }

        public CIDRSRect BoundingBox
        {
            get
            {
                if (Points.Count == 0) return new CIDRSRect();
                return new CIDRSRect(Points.Min(p => p.Y), Points.Min(p => p.X), Points.Max(p => p.Y), Points.Max(p => p.X));
            }
        }
    }

    public static class CPolygonUtils
    {
        /// <summary>True when the polygon's area and the rectangle overlap.</summary>
        public static bool IntersectsRectangle(CPolygon polygon, CIDRSRect rect)
        {
            if (polygon == null || rect == null || polygon.Points.Count == 0) return false;
            var box = polygon.BoundingBox;
            if (box.Right < rect.Left || box.Left > rect.Right || box.Bottom < rect.Top || box.Top > rect.Bottom)
                return false;
            // A point of either shape inside the other, or crossing edges, means they intersect.
            if (polygon.Points.Any(p => p.X >= rect.Left && p.X <= rect.Right && p.Y >= rect.Top && p.Y <= rect.Bottom))
                return true;
            var corners = new CPolygon(rect).Points;
            if (corners.Any(c => Contains(polygon, c)))
                return true;
            for (int i = 0; i < polygon.Points.Count; i++)
            {
                var a = polygon.Points[i];
                var b = polygon.Points[(i + 1) % polygon.Points.Count];
                for (int j = 0; j < 4; j++)
                    if (Cross(a, b, corners[j], corners[(j + 1) % 4])) return true;
            }
            return false;
        }

        private static bool Contains(CPolygon polygon, CIDRSPoint p)
        {
            bool inside = false;
            var pts = polygon.Points;
            for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
            {
                if ((pts[i].Y > p.Y) != (pts[j].Y > p.Y) &&
                    p.X < (double)(pts[j].X - pts[i].X) * (p.Y - pts[i].Y) / (pts[j].Y - pts[i].Y) + pts[i].X)
                    inside = !inside;
            }
            return inside;
        }

        private static bool Cross(CIDRSPoint a, CIDRSPoint b, CIDRSPoint c, CIDRSPoint d)
        {
            long d1 = Orient(c, d, a), d2 = Orient(c, d, b), d3 = Orient(a, b, c), d4 = Orient(a, b, d);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        private static long Orient(CIDRSPoint a, CIDRSPoint b, CIDRSPoint c)
        {
            return (long)(b.X - a.X) * (c.Y - a.Y) - (long)(b.Y - a.Y) * (c.X - a.X);
        }
    }
}
