/*
 * Maps IDRSNET PDF enums to the codes and display names used in settings text. PdfTypeEx is a
 * fixed list of PDF output kinds. The two Ex helpers turn an enum value into its code by row
 * index, and parse either a code or a display name back into a value.
 */
using System;
using System.Collections.Generic;

namespace DraneTia
{
  public class PdfTypeEx
  {
    public PdfTypeEx(string code, string name, IDRSNET.CPdfOutputParameters.ePdfType type)
    {
      Code = code;
      Name = name;
      Type = type;
    }

    public override string ToString()
    {
      return Name;
    }

    public static IEnumerable<PdfTypeEx> All
    {
      get { return all; }
    }

    public string Code { get; }

    public string Name { get; }

    public IDRSNET.CPdfOutputParameters.ePdfType Type { get; }

    /// <summary>
    /// Four codes share ptImageText, so Type alone does not identify an entry; Code tells them
    /// apart.
    /// </summary>
    private static PdfTypeEx[] all = new PdfTypeEx[]
    {
      new PdfTypeEx("imagetext", "Image Text", IDRSNET.CPdfOutputParameters.ePdfType.ptImageText),
      new PdfTypeEx("image_fast_text", "Image Text (Format6)",
        IDRSNET.CPdfOutputParameters.ePdfType.ptImageText),
      new PdfTypeEx("image_fast", "Image (Format6)", IDRSNET.CPdfOutputParameters.ePdfType.ptImageText),
      new PdfTypeEx("image", "Image (iDRS)", IDRSNET.CPdfOutputParameters.ePdfType.ptImageText),
      new PdfTypeEx("ihqc", "iHQC", IDRSNET.CPdfOutputParameters.ePdfType.ptIhqc),
      new PdfTypeEx("textimage", "Text Image", IDRSNET.CPdfOutputParameters.ePdfType.ptTextImage),
      new PdfTypeEx("text", "Text", IDRSNET.CPdfOutputParameters.ePdfType.ptText),
    };
  }


  /**
   * Classe pour le niveau de compression des images PDF
   */
  public class Jpeg2000CompressionModeEx
  {
    /// <summary>
    /// Row i holds the code and the display name for enum value i, so the rows must stay in enum
    /// order.
    /// </summary>
    private static readonly string[,] All = new string[,] {
      {"QualityFactor", "Quality factor"},
      {"TargetFileSize", "Target file size"},
      {"CompressionRatio", "Compression ratio"},
    };

    public static string ToString(IDRSNET.CPdfImageCompressionParameters.eJpeg2000CompressionMode value)
    {
      // Returns the code column; for example, value 1 gives "TargetFileSize".
      return All[(int)value, 0];
    }

    public static bool Parse(string text,
      ref IDRSNET.CPdfImageCompressionParameters.eJpeg2000CompressionMode value)
    {
      if (text == null)
        return false;

      // Text matching either column of row i yields enum value i; for example, "compression ratio"
      // gives 2.
      for (int i = 0; i < All.GetLength(0); i++)
      {
        if (text.Equals(All[i, 0], StringComparison.InvariantCultureIgnoreCase)
          || text.Equals(All[i, 1], StringComparison.InvariantCultureIgnoreCase))
        {
          value = (IDRSNET.CPdfImageCompressionParameters.eJpeg2000CompressionMode)i;
          return true;
        }
      }

      // Falls back to Enum.TryParse with case ignored. When that also fails, value is set to the
      // enum's zero value even though false is returned.
      return Enum.TryParse(text, true, out value);
    }
  }

  /**
   * Classe pour les bookmarks
   */
  public class BookmarksModeEx
  {
    private static readonly string[,] All = new string[,] {
      {"Disabled", "Disabled"},
      {"Automatic", "Automatic"},
      {"UserDefined", "User defined"}
    };

    public static string ToString(IDRSNET.eBookmarksMode value)
    {
      // Uses the same row-index mapping; for example, value 2 gives "UserDefined".
      return All[(int)value, 0];
    }

    public static bool Parse(string text, ref IDRSNET.eBookmarksMode value)
    {
      if (text == null)
        return false;

      for (int i = 0; i < All.GetLength(0); i++)
      {
        if (text.Equals(All[i, 0], StringComparison.InvariantCultureIgnoreCase)
          || text.Equals(All[i, 1], StringComparison.InvariantCultureIgnoreCase))
        {
          value = (IDRSNET.eBookmarksMode)i;
          return true;
        }
      }

      return Enum.TryParse(text, true, out value);
    }
  }
}
