/*
 * Converts scanning-side choices between enum values, display names and bit masks. Bit i of a mask
 * selects (ScanningSide)i, and names[i] is that value's label. CombineMask builds such a mask from
 * device capability bytes, and RemoveFlatBed strips the two flatbed choices from it.
 */
using System;
using System.Collections.Generic;
using static System.Diagnostics.Debug;

// Scanning Sided
namespace IPSxCore
{
    public static class ScanningSideHelper
    {
        public const uint DefaultMask = 0b11111;
        /// <summary>
        /// Bits 3 and 4, which correspond to the names "Flatbed" and "Flatbed Duplex".
        /// RemoveFlatBed turns 0b11111 into 0b00111.
        /// </summary>
        public const uint FlatBedMask = 0b11000;

        private static string[] names = new string[] { "Auto", "Simplex", "Duplex", "Flatbed", "Flatbed Duplex" };

        public static int GetCount() => 5;

        public static uint RemoveFlatBed(uint mask) => mask & ~FlatBedMask;

        /// <summary>
        /// Bit 2 of feeder enables the feeder-based choices, which are then picked by bits 1 and 2
        /// of duplex. Bit 1 of feeder adds Flatbed on its own. For example, duplex=3 and feeder=3
        /// set the Simplex, Duplex and Flatbed bits. Auto and FlatbedDuplex are never set here.
        /// </summary>
        public static uint CombineMask(byte duplex, byte feeder)
        {
            uint sides = 0;
            const uint oneSide = 1;
            const uint twoSides = 2;
            const uint one = 1;

            if ((feeder & twoSides) == twoSides)
            {
                if ((duplex & oneSide) == oneSide)
                    sides += (one << (int)ScanningSide.Simplex);
                if ((duplex & twoSides) == twoSides)
                    sides += (one << (int)ScanningSide.Duplex);
            }

            // The flatbed bit does not depend on duplex.
            if ((feeder & oneSide) == oneSide)
                sides += (one << (int)ScanningSide.Flatbed);

            return sides;
        }

        public static IEnumerable<ScanningSide> GetFilteredValues(uint mask = DefaultMask)
        {
            uint b = 1u;
            for (int i = 0; i < GetCount(); i++)
            {
                if ((mask & b) != 0)
                    yield return (ScanningSide)i;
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
                    yield return GetName((ScanningSide)i);
                b <<= 1;
            }
        }

        public static string GetName(ScanningSide side) => names[(int)side];

        public static bool TryGetValue(string name, out ScanningSide value)
        {
            value = ScanningSide.Auto;

            if (String.IsNullOrWhiteSpace(name))
                return false;

            for (int i = 0; i < GetCount(); i++)
            {
                if (name.Equals(names[i], StringComparison.InvariantCultureIgnoreCase))
                {
                    value = (ScanningSide)i;
                    return true;
                }
            }

            return false;
        }

        public static ScanningSide GetValue(bool duplex, bool feeder)
        {
            // Gives 1 for feeder simplex, 2 for feeder duplex, 3 without the feeder, and 4 without
            // the feeder in duplex. Through names, these are Simplex, Duplex, Flatbed and Flatbed
            // Duplex. Auto (0) is never produced.
            return (ScanningSide)(1 + (feeder ? 0 : 1) * 2 + (duplex ? 1 : 0));
        }

        public static ScanningSide GetValue(string name)
        {
            if (!TryGetValue(name, out ScanningSide value))
                throw new ArgumentException("scanning side");
            return value;
        }

        public static bool Duplex(ScanningSide side) => side == ScanningSide.Duplex || side == ScanningSide.FlatbedDuplex;

        public static bool FeederEnabled(ScanningSide side) => side != ScanningSide.Flatbed && side != ScanningSide.FlatbedDuplex;
    }
}
