/*
 * Wraps a native scanning DLL behind the Plugin contract. Initialize turns the DLL's exported
 * functions into delegates through the factory and hands the plugin a marshalled bp block holding
 * handles, folders and a language code. A scan calls Begin, then Run or RunScan for each page,
 * then End and Free. After each native call, the PluginContext structure is read back from the
 * native context pointer to learn the image file, image info and error. One auto-reset readyEvent
 * serializes the native calls: Begin claims it and Free releases it, while GetInstalledScanners
 * and GetCapabilities take and release it around each call. Async variants run those queries on a
 * one-thread STA scheduler, and a background loop polls a scanner-button capability and forwards
 * presses to the application.
 */
using IPSxCore.Exceptions;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace IPSxCore
{
    /// <summary>
    /// Bridge with C language plugin 
    /// </summary>
    public class BridgeC : Plugin
    {
        /// <summary>
        /// Capability for reading scanner buttons
        /// </summary>
        private const int CAP_CEI_SCANNERBUTTONS = 0x800A;

        /// <summary>
        /// No button was pressed
        /// </summary>
        private const int CTWSB_NONE = 0x0000;

        /// <summary>
        /// Start button was pressed
        /// </summary>
        private const int CTWSB_START = 0x0001;

        /// <summary>
        /// Stop button was pressed
        /// </summary>
        private const int CTWSB_STOP = 0x0002;

        /// <summary>
        /// delay in miliseconds for polling scanner pressed buttons
        /// </summary>
        private const int delay = 1000;

        /// <summary>
        /// delay in miliseconds for polling scanner pressed buttons in case of error
        /// </summary>
        private const int delay_error = 30000;
        
        /// <summary>
        /// Factory for creating plugin settings.
        /// </summary>
        private BridgeCFactory factory;

        /// <summary>
        /// Reference to app running
        /// </summary>
        private IApplication _application;

        /// <summary>
        /// Handle of main window (Parent for plugin modal windows) 
        /// </summary>
        private IntPtr _mainWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Scheduler used for asynchronous plugin calls
        /// </summary>
        private static readonly TaskScheduler staScheduler = new StaTaskScheduler(1);

        /// <summary>
        /// Initialize Plugin
        /// </summary>
        private InitializeDelegate pluginInitialize = null;

        /// <summary>
        /// Configure Plugin
        /// </summary>
        private ConfigureDelegate pluginConfigure = null;

        /// <summary>
        /// Begin a scan
        /// </summary>
        private CreateDelegateWithPointer pluginBegin = null;

        /// <summary>
        /// Run a scan
        /// </summary>
        private DelegateWithPointer pluginRun = null;

        /// <summary>
        /// End a scan
        /// </summary>
        private DelegateWithPointer pluginEnd = null;

        /// <summary>
        /// Abort a scan
        /// </summary>
        private DelegateWithPointer pluginAbort = null;

        /// <summary>
        /// Free resources for a scan
        /// </summary>
        private DelegateWithPointer pluginFree = null;

        /// <summary>
        /// Dispose resources for plugin
        /// </summary>
        private VoidDelegate pluginDispose = null;

        /// <summary>
        /// Get a list of installed scanners
        /// </summary>
        private GetStringArrayWithBoolOptionDelegate pluginGetInstalledScanners = null;

        /// <summary>
        /// Get selected scanner
        /// </summary>
        private GetStringDelegate pluginGetSelectedScanner = null;

        /// <summary>
        /// Get capabilities from scanner
        /// </summary>
        private GetCapabilitiesDelegate pluginGetCapabilities = null;

        /// <summary>
        /// Gets capabilities value
        /// </summary>
        private GetIntCapabilityDelegate pluginGetIntCapability = null;
        
        /// <summary>
        /// Get DS values
        /// </summary>
        private OperateCustomDs pluginLoadCustomDs = null;

        /// <summary>
        /// Set DS values
        /// </summary>
        private OperateCustomDs pluginSaveCustomDs = null;

        /// <summary>
        /// Sets scanner settings
        /// </summary>
        private SetOptionDelegate pluginSetOption = null;

        /// <summary>
        /// Indicates if plugin is busy
        /// </summary>
        private bool isRunning = false;

        /// <summary>
        /// Print string based on data from Fastlink
        /// </summary>
        private string _printCode = null;
        
        /// <summary>
        /// Maximum path length
        /// </summary>
        private const int MAX_PATH = 260;

        /// <summary>
        /// Parameters passed to the plugin on initialization
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
        private class bp
        {
            /// <summary>
            /// Field order, Pack = 8 and the fixed ByValTStr sizes define the block the native
            /// initialize function reads. With CharSet.Unicode each string is an inline UTF-16
            /// buffer of SizeConst characters, so changing the order or a size shifts every field
            /// after it.
            /// </summary>
            public IntPtr WindowHandle;
            public IntPtr AbortEventHandle;
            /// <summary>
            /// ByValTStr keeps the last slot for the terminator, so at most 79 characters of a
            /// longer value reach the plugin and the rest are cut off.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string Name;
            /// <summary>
            /// Both folders use MAX_PATH (260) inline characters, so paths longer than 259
            /// characters arrive truncated.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string DataDir;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string UserDataDir;
            /// <summary>
            /// Four inline characters leave room for a code of up to three characters, such as
            /// "en", plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public string Language;
        }

        /// <summary>
        /// Scan state shared with the plugin
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
        private class PluginContext
        {
            /// <summary>
            /// This layout must match the native context structure. Begin, Run and RunScan copy it
            /// out of the returned pointer with PtrToStructure, so each copy is a snapshot taken
            /// after a native call, not a live view.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string ImageFilePath;
            public IntPtr Handle;
            public ScanImageInfo ScanImageInfo ;
            /// <summary>
            /// The error is marshalled as a 4-byte integer whatever the enum's declared underlying
            /// type is.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public ScannerError Error;
            public int ExtendedError;

            
        }

        /// <summary>
        /// Represents a Plugin Context
        /// </summary>
        internal class Context : IPluginContext
        {
            /// <summary>
            /// Holds the native context pointer that pluginBegin returns and that End, Abort and
            /// Free pass back. It stays zero when Begin got no context, and Run and RunScan then
            /// report a stop without calling the plugin.
            /// </summary>
            public IntPtr ActualContext = IntPtr.Zero;

            public Context(Settings settings) : base(settings) { }

            /// <summary>
            /// Casts the stored settings, so this throws InvalidCastException unless the settings
            /// object is a BridgeCSettings.
            /// </summary>
            public IntPtr ActualSettings => ((BridgeCSettings)Settings).ActualSettings;
        }

        /// <summary>
        /// Configures the plugin
        /// </summary>
        private delegate bool ConfigureDelegate(IntPtr window, IntPtr settings);

        /// <summary>
        /// Function receiving a pointer and returning a pointer
        /// </summary>
        private delegate IntPtr CreateDelegateWithPointer(IntPtr pointer);

        /// <summary>
        /// Function receiving a pointer
        /// </summary>
        private delegate void DelegateWithPointer(IntPtr pointer);

        /// <summary>
        /// Gets the capabilities of a scanner
        /// </summary>
        private delegate ScannerError GetCapabilitiesDelegate([MarshalAs(UnmanagedType.LPWStr)] string customDsPath, [MarshalAs(UnmanagedType.LPWStr)] string sourceName, bool all, IntPtr capabilities);

        /// <summary>
        /// Gets a capability value of a scanner
        /// </summary>
        private delegate int GetIntCapabilityDelegate([MarshalAs(UnmanagedType.LPWStr)] string sourceName, int capability);

        /// <summary>
        /// Gets a string array with a boolean option
        /// </summary>
        private delegate IntPtr GetStringArrayWithBoolOptionDelegate(bool option);

        /// <summary>
        /// Gets a string
        /// </summary>
        private delegate string GetStringDelegate();

        /// <summary>
        /// Initializes the plugin
        /// </summary>
        private delegate void InitializeDelegate(bp pointer);

        /// <summary>
        /// Loads or saves a custom data source
        /// </summary>
        private delegate ScannerError OperateCustomDs([MarshalAs(UnmanagedType.LPWStr)] string sourceName);

        /// <summary>
        /// Sets a scanner option
        /// </summary>
        private delegate bool SetOptionDelegate(IntPtr settings, [MarshalAs(UnmanagedType.LPWStr)] string variable, [MarshalAs(UnmanagedType.LPWStr)] string value);

        /// <summary>
        /// Function without parameters
        /// </summary>
        private delegate void VoidDelegate();
        
        /// <summary>
        /// Factory for creating plugin settings.
        /// </summary>
        public override PluginFactory Factory => factory;

        /// <summary>
        /// Creates a plugin for C language dll
        /// </summary>
        /// <param name="factory">Factory for creating plugin settings.</param>
        public BridgeC(BridgeCFactory factory)
        {
            // Only the factory is stored here. No export is resolved until Initialize runs, and
            // the delegate fields stay null until then.
            this.factory = factory;
        }

        /// <summary>
        /// Renamed Functions for 64bit architecture
        /// </summary>
        string MakeNamedFunction(string win32FunctionName)
        {
            if (Environment.Is64BitProcess)
            {
                // On a 64-bit process the exports carry no stdcall decoration, so the leading
                // underscore and the "@n" suffix are stripped. Example: "_DraneTiaRun@4" becomes
                // "DraneTiaRun". The name must contain "@", or the Substring length goes
                // negative and throws.
                win32FunctionName = win32FunctionName.Substring(1, win32FunctionName.IndexOf("@", StringComparison.InvariantCulture) - 1);
            }
            // In a 32-bit process the decorated stdcall name, such as "_DraneTiaRun@4", is
            // returned unchanged.
            return win32FunctionName;
        }

        /// <summary>
        /// Initialize plugin
        /// </summary>
        public override void Initialize(IApplication application)
        {
            // The run export is checked first to confirm the DLL is a plugin of this kind. If it
            // is missing, a DllException with the localized text and the plugin name is thrown
            // before any delegate is stored.
            if (!factory.HasDelegate(MakeNamedFunction("_DraneTiaRun@4"))) throw new DllException(LocalizeDictionary.GetString("PluginCError") + factory.Description.Name);
            // Exports this class calls unconditionally use GetDelegate. The rest use
            // TryGetDelegate, and members such as Configure, Abort, GetSelectedScanner and the
            // custom DS methods check their delegate for null before calling it.
            pluginInitialize = (InitializeDelegate)factory.GetDelegate(MakeNamedFunction("_DraneTiaInitialize@4"), typeof(InitializeDelegate));
            
            pluginConfigure = (ConfigureDelegate)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaConfigure@8"), typeof(ConfigureDelegate));
            pluginBegin = (CreateDelegateWithPointer)factory.GetDelegate(MakeNamedFunction("_DraneTiaBegin@4"), typeof(CreateDelegateWithPointer));
            pluginRun = (DelegateWithPointer)factory.GetDelegate(MakeNamedFunction("_DraneTiaRun@4"), typeof(DelegateWithPointer));
            pluginEnd = (DelegateWithPointer)factory.GetDelegate(MakeNamedFunction("_DraneTiaEnd@4"), typeof(DelegateWithPointer));
            pluginAbort = (DelegateWithPointer)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaAbort@4"), typeof(DelegateWithPointer));
            pluginFree = (DelegateWithPointer)factory.GetDelegate(MakeNamedFunction("_DraneTiaFree@4"), typeof(DelegateWithPointer));
            pluginDispose = (VoidDelegate)factory.GetDelegate(MakeNamedFunction("_DraneTiaDispose@0"), typeof(VoidDelegate));
            pluginGetSelectedScanner = (GetStringDelegate)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaGetSelectedScanner@0"), typeof(GetStringDelegate));
            pluginGetInstalledScanners = (GetStringArrayWithBoolOptionDelegate)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaGetScannerList@4"), typeof(GetStringArrayWithBoolOptionDelegate));
            pluginGetCapabilities = (GetCapabilitiesDelegate)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaGetCapabilities@16"), typeof(GetCapabilitiesDelegate));
            pluginGetIntCapability = (GetIntCapabilityDelegate)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaGetIntCapability@8"), typeof(GetIntCapabilityDelegate));
            pluginLoadCustomDs = (OperateCustomDs)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaLoadCustomDs@4"), typeof(OperateCustomDs));
            pluginSaveCustomDs = (OperateCustomDs)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaSaveCustomDs@4"), typeof(OperateCustomDs));
            pluginSetOption = (SetOptionDelegate)factory.TryGetDelegate(MakeNamedFunction("_DraneTiaSetOption@12"), typeof(SetOptionDelegate));

            // With a null application both handles are zero, so the plugin gets no parent window
            // and no abort event.
            bp abp = new bp();
            if (application != null)
            {
                abp.WindowHandle = application.WindowHandle;
                abp.AbortEventHandle = application.AbortEventHandle;
            }
            else
            {
                abp.WindowHandle = IntPtr.Zero;
                abp.AbortEventHandle = IntPtr.Zero;
            }
            abp.DataDir = SystemVariables.DefaultRepositoryPath;
            abp.UserDataDir = SystemVariables.GetDataDir();
            // Only DataDir must exist; UserDataDir is not checked. The check runs before the
            // native initialize, so a missing folder stops initialization without calling the
            // plugin.
            if (!Directory.Exists(abp.DataDir)) throw new UserException(LocalizeDictionary.GetString("FolderNotExists") + " (" + abp.DataDir + ")");
            abp.Language = SystemVariables.LanguageCode;

            try
            {
                // Exceptions raised by the native call are logged with the plugin name and
                // rethrown with a bare throw, which keeps the original stack trace.
                pluginInitialize(abp);
            }
            catch (Exception e)
            {
                Log.TraceException(e, LocalizeDictionary.GetString("PluginCException") + factory.Description.Name);
                throw;
            }

            // _application is set only after the native initialize succeeds. PollScanButtons reads
            // it to choose between SendEvent and a copy-data message.
            _application = application;
        }

        /// <summary>
        /// Configure plugin.
        /// </summary>
        /// <param name="window">Parent WPF window.</param>
        /// <param name="settings">Plugin settings.</param>
        /// <returns>True if configuration was successful.</returns>
        public override bool Configure(IntPtr window, Settings settings)
        {
            // Without a configure export, the method returns true and touches neither the settings
            // nor the polling loop.
            if (pluginConfigure != null)
            {
                // The polling loop is stopped before options are pushed and the dialog opens; this
                // call blocks until the loop has exited. Nothing in this method restarts it.
                StopPollingScannerButton();
                InputScanSettings scanSettings = settings as InputScanSettings;
                // There are three printer cases. A dictionary pushes each key/value pair as an
                // option. PrinterSettingsSet with a null dictionary disables the printer.
                // Otherwise PrinterEnabled is sent as "True" or "False" through bool.ToString.
                if (scanSettings != null && scanSettings.PrinterSettingsSet)
                {
                    if (scanSettings.PrinterSettingsDictionary != null)
                    {
                        foreach (var keyvaluepair in scanSettings.PrinterSettingsDictionary)
                        {
                            pluginSetOption(scanSettings.ActualSettings, keyvaluepair.Key, keyvaluepair.Value);
                        }
                    }
                    else
                    {
                        pluginSetOption(scanSettings.ActualSettings, "PrinterEnabled", "False");
                    }
                }
                else if (scanSettings != null)
                    pluginSetOption(scanSettings.ActualSettings, "PrinterEnabled", scanSettings.PrinterEnabled.ToString());
                // Only an enabled printer without a dictionary gets the expression path.
                // GlobalContext is prepared first so the expression is evaluated against current
                // variables, and both the evaluated text and the source expression are sent. An
                // erroneous or empty expression clears both.
                if (scanSettings != null && scanSettings.PrinterEnabled && !scanSettings.PrinterSettingsSet)
                {
                    GlobalContext.Instance.Prepare(null, null, null, false, false, ScanOperation.InsertBefore);
                    if (!scanSettings.PrinterString.HasError && !string.IsNullOrEmpty(scanSettings.PrinterString.Expression))
                    {
                        string printerString = (string)scanSettings.PrinterString.Evaluate(GlobalContext.Instance.Variables);
                        pluginSetOption(scanSettings.ActualSettings, "PrinterString", printerString ?? "");
                        pluginSetOption(scanSettings.ActualSettings, "PrinterExpression", scanSettings.PrinterString.Expression);
                    }
                    else
                    {
                        pluginSetOption(scanSettings.ActualSettings, "PrinterString", "");
                        pluginSetOption(scanSettings.ActualSettings, "PrinterExpression", "");
                    }
                }
                // The settings are cast to BridgeCSettings here even when they were not
                // InputScanSettings. The native configure result becomes the return value.
                return pluginConfigure(window, ((BridgeCSettings)settings).ActualSettings);
            }
            return true;
        }

        /// <summary>
        /// Pending task getting the installed scanners
        /// </summary>
        private Task<IEnumerable<string>> getInstalledScannersTask;

        /// <summary>
        /// Pending task checking the scanner connection
        /// </summary>
        private Task<bool> checkConnectionTask;

        /// <summary>
        /// Pending task getting all the capabilities
        /// </summary>
        private Task<ST_Capabilities> getAllCapsTask;

        /// <summary>
        /// Pending task getting the current capabilities
        /// </summary>
        private Task<ST_Capabilities> getCurrentCapsTask;

        /// <summary>
        /// Cache of all capabilities, indexed by profile file name + scanner name
        /// </summary>
        private readonly Dictionary<string, ST_Capabilities> capabilitiesCache = new Dictionary<string, ST_Capabilities>();

        /// <summary>
        /// Event handle that serializes the calls to the plugin
        /// </summary>
        private readonly EventWaitHandle readyEvent = new EventWaitHandle(initialState: true, mode: EventResetMode.AutoReset);

        /// <summary>
        /// Begin scanning a document.
        /// </summary>
        /// <param name="settings">Plugin settings</param>
        /// <returns>Plugin context.</returns>
        public override IPluginContext Begin(Settings settings)
        {
            StopPollingScannerButton();
            // A BOFICP parameter triggers FastLink setup. When ImprinterStartIndex is empty or
            // "1", FastLink.PrintCode is kept in _printCode and used as endorser text. Any other
            // index clears _printCode, evaluates the fields and uses FastlinkIndex. Any exception
            // in this block clears the endorser text instead of failing Begin.
            var bofCipContext = Core.Context?.GetParameter("BOFICP");
            if (!string.IsNullOrEmpty(bofCipContext))
            {
                try
                {
                    FastLink.Initialize(bofCipContext);
                    var idxSettings = GlobalContext.Instance.ImprinterStartIndex;

                    _printCode = string.IsNullOrEmpty(idxSettings) || idxSettings.Equals("1") ? FastLink.PrintCode : string.Empty;

                    if (string.IsNullOrEmpty(idxSettings) || idxSettings.Equals("1"))
                        GlobalContext.Instance.SetEndorserText(_printCode);
                    else
                    {
                        GlobalContext.Instance.EvaluateFields();
                        GlobalContext.Instance.SetEndorserText(GlobalContext.Instance.FastlinkIndex);
                    }
                }
                catch
                {
                    GlobalContext.Instance.SetEndorserText(string.Empty);
                }
            }

            // Under the same lock that the async starters use, a pending scanner-list or
            // all-capabilities task is waited on before the scan claims readyEvent. GetResult
            // rethrows a faulted task's exception, which then leaves Begin before the event is
            // taken.
            lock (this)
            {
                if (getInstalledScannersTask != null)
                {
                    getInstalledScannersTask.GetAwaiter().GetResult();
                }
                if (getAllCapsTask != null)
                {
                    getAllCapsTask.GetAwaiter().GetResult();
                }
                isRunning = true;
            }

            // readyEvent is auto-reset, so this claims it until Free sets it again. An
            // exception thrown below before Free must release it first, or later synchronous
            // calls block.
            readyEvent.WaitOne(); // Block async calls

            // The Context only wraps the settings. Its ActualSettings pointer comes from the
            // BridgeCSettings cast on each access.
            BridgeC.Context context = new BridgeC.Context(settings);
            InputScanSettings scanSettings = settings as InputScanSettings;
            // These are the same three printer cases as in Configure. When both manufacturer and
            // product name are known, they are also traced.
            if (scanSettings != null && scanSettings.PrinterSettingsSet)
            {
                if (scanSettings.PrinterSettingsDictionary != null)
                {
                    foreach (var keyvaluepair in scanSettings.PrinterSettingsDictionary)
                    {
                        pluginSetOption(scanSettings.ActualSettings, keyvaluepair.Key, keyvaluepair.Value);
                    }
                }
                else
                {
                    pluginSetOption(scanSettings.ActualSettings, "PrinterEnabled", "False");
                }
            }
            else if (scanSettings != null)
            {
                if (!string.IsNullOrEmpty(scanSettings.ScannerManufacturer) && !string.IsNullOrEmpty(scanSettings.ScannerProductName))
                    Log.TraceInformation("Scanning 64 bits with manufacturer " + scanSettings.ScannerManufacturer + " product " + scanSettings.ScannerProductName);
                pluginSetOption(scanSettings.ActualSettings, "PrinterEnabled", scanSettings.PrinterEnabled.ToString());
            }

            // Batch-level counters are added to the global variables only when there are any, so
            // the printer expression evaluated below can refer to them.
            var globalCounters = new VariableCollection();
            Core.Context?.GetCounters(ItemType.Batch, ref globalCounters, 0);
            if (globalCounters.Count > 0)
                GlobalContext.Instance.Variables.Add(globalCounters);
            if (scanSettings != null && scanSettings.PrinterEnabled && !scanSettings.PrinterSettingsSet)
            {
                // Each error exit from here to pluginBegin clears isRunning and sets readyEvent
                // itself. No native context exists yet, so Free will not run for this scan.
                if (scanSettings.PrinterString.HasError)
                {
                    string errorMsg = string.Format(LocalizeDictionary.GetString("InvalidExpression0"), scanSettings.PrinterString);
                    isRunning = false;
                    readyEvent.Set();
                    throw new UserException(errorMsg);
                }

                if (string.IsNullOrEmpty(scanSettings.PrinterString.Expression))
                {
                    pluginSetOption(scanSettings.ActualSettings, "PrinterString", "");
                    pluginSetOption(scanSettings.ActualSettings, "PrinterExpression", "");
                }
                else
                {
                    // A null evaluation is sent as an empty string. PrinterExpression is sent only
                    // if PrinterString was accepted, and a rejection of either one raises a
                    // UserException naming PrinterString and the evaluated text.
                    string printerString = (string)scanSettings.PrinterString.Evaluate(GlobalContext.Instance.Variables);
                    if (printerString == null) printerString = "";
                    bool accepted = pluginSetOption(scanSettings.ActualSettings, "PrinterString", printerString);
                    if (accepted)
                        accepted = pluginSetOption(scanSettings.ActualSettings, "PrinterExpression", scanSettings.PrinterString.Expression);
                    if (!accepted)
                    {
                        var errorMsg = string.Format(LocalizeDictionary.GetString("ErrorOptionValue"), "PrinterString", printerString);
                        isRunning = false;
                        readyEvent.Set();
                        throw new UserException(errorMsg);
                    }
                }

                // The printer start index is sent only on this expression path; the dictionary
                // path does not send it.
                SetPrinterIndexOption(scanSettings.ActualSettings);
            }

            // The scanner timeout is pushed for every InputScanSettings, whatever the printer
            // state.
            if (scanSettings != null)
                pluginSetOption(scanSettings.ActualSettings, "ScannerTimeout", SystemVariables.ScannerTimeout);

            // A zero return is not treated as an error here. The context goes back to the caller
            // with ActualContext zero, and Run then only marks the stream stopped.
            context.ActualContext = pluginBegin(context.ActualSettings);

            if (context.ActualContext != IntPtr.Zero)
            {
                // When begin reports an error, Free runs first to release the native context and
                // readyEvent. A ScannerException is then thrown with the scanner code, the error
                // and the extended error.
                PluginContext pluginContext = (PluginContext)Marshal.PtrToStructure(context.ActualContext, typeof(PluginContext));
                if (pluginContext != null && pluginContext.Error != ScannerError.None)
                {
                    Free(context);
                    string scannerCode = "";
                    if (scanSettings != null) scannerCode = scanSettings.ScannerCode;
                    // Reporta el error
                    throw new ScannerException(scannerCode, pluginContext.Error, pluginContext.ExtendedError);
                }
            }
            return context;
        }

        /// <summary>
        /// Run the plugin to scan a document.
        /// </summary>
        /// <param name="context">Plugin context.</param>
        public override void Run(IPluginContext context)
        {
            // A zero handle means Begin got no native context, so the stream is stopped without
            // calling the plugin.
            IntPtr handle = ((BridgeC.Context)context).ActualContext;
            if (handle == IntPtr.Zero)
            {
                context.Stream.Status = StreamContext.StatusStop;
                return;
            }

            // The import mode is set before the native run, so it is in place whichever branch
            // follows.
            context.Stream.Global.ImportMode = HardwareMode.PlainMove;

            pluginRun(handle);

            // The structure is copied again from the same pointer because the native run has
            // updated the image path, handle, info and error.
            PluginContext pluginContext = (PluginContext)Marshal.PtrToStructure(handle, typeof(PluginContext));
            if (pluginContext == null)
            {
                context.Stream.Status = StreamContext.StatusStop;
                return;
            }

            ScanImageInfo info = pluginContext.ScanImageInfo;
            ScannerError error = pluginContext.Error;
            // A user cancel is handled like success and falls through to the file check. With no
            // file that stops the stream, so a cancel ends the scan without an exception.
            if (error == ScannerError.UserCancel) error = ScannerError.None; // User Cancel -> Ignorar error
            if (error != ScannerError.None)
            {
                InputScanSettings scanSettings = context.Settings as InputScanSettings;
                string scannerCode = "";
                if (scanSettings != null) scannerCode = scanSettings.ScannerCode;
                string endorserText = info.EndorserText;
                context.Stream.Status = StreamContext.StatusStop;
                // The stream is marked stopped before the throw, and the exception carries the
                // endorser text the plugin reported.
                throw new ScannerException(endorserText, scannerCode, error, pluginContext.ExtendedError);
            }

            string filePath = pluginContext.ImageFilePath;
            bool hasFile = false;
            try
            {
                // hasFile needs a non-empty path, an existing file and a length above zero. If
                // FileInfo or File.Exists throws, the error is logged and hasFile stays false.
                hasFile = !string.IsNullOrEmpty(filePath) && File.Exists(filePath) && new FileInfo(filePath).Length > 0;
            }
            catch (Exception e)
            {
                Log.TraceException(e);
                // Do not care, imagen path MUST exist
            }

            // With a non-zero native handle, the temp image is moved to the stream's ImagePath.
            // With a zero handle and a file, SetScannedImage takes the temp path. A zero handle
            // with no file stops the stream. A non-zero handle with no file only sets the endorser
            // text and does not stop the stream.
            if (pluginContext.Handle != IntPtr.Zero)
            {
                context.Stream.Global.SetEndorserText(string.IsNullOrEmpty(info.EndorserText) ? "" : info.EndorserText);
                if (hasFile)
                {
                    string imagePath = context.Stream.ImagePath;
                    // File.Move throws if the destination already exists or sits on a path that
                    // cannot be reached.
                    File.Move(filePath, imagePath);
                    // Bug.0478815
                    // We must also move the scaled Image
                    string scaledTempPath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + "_scaled.jpg");
                    // The companion file name comes from the temp name: C:\tmp\p1.tif gives
                    // C:\tmp\p1_scaled.jpg. It moves beside the destination under the matching
                    // name, so D:\batch\img7.tif gets D:\batch\img7_scaled.jpg.
                    if (File.Exists(scaledTempPath))
                    {
                        string scaledDestPath = Path.Combine(Path.GetDirectoryName(imagePath), Path.GetFileNameWithoutExtension(imagePath) + "_scaled.jpg");
                        File.Move(scaledTempPath, scaledDestPath);
                    }
                }
            }
            else if (hasFile)
            {
                // The settings may be null here when they are not InputScanSettings; they are
                // passed on as they are.
                InputScanSettings scanSettings = context.Settings as InputScanSettings;
                context.Stream.SetScannedImage(filePath, info, scanSettings);
                context.Stream.Global.SetEndorserText(string.IsNullOrEmpty(info.EndorserText) ? "" : info.EndorserText);
            }
            else
            {
                context.Stream.Status = StreamContext.StatusStop;
                return;
            }
        }

        /// <summary>
        /// Runs the same native page scan as Run but never touches a stream. The caller gets a
        /// ScanShareContext snapshot instead. The import mode is not set, and errors are thrown
        /// without changing any stream status.
        /// </summary>
        public ScanShareContext RunScan(IPluginContext context)
        {
            IntPtr handle = ((Context)context).ActualContext;
            if (handle == IntPtr.Zero)
            {
                // A zero handle returns a new stop context without calling the plugin.
                return new ScanShareContext
                {
                    Status = StreamContext.StatusStop
                };
            }

            pluginRun(handle);

            PluginContext pluginContext = (PluginContext)Marshal.PtrToStructure(handle, typeof(PluginContext));
            if (pluginContext == null)
            {
                return new ScanShareContext
                {
                    Status = StreamContext.StatusStop
                };
            }

            // The snapshot is built before UserCancel is mapped to None, so its Error field keeps
            // the raw value the plugin reported.
            var shareData = new ScanShareContext
            {
                ScanImageInfo = pluginContext.ScanImageInfo,
                Error = pluginContext.Error,
                ImageFilePath = pluginContext.ImageFilePath,
                Handle = pluginContext.Handle
            };

            ScanImageInfo info = pluginContext.ScanImageInfo;
            ScannerError error = pluginContext.Error;
            if (error == ScannerError.UserCancel) error = ScannerError.None; // User Cancel -> Ignorar error
            if (error != ScannerError.None)
            {
                InputScanSettings scanSettings = context.Settings as InputScanSettings;
                string scannerCode = "";
                if (scanSettings != null) scannerCode = scanSettings.ScannerCode;
                // A null-conditional read is used here, so a missing ScanImageInfo gives a null
                // endorser text instead of an exception.
                string endorserText = info?.EndorserText;
                throw new ScannerException(endorserText, scannerCode, error, pluginContext.ExtendedError);
            }

            string filePath = pluginContext.ImageFilePath;
            bool hasFile = false;
            try
            {
                hasFile = !string.IsNullOrEmpty(filePath) && File.Exists(filePath) && new FileInfo(filePath).Length > 0;
            }
            catch (Exception e)
            {
                Log.TraceException(e);
                // Do not care, imagen path MUST exist
            }

            // Without a usable file, a fresh stop context is returned. The handle and image info
            // captured above are dropped, even when the native handle is non-zero.
            if (!hasFile)
            {
                return new ScanShareContext
                {
                    Status = StreamContext.StatusStop
                };
            }

            return shareData;
        }

        /// <summary>
        /// End the scan.
        /// </summary>
        /// <param name="context">Plugin context.</param>
        public override void End(IPluginContext context)
        {
            // The pointer is passed without a zero check, unlike in Run.
            pluginEnd(((BridgeC.Context)context).ActualContext);
        }

        /// <summary>
        /// Aborts the scan.
        /// </summary>
        /// <param name="context">Plugin context.</param>
        public override void Abort(IPluginContext context)
        {
            // Without an abort export, Abort does nothing and the stream status is left as it was.
            if (pluginAbort != null)
            {
                BridgeC.Context cContext = (BridgeC.Context)context;
                pluginAbort(cContext.ActualContext);
                // The stream may be null when the abort comes before any stream was attached; only
                // then is the status left unchanged.
                if (cContext.Stream != null)
                    cContext.Stream.Status = StreamContext.StatusAbort;
            }
        }

        /// <summary>
        /// Free the plugin items.
        /// </summary>
        /// <param name="context">Plugin context.</param>
        public override void Free(IPluginContext context)
        {
            // This is the counterpart of the WaitOne in Begin. Setting the auto-reset event lets
            // one waiting scanner-list or capabilities call proceed.
            pluginFree(((BridgeC.Context)context).ActualContext);
            isRunning = false;
            readyEvent.Set(); // Release async calls
        }

        /// <summary>
        /// Dispose all plugin resources
        /// </summary>
        public override void Dispose()
        {
            // Polling is stopped before the native dispose so the loop cannot call into the plugin
            // while it is being torn down. The DLL is unloaded last.
            StopPollingScannerButton();
            pluginDispose();
            factory.FreeDll();
        }

        /// <summary>
        /// Only dispose DataSource
        /// </summary>
        public void DisposeDatasource()
        {
            StopPollingScannerButton();
            // Same teardown as Dispose, except the DLL stays loaded.
            pluginDispose();
        }

        /// <summary>
        /// Get selected scanner
        /// </summary>
        /// <returns></returns>
        public string GetSelectedScanner()
        {
            // Returns null when the plugin has no selected-scanner export.
            return pluginGetSelectedScanner?.Invoke();
        }

        /// <summary>
        /// Gets the installed scanners
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetInstalledScanners()
        {
            // Returns null, not an empty sequence, when the export is missing.
            if (pluginGetInstalledScanners == null) return null;

            bool getInstalledStarted = false;
            IntPtr prtScanners = IntPtr.Zero;
            try
            {
                // WaitOne without a timeout blocks until the event is free, including for a whole
                // scan between Begin and Free. The flag makes sure the finally block releases only
                // an event this call actually took.
                getInstalledStarted = readyEvent.WaitOne(); // Sync call
                prtScanners = pluginGetInstalledScanners(false); // Se obtienen los dispositivos
            }
            finally
            {
                if (getInstalledStarted)
                    readyEvent.Set();
            }
            // The native list is converted after readyEvent is released, so the conversion does
            // not hold up other plugin calls.
            return MarshalEx.GetAnsiStrings(prtScanners, true);
        }

        /// <summary>
        /// Gets the installed scanners Async
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<string>> GetInstalledScannersAsync()
        {
            // Any status below RanToCompletion (Created, WaitingForActivation, WaitingToRun,
            // Running or WaitingForChildrenToComplete) means the task is still pending and is
            // reused. A completed, canceled or faulted task is replaced. The check is repeated
            // under the lock so two callers cannot start two tasks.
            if (getInstalledScannersTask is { Status: < TaskStatus.RanToCompletion })
            {
                return getInstalledScannersTask;
            }

            lock (this)
            {
                if (getInstalledScannersTask is not { Status: < TaskStatus.RanToCompletion })
                {
                    getInstalledScannersTask = new Task<IEnumerable<string>>(GetInstalledScanners);
                    // staScheduler has a single STA thread, so all async queries of every instance
                    // run one after another on that thread.
                    getInstalledScannersTask.Start(staScheduler);
                }
            }

            return getInstalledScannersTask;
        }

        /// <summary>
        /// Loads custom ds
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool LoadCustomDs(string filePath)
        {
            // A missing export makes the left side null, and null == ScannerError.None is false,
            // so the result is false.
            return pluginLoadCustomDs?.Invoke(filePath) == ScannerError.None;
        }

        /// <summary>
        /// Saves custom ds
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool SaveCustomDs(string filePath)
        {
            // As with loading, a missing export or any non-None result gives false.
            return pluginSaveCustomDs?.Invoke(filePath) == ScannerError.None;
        }

        /// <summary>
        /// Gets the current capabilities of the device, taken from all capabilities and profile
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="scanner"></param>
        /// <returns></returns>
        public ST_Capabilities GetCurrentCaps(string profile, string scanner)
        {
            // Current capabilities pass all = false, so they are always fetched from the plugin
            // and never cached.
            return GetCapabilities(profile, scanner, false);
        }

        /// <summary>
        /// Gets all the supported capabilities of the scanner
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="scanner"></param>
        /// <param name="refresh"></param>
        /// <returns></returns>
        public ST_Capabilities GetAllCaps(string profile, string scanner, bool refresh = false)
        {
            // refresh = true skips the cache lookup, but the fresh result is still stored in the
            // cache.
            return GetCapabilities(profile, scanner, true, refresh);
        }

        /// <summary>
        /// Checks if we get capabilities from scanner, or check if there is a device connected
        /// </summary>
        /// <param name="scanner"></param>
        /// <returns></returns>
        public bool CheckConnection(string scanner)
        {
            // The profile is passed as null. The connection counts as present only when the native
            // call returned None, because any other result leaves the capabilities null.
            return GetCapabilities(null, scanner, false) != null;
        }

        public int GetIntCapability(string scanner, int capability)
        {
            // A missing export raises ArgumentNullException with the scanner parameter name, the
            // same pattern GetCapabilities uses.
            return pluginGetIntCapability?.Invoke(scanner, capability) ??
                   throw new ArgumentNullException(nameof(scanner));
        }

        /// <summary>
        /// Checks if we get capabilities from scanner Async, or check if there is a device connected
        /// </summary>
        /// <param name="scanner"></param>
        /// <returns></returns>
        public Task<bool> CheckConnectionAsync(string scanner)
        {
            // A pending task is returned as it is, even if it was started for a different scanner,
            // so the caller may get the earlier scanner's answer.
            if (checkConnectionTask is not { Status: < TaskStatus.RanToCompletion })
            {
                lock (this)
                {
                    if (checkConnectionTask is not { Status: < TaskStatus.RanToCompletion })
                    {
                        checkConnectionTask = new Task<bool>(() => CheckConnection(scanner));
                        checkConnectionTask.Start(staScheduler);
                    }
                }
            }
            return checkConnectionTask;
        }

        /// <summary>
        /// Gets the available capabilities of the device, taken from profile and/or driver
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="scanner"></param>
        /// <returns></returns>
        public Task<ST_Capabilities> GetAllCapsAsync(string profile, string scanner, bool refresh = false)
        {
            // A pending task is reused whatever profile, scanner or refresh flag this call passes.
            if (getAllCapsTask is not { Status: < TaskStatus.RanToCompletion })
            {
                lock (this)
                {
                    if (getAllCapsTask is not { Status: < TaskStatus.RanToCompletion })
                    {
                        getAllCapsTask = new Task<ST_Capabilities>(() => GetAllCaps(profile, scanner, refresh));
                        getAllCapsTask.Start(staScheduler);
                    }
                }
            }
            return getAllCapsTask;
        }

        /// <summary>
        /// Gets the current capabilities of the device, taken from all capabilities and profile Async
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="scanner"></param>
        /// <returns></returns>
        public Task<ST_Capabilities> GetCurrentCapsAsync(string profile, string scanner)
        {
            // A pending task is reused regardless of the profile and scanner given here.
            if (getCurrentCapsTask is not { Status: < TaskStatus.RanToCompletion })
            {
                lock (this)
                {
                    if (getCurrentCapsTask is not { Status: < TaskStatus.RanToCompletion })
                    {
                        getCurrentCapsTask = new Task<ST_Capabilities>(() => GetCurrentCaps(profile, scanner));
                        getCurrentCapsTask.Start(staScheduler);
                    }
                }
            }
            return getCurrentCapsTask;
        }


        /// <summary>
        /// Called only from Begin's printer-expression path.
        /// </summary>
        private void SetPrinterIndexOption(IntPtr settings)
        {
            // A zero settings pointer skips the option entirely.
            if (settings == IntPtr.Zero) return;
            var idxSettings = GlobalContext.Instance.ImprinterStartIndex;
            // An empty start index is sent as "1"; any other value is passed through unchanged.
            pluginSetOption(settings, "PrinterIndex", string.IsNullOrEmpty(idxSettings) ? "1" : idxSettings);
        }

        /// <summary>
        /// Gets the capabilities of the device
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="scanner"></param>
        /// <param name="all"></param>
        /// <param name="refresh"></param>
        /// <returns></returns>
        private ST_Capabilities GetCapabilities(string profile, string scanner, bool all, bool refresh = true)
        {
            // A missing capabilities export is also reported as an ArgumentNullException on
            // scanner.
            if (string.IsNullOrEmpty(scanner)) throw new ArgumentNullException(nameof(scanner));
            var myGetCapabilities = pluginGetCapabilities ?? throw new ArgumentNullException(nameof(scanner));

            ST_Capabilities scannerCapabilities = null;

            // The key combines the profile's file name and the scanner. Profile C:\p\a.xml with
            // scanner S1 gives "a.xml\S1". A null profile gives just "S1". Profiles with the same
            // file name in different folders share one entry.
            string cacheKey = Path.Combine(Path.GetFileName(profile) ?? "", scanner);
            // Only all-capabilities requests use the cache, and only with refresh false. The
            // private default is true, but GetAllCaps passes its own default of false.
            if (all && !refresh && capabilitiesCache.TryGetValue(cacheKey, out scannerCapabilities))
                return scannerCapabilities;

            bool getCapabilitiesStarted = false;
            IntPtr prtScannerCaps = IntPtr.Zero;
            try
            {
                // The unmanaged buffer is sized for ST_Capabilities and allocated before waiting.
                // The finally block frees it whether or not the wait or the native call succeeded.
                prtScannerCaps = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ST_Capabilities)));
                getCapabilitiesStarted = readyEvent.WaitOne(); // Sync call
                var result = myGetCapabilities(profile, scanner, all, prtScannerCaps);
                // Any result other than None leaves the return value null and does not touch an
                // existing cache entry.
                if (result == ScannerError.None)
                {
                    scannerCapabilities =
                        Marshal.PtrToStructure(prtScannerCaps, typeof(ST_Capabilities)) as ST_Capabilities;

                    if (all)
                        capabilitiesCache[cacheKey] = scannerCapabilities;
                }
            }
            finally
            {
                if (getCapabilitiesStarted)
                    readyEvent.Set();
                if (prtScannerCaps != IntPtr.Zero)
                    Marshal.FreeHGlobal(prtScannerCaps);
            }
            return scannerCapabilities;
        }

        /// <summary>
        /// Stops polling thread
        /// </summary>
        public void StopPollingScannerButton()
        {
            // The stop flag is raised only when a loop is running. The spin then lasts until the
            // loop clears _pollsScannerButtons, which takes at least one poll delay of 1000 ms
            // plus any capability call still in progress.
            if (_pollsScannerButtons) _stopPollingScannerButtons = true;
            while (_pollsScannerButtons)
            {
                // Waits for polling stop
            }
        }

        /// <summary>
        /// Both flags are static, so they are shared by every BridgeC instance and at most one
        /// polling loop runs in the process.
        /// </summary>
        private static bool _pollsScannerButtons = false;
        private static bool _stopPollingScannerButtons = false;

        /// <summary>
        /// Polls scanner to check if any button was pressed
        /// </summary>
        /// <param name="scanner"></param>
        /// <param name="processId"></param>
        public void PollScanButtons(string scanner, int processId = 0)
        {
            // Polling starts only when the lower-cased scanner name contains a fixed substring. A
            // second call while a loop is active returns at once.
            if (string.IsNullOrEmpty(scanner) || !scanner.ToLower().Contains("canon")) return;
            if (_pollsScannerButtons) return;

            // The running flag is raised before the task starts, so a StopPollingScannerButton
            // call in the meantime already waits for this loop.
            _pollsScannerButtons = true;
            _stopPollingScannerButtons = false;

            // The main window handle is looked up once from the process id; 0 leaves it zero.
            // GetProcessById throws ArgumentException when no such process exists.
            if (_mainWindowHandle == IntPtr.Zero)
                _mainWindowHandle = processId == 0 ? IntPtr.Zero : System.Diagnostics.Process.GetProcessById(processId).MainWindowHandle;

            // nameof yields the plain strings "StartScanButton" and "StopScanButton", which are
            // sent as the event or message text.
            string startButton = nameof(SystemVariables.StartScanButton);
            string stopButton = nameof(SystemVariables.StopScanButton);

            Task task = new Task(() =>
            {
                // wrongDoings counts consecutive unexpected capability values. From the fourth one
                // on, polling is held back: the first pass records lastErrorTime, and polls resume
                // only once more than delay_error (30000 ms) has passed.
                int wrongDoings = 0;
                DateTime lastErrorTime = DateTime.MaxValue;
                bool pollNow = true;
                while (_pollsScannerButtons && !_stopPollingScannerButtons)
                {
                    if (wrongDoings > 3)
                    {
                        // Example: the fourth bad value at t0 sets lastErrorTime = t0 and pollNow
                        // false. Checks then run each second until about t0 + 31 s, when pollNow
                        // turns true. If that poll is bad again, a new 30 s wait starts.
                        if (lastErrorTime == DateTime.MaxValue) lastErrorTime = DateTime.Now;
                        pollNow = DateTime.Now - lastErrorTime > TimeSpan.FromMilliseconds(delay_error);
                    }
                    if (pollNow)
                    {
                        // If the export is missing, this throws and faults the task, and the
                        // continuation below logs the error and clears the flags.
                        var scanButtonsValue = GetIntCapability(scanner, CAP_CEI_SCANNERBUTTONS);
                        switch (scanButtonsValue)
                        {
                            case CTWSB_START:
                                wrongDoings = 0;
                                if (_application != null)
                                    _application.SendEvent(new AppEvent(startButton));
                                else
                                {
                                    // With no application, the button name goes to the main window
                                    // as a copy-data message, with the capability code as the
                                    // message's identifier.
                                    CopyData.SendCopyDataMessage(_mainWindowHandle, CAP_CEI_SCANNERBUTTONS, startButton);
                                }
                                break;
                            case CTWSB_STOP:
                                wrongDoings = 0;
                                if (_application != null)
                                    _application.SendEvent(new AppEvent(stopButton));
                                else
                                {
                                    CopyData.SendCopyDataMessage(_mainWindowHandle, CAP_CEI_SCANNERBUTTONS, stopButton);
                                }
                                break;
                            case CTWSB_NONE:
                                wrongDoings = 0;
                                break;
                            // Any other value, including errors encoded as numbers, counts toward
                            // the backoff.
                            default:
                                wrongDoings++;
                                break;
                        }
                        // Reset after every real poll so the next backoff measures its 30 s from
                        // the next bad reading.
                        lastErrorTime = DateTime.MaxValue;
                    }

                    // The one-second sleep runs on every pass, including the waiting passes during
                    // backoff, so stop requests are noticed within about a second.
                    Thread.Sleep(delay);
                }
                // A normal exit clears both flags, which ends the spin in
                // StopPollingScannerButton.
                _pollsScannerButtons = false;
                _stopPollingScannerButtons = false;
            });

            // The loop task is started without the staScheduler argument, so it does not queue
            // behind the async capability queries.
            task.Start();
            // This continuation runs only when the loop faults. It logs the exception and clears
            // both flags so a stop request is not left spinning.
            task.ContinueWith(t =>
            {
                Log.TraceException(t.Exception);
                _pollsScannerButtons = false;
                _stopPollingScannerButtons = false;
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
