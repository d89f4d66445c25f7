using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace IPSxCore
{
    /// <summary>
    /// 语言集合
    /// Notify collection of supported languages.
    /// </summary>
    public class Languages : ObservableCollection<Language>
    {
        private Languages()
        {
            // Flat pairs: a Windows LCID followed by its iDRS language code. The length must stay
            // even, because the loop reads two entries per step.
            var idrsCodes = new int[]
            {
                0x0409, 0,
                0x040c, 2,
                0x0413, 9,
                0x0407, 1,
                0x0c0a, 3,
                0x0416, 10,
                0x0410, 4,
                0x0411, 47,
                0x040e, 16,
                0x0405, 15,
                0x0415, 17
            };
            var count = idrsCodes.Length;
            for (var index = 0; index < count; index += 2)
            {
                // A culture that cannot be created on this system is skipped, so the list indexes
                // may change from one machine to another.
                try { Add(new Language(idrsCodes[index], idrsCodes[index + 1])); }
                catch { }
            }
        }

        /// <summary>
        /// 获取语言。
        /// Gets a Language in the list by its index.
        /// </summary>
        /// <param name="index">语言的序号。The index of the Language in the list.</param>
        /// <returns>对应语言。
        /// A Language in the list.</returns>
        public static Language GetAt(int index)
        {
            return singleton[index];
        }

        /// <summary>
        /// gets the singleton instance.
        /// </summary>
        public static Languages Singleton
        {
            get { return singleton; }
        }

        public static int GetIdrsLanguage(CultureInfo culture)
        {
            return GetIdrsLanguage(culture.EnglishName);
        }

        /// <summary>
        /// 获取政语种代码。
        /// Gets the Language Idrs code by the culture.
        /// </summary>
        /// <param name="culture">指定的文化氛围区域性信息。 The culture to be tested to find out the Idrs code.</param>
        /// <returns>对应语言代码，如果未找到，则为0。The Idrs code. If not found, it is 0.</returns>
        public static int GetIdrsLanguage(string culture)
        {
            // Returns 0 when nothing is found, which is the same code the first entry uses.
            var index = Find(culture);
            if (index < 0)
                return 0;
            return singleton[index].IdrsCode;
        }

        /// <summary>
        /// 根据语言代码查找语言。
        /// Finds the language by code.
        /// </summary>
        /// <param name="code">指定的语言代码（如eng-USA）。The specified code, such as eng-USA.</param>
        /// <returns>语言位置。如果未找到，则为-1。
        /// The index of the language. On -1 if not found.</returns>
        public static int FindByCode(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                var index = 0;
                foreach (var language in singleton)
                {
                    if (language.HasCode(code))
                        return index;
                    index++;
                }
            }
            return -1;
        }

        [SuppressMessage("Globalization", "CA1307:指定 StringComparison", Justification = "<挂起>")]
        public static int FindByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return -1;
            // The name "index" is a special name that picks the last language in the list.
            if (name.Equals("index", StringComparison.InvariantCultureIgnoreCase))
                return singleton.Count - 1;
            var index = 0;
            foreach (var language in singleton)
            {
                if (language.HasName(name))
                    return index;
                index++;
            }

            // Second try with the text before "(", cut one character early like
            // Language.ShortEnglishName.
            index = name.IndexOf('(');
            if (index <= 0)
                return -1;
            name = name.Substring(0, index - 1);
            index = 0;
            foreach (var language in singleton)
            {
                if (language.HasName(name))
                    return index;
                index++;
            }
            return -1;
        }

        public static int Find(string culture)
        {
            // Codes are tried before names; the first match in list order wins.
            var index = FindByCode(culture);
            if (index < 0)
                index = FindByName(culture);
            return index;
        }

        public static int Find(CultureInfo culture)
        {
            var index = FindByCode(culture.ThreeLetterWindowsLanguageName);
            if (index < 0) index = FindByName(culture.EnglishName);
            return index;
        }

        public static CultureInfo GetCulture(int index)
        {
            return singleton[index].Culture;
        }

        public static CultureInfo GetCulture(string code)
        {
            var index = Find(code);
            return index >= 0 ? singleton[index].Culture : null;
        }

        private static readonly string languageDll = "resources.dll";

        // The singleton instance
        private static Languages singleton = new Languages();
    }
}
