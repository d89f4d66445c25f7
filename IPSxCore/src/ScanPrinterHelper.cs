/*
 * Maps ScanPrinter values to display names and back, and filters them by bit mask. Bit i of a mask
 * selects the value (ScanPrinter)i, and the names array is indexed by that same integer. Names are
 * matched case-insensitively, and both lookups report failure by returning false.
 */
using System;
using System.Collections.Generic;
using static System.Diagnostics.Debug;

// Scanning Sided
namespace IPSxCore
{
    public static class ScanPrinterHelper
    {
        /// <summary>
        /// Bits 0 to 4, which select the first five entries: the four imprinter positions and
        /// "Endorser Top Before".
        /// </summary>
        public const uint DefaultMask = 0b11111;

        private static string[] names = new string[] {"Imprinter Top Before", "Imprinter Top After", "Imprinter Bottom Before", "Imprinter Bottom After",
                "Endorser Top Before", "Endorser Top After", "Endorser Bottom Before", "Endorser Bottom After" };

        public static int GetCount() => 8;

        public static IEnumerable<ScanPrinter> GetFilteredValues(uint mask = DefaultMask)
        {
            // b walks the bits 1, 2, 4 and so on in step with i, so mask 0b101 yields values 0 and
            // 2.
            uint b = 1u;
            for (int i = 0; i < GetCount(); i++)
            {
                if ((mask & b) != 0)
                    yield return (ScanPrinter)i;
                b <<= 1;
            }
        }

        public static IEnumerable<string> GetAllNames() => names;

        public static IEnumerable<string> GetFilteredNames(uint mask = DefaultMask)
        {
            uint b = 1u;
            for (int i = 0; i < GetCount(); i++)
            {
                if ((mask & b) != 0)
                    yield return GetName((ScanPrinter)i);
                b <<= 1;
            }
        }

        public static string GetName(ScanPrinter printer) => names[(int)printer];

        /// <summary>
        /// Compares against the enum identifiers, not the display names. For example,
        /// "imprintertopbefore" succeeds, while "Imprinter Top Before" fails. On failure the out
        /// value is ImprinterTopBefore.
        /// </summary>
        public static bool TryParse(string stringValue, out ScanPrinter value)
        {
            value = ScanPrinter.ImprinterTopBefore;
            if (String.IsNullOrWhiteSpace(stringValue))
                return false;

            for (int i = 0; i < GetCount(); i++)
            {
                ScanPrinter imprinter = (ScanPrinter)i;
                if (stringValue.Equals(imprinter.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    value = imprinter;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares against the display names, so "imprinter top after" gives (ScanPrinter)1.
        /// </summary>
        public static bool TryGetValue(string name, out ScanPrinter value)
        {
            value = ScanPrinter.ImprinterTopBefore;
            if (String.IsNullOrWhiteSpace(name))
                return false;

            for (int i = 0; i < GetCount(); i++)
            {
                if (name.Equals(names[i], StringComparison.InvariantCultureIgnoreCase))
                {
                    value = (ScanPrinter)i;
                    return true;
                }
            }

            return false;
        }

        public static ScanPrinter GetValue(string name)
        {
            if (!TryGetValue(name, out ScanPrinter value))
                throw new ArgumentException("imprinter");
            return value;
        }
    }
}
