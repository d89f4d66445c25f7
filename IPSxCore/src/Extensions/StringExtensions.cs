#pragma warning disable CA1416
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IPSxCore.Extensions
{
    public static class StringExtensions
    {
        private static readonly char[] spaces = { ' ', '\t' };

        #region Wildcard
        // Provides extension methods to convert wildcard strings to Regex and test them.
        public static Regex WildcardToRegex(this string wildcard, bool isCaseSensitive) =>
            WildcardToRegex(wildcard, isCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

#nullable enable
        // Turns a wildcard string into a regular expression string which is then used to construct a Regex.
        // It must return null if IsNullOrEmpty() is true, so that WildcardToRegex() can detect that entry.
        // It escapes the characters that otherwise would be recognized as commands by the regex engine,
        // and turns '?' into "." and '*' into ".*" to allow that wild card commands in the wildcard string.
        public static string? WildcardToRegexString(this string wildcard)
        {
            if (string.IsNullOrEmpty(wildcard))
                return null;

            int stringLength = wildcard.Length;
            // The extra 10 leaves room for the anchors and the ".*" expansions.
            StringBuilder result = new StringBuilder(stringLength + 10);
            result.Append('^');

            // lastPointer marks the start of the literal run not yet escaped. Runs are escaped in
            // blocks rather than per character.
            int lastPointer = 0;
            for (int i = 0; i < stringLength; i++)
            {
                char c = wildcard[i];
                string? newChars = null;
                switch (c)
                {
                    case '*':
                        newChars = ".*";
                        break;
                    case '?':
                        newChars = ".";
                        break;
                }
                if (newChars != null)
                {
                    int lenToPointer = i - lastPointer;
                    if (lenToPointer > 0)
                    {
                        string subStr = wildcard.Substring(lastPointer, lenToPointer);
                        result.Append(Regex.Escape(subStr));
                    }
                    result.Append(newChars);
                    lastPointer = i + 1;
                }
            }
            // Escapes the tail after the last wildcard, so "a*.txt" becomes "^a.*\.txt$".
            result.Append(Regex.Escape(wildcard.Substring(lastPointer)));
            result.Append('$');
            return result.ToString();
        }

#nullable disable

        /// <summary>
        /// Returns null for a null or empty wildcard, so callers must check the result.
        /// </summary>
        public static Regex WildcardToRegex(this string wildcard, RegexOptions options = RegexOptions.None)
        {
            string regexString = WildcardToRegexString(wildcard);
            if (regexString == null)
                return null;
            else
                return new Regex(regexString, options);
        }

        #endregion

        #region CommandLine

        /// <summary>
        /// Build a command line, with the correct quoting
        /// </summary>
        public static string GetCommandLine(string[] args)
        {
            if (args == null || args.Length == 0)
                return "";

            bool isFirst = true;
            StringBuilder sb = new StringBuilder(256);
            foreach (var arg in args)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sb.Append(' ');

                // Only arguments containing a space or tab are wrapped in quotes.
                if (arg.IndexOfAny(spaces) >= 0)
                {
                    sb.Append('\"');
                    sb.Append(arg);
                    sb.Append('\"');
                }
                else
                    sb.Append(arg);
            }

            return sb.ToString();
        }

        #endregion 

        #region Contains with StringComparison

        public static bool Contains(this string text, string value, StringComparison comparisonType)
        {
            // An empty or null value always matches, as with string.Contains.
            if (string.IsNullOrEmpty(value))
                return true;
            else
                return text.IndexOf(value, comparisonType) >= 0;
        }

        #endregion

        #region Left and Right

        ///<summary>Gets the left part of a string.</summary>
        ///<param name="text">The text to get the left part from.</param>
        ///<param name="length">The length of the left part.</param>
        public static string Left(this string text, int length)
        {
            // A length beyond the text returns the whole text. A negative length makes Substring
            // throw.
            return text.Substring(0, Math.Min(length, text.Length));
        }

        ///<summary>Gets the right part of a string.</summary>
        ///<param name="text">The text to get the right part from.</param>
        ///<param name="length">The length of the right part.</param>
        public static string Right(this string text, int length)
        {
            // A length beyond the text returns the whole text.
            return text.Substring(Math.Max(0, text.Length - length));
        }

        #endregion

        #region TrimEndDigit

        ///<summary>Remove all digits from the end of the string.</summary>
        public static string TrimEndDigit(this string value)
        {
            if (value != null)
            {
                int len = value.Length;

                int pos = len;
                // Walks back over trailing digits, so "Page12" becomes "Page".
                while (pos > 0 && char.IsDigit(value[pos - 1]))
                    pos--;

                if (pos != len)
                    value = value.Remove(pos);
            }

            return value;
        }

        /// <summary>
        /// Keeps only the leading digits: "123abc4" gives "123" and "abc" gives "". A string of all
        /// digits is returned unchanged.
        /// </summary>
        public static string TrimNotDigits(this string value)
        {
            if (value != null)
            {
                int pos = 0;
                int len = value.Length;
                while (pos < len && char.IsDigit(value[pos]))
                    pos++;

                if (pos != len)
                    return value.Remove(pos);
            }

            return value;
        }

        #endregion

        #region Format helpers

        /// <summary>
        /// Returns the text of a message up to the first line break.
        /// </summary>
        public static string FirstLine(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // A '\r' just before the '\n' is dropped too. For
            // example, "a\r\nb" gives "a".
            int breakAt = text.IndexOf('\n');
            if (breakAt == 0)
                return "";
            else
                return breakAt > 0 ? text.Substring(0, text[breakAt - 1] == '\r' ? (breakAt - 1) : breakAt) : text;
        }

        /// <summary>
        /// Convert camel cased, underscored and dashed strings to human readable strings.
        /// </summary>
        public static string ToHuman(this string text)
        {
            if (text == null)
                return string.Empty;

            int len = text.Length;
            // Doubling the capacity leaves room for inserted spaces.
            StringBuilder result = new StringBuilder(len * 2);

            for (int n = 0; n < len; n++)
            {
                char c = text[n];
                // Dashes vanish without a space, so "e-mail" becomes "email".
                if (c == '-')
                    continue;

                // '.' is punctuation, so it becomes a space here. The letter after it is
                // capitalized, and "a.b" becomes "A B". Leading separators are dropped.
                if (c is '_' || char.IsControl(c) || char.IsPunctuation(c))
                {
                    if (result.Length > 0)
                        c = ' ';
                    else
                        continue;
                }
                else if (n == 0 || (char.IsLower(c) && text[n - 1] == '.'))
                {
                    // capitalize first char and any char after '.'
                    c = char.ToUpper(c);
                }

                else if (char.IsUpper(c) && char.IsLower(text[n-1]))
                {
                    // add space between lowercase/uppercase letters
                    result.Append(' ');
                }
                
                result.Append(c);
            }

            return result.ToString();
        }

        /// <summary>
        /// Converts the first letter of a string to lowercase
        /// </summary>
        public static string ToLowerFirstLetter(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return char.ToLower(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Converts the first letter of a string to uppercase
        /// </summary>
        public static string ToUpperFirstLetter(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return char.ToUpper(text[0]) + text.Substring(1);
        }

        #endregion

        #region Truncate

#nullable enable
        /// <summary>
        /// Truncate a string to a maximum length.
        /// </summary>
        /// <param name="value">The string to truncate.</param>
        /// <param name="maxLength">The maximum length of string allowed.</param>
        /// <param name="options">Truncation options to use.</param>
        public static string? Truncate(this string? value, int maxLength, TruncateOptions options = TruncateOptions.Default)
        {
            // Null input yields "", never null.
            if (value == null)
                return "";
            if (maxLength <= 0)
                return "";

            int length = value.Length;
            if (length <= maxLength)
                return value;  // 'value' is shorter than maxLength

            bool includeElipse = (options & TruncateOptions.IncludeEllipsis) != 0;
            bool includeHtmlElipse = (options & TruncateOptions.IncludeHtmlEllipsis) != 0;

            // The HTML entity counts as one visible character. With IncludeEllipsis and maxLength
            // 10, 7 characters plus "..." are kept.
            if (includeHtmlElipse)
                maxLength -= 1;        // Also, if we truncate, we are going to add "&hellip;" e.g. "...".
            else if (includeElipse)
                maxLength -= 3;        // Also, if we truncate, we are going to add "..."

            int end = maxLength;

            // Truncate to beginning of line?
            if ((options & TruncateOptions.FirstLine) != 0)
            {
                // '\r' is searched first, and '\n' only if no '\r' exists.
                int lineBreak = value.IndexOf('\r');
                if (lineBreak < 0)
                    lineBreak = value.IndexOf('\n');

                if (lineBreak >= 0 && lineBreak < maxLength)
                    end = lineBreak;
            }

            // Truncate to beginning of the word?
            if ((options & TruncateOptions.FinishWord) != 0)
            {
                int nextSpace;

                // LastIndexOf searches backward from end. For "hello world foo" with maxLength 8,
                // the text is cut at the space at 5, giving "hello".
                if ((options & TruncateOptions.AllowLastWordToGoOverMaxLength) != 0)
                    nextSpace = value.IndexOf(' ', end);
                else
                    nextSpace = value.LastIndexOf(' ', end);

                if (nextSpace >= 0 && nextSpace < maxLength)
                    end = nextSpace;
            }

            if (end == length)
                return value;

            string text = value.Remove(end);

            if (includeHtmlElipse)
                text += "&hellip;";
            else if (includeElipse)
                text += "...";

            return text;
        }
#nullable disable

        #endregion

        #region ControlCharacters

        /// <summary>
        /// Removes every control character, including tabs and line breaks.
        /// </summary>
        public static string RemoveControlCharacters(this string value)
        {
            if (value == null)
                return "";

            int length = value.Length;
            System.Text.StringBuilder sb = null;

            int start = 0;
            int n;

            for (int cur = 0; cur < length; cur++)
            {
                if (Char.IsControl(value, cur))
                {
                    n = cur - start;
                    // The builder is created at the first control character. A string without
                    // any control characters is returned as the same instance.
                    if (sb == null)
                        sb = new StringBuilder(length);
                    if (n > 0) {
                        sb.Append(value, start, n);
                    }

                    // Skips the control character itself.
                    start = cur + 1;
                }
            }

            if (null != sb)
            {
                // Appends the text after the last control character.
                n = length - start;
                if (n > 0)
                    sb.Append(value, start, n);
                return sb.ToString();
            }
            else
                return value;
        }

        #endregion 
    }
}
