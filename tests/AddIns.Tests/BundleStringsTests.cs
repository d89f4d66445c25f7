/*
 * Checks the bundle UI's label lookup and its data-file loader. Strings.Get picks text by the
 * Language property, falls back to English when a language has no table, and returns a marker
 * naming the key for an unknown key or a bare marker for null. BundleInfoLoader.Load reads the
 * display name from an XML file written beside its assembly.
 */
using System.IO;
using ImfForInvoices.BootstrapperApplication;
using ImfForInvoices.BootstrapperApplication.Utilities;
using Xunit;

namespace AddIns.Tests
{
    public class BundleStringsTests
    {
        [Fact]
        public void LabelsComeInTheChosenLanguageAndFallBackToEnglish()
        {
            Strings strings = new Strings();
            // One Strings object serves both checks, so changing Language alone switches the table
            // that the next Get uses.
            strings.Language = "de";
            Assert.Equal("Installieren", strings.Get("strInstall"));

            // Swedish has no table: the setup runs in English.
            strings.Language = "sv";
            Assert.Equal("Install", strings.Get("strInstall"));
        }

        [Fact]
        public void MissingLabelShowsAMarker()
        {
            Strings strings = new Strings();
            Assert.Equal("<invalid label 'strNope'>", strings.Get("strNope"));
            Assert.Equal("<invalid label>", strings.Get(null));
        }

        [Fact]
        public void BundleNameIsReadFromTheEnginesDataFile()
        {
            // The engine writes this file next to the bundle UI's assembly.
            string file = Path.Combine(Path.GetDirectoryName(typeof(BundleInfoLoader).Assembly.Location), "BootstrapperApplicationData.xml");
            // The file is written as UTF-16 so the bytes match the encoding its XML declaration
            // states.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-16\"?><BootstrapperApplicationData xmlns=\"http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData\"><WixBundleProperties DisplayName=\"VelvaNia File Invoice add-on\" LogPathVariable=\"WixBundleLog\" Compressed=\"yes\" PerMachine=\"yes\" /><WixPackageProperties Package=\"AddOn.msi\" /></BootstrapperApplicationData>", System.Text.Encoding.Unicode);

            Assert.Equal("VelvaNia File Invoice add-on", BundleInfoLoader.Load().Bundle.DisplayName);
        }
    }
}
