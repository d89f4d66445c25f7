/*
 * Checks DataFile against a .cfg that names columns the file lacks. Read must still map the file's
 * columns by header name, and Write with no path must save back to the file it read, in .cfg
 * order, filling COUNTRYCODE from its default and leaving IBAN empty.
 */
using System;
using System.IO;
using Xunit;

namespace BelviLin.Tests
{
    // The editor's Open and Save (DataFile.Read, DataFile.Write) on a file lacking columns its .cfg names.
    public class MissingColumnTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "belvilin-" + Guid.NewGuid().ToString("N"));

        public MissingColumnTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void ColumnsMissingFromTheFileKeepTheOthersInPlace()
        {
            var csv = Path.Combine(_folder, "Master.csv");
            File.WriteAllText(csv, "NAME1;ZIP;CITY\nAcme;12345;Berlin\n");
            File.WriteAllText(Path.Combine(_folder, "Master.cfg"),
                "<config>\n <column name=\"NAME1\" />\n <column name=\"ZIP\" />\n <column name=\"COUNTRYCODE\"><default>DE</default></column>\n" +
                " <column name=\"CITY\" />\n <column name=\"IBAN\" />\n</config>\n");

            DataFile.Reset();
            var file = DataFile.Instance;
            file.Read(csv);
            // CITY is fourth in the .cfg, so its index is looked up in Headers rather than taken
            // from its third place in the file.
            Assert.Equal("Berlin", file.Rows[0][file.Headers.FindIndex(h => h.Name == "CITY")].Data);

            file.Write();
            Assert.Equal(new[] { "NAME1;ZIP;COUNTRYCODE;CITY;IBAN", "Acme;12345;DE;Berlin;" }, File.ReadAllLines(csv));
        }
    }
}
