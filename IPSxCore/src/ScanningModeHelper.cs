/*
 * Lists image types that can be chosen for scanning and converts between them and short codes. The
 * imageTypes and codes arrays run in parallel, so index i pairs a type with its code, and bit i of
 * a mask selects imageTypes[i]. GetTwainCode groups the wider ImageType set into four classes, and
 * GetCode uses that class number as an index into codes.
 */
using System;
using System.Collections.Generic;
using static System.Diagnostics.Debug;

// Scanning Ink
namespace IPSxCore
{
    public static class ScanningModeHelper
    {
        /// <summary>
        /// Selects Bitonal, Gray8 and Rgb24, leaving Indexed8 out.
        /// </summary>
        public const uint DefaultMask = 0b111;

        private static ImageType[] imageTypes = new ImageType[] { ImageType.Bitonal, ImageType.Gray8, ImageType.Rgb24, ImageType.Indexed8 };

        public static IEnumerable<ImageType> GetFilteredValues(uint mask = DefaultMask)
        {
            uint b = 1u;
            for (int i = 0; i < imageTypes.Length; i++)
            {
                if ((mask & b) != 0)
                    yield return imageTypes[i];
                b <<= 1;
            }
        }

        public static IEnumerable<string> GetAllNames()
        {
            foreach (ImageType type in imageTypes)
                yield return GetName(type);
        }

        public static IEnumerable<string> GetFilteredNames(uint mask = DefaultMask)
        {
            uint b = 1u;
            for (int i = 0; i < imageTypes.Length; i++)
            {
                if ((mask & b) != 0)
                    yield return GetName(imageTypes[i]);
                b <<= 1;
            }
        }

        public static string GetName(ImageType type) => Node.GetName(type);

        /// <summary>
        /// Must stay in the same order as imageTypes, because TryGetValue pairs codes[i] with
        /// imageTypes[i] and GetCode indexes codes by the class number.
        /// </summary>
        static string[] codes = new string[] { "BW", "Gray", "RGB", "PAL" };

        /// <summary>
        /// Matches the short codes case-insensitively, so "gray" gives Gray8. Anything else gives
        /// ImageType.None and false.
        /// </summary>
        public static bool TryGetValue(string name, out ImageType value)
        {
            if (!String.IsNullOrWhiteSpace(name))
            {
                for (int i = 0; i < imageTypes.Length; i++)
                {
                    if (name.Equals(codes[i], StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = imageTypes[i];
                        return true;
                    }
                }
            }

            value = ImageType.None;
            return false;
        }

        public static ImageType GetValue(string name)
        {
            if (!TryGetValue(name, out ImageType value))
                throw new ArgumentException(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ImageType"));
            return value;
        }

        /// <summary>
        /// Every gray depth maps to 1 and every indexed depth to 3. Bitonal maps to 0, and any
        /// other type, including Rgb24, falls to 2.
        /// </summary>
        public static int GetTwainCode(ImageType type)
        {
            switch (type)
            {
                case ImageType.Bitonal: return 0;
                case ImageType.Gray2:
                case ImageType.Gray4:
                case ImageType.Gray8:
                case ImageType.Gray16: return 1;
                case ImageType.Indexed1:
                case ImageType.Indexed2:
                case ImageType.Indexed4:
                case ImageType.Indexed8: return 3;
                default: return 2;
            }
        }

        /// <summary>
        /// For example, Gray16 gives class 1, which returns "Gray", and Indexed4 gives class 3,
        /// which returns "PAL".
        /// </summary>
        public static string GetCode(ImageType type)
        {
            int index = GetTwainCode(type);
            return codes[index];
        }
    }
}
