using System;
using System.Drawing.Printing;
using System.Xml;
using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// Settings of the printer output: the printer, how pages are scaled, and whether a preview
    /// is shown instead of printing at once.
    /// </summary>
    public class OutputPrinterSettings : Settings
    {
        private string _printerName;

        internal OutputPrinterSettings()
            : base(OutputPrinterFactory.Instance)
        {
            IconString = "printer";
        }

        public string PrinterName
        {
            get { return _printerName; }
            set
            {
                if (_printerName == value) return;
                _printerName = value;
                OnPropertyChanged("PrinterName");
            }
        }

        /// <summary>
        /// 0 fits each page to the printable area; a positive value prints the page at that
        /// percentage of its real size (from its resolution).
        /// </summary>
        public int PrintScaling { get; set; }

        public bool ShowPreview { get; set; }

        public bool IsExporting { get; set; }

        /// <summary>
        /// Takes the system's default printer.
        /// </summary>
        public void SetDefaultPrinter()
        {
            PrinterName = new PrinterSettings().PrinterName;
        }

        public override bool SetOption(string name, string value)
        {
            // Option names match case-insensitively; unparsable values keep the current one.
            switch (name.ToLower())
            {
                case "printername":
                    PrinterName = value;
                    return true;
                case "printscaling":
                    int scaling;
                    if (int.TryParse(value, out scaling)) PrintScaling = scaling;
                    return true;
                case "showpreview":
                    bool preview;
                    if (bool.TryParse(value, out preview)) ShowPreview = preview;
                    return true;
                case "isexporting":
                    bool exporting;
                    if (bool.TryParse(value, out exporting)) IsExporting = exporting;
                    return true;
                default:
                    return base.SetOption(name, value);
            }
        }

        public override void Write(XmlWriter xml)
        {
            if (!string.IsNullOrEmpty(PrinterName))
                xml.WriteAttributeString("printerName", PrinterName);
            if (PrintScaling != 0)
                xml.WriteAttributeString("printScaling", PrintScaling.ToString());
            base.Write(xml);
        }
    }
}
