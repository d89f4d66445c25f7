using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SydaDor
{
    /// <summary>
    /// What ReadRow does with an empty line: Ignore skips it; otherwise it gives a row without
    /// columns.
    /// </summary>
    public enum EmptyLineBehavior
    {
        Ignore
    }

    /// <summary>
    /// Reads a delimited text file row by row. A value may be quoted (Quote): it then keeps
    /// delimiters and line breaks, and a doubled quote stands for one quote.
    /// </summary>
    public class CsvFileReader : CsvFileCommon, IDisposable
    {
        private readonly StreamReader _reader;
        private readonly EmptyLineBehavior _emptyLineBehavior;

        public CsvFileReader(string path, EmptyLineBehavior emptyLineBehavior)
        {
            _reader = new StreamReader(path, Encoding.UTF8, true);
            _emptyLineBehavior = emptyLineBehavior;
        }

        /// <summary>
        /// Replaces the content of columns with the values of the next row; false at the end of
        /// the file.
        /// </summary>
        public bool ReadRow(List<string> columns)
        {
            string line;
            do
            {
                line = _reader.ReadLine();
                if (line == null)
                    return false;
            }
            while (line.Length == 0 && _emptyLineBehavior == EmptyLineBehavior.Ignore);

            columns.Clear();
            if (line.Length == 0)
                return true;

            var value = new StringBuilder();
            bool quoted = false;
            int pos = 0;
            while (true)
            {
                if (pos == line.Length)
                {
                    if (!quoted)
                        break;
                    // A quoted value goes on over the line break.
                    line = _reader.ReadLine();
                    if (line == null)
                        break;
                    value.Append('\n');
                    pos = 0;
                    continue;
                }

                char c = line[pos++];
                if (quoted)
                {
                    if (c != Quote)
                        value.Append(c);
                    else if (pos < line.Length && line[pos] == Quote)
                        value.Append(line[pos++]);
                    else
                        quoted = false;
                }
                else if (c == Quote)
                    quoted = true;
                else if (c == Delimiter)
                {
                    columns.Add(value.ToString());
                    value.Clear();
                }
                else
                    value.Append(c);
            }
            columns.Add(value.ToString());
            return true;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
