using System;
using System.Runtime.InteropServices;

namespace IPSxCore
{
    /// <summary>
    /// TWAIN TW_FIX32: a fixed-point number, whole part then 1/65536 fraction, packed as the native
    /// driver writes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    [Serializable]
    public struct Fix32
    {
        public short Whole;
        public ushort Frac;
    }
}
