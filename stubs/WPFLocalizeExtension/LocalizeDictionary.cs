// Stand-in for the outside localisation library "WPFLocalizeExtension": the string look-up the
// callers use (Engine.LocalizeDictionary). Strings come from the resource table
// "GartaTro.Resources.ResTexts" in the GartaTro.Resources assembly; a key without a value there
// comes back as the key itself. This class uses no WPF type, so it loads without WPF.
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        private static LocalizeDictionary instance;
        private static ResourceManager resources;

        public static LocalizeDictionary Instance
        {
            get { return instance ?? (instance = new LocalizeDictionary()); }
        }

        /// <summary>The culture strings are looked up in; null means the current UI culture.</summary>
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;

        private static ResourceManager Resources
        {
            get
            {
                if (resources == null)
                    resources = new ResourceManager("GartaTro.Resources.ResTexts", Assembly.Load("GartaTro.Resources"));
                return resources;
            }
        }

        /// <summary>The text for key; false (and null) when the table has none.</summary>
        public static bool TryGetString(string key, out string value)
        {
            value = string.IsNullOrEmpty(key) ? null : Resources.GetString(key, Instance.Culture);
            return value != null;
        }

        /// <summary>The text for key, or key itself when the table has none.</summary>
        public static string GetString(string key)
        {
            string value;
            return TryGetString(key, out value) ? value : key;
        }
    }
}
