using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using WPFLocalizeExtension.Engine;

namespace IPSxCore
{
    /// <summary>
    /// Scanner input through the 32-bit scan helper (IPSxScan.exe): a 32-bit native scan plug-in
    /// cannot be loaded in this process, so the helper loads it and sends the scanned images over
    /// a named pipe ("IPS11Twain-" or "IPS11Isis-" followed by the process hash).
    /// </summary>
    public class Scan32Factory : PluginFactory
    {
        public Scan32Factory(string name)
        {
            Description = new PluginDescription("Input", name, name, "Scanner through the 32-bit scan helper", 1, 0);
            SourceType = name.IndexOf("Isis", StringComparison.InvariantCultureIgnoreCase) >= 0 ? "isis" : "twain";
        }

        /// <summary>
        /// Driver kind the helper loads ("twain" or "isis").
        /// </summary>
        public string SourceType { get; }

        public string PipePrefix => SourceType == "twain" ? "IPS11Twain-" : "IPS11Isis-";

        public override Plugin CreateInstance(IService service) => new Scan32(this);

        public override Settings CreateSettings() => new Scan32Settings(this);

        public override Control CreateUserInterface(Settings settings, object parameter = null) => new ScannerSettingsControl((InputScanSettings)settings);
    }

    /// <summary>
    /// Settings of the 32-bit scanner input: the scanner input's settings (what the window reads
    /// and lists scanners on), sent to the helper as options; the helper keeps the native ones.
    /// </summary>
    public class Scan32Settings : InputScanSettings
    {
        public Scan32Settings(PluginFactory factory) : base(factory)
        {
        }

        public override bool SetOption(string name, string value)
        {
            switch (name)
            {
                case "scanner":
                    Scanner = new Scanner(value);
                    return true;
                case "duplex":
                    Duplex = bool.TryParse(value, out var duplex) && duplex;
                    return true;
                case "forceSimplex":
                    ForceSimplex = bool.TryParse(value, out var simplex) && simplex;
                    return true;
                case "frontStreams":
                    FrontStreams = int.TryParse(value, out var front) ? front : 1;
                    return true;
                case "rearStreams":
                    RearStreams = int.TryParse(value, out var rear) ? rear : 1;
                    return true;
                default:
                    return base.SetOption(name, value);
            }
        }

        public override string GetOption(string name) => name == "duplex" ? Duplex.ToString() : base.GetOption(name);

        /// <summary>
        /// The options, as the scanner input reads them back (ReadLocal).
        /// </summary>
        public override void Write(System.Xml.XmlWriter xml) => WriteLocal(xml);
    }

    /// <summary>
    /// The scanner input's panel in the window's scanner settings and scanner choice: the
    /// scanner list (read when none was read yet) and the scan plug-in's own settings dialog.
    /// </summary>
    public class ScannerSettingsControl : UserControl
    {
        public ScannerSettingsControl(InputScanSettings settings)
        {
            var scanners = new ComboBox { MinWidth = 250, Margin = new Thickness(4) };
            scanners.SelectionChanged += (s, e) =>
            {
                if (scanners.SelectedItem is Scanner scanner && scanner != settings.Scanner)
                    settings.SetScanner(scanner.Name);
            };
            var configure = new Button { Content = LocalizeDictionary.GetString("ScannerSettings"), Margin = new Thickness(4) };
            configure.Click += (s, e) => PluginManager.GetPlugin(settings.Factory)?.Configure(Window.GetWindow(this), settings);
            var panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            panel.Children.Add(scanners);
            panel.Children.Add(configure);
            Content = panel;
            if (!settings.Scanners.Any())
                settings.RefreshList(false);
            scanners.ItemsSource = settings.Scanners.ToList();
            scanners.SelectedItem = settings.Scanner;
        }
    }

    /// <summary>
    /// Runs a scan through the helper: one message from here lets it scan once and send the
    /// result (an image, the end, or an error). The helper also lists the scanners, reads their
    /// capabilities and opens the scan plug-in's settings dialog.
    /// </summary>
    public class Scan32 : Plugin
    {
        private readonly Scan32Factory _factory;

        public Scan32(Scan32Factory factory)
        {
            _factory = factory;
        }

        public override PluginFactory Factory => _factory;

        private class Context : IPluginContext
        {
            public Context(Settings settings) : base(settings)
            {
            }

            public NamedPipeServerStream Pipe;
            public Process Helper;
            public bool Aborted;
        }

        public override IPluginContext Begin(Settings settings)
        {
            var context = Start(settings, "scan", (settings as Scan32Settings)?.ScannerCode);
            foreach (var message in WithOptions(settings))
                Send(context.Pipe, message);
            return context;
        }

        /// <summary>
        /// Starts the helper for a method on a scanner and waits until it is on the pipe.
        /// </summary>
        private Context Start(Settings settings, string method, string scannerCode)
        {
            var context = new Context(settings);
            var hash = Process.GetCurrentProcess().Id.ToString();
            // The buffers let each side write while the other is not reading (without them a
            // write waits until it is read): the helper may answer an error and close while this
            // side still sends.
            context.Pipe = new NamedPipeServerStream(_factory.PipePrefix + hash, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.None, 65536, 65536);
            var arguments = string.Join(" ", new[]
            {
                Quote(SystemVariables.ApplicationName), Quote(SystemVariables.AppRootDir), Quote(SystemVariables.ProjectName),
                _factory.SourceType, hash, method, Quote(SystemVariables.ScannerTimeout), Quote(scannerCode)
            });
            context.Helper = Process.Start(new ProcessStartInfo(Path.Combine(SystemVariables.GetApplicationDir(), "IPSxScan.exe"), arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true
            });
            context.Pipe.WaitForConnection();
            return context;
        }

