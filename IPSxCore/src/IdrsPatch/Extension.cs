/*
 * Describes patch sheet barcode types: the selectable types, a display name and a wide/narrow bar
 * pattern for each. Names and values are both indexed by the Patch value cast to int, with an
 * empty slot at index 5 for Type_5, which All leaves out. The parsing helpers turn a
 * single-character code, a number, a "Patch N" label or the start of a bar pattern into a Patch,
 * falling back to Type_None.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WPFLocalizeExtension.Engine;

namespace IdrsPatch
{
  public static class Extension
  {
    /// <summary>
    /// The types offered for selection; Type_5 is not among them.
    /// </summary>
    public static IEnumerable<Patch> All
    {
      get { return all; }
    }
    public static Patch[] all = { Patch.Type_None, Patch.Type_1, Patch.Type_2, Patch.Type_3, Patch.Type_4, Patch.Type_6, Patch.Type_T };

    /// <summary>
    /// Entry 0 is looked up through LocalizeDictionary once, when the class is first used, so it
    /// follows the culture active at that time.
    /// </summary>
    public static readonly string[] Names = {
      //Patch.Type_None
                                            LocalizeDictionary.GetString("Any"),
      //Patch.Type_1, 
                                            "Patch I",
      //Patch.Type_2, 
                                            "Patch II",
      //Patch.Type_3, 
                                            "Patch III",
      //Patch.Type_4, 
                                            "Patch IV",
      //Patch.Type_5, 
                                            "",
      //Patch.Type_6, 
                                            "Patch VI",
      //Patch.Type_T, 
                                            "Patch T"
    };

    public static readonly string[] values = {
      //Patch.Type_None
                                            "",
      //Patch.Type_1, 
                                            "wide wide narrow narrow",
      //Patch.Type_2, 
                                            "wide narrow narrow wide",
      //Patch.Type_3, 
                                            "wide narrow wide narrow",
      //Patch.Type_4, 
                                            "narrow wide wide narrow",
      //Patch.Type_5, 
                                            "",
      //Patch.Type_6, 
                                            "narrow narrow wide wide",
      //Patch.Type_T, 
                                            "narrow wide narrow wide",
    };

    /// <summary>
    /// Type_Auto has no slot in Names and gets an empty string; every other value indexes Names
    /// directly.
    /// </summary>
    public static string GetName(this Patch patch)
    {
      return patch == Patch.Type_Auto ? "" : Names[(int)patch];
    }

    /// <summary>
    /// '1' and 'I' give Type_1 and 'T' gives Type_T. Other digits such as "2" fall to the byte
    /// parse and are cast when below 9, e.g. "6" gives (Patch)6; anything else gives Type_None.
    /// </summary>
    public static Patch TryParseType(string type)
    {
      if (type != null)
      {
        if (type.Length == 1)
          switch (type[0])
          {
            case '1':
            case 'I':
              return Patch.Type_1;
            case 'T':
              return Patch.Type_T;
          }
        byte i;
        if (byte.TryParse(type, out i))
          if (i < 9)
            return (Patch)i;
      }
      return Patch.Type_None;
    }

    /// <summary>
    /// Exact "Patch N" labels are checked first. After that the value only needs to be a
    /// case-insensitive prefix of a bar pattern, and the lowest index wins: "wide narrow" skips
    /// values[1] ("wide wide ...") and returns (Patch)2.
    /// </summary>
    public static Patch GetTypeFromValue(this string value)
    {
      if (string.IsNullOrWhiteSpace(value))
        return Patch.Type_None;
      if (value == "Patch 1")
        return Patch.Type_1;
      if (value == "Patch 2")
        return Patch.Type_2;
      if (value == "Patch 3")
        return Patch.Type_3;
      if (value == "Patch 4")
        return Patch.Type_4;
      if (value == "Patch 5")
        return Patch.Type_5;
      if (value == "Patch 6")
        return Patch.Type_6;
      if (value == "Patch T")
        return Patch.Type_T;
      // The loop starts at Type_1 so the empty pattern at index 0 is never matched, and it stops
      // at values.Length so the index stays in range.
      for (Patch i = Patch.Type_1; (int)i < 9 && (int)i < values.Length; i++)
      {
        if (values[(int)i].StartsWith(value, StringComparison.InvariantCultureIgnoreCase))
          return i;
      }
      return Patch.Type_None;
    }

  }
}
