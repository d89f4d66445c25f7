using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SydaDor
{
    /// <summary>
    /// Writes a delimited text file row by row. A value holding a special character (delimiter,
    /// quote, line break) is quoted, its quotes doubled; a null value is written empty.
    /// </summary>
    public class CsvFileWriter : CsvFileCommon, IDisposable
    {
        private readonly StreamWriter _writer;

        public CsvFileWriter(string path)
        {
            _writer = new StreamWriter(path, false, new UTF8Encoding(false));
        }

        public void WriteRow(List<string> columns)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                if (i > 0)
                    _writer.Write(Delimiter);

                string value = columns[i] ?? string.Empty;
                if (value.IndexOfAny(SpecialChars) >= 0)
                {
                    string quote = Quote.ToString();
                    value = quote + value.Replace(quote, quote + quote) + quote;
                }
                _writer.Write(value);
            }
            _writer.WriteLine();
        }

        public void Flush()
        {
            _writer.Flush();
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }
}
