using System;
using System.IO;
using System.Linq;
using DraneTia;
using IPSxCore;
using PdfSharp.Pdf;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Capture from a connector folder and a field's value list from a data source. Mono's
    /// WindowsBase lacks Dispatcher.Invoke(Action), which the connector settings' Connect calls,
    /// so Connect does not compile here: the capture's PDF split is run as the connector's
    /// Download runs it, and the data source's settings are connected by Connect's steps.
    /// </summary>
    public class ConnectorInputTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-cinput-" + Guid.NewGuid().ToString("N"));
        string converter, monoPath;

        public ConnectorInputTests()
        {
            WpfStandins.Start();
            Directory.CreateDirectory(dir);
            Configure();
        }

        // Apart from the constructor, so the WPF stand-ins resolve before SystemVariables is compiled.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Configure()
        {
            // The PDF converter program of bin/, run with the same WPF stand-ins as this test.
            converter = SystemVariables.PdfConverterExe;
            SystemVariables.PdfConverterExe = Path.Combine(WpfStandins.Root, "bin", "IPS12PdfConverter.exe");
            monoPath = Environment.GetEnvironmentVariable("MONO_PATH");
            var presentation = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "PresentationCore");
            Environment.SetEnvironmentVariable("MONO_PATH", Path.GetDirectoryName(presentation.Location));
        }

        public void Dispose()
        {
            Restore();
            DataSourceContext.Instance.Clear();
            Directory.Delete(dir, true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Restore()
        {
            SystemVariables.PdfConverterExe = converter;
            Environment.SetEnvironmentVariable("MONO_PATH", monoPath);
        }

        [Fact]
        public void PdfPagesOfADownloadedFileArrive()
        {
            var pdf = Path.Combine(dir, "scan.pdf");
            using (var document = new PdfDocument())
            {
                document.AddPage();
                document.AddPage();
                document.Save(pdf);
            }

            // As Download splits it: each page's name probed, the converter started, each page awaited.
            var split = new PDFConverter { Filename = pdf };
            var count = split.GetPageCount();
            var temp = Path.Combine(dir, "download");
            var pages = Enumerable.Range(1, count).Select(p => $"{temp}_pdf_page{p}.jpg").ToList();
            Assert.All(pages, p => Assert.True(FileIO.TryWrite(p, CopyFlags.ReplaceExisting | CopyFlags.AccessShared, 5)));
            split.ConvertPDF(count, temp + "_pdf_page%d.jpg");

            Assert.Equal(2, pages.Count(p => FileIO.Wait(p, 15000) && new FileInfo(p).Length > 0));
        }

        [Fact]
        public void FieldSetToADataSourceOffersItsValues()
        {
            // The data source of the M-Files stand-in's Customers (101), its rows "Acme:<id>"; connected
            // by Connect's steps (Connect calls Dispatcher.Invoke(Action)): the vault listed, then logged in to.
            var source = (DataSourceDrareNoSettings)new DataSourceDrareNoFactory().CreateSettings();
            source.Name = "Suppliers";
            source.Target = "DrareNo.MFiles.dll";
            source.DataSource = new DataSource("101", "Customers");
            source.Config = new DrareNo.Api.Config();
            source.Config.SetParameter("baseDirectory", Path.Combine(WpfStandins.Root, "bin"));
            source.Config.Load(source.Target);
            source.Config.SetParameter("server", dir);
            source.Config.Connect();
            source.Config.SetParameter("database", source.Config.GetDatabases().Single().Id);
            typeof(ConnectorDrareNoSettings).GetProperty("Connected").SetValue(source, source.Config.Connect());
            source.RegisterDataSources();

            Assert.Equal(new[] { "Acme" }, new FieldDescriptor("Supplier") { ValuesProviderParameter = "Suppliers" }.GetValues().Select(v => v.Value));
            // A parameter naming no source gives its own lines.
            Assert.Equal(new[] { "a", "b" }, new FieldDescriptor("Code") { ValuesProviderParameter = "a=1;b" }.GetValues().Select(v => v.Key));
        }

        [Fact]
        public void DataSourceSurvivesSaveAndReload()
        {
            // As the data-source wizard leaves the project: its settings in a DataSourceType.
            var project = PluginSettingsTests.NewProject(dir, 1);
            var source = (DataSourceDrareNoSettings)new DataSourceDrareNoFactory().CreateSettings();
            source.Target = "DrareNo.MFiles.dll";
            source.DataSource = new DataSource("101", "Customers");
            project.DataSourceTypes.Add(new SydaDor.DataSourceType { Settings = source, DisplayName = "Suppliers" });
            project.Save(null, null, false);

            var reloaded = new SydaDor.Project((SydaDor.ProjectCollection)null, true) { FilePath = project.FilePath };
            reloaded.Load(true);
            var read = (DataSourceDrareNoSettings)reloaded.DataSourceTypes.Single().Settings;
            Assert.Equal(new[] { "Suppliers", "DrareNo.MFiles.dll", "101" }, new[] { read.Name, read.Target, read.DataSource.Id });
        }
    }
}
