/*
 * Defines settings flags that can be combined bitwise, and the two values of IhqcType, which are
 * Xps and Pdf.
 */
using System;

namespace DraneTia
{
    [Flags]
    public enum CommonSettingsUse
    {
        IncludeGraphics = 1,
        RetainColorMode = 2,
        JpegQualityFactor = 4,
        MergeLinesIntoParagraphs = 8,
        AddImageAsPageBackground = 16
    }

    public enum IhqcType
    {
        Xps = 0,
        Pdf = 1
    }

    [Flags]
    internal enum UseSettings
    {
        /// <summary>
        /// Bit values are listed out of order, so match them by value, not by position.
        /// </summary>
        setAddImageAsPageBackground = 4,
        setColumnMode = 1,
        setPreferredDocumentSize = 2
    }
}
