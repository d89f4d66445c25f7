using IPSxCore.Extensions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;

namespace IPSxCore
{
    /// <summary>
    /// 语言或文种(Language)
    /// </summary>
    public class Language
    {
        private readonly CultureInfo culture;
        private readonly int idrsCode;
        private readonly BitmapImage flag;

        public Language(string name, int idrsCode) : this(CultureInfo.GetCultureInfo(name), idrsCode)
        {
        }

        public Language(int lcid, int idrsCode) : this(CultureInfo.GetCultureInfo(lcid), idrsCode)
        {
        }

        public Language(CultureInfo culture, int idrsCode)
        {
            // The flag comes from an application resource named "Flag-" plus the culture name; it
            // stays null outside a running WPF application or when no such resource exists.
            this.culture = culture;
            this.idrsCode = idrsCode;
            if (Application.Current != null)
            {
                var uri = "Flag-" + culture.Name;
                flag = Application.Current.TryFindResource(uri) as BitmapImage;
            }
        }

        /// <summary>
        /// 获取文化氛围常规格式ResourceModel信息。

        /// Gets Culture infomation in Regular Format ResourceModel.
        /// <value>The culture.</value>
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture; }
        }

        /// <summary>
        /// 获取BitmapImage流。
        /// Gets the BitmapImage Stream.
        /// </summary>
        /// <value>The flag.</value>
        public BitmapImage Flag
        {
            get
            {
                return flag;
            }
        }

        /// <summary>
        /// 获取Idrs代码
        /// Idrs code of the Language.
        /// </summary>
        public int IdrsCode
        {
            get { return idrsCode; }
        }

        /// <summary>
        /// 语言名称
        /// Name of the Language.
        /// </summary>
        public string Name
        {
            get { return culture.Name; }
        }

        /// <summary>
        /// 语言名称（含国家），如Simplified Chinese (China)
        /// The detailed name of the Language, i.e. Simplified Chinese (China).
        /// </summary>
        public string DisplayName
        {
            get { return culture.DisplayName; }
        }

        /// <summary>
        /// 英文名称
        /// English name of the Language.
        /// </summary>
        public string EnglishName
        {
            get { return culture.EnglishName; }
        }

        /// <summary>
        /// 母语名称
        /// Native name of the Language.
        /// </summary>
        public string NativeName
        {
            get { return culture.NativeName; }
        }

        [SuppressMessage("Globalization", "CA1305:指定 IFormatProvider", Justification = "<挂起>")]
        public string ShortNativeName
        {
            get
            {
                // Chinese Simplified (2052) and Traditional (3076) use fixed short names instead
                // of cutting down the native name.
                if (culture.LCID == 2052) return "中文(简体)";
                if (culture.LCID == 3076) return "中文(繁體)";
                var name = culture.NativeName;
                var index = name.IndexOf('(');
                // The text is cut one character before "(" to drop the space before it, e.g.
                // "français (France)" becomes "français", and the first letter is then
                // upper-cased.
                return (index <= 0 ? name : name.Substring(0, index - 1)).ToUpperFirstLetter();
            }
        }

        [SuppressMessage("Globalization", "CA1305:指定 IFormatProvider", Justification = "<挂起>")]
        public string ShortEnglishName
        {
            get
            {
                var name = culture.EnglishName;
                var index = name.IndexOf('(');
                // Same cut as ShortNativeName: "French (France)" becomes "French". A name with no
                // parenthesis, or one starting with it, is returned whole.
                return index <= 0 ? name : name.Substring(0, index - 1);
            }
        }

        /// <summary>
        /// 两位文种代码。
        /// Two-character culture code.
        /// </summary>
        public string Code
        {
            get { return culture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// Checks whether this culture has the specified two-letter code.
        /// </summary>
        /// <param name="code">双字符文种代码。
        /// The two-character code.</param>
        /// <returns>如果此文种具有指定的双字符代码，则为 True，否则为 False。
        /// True if the culture has the specified two-letter code, otherwise, false.</returns>
        public bool HasTwoLetterCode(string code)
        {
            if (code == null)
                return false;
            return culture.TwoLetterISOLanguageName.Equals(code, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 检查此文种是否具有指定的人类语言标记代码。
        /// Checks whether this culture has the specified tag of the Human Language.
        /// </summary>
        /// <param name="code">指定的人类语言代码。
        /// The specified tag of the Human Language identifier.</param>
        /// <returns>如果此文种具有指定的Human Language代码，则为 True；否则为 False。
        /// True if the culture has the specified HUL, otherwise, false.</returns>
        [SuppressMessage("Globalization", "CA1307:指定 StringComparison", Justification = "<挂起>")]
        public bool HasCode(string code)
        {
            if (code == null)
                return false;
            // Only the part before the first "-" is compared, so "eng-USA" is matched as "eng".
            var index = code.IndexOf('-');
            if (index > 0)
                code = code.Substring(0, index);
            if (culture.TwoLetterISOLanguageName.Equals(code, StringComparison.InvariantCultureIgnoreCase)
                || culture.ThreeLetterISOLanguageName.Equals(code, StringComparison.InvariantCultureIgnoreCase)
                || culture.ThreeLetterWindowsLanguageName.Equals(code, StringComparison.InvariantCultureIgnoreCase))
                return true;
            // Falls back to the parent culture, so a neutral code still matches a specific
            // culture.
            if (culture.Parent != null)
                return culture.Parent.TwoLetterISOLanguageName.Equals(code, StringComparison.InvariantCultureIgnoreCase)
                    || culture.Parent.ThreeLetterISOLanguageName.Equals(code, StringComparison.InvariantCultureIgnoreCase)
                    || culture.Parent.ThreeLetterWindowsLanguageName.Equals(code, StringComparison.InvariantCultureIgnoreCase);
            return false;
        }

        /// <summary>
        /// 检查此区域性是否具有指定的人类语言名称。
        /// Checks whether this culture has the specified name of the Human Language.
        /// </summary>
        /// <param name="name">指定的语言名称。大小写任意。
        /// The specified name of the Human Language identifier.</param>
        /// <returns></returns>
        public bool HasName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            // Any of the full, display, English, native or shortened names will match, ignoring
            // case.
            return name.Equals(culture.Name, StringComparison.InvariantCultureIgnoreCase)
                || name.Equals(culture.DisplayName, StringComparison.InvariantCultureIgnoreCase)
                || name.Equals(culture.EnglishName, StringComparison.InvariantCultureIgnoreCase)
                || name.Equals(culture.NativeName, StringComparison.InvariantCultureIgnoreCase)
                || name.Equals(ShortEnglishName, StringComparison.InvariantCultureIgnoreCase)
                || name.Equals(ShortNativeName, StringComparison.InvariantCultureIgnoreCase);
        }

        public override string ToString()
        {
            return ShortEnglishName;
        }
    }
}
