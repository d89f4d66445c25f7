/*
 * Writes a fixed two-row index through IndexFile.Write in XML, CSV and XLSX into a per-instance
 * temporary folder, then reads each file back with XDocument, File.ReadAllLines or ClosedXML. Each
 * test builds its path from IndexFile.GetExtension, so the checks follow whatever extension the
 * format maps to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ClosedXML.Excel;
using DraneTia;
using Xunit;

namespace DraneTia.Tests
{
    public class IndexFileTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps runs apart. The folder is not created here.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dranetia-index-" + Guid.NewGuid().ToString("N"));

        private static readonly IList<string> Fields = new[] { "Invoice", "Amount" };

        /// <summary>
        /// The second row's "7;5" holds the delimiter the CSV test passes, which forces that value
        /// to be quoted.
        /// </summary>
        private static readonly IList<IList<string>> Rows = new IList<string>[]
        {
            new[] { "F-1", "12.50" },
            new[] { "F-2", "7;5" }
        };

        public void Dispose()
        {
            // The folder exists only if a write created it, so Dispose checks first.
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        // The index output writes one Document element a document, its fields by name.
        [Fact]
        public void XmlHoldsOneDocumentWithItsFieldsPerRow()
        {
            var path = Path.Combine(_folder, "batch" + IndexFile.GetExtension("XML"));

            IndexFile.Write(path, "XML", null, "Batch 1", Fields, Rows);

            var documents = XDocument.Load(path).Root.Elements("Document");
            // The first Document's last child is Amount ("12.50") and the second's first child is
            // Invoice ("F-2"), so the child elements follow the order of Fields.
            Assert.Collection(documents,
                d => Assert.Equal("12.50", ((XElement)d.LastNode).Value),
                d => Assert.Equal("F-2", ((XElement)d.FirstNode).Value));
        }

        // CSV: a header of field names, then the values; a value holding the delimiter is quoted.
        [Fact]
        public void CsvQuotesValuesHoldingTheDelimiter()
        {
            var path = Path.Combine(_folder, "doc" + IndexFile.GetExtension("CSV"));

            IndexFile.Write(path, "CSV", ";", "doc", Fields, Rows);

            Assert.Equal(new[] { "Invoice;Amount", "F-1;12.50", "F-2;\"7;5\"" }, File.ReadAllLines(path));
        }

        [Fact]
        public void XlsxHasTheHeaderRowThenTheValues()
        {
            var path = Path.Combine(_folder, "doc" + IndexFile.GetExtension("XLSX"));

            IndexFile.Write(path, "XLSX", null, "Batch 1", Fields, Rows);

            using (var workbook = new XLWorkbook(path))
            {
                var sheet = workbook.Worksheet(1);
                Assert.Equal("Amount", sheet.Cell(1, 2).GetString());
                Assert.Equal("F-2", sheet.Cell(3, 1).GetString());
            }
        }
    }
}
