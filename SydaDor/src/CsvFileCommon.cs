namespace SydaDor
{
    public abstract class CsvFileCommon
    {
        /// <summary>
        /// The "special" characters this class will treat as a single value
        /// </summary>
        protected char[] SpecialChars = new char[] { ',', '"', '\r', '\n' };

        /// <summary>
        /// Delimiter and Quote live inside SpecialChars, so changing either also changes which
        /// characters count as special.
        /// </summary>
        private const int DelimiterIndex = 0;
        private const int QuoteIndex = 1;

        /// <summary>
        /// Gets/sets the character to use as a delimiter in the file
        /// </summary>
        public char Delimiter
        {
            get { return SpecialChars[DelimiterIndex]; }
            set { SpecialChars[DelimiterIndex] = value; }
        }

        /// <summary>
        /// Gets/sets the character to use as quote in the file
        /// </summary>
        public char Quote
        {
            get { return SpecialChars[QuoteIndex]; }
            set { SpecialChars[QuoteIndex] = value; }
        }
    }
}
