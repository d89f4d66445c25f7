/*
 * Tests the export destination ConnectorDrareNo in two ways. The first builds its settings from a
 * Plugin XML element, turns three options on, writes them out and reads them back. The second
 * writes registry values that switch the connector to external mode, reads settings that name a
 * rule file, and drives the plugin by hand over a batch of two one-page documents. It then checks
 * that the rule named each exported file after the document's Number field. The constructor must
 * run first, because it points Mono's registry store into the test's own temp folder before any
 * key is written.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using DraneTia;
using IPSxCore;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// The export destination (ConnectorDrareNo): its options survive a save and reopen, and its
    /// external mode (DrareNo.exe) gets the configuration the in-process run uses.
    /// </summary>
    public class ConnectorDestinationTests : IDisposable
    {
        /// <summary>
        /// A GUID makes this folder unique to each test instance, and Dispose deletes it
        /// recursively, so the registry store under it, and any key written there, ends with the
        /// test.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "ipsx-connector-" + Guid.NewGuid().ToString("N"));

        public ConnectorDestinationTests()
        {
            WpfStandins.Start();
            // No project is open: the batches made here belong to no managed project.
            Core.Context = null;
            Directory.CreateDirectory(temp);
            // The connector reads its external mode from HKLM; Mono keeps that store where this says.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(temp, "registry"));
        }

        public void Dispose()
        {
            Directory.Delete(temp, true);
        }

        /// <summary>
        /// Settings always start from the factory's CreateSettings and are then filled from the
        /// XML, so a round trip goes through the same reader the connector uses.
        /// </summary>
        static ConnectorDrareNoSettings Read(string xml)
        {
            var settings = (ConnectorDrareNoSettings)new ConnectorDrareNoFactory().CreateSettings();
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                // This places the reader on the root Plugin element, skipping the declaration and
                // whitespace, before settings.Read consumes it.
                reader.MoveToContent();
                settings.Read(reader);
            }
            return settings;
        }

        [Fact]
        public void OptionsSurviveWriteAndRead()
        {
            var settings = Read("<Plugin target=\"DrareNo.Toolbox.dll\" />");
            // The chained assignment sets all three flags to true in one statement.
            settings.OverwriteExistingFiles = settings.EliminateCounterForSingleDocument = settings.ImageMode = true;
            var text = new StringWriter();
            // The using block disposes the XmlWriter, which flushes it, before the StringWriter's
            // text is read back.
            using (var xml = XmlWriter.Create(text))
                settings.WriteSettings(xml);

            var reopened = Read(text.ToString());

            Assert.True(reopened.OverwriteExistingFiles);
            Assert.True(reopened.EliminateCounterForSingleDocument);
            Assert.True(reopened.ImageMode);
        }

        [Fact]
        public void ExternalModeWithConfigFileExportsThroughDrareNoExe()
        {
            // LocalMachine here resolves to the store the constructor moved into temp, so the key
            // is gone once Dispose deletes that folder.
            var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BRAROZO\" + SystemVariables.ApplicationName + @"\DrareNo");
            key.SetValue("External", "True");
            key.SetValue("Path", Path.Combine(WpfStandins.Root, "bin"));
            key.Close();
            var output = Directory.CreateDirectory(Path.Combine(temp, "out")).FullName;
            var config = Path.Combine(temp, "cfg.xml");
            // One connection whose server is the output folder, with one file rule that names each
            // file from the document's Invoice.Number field plus the page's extension: Number "N1"
            // with page1.tif gives N1.tif.
            File.WriteAllText(config, "<config target=\"DrareNo.Toolbox.dll\"><connection name=\"(default)\" server=\"" + output + "\"><ruleset name=\"(default)\">" +
                "<rule type=\"file\" name='fields[\"Invoice.Number\"] + extension' overwrite=\"2\"/></ruleset></connection></config>");
            var settings = Read("<Plugin target=\"DrareNo.Toolbox.dll\"><ConfigFile>" + config + "</ConfigFile></Plugin>");
            // Once the key holds External=True, the settings read back report external mode.
            Assert.True(settings.External);
            // A bare, unsaved project as current; the run is made through it.
            Project.Current = new Project((ProjectCollection)null, true);

            // The contexts are built by hand: Initialize, then a stream context, then the plugin's
            // Begin with that stream attached, then the batch.
            var global = new GlobalContext { ImportMode = HardwareMode.InPlace };
            global.Initialize();
            var stream = new StreamContext(global);
            var plugin = PluginManager.GetPlugin(settings.Factory);
            var context = plugin.Begin(settings);
            context.Stream = stream;
            global.NewBatch("B1", new IndexingType("Batch"));
            var kind = new IndexingType("Invoice");
            kind.Fields.Add(new FieldDescriptor("Number"));
            // Each pass makes one document with Number "N" + i and one page, then runs the plugin
            // once for that page.
            for (var i = 1; i <= 2; i++)
            {
                global.NewDocument(null, kind);
                global.Document.Fields.Single().Value = "N" + i;
                var page = Path.Combine(temp, "page" + i + ".tif");
                File.WriteAllText(page, "page " + i);
                var image = global.NewImage(page, ImageType.Bitonal, false, 1, stream);
                // The total is kept equal to the index reached so far, and OutImagePath points at
                // the page the run is to export.
                global.ImageTotalCount = global.ImageIndex;
                global.Variables["OutImagePath"] = image.PathOnDisk;
                plugin.Run(context);
            }
            // End comes after both runs, and the files are only checked after it.
            plugin.End(context);

            // Exactly two files, compared after sorting by name.
            Assert.Equal(new[] { "N1.tif", "N2.tif" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n));
        }
    }
}
