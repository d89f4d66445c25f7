using System.Collections.Generic;
using System.Drawing;
using DraneTia.Printer;
using IPSxCore;
using Image = IPSxCore.Image;

namespace DraneTia
{
    /// <summary>
    /// Output plug-in that prints each page image: the pages of the run are gathered, then printed
    /// (or shown in a print preview) as one print job when the run ends.
    /// </summary>
    public partial class OutputPrinter : Plugin
    {
        public override PluginFactory Factory
        {
            get { return OutputPrinterFactory.Instance; }
        }

        private class Context : IPluginContext
        {
            /// <summary>
            /// The bitmaps are held until Free, which runs on both Free and Abort.
            /// </summary>
            private readonly List<Bitmap> _pages = new List<Bitmap>();

            public Context(Settings settings)
                : base(settings)
            {
            }

            private bool AddImage(Image image)
            {
                // The page is left out when there is no image or the conversion gives no bitmap.
                if (image == null)
                    return false;
                var bitmap = Image.Convert(image.IdrsImage);
                if (bitmap == null)
                    return false;
                _pages.Add(bitmap);
                return true;
            }

            public void Run()
            {
                // Skipped pages are printed only when ExportAll is set.
                if (Stream.IsSkipped() && !SystemVariables.ExportAll)
                    return;
                Stream.AddImage(AddImage);
            }

            public void Print()
            {
                // Without pages no job is started and no preview is shown.
                if (_pages.Count == 0)
                    return;
                var settings = (OutputPrinterSettings)Settings;
                using (var document = new PagePrintDocument(_pages, settings.PrintScaling))
                {
                    // Without a printer name the document keeps its default printer.
                    if (!string.IsNullOrEmpty(settings.PrinterName))
                        document.PrinterSettings.PrinterName = settings.PrinterName;
                    // The job is named after the caption, else after the plug-in's name.
                    document.DocumentName = Stream.Global.Caption ?? settings.NiceName;
                    if (settings.ShowPreview)
                    {
                        // The preview is modal, and printing from it is left to the user.
                        using (var preview = new System.Windows.Forms.PrintPreviewDialog { Document = document })
                            preview.ShowDialog();
                    }
                    else
                        document.Print();
                }
            }

            public void Free()
            {
                foreach (var bitmap in _pages)
                    bitmap.Dispose();
                _pages.Clear();
            }
        }

        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Run();
        }

        public override void End(IPluginContext context)
        {
            ((Context)context).Print();
        }

        public override void Free(IPluginContext context)
        {
            ((Context)context).Free();
        }

        public override void Abort(IPluginContext context)
        {
            ((Context)context).Free();
        }
    }
}
