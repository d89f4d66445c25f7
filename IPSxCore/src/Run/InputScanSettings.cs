using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using IPSxCore.Expression;

namespace IPSxCore
{
    /// <summary>
    /// What the core reads from the settings of a scanner input.
    /// </summary>
    public interface IInputScanSettings
    {
        bool Duplex { get; }
        bool ForceSimplex { get; }
        int FrontStreams { get; }
        int RearStreams { get; }
        string ScannerManufacturer { get; }
        string ScannerProductName { get; }
        string ScannerSerialNumber { get; }
        string ScannerMaximumResolution { get; }
    }

    /// <summary>
    /// A scanner the scan plug-in offers.
    /// </summary>
    public class Scanner
    {
        public Scanner()
        {
        }

        public Scanner(string name)
        {
            Name = name;
            Code = name;
        }

        public string Name { get; set; }

        public string Code { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// Settings of a scanner input (native scan plug-in, or the 32-bit scan helper's: Scan32Settings):
    /// the scanner, the sides, the streams each side gives, and the imprinter. The native plug-in
    /// keeps its own settings; these are the options the core adds (written beside them).
    /// </summary>
    public class InputScanSettings : BridgeCSettings, IInputScanSettings
    {
        private List<Scanner> _scanners = new List<Scanner>();

        public InputScanSettings(PluginFactory factory) : base(factory)
        {
        }

        public Scanner Scanner { get; set; }

        public string ScannerCode => Scanner?.Code ?? Scanner?.Name ?? string.Empty;

        public IEnumerable<Scanner> Scanners => _scanners;

        /// <summary>
        /// The scanner list is read in the background (false: on the caller's thread).
        /// </summary>
        public bool AsyncMode { get; set; } = true;

        /// <summary>
        /// Asks the scan plug-in (native, or the 32-bit scan helper) for its scanners, on the
        /// caller's thread; the selected one is kept when it is still there, else the plug-in's
        /// selection.
        /// </summary>
        public void RefreshListSynch()
        {
            var plugin = PluginManager.GetPlugin(Factory);
            var bridge = plugin as BridgeC;
            if (bridge == null && !(plugin is Scan32))
                return;
            var names = (bridge != null ? bridge.GetInstalledScanners() : ((Scan32)plugin).GetInstalledScanners()) ?? Enumerable.Empty<string>();
            _scanners = names.Where(n => !string.IsNullOrEmpty(n)).Select(n => new Scanner(n)).ToList();
            var selected = Scanner?.Name ?? bridge?.GetSelectedScanner();
            Scanner = _scanners.FirstOrDefault(s => s.Name == selected) ?? _scanners.FirstOrDefault();
            OnPropertyChanged(nameof(Scanners));
        }

        /// <summary>
        /// Reads the scanner list again, in the background or on the caller's thread.
        /// </summary>
        public void RefreshList(bool inBackground)
        {
            if (inBackground)
                System.Threading.Tasks.Task.Run(() => RefreshListSynch());
            else
                RefreshListSynch();
        }

        public void SetScanner(string name)
        {
            Scanner = _scanners.FirstOrDefault(s => s.Name == name) ?? new Scanner(name);
            SetOption("Scanner", name);
            OnPropertyChanged(nameof(Scanner));
        }

        public ScanningSide ScanningSide { get; set; } = ScanningSide.Auto;

        public bool Duplex
        {
            get => ScanningSide == ScanningSide.Duplex || ScanningSide == ScanningSide.FlatbedDuplex;
            set => ScanningSide = value ? ScanningSide.Duplex : ScanningSide.Simplex;
        }

        /// <summary>
        /// Rear sides are dropped even when the scanner sends them.
        /// </summary>
        public bool ForceSimplex { get; set; }

        /// <summary>
        /// How scanned sides are split or merged into pages, and the bounds of the page size
        /// (as the file input has them).
        /// </summary>
        public Arrangement Arrangement { get; set; }

        public int MinSize { get; set; }

        public int MaxSize { get; set; }

        /// <summary>
        /// Images the scanner gives for each side (e.g. colour and bitonal of one side).
        /// </summary>
        public int FrontStreams { get; set; } = 1;

        public int RearStreams { get; set; } = 1;

        public bool PauseEnabled { get; set; }

        public bool PrinterEnabled { get; set; }

        /// <summary>
        /// Text the imprinter prints, as an expression over the variables.
        /// </summary>
        public StringExpression PrinterString { get; set; } = new StringExpression();

        /// <summary>
        /// The imprinter options were given by the caller (PrinterSettingsDictionary) and are
        /// sent to the scanner as they are.
        /// </summary>
        public bool PrinterSettingsSet { get; set; }

        public Dictionary<string, string> PrinterSettingsDictionary { get; set; }

        public string ScannerManufacturer { get; set; }

        public string ScannerProductName { get; set; }

        public string ScannerSerialNumber { get; set; }

        public string ScannerMaximumResolution { get; set; }

        public override void ReadLocal(XmlReader xml)
        {
            var scanner = xml.GetAttribute("scanner");
            if (!string.IsNullOrEmpty(scanner))
                Scanner = new Scanner(scanner);
            if (Enum.TryParse(xml.GetAttribute("side"), out ScanningSide side))
                ScanningSide = side;
            ForceSimplex = ReadBool(xml, "forceSimplex", false);
            PauseEnabled = ReadBool(xml, "pause", false);
            PrinterEnabled = ReadBool(xml, "printer", false);
            FrontStreams = ReadInt(xml, "frontStreams", 1);
            RearStreams = ReadInt(xml, "rearStreams", 1);
            if (Enum.TryParse(xml.GetAttribute("arrangement"), true, out Arrangement arrangement))
                Arrangement = arrangement;
            MinSize = ReadInt(xml, "minSize", 0);
            MaxSize = ReadInt(xml, "maxSize", 0);
            var printerString = xml.GetAttribute("printerString");
            PrinterString = new StringExpression(printerString ?? string.Empty);
            xml.Skip();
        }

        public override void WriteLocal(XmlWriter xml)
        {
            if (Scanner != null)
                xml.WriteAttributeString("scanner", Scanner.Name);
            xml.WriteAttributeString("side", ScanningSide.ToString());
            xml.WriteAttributeString("forceSimplex", ForceSimplex.ToString());
            xml.WriteAttributeString("pause", PauseEnabled.ToString());
            xml.WriteAttributeString("printer", PrinterEnabled.ToString());
            xml.WriteAttributeString("frontStreams", FrontStreams.ToString(CultureInfo.InvariantCulture));
            xml.WriteAttributeString("rearStreams", RearStreams.ToString(CultureInfo.InvariantCulture));
            xml.WriteAttributeString("arrangement", Arrangement.ToString());
            xml.WriteAttributeString("minSize", MinSize.ToString(CultureInfo.InvariantCulture));
            xml.WriteAttributeString("maxSize", MaxSize.ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(PrinterString?.Expression))
                xml.WriteAttributeString("printerString", PrinterString.Expression);
        }

        private static bool ReadBool(XmlReader xml, string name, bool value) =>
            bool.TryParse(xml.GetAttribute(name), out var result) ? result : value;

        private static int ReadInt(XmlReader xml, string name, int value) =>
            int.TryParse(xml.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : value;

        public override object Clone()
        {
            var copy = this is Scan32Settings ? new Scan32Settings(Factory) : new InputScanSettings(Factory);
            copy.CopyBase(this);
            if (!(this is Scan32Settings))
                copy.CopyActualSettings(this);
            copy.Scanner = Scanner;
            copy._scanners = _scanners;
            copy.ScanningSide = ScanningSide;
            copy.ForceSimplex = ForceSimplex;
            copy.FrontStreams = FrontStreams;
            copy.RearStreams = RearStreams;
            copy.Arrangement = Arrangement;
            copy.MinSize = MinSize;
            copy.MaxSize = MaxSize;
            copy.PauseEnabled = PauseEnabled;
            copy.PrinterEnabled = PrinterEnabled;
            copy.PrinterString = PrinterString?.Clone() as StringExpression;
            return copy;
        }
    }

    /// <summary>
    /// Kind of a message the 32-bit scan helper sends to the application.
    /// </summary>
    public enum MessageScanType
    {
        ScanResponse,
        ScanError
    }

    /// <summary>
    /// Kind of a message the application sends to the 32-bit scan helper.
    /// </summary>
    public enum MessageScanSendType
    {
        Settings,
        ScannerExtendedOption,
        Capabilities,
        Abort,
        Continue
    }

    /// <summary>
    /// Message of the 32-bit scan helper to the application (JSON over its named pipe): the
    /// result of one scan pass, the scanner list, the capabilities, or an error.
    /// </summary>
    public class ScanShareContext
    {
        public MessageScanType MsgType { get; set; }

        public int Status { get; set; } = StreamContext.StatusOk;

        public ScanImageInfo ScanImageInfo { get; set; }

        public ScannerError Error { get; set; }

        public int ExtendedError { get; set; }

        public string ImageFilePath { get; set; }

        public IntPtr Handle { get; set; }

        public List<Scanner> ScannerList { get; set; }

        public ST_Capabilities Capabilities { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Message of the application to the 32-bit scan helper.
    /// </summary>
    public class ScanSendContext
    {
        public MessageScanSendType MsgType { get; set; }

        public string OptionLabel { get; set; }

        public string OptionValue { get; set; }

        public string ProfilePath { get; set; }

        public bool Aborted { get; set; }
    }
}