        /// <summary>
        /// The options the helper gives the scan plug-in (the sides and the streams of each), then
        /// the Settings message that ends them.
        /// </summary>
        private static IEnumerable<ScanSendContext> WithOptions(Settings settings)
        {
            if (settings is Scan32Settings scan)
            {
                var options = new Dictionary<string, string>
                {
                    ["duplex"] = scan.Duplex.ToString(), ["forceSimplex"] = scan.ForceSimplex.ToString(),
                    ["frontStreams"] = scan.FrontStreams.ToString(), ["rearStreams"] = scan.RearStreams.ToString()
                };
                foreach (var option in options)
                    yield return new ScanSendContext { MsgType = MessageScanSendType.ScannerExtendedOption, OptionLabel = option.Key, OptionValue = option.Value };
            }
            yield return new ScanSendContext { MsgType = MessageScanSendType.Settings };
        }

        /// <summary>
        /// One call of the helper's other methods: the messages, then one more that lets the
        /// helper answer an error (as Run's Continue does in a scan), and its reply (null when it
        /// closes without one); an error reply is thrown.
        /// </summary>
        private ScanShareContext Call(Settings settings, string method, string scannerCode, IEnumerable<ScanSendContext> messages)
        {
            var context = Start(settings, method, scannerCode);
            try
            {
                foreach (var message in messages.Concat(new[] { new ScanSendContext { MsgType = MessageScanSendType.Continue } }))
                    Send(context.Pipe, message);
                var reply = Receive(context.Pipe);
                if (reply?.MsgType == MessageScanType.ScanError)
                    ThrowError(reply, scannerCode);
                return reply;
            }
            finally
            {
                Free(context);
            }
        }

        /// <summary>
        /// The scanners of the helper's scan plug-in ("scannerlist").
        /// </summary>
        public IEnumerable<string> GetInstalledScanners()
        {
            return Call(null, "scannerlist", null, Enumerable.Empty<ScanSendContext>())?.ScannerList?.Select(s => s.Name);
        }

        /// <summary>
        /// The current capabilities of a scanner under a profile ("capabilities").
        /// </summary>
        public ST_Capabilities GetCurrentCaps(string profile, string scanner)
        {
            return Call(null, "capabilities", scanner, new[] { new ScanSendContext { MsgType = MessageScanSendType.Capabilities, ProfilePath = profile } })?.Capabilities;
        }

        /// <summary>
        /// Opens the scan plug-in's settings dialog in the helper, on the settings' scanner and
        /// options ("configure"); the plug-in keeps what is chosen there.
        /// </summary>
        public override bool Configure(IntPtr window, Settings settings)
        {
            Call(settings, "configure", (settings as Scan32Settings)?.ScannerCode, WithOptions(settings));
            return true;
        }

        private static string Quote(string value) => "\"" + (value ?? string.Empty) + "\"";

        /// <summary>
        /// One pass: the helper scans once and answers; an image goes into the stream, the end
        /// stops the stream, an error is thrown as a ScannerException.
        /// </summary>
        public override void Run(IPluginContext pluginContext)
        {
            var context = (Context)pluginContext;
            Send(context.Pipe, new ScanSendContext { MsgType = context.Aborted ? MessageScanSendType.Abort : MessageScanSendType.Continue, Aborted = context.Aborted });
            var reply = Receive(context.Pipe);
            if (reply == null || reply.Status == StreamContext.StatusStop)
            {
                context.Stream.Status = StreamContext.StatusStop;
                return;
            }
            if (reply.MsgType == MessageScanType.ScanError)
            {
                context.Stream.Status = StreamContext.StatusStop;
                ThrowError(reply, (context.Settings as Scan32Settings)?.ScannerCode);
            }
            context.Stream.SetScannedImage(reply.ImageFilePath, reply.ScanImageInfo, context.Settings as IInputScanSettings);
        }

        public override void Abort(IPluginContext pluginContext)
        {
            if (pluginContext is Context context)
                context.Aborted = true;
        }

        public override void Free(IPluginContext pluginContext)
        {
            if (!(pluginContext is Context context))
                return;
            context.Pipe?.Dispose();
            context.Pipe = null;
            if (context.Helper != null && !context.Helper.WaitForExit(5000))
                context.Helper.Kill();
            context.Helper = null;
        }

        private static void ThrowError(ScanShareContext reply, string scannerCode)
        {
            if (reply.Exception != null)
                throw reply.Exception;
            throw new ScannerException(scannerCode ?? string.Empty, reply.Error, reply.ExtendedError);
        }

        private static void Send(NamedPipeServerStream pipe, ScanSendContext message)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            try
            {
                pipe.Write(bytes, 0, bytes.Length);
            }
            catch (IOException)
            {
                // The helper has answered (an error, or its method) and closed: that answer is
                // still in the pipe for Receive.
            }
        }

        private static ScanShareContext Receive(NamedPipeServerStream pipe)
        {
            var text = new StringBuilder();
            var buffer = new byte[2500];
            do
            {
                var count = pipe.Read(buffer, 0, buffer.Length);
                if (count == 0)
                    break;
                text.Append(Encoding.UTF8.GetString(buffer, 0, count));
            }
            while (!pipe.IsMessageComplete);
            return text.Length == 0 ? null : JsonConvert.DeserializeObject<ScanShareContext>(text.ToString());
        }
    }
}
