/*
 * Maps OCR language ids to names and groups them, with negative ids reserved for the four context
 * extensions User, Project, Document and Page. Names is indexed by id minus Extension.First, so
 * GetName and TryParse convert between ids and names through that one offset. Id ranges group
 * languages as Arabic, Asian and banking, and Functional, Available and Banking hand out filtered
 * id sequences. IsValid checks with CIDRSSetup whether the IDRS extension a language needs is
 * ready. CultureToLanguage turns a CultureInfo into a language id, first through fixed culture
 * names and then by matching against Available.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using IPSxCore;
using IDRSNET;

namespace IdrsLanguage
{
  public static class Language
  {
    /// <summary>
    /// Context ids run from First (-4) to Last (-1), which is Count values; each maps to one of the
    /// first four Names entries. Undefined (-6) lies outside that range.
    /// </summary>
    public static class Extension
    {
      public const int Undefined = -6;
      public const int First = -4;
      public const int User = First;
      public const int Project = -3;
      public const int Document = -2;
      public const int Page = -1;
      public const int Last = Page;
      public const int Count = 4;
    }

    /// <summary>
    /// Entry for id n sits at index n + 4: id -4 is "User" and id 0 is "English". The 143 entries
    /// cover ids -4 through LanguagesCount - 1.
    /// </summary>
    private static readonly string[] Names =
    {
      "User",
      "Project",
      "Document",
      "Page",
      "English",
      "German",
      "French",
      "Spanish",
      "Italian",
      "British",
      "Swedish",
      "Danish",
      "Norwegian",
      "Dutch",
      "Portuguese",
      "Brazilian",
      "Galician",
      "Icelandic",
      "Greek",
      "Czech",
      "Hungarian",
      "Polish",
      "Romanian",
      "Slovak",
      "Croatian",
      "Serbian",
      "Slovenian",
      "Luxemburgh",
      "Finnish",
      "Turkish",
      "Russian",
      "Byelorussian",
      "Ukrainian",
      "Macedonian",
      "Bulgarian",
      "Estonian",
      "Lithuanian",
      "Afrikaans",
      "Albanian",
      "Catalan",
      "IrishGaelic",
      "ScottishGaelic",
      "Basque",
      "Breton",
      "Corsican",
      "Frisian",
      "Nynorsk",
      "Indonesian",
      "Malay",
      "Swahili",
      "Tagalog",
      "Japanese",
      "Korean",
      "SimplifiedChinese",
      "TraditionalChinese",
      "Quecha",
      "Aymara",
      "Faroese",
      "Friulan",
      "Greenlandic",
      "HaitianCreole",
      "RhaetoRoman",
      "Sardinian",
      "Kurdish",
      "Cebuano",
      "Bemba",
      "Chamoro",
      "Fijan",
      "Ganda",
      "Hani",
      "Ido",
      "Interlingua",
      "Kicongo",
      "Kinyarwanda",
      "Malagasy",
      "Maori",
      "Mayan",
      "Minangkabau",
      "Nahuatl",
      "Nyanja",
      "Rundi",
      "Samoan",
      "Shona",
      "Somali",
      "Sotho",
      "Sundanese",
      "Tahitian",
      "Tonga",
      "Tswana",
      "Wolof",
      "Xhosa",
      "Zapotec",
      "Javanese",
      "PidginNigeria",
      "Occitan",
      "Manx",
      "TokPisin",
      "Bislama",
      "Hiligaynon",
      "Kapampangan",
      "Balinese",
      "Bikol",
      "Ilocano",
      "Madurese",
      "Waray",
      "None",
      "SerbianLatin",
      "Latin",
      "Latvian",
      "Hebrew",
      "CMC7",
      "E13BOptical",
      "OCRA1Alphanumeric",
      "OCRA1Eurobanking",
      "OCRA1Numeric",
      "OCRB1Alphanumeric",
      "OCRB1Eurobanking",
      "OCRB1Numeric",
      "Numeric",
      "Esperanto",
      "Maltese",
      "Zulu",
      "Afaan",
      "Asturian",
      "Azeri",
      "Luba",
      "Papiamento",
      "Tatar",
      "Turkmen",
      "Welsh",
      "Arabic",
      "Farsi",
      "Mexican",
      "BosnianLatin",
      "BosnianCyrillic",
      "Moldovan",
      "Tetum",
      "GermanSwitzerland",
      "KazakhCyrillic",
      "MongolianCyrillic",
      "UzbekLatin",
      "Vietnamese",
      "Thai",
    };

    /// <summary>
    /// Four shared static slots for the current language choices; any caller can read or write
    /// them.
    /// </summary>
    public static int PrimaryLanguage { get; set; }
    public static int SecondaryLanguage { get; set; }
    public static int ThirdLanguage { get; set; }
    public static int FourthLanguage { get; set; }

    public const int LanguagesCount = 139;
    // negative language for context variables

    public static IEnumerable<int> Functional
    {
      // Every id from 0 to 138 except 101 and 114.
      get { return Enumerable.Range(0, LanguagesCount).Where(l => l != 101 && l != 114); }
    }

    public static IEnumerable<int> Available
    {
      // Drops 101 and the whole 106–114 range that Banking and IsBanking use.
      get { return Enumerable.Range(0, LanguagesCount).Where(l => l != 101 && (l < 106 || l > 114)); }
    }

    public static IEnumerable<int> Banking
    {
      get { return Enumerable.Range(106, 9); }
    }

    public static bool IsArabic(int language)
    {
      return language >= 126 && language <= 127;
    }

    public static bool IsAsian(int language)
    {
      return language >= 47 && language <= 50;
    }

    public static bool IsBanking(int language)
    {
      return language >= 106 && language <= 114;
    }

    /// <summary>
    /// Id 105, the Arabic ids and the Asian ids each need a specific IDRS extension, so they are
    /// valid only when CIDRSSetup reports it ready; every other id counts as valid.
    /// </summary>
    public static bool IsValid(int language)
    {
      IDRSNET.Extension x;
      if (language == 105)
        x = IDRSNET.Extension.OBR;
      else if (IsArabic(language))
        x = IDRSNET.Extension.OCR_ARABIC;
      else if (IsAsian(language))
        x = IDRSNET.Extension.OCR_ASIA;
      else
        return true;
      return CIDRSSetup.IsExtensionReady(x);
    }

    /// <summary>
    /// An id in the Arabic range (126–127) may only pair with 0 on the other side: (126, 0) and (0,
    /// 127) pass, (126, 3) fails.
    /// </summary>
    public static bool IsCompatibleWithHqocr(int primaryLanguage, int secondaryLanguage)
    {
      return ( primaryLanguage != 126 && primaryLanguage != 127 || secondaryLanguage == 0 ) &&
        ( secondaryLanguage != 126 && secondaryLanguage != 127 || primaryLanguage == 0 );
    }

    /// <summary>
    /// Throws IndexOutOfRangeException for ids outside -4..138, e.g. Extension.Undefined.
    /// </summary>
    public static string GetName(int id)
    {
      return Names[id - Extension.First];
    }

    /// <summary>
    /// Accepts a number or a name matched case-insensitively under the current culture. A name that
    /// matches nothing leaves i at -4 + 143 = 139, which fails the range check, so the result is
    /// false and id stays 0.
    /// </summary>
    public static bool TryParse(string name, out int id)
    {
      id = 0;
      if (string.IsNullOrWhiteSpace(name))
        return false;
      int i;
      if (!int.TryParse(name, out i))
      {
        i = Extension.First;
        foreach (var n in Names)
        {
          if (n.Equals(name, StringComparison.CurrentCultureIgnoreCase))
          {
            break;
          }
          i++;
        }
      }
      if (i >= Extension.First && i < Language.LanguagesCount)
      {
        id = i;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Null and any English culture give 0, English's id; the switch then maps cultures by exact
    /// name before the substring scan.
    /// </summary>
    public static int CultureToLanguage(CultureInfo cultureInfo)
    {
      if (cultureInfo == null || cultureInfo.TwoLetterISOLanguageName == "en")
        return 0;
      switch (cultureInfo.Name)
      {
        case "be-BY": return (int)IDRSNET.Language.Byelorussian;
        case "de-CH": return 133;
        case "lb-LU": return (int)IDRSNET.Language.Luxemburgh;
        case "zh-CN": return (int)IDRSNET.Language.SimplifiedChinese;
        case "zh-SG": return (int)IDRSNET.Language.SimplifiedChinese;
        case "zh-HK": return (int)IDRSNET.Language.TraditionalChinese;
        case "zh-MO": return (int)IDRSNET.Language.TraditionalChinese;
        case "zh-TW": return (int)IDRSNET.Language.TraditionalChinese;
        case "sr-Latn-BA": return (int)IDRSNET.Language.SerbianLatin;
        case "bs-Latn-BA": return (int)IDRSNET.Language.BosnianLatin;
        case "bs-Cyrl-BA": return (int)IDRSNET.Language.BosnianCyrillic;
      }
      // The upper-cased English name is searched for each Available name in ascending id order, so
      // the first contained name wins; e.g. "French (France)" returns French's id.
      var name = cultureInfo.EnglishName.ToUpper();
      foreach (var l in Available)
      {
        var n = GetName(l);
        if (n != null && name.Contains(n.ToUpper()))
          return l;
      }
      return 0;
    }
  }
}
