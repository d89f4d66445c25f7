/*
 * Exports a batch built in memory through the flow that GenerateDataFlowForExportation makes for a
 * single output type, and checks what each destination does with it. Export builds a fresh current
 * project and a batch B-200 with two Invoice documents holding one and two blank PNG pages. It
 * adds the output type with the chosen format and destination, generates the exportation flow and
 * puts an InputStorage plugin at its head. It then runs Begin, Prepare and RunOnce until scanning
 * stops, and End always follows. Any exception from the run is returned instead of thrown, so a
 * test can assert on success (null) or on the message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using BitMiracle.LibTiff.Classic;
using DraneTia;
using IPSxCore;
using SydaDor;
using Xunit;
using Image = IPSxCore.Image;

namespace Model.Tests
{
    /// <summary>
    /// The desktop's export of a captured batch (two documents of 1 and 2 pages, field Number typed
    /// in) through an output type made as the designer makes it: GenerateDataFlowForExportation,
    /// then the flow run as the window's Process and Execute run it on the stored batch.
    /// </summary>
    public class ConnectorExportTests : IDisposable
    {
        /// <summary>
        /// A GUID-suffixed folder per test instance; it holds the registry store, the project path,
        /// the cache and every output, and Dispose deletes it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-cexport-" + Guid.NewGuid().ToString("N"));

        public ConnectorExportTests()
        {
            // Start comes before Configure, whose code touches SystemVariables.
            WpfStandins.Start();
            Core.Context = null;
            Directory.CreateDirectory(dir);
            Configure();
        }

        // Apart from the constructor, so the WPF stand-ins resolve before SystemVariables is compiled.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Configure()
        {
            // The connectors are found where the installation's DrareNo key says (bin/ here).
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
            // The environment variable is set first, so this key lands in the test's own registry
            // store; only Path is written, so the connector runs in-process.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BRAROZO\" + SystemVariables.ApplicationName + @"\DrareNo"))
                key.SetValue("Path", Path.Combine(WpfStandins.Root, "bin"));
        }

        public void Dispose()
        {
            // Current is cleared so no project is left open for the next test.
            Project.Current = null;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A fresh OutputDestination copied from the registered destination whose Id matches;
        /// Single throws when none or several match.
        /// </summary>
        static OutputDestination Destination(string id) => new OutputDestination(OutputDestination.AllDestinations.Single(d => d.Id == id));

        /// <summary>Exports the batch with the format and destination; gives the error the run raised.</summary>
        Exception Export(string format, OutputDestination destination)
        {
            // The project is never saved; it only gives the flow a current project and a location.
            Project.Current = new Project((ProjectCollection)null, true) { FilePath = Path.Combine(dir, "P", "project.ipsx") };
            SystemVariables.CacheDirectory = Directory.CreateDirectory(Path.Combine(dir, "cache")).FullName;
            var kind = new IndexingType("Invoice");
            kind.Fields.Add(new FieldDescriptor("Number"));
            // The batch hangs under a root folder ".", so InputStorage can read it as a stored
            // batch.
            var batch = new Batch("B-200");
            new RootFolder(".").Node.Add(batch.Node);
            // Document d gets d pages: "Invoice 1" has one and "Invoice 2" has two, three images
            // in all, with Number "N1" and "N2".
            for (var d = 1; d <= 2; d++)
            {
                var document = new Document("Invoice " + d);
                document.SetKind(kind);
                document.Fields.Single().Value = "N" + d;
                batch.Node.Add(document.Node);
                for (var p = 0; p < d; p++)
                {
                    var page = new Page("Page " + p);
                    var image = new Image(".png", ImageType.Rgb24, ImageSide.Front);
                    document.Node.Add(page.Node);
                    page.Node.Add(image.Node);
                    // A blank 80×100 bitmap is written to the image's own PathOnDisk, so each page
                    // has a real file to export.
                    using (var bitmap = new Bitmap(80, 100))
                        bitmap.Save(image.PathOnDisk, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            // Made as the designer's AddOutputType makes it: it joins the project's outputs.
            var output = new OutputType(Project.Current.OutputTypes);
            // Single throws when the format id is unknown, so a misspelled id fails here rather
            // than in the run.
            output.Format = output.Formats.Single(f => f.Id == format);
            output.Destinations.Add(destination);

            // One output type should yield one exportation flow; Single throws otherwise.
            Project.Current.GenerateDataFlowForExportation(dir, true);
            var flow = Project.Current.Exportation.Single();
            // TemporaryStorage is set before the InputStorage plugin is created; placed at index
            // 0, that plugin feeds the stored batch into the rest of the flow.
            GlobalContext.TemporaryStorage = true;
            var input = PluginManager.GetFactory("InputStorage").CreateSettings();
            flow.InsertPlugin(0, input);
            input.SetOption("imageType", "All");
            // Exceptions from Begin, Prepare or the passes are kept, so End still runs and the
            // caller gets the error.
            Exception error = null;
            try
            {
                // Begin takes no node; Prepare is given the batch node as the source, with no
                // target.
                Assert.True(flow.Begin((Node)null));
                Assert.True(flow.Prepare(batch.Node, null, null, false, false, ScanOperation.Append));
                // The loop stops only when IsScanning turns false.
                do flow.RunOnce(); while (flow.IsScanning);
            }
            catch (Exception e)
            {
                error = e;
            }
            flow.End();
            return error;
        }

        [Fact]
        public void ToolBoxGetsEachDocumentOnce()
        {
            var target = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            var config = Path.Combine(dir, "cfg.xml");
            // The rule joins Batch.Name, "_", the document name and the extension: "B-200" + "_" +
            // "Invoice 1" + ".tif" gives "B-200_Invoice 1.tif".
            File.WriteAllText(config, "<config target=\"DrareNo.Toolbox.dll\"><connection name=\"(default)\" server=\"" + target + "\"><ruleset name=\"(default)\">" +
                "<rule type=\"file\" name='fields[\"Batch.Name\"] + \"_\" + name + extension' overwrite=\"2\"/></ruleset></connection></config>");
            // The destination is built from its plugin and connector ids, and its settings are
            // read from a Plugin element naming the config file.
            var destination = new OutputDestination("ConnectorDrareNo", "ToolBox");
            using (var xml = XmlReader.Create(new StringReader("<Plugin target=\"DrareNo.Toolbox.dll\"><ConfigFile>" + config + "</ConfigFile></Plugin>")))
            {
                xml.MoveToContent();
                destination.Settings.Read(xml);
            }

            Assert.Null(Export("tif-multipage", destination));

            // Multipage TIFF gives one file per document, not per page: two files for three pages.
            Assert.Equal(new[] { "B-200_Invoice 1.tif", "B-200_Invoice 2.tif" }, Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void EvvaTroExportShowsTheConnectorsOwnRefusal()
        {
            // Its refusal without a licence (no access), in the words DraneTia.ConnectorDrareNo gives it.
            var error = Export("tif", Destination("EvvaTro"));
            // The expected text is the localized ErrInvalidConnection resource; if no exception
            // was raised, error?.Message is null and the assertion fails.
            Assert.Equal(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ErrInvalidConnection"), error?.Message);
        }

        [Fact]
        public void MultiPageTiffHoldsEachDocumentsPages()
        {
            var destination = Destination("folder");
            var target = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            ((ConnectorCopyFileSettings)destination.Settings).Filepath = new IPSxCore.Expression.StringExpression("\"" + target + "\"");

            Assert.Null(Export("tif-multipage", destination));

            // Each TIFF's directory count is its page count; sorted by file name this gives 1 and
            // 2, the two documents' page counts.
            var pages = Directory.GetFiles(target, "*.tif").OrderBy(n => n).Select(f =>
            {
                using (var tiff = Tiff.Open(f, "r"))
                    return (int)tiff.NumberOfDirectories();
            });
            Assert.Equal(new[] { 1, 2 }, pages);
        }
    }
}
