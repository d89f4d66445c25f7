using System.Collections.Generic;
using System.Linq;

namespace DraneTia
{
    /// <summary>
    /// Helper class for converting index to text position.
    /// </summary>
    public static class BarcodeTextPositionHelper
    {
        static readonly string[] Keys = new[]
        {
            "Top",
            "Bottom",
            "Hidden",
        };


        public static IEnumerable<string> Names => (from k in Keys select WPFLocalizeExtension.Engine.LocalizeDictionary.GetString(k));

    }
}
