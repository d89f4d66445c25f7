/*
 * Exercises the master-data editor's DataFile singleton and the CSV reader and writer against
 * files in a per-test temporary folder that Dispose removes. Each test writes a CSV and a .cfg
 * with the same base name side by side. Reset clears the singleton before Read so nothing carries
 * over from another test, and Read takes columns, rules, allowed values and defaults from the
 * .cfg. Validate marks each cell valid or not, an edit makes HasChanges true, and Write saves the
 * file and clears that flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelviLin;
using SydaDor;
using Xunit;

namespace BelviLin.Tests
{
    // The master-data editor's file work (BelviLin DataFile with the CSV reader/writer); its window
    // is WPF and does not run here.
    public class MasterDataTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder, since xUnit creates a new class
        /// instance for every test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "belvilin-" + Guid.NewGuid().ToString("N"));

        public MasterDataTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        // Open a creditor list with its .cfg, check the rules, change a cell, save as.
        [Fact]
        public void OpenValidateEditAndSaveACreditorList()
        {
            var csv = Path.Combine(_folder, "Master_Creditor.csv");
            // The blank line is skipped on reading, which leaves two rows, and the quoted name
            // keeps its semicolon as data.
            File.WriteAllText(csv, "ZIP;NAME1;CITY;COUNTRYCODE\n12345;Acme;Berlin;DE\n\n1234X;\"Smith; Sons\";Paris;FR\n");
            File.WriteAllText(Path.Combine(_folder, "Master_Creditor.cfg"),
                "<config delimiter=\";\" headerRow=\"true\">\n" +
                "  <column name=\"NAME1\" />\n" +
                "  <column name=\"ZIP\">\n" +
                "    <rule>Field Match \"^[0-9]{5}$\"</rule>\n" +
                "    <default>00000</default>\n" +
                "  </column>\n" +
                "  <column name=\"COUNTRYCODE\">\n" +
                "    <value>DE</value>\n" +
                "    <value>FR</value>\n" +
                "  </column>\n" +
                "</config>\n");

            DataFile.Reset();
            var file = DataFile.Instance;
            file.Read(csv);
            for (int row = 0; row < file.Rows.Count; row++)
                file.Validate(row);

            // Columns and their order come from the .cfg (CITY is dropped); values are found by the file's header names.
            Assert.Equal(new[] { "NAME1", "ZIP", "COUNTRYCODE" }, file.Headers.ConvertAll(h => h.Name));
            Assert.Equal(new List<string> { "DE", "FR" }, file.Headers[2].Values);
            Assert.Equal(2, file.Rows.Count);
            Assert.Equal("Smith; Sons", file.Rows[1][0].Data);
            Assert.True(file.Rows[0][1].IsValid);
            // "1234X" fails the five-digit Match rule on ZIP, while "12345" passes it.
            Assert.False(file.Rows[1][1].IsValid);
            Assert.False(file.HasChanges());

            file.Rows[1][1].Data = "75001";
            // Validate(row, column) rechecks the edited cell, and the edit itself is what makes
            // HasChanges true.
            file.Validate(1, 1);
            Assert.True(file.Rows[1][1].IsValid);
            Assert.True(file.HasChanges());

            var saved = Path.Combine(_folder, "Saved.csv");
            file.Write(saved);
            Assert.False(file.HasChanges());
            // The save follows the .cfg column order and quotes again the value that holds the
            // delimiter.
            Assert.Equal(new[] { "NAME1;ZIP;COUNTRYCODE", "Acme;12345;DE", "\"Smith; Sons\";75001;FR" }, File.ReadAllLines(saved));
        }

        // A new row takes the column defaults.
        [Fact]
        public void NewRowTakesTheDefaults()
        {
            var csv = Path.Combine(_folder, "list.csv");
            File.WriteAllText(csv, "ZIP\n");
            // This .cfg uses a defaultValue element rather than default; Add fills the new row
            // from it and returns the row's index.
            File.WriteAllText(Path.Combine(_folder, "list.cfg"), "<config>\n  <column name=\"ZIP\">\n    <defaultValue>00000</defaultValue>\n  </column>\n</config>\n");
            DataFile.Reset();
            DataFile.Instance.Read(csv);

            int row = DataFile.Instance.Add();

            Assert.Equal("00000", DataFile.Instance.Rows[row][0].Data);
            Assert.True(DataFile.Instance.HasChanges());
        }

        // Quoted values keep delimiters, quotes and line breaks through a write and a read.
        [Fact]
        public void QuotedValuesSurviveWriteAndRead()
        {
            var path = Path.Combine(_folder, "quoted.csv");
            var written = new List<string> { "a;b", "say \"hi\"", "two\nlines", null, "plain" };
            using (var writer = new CsvFileWriter(path) { Delimiter = ';' })
                writer.WriteRow(written);

            var read = new List<string>();
            using (var reader = new CsvFileReader(path, EmptyLineBehavior.Ignore) { Delimiter = ';' })
            {
                Assert.True(reader.ReadRow(read));
                // The null value is written as an empty field and read back as an empty string,
                // and the embedded line break stays inside one row.
                Assert.Equal(new List<string> { "a;b", "say \"hi\"", "two\nlines", "", "plain" }, read);
                Assert.False(reader.ReadRow(read));
            }
        }
    }
}
