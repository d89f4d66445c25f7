/*
 * Holds the settings of an output connector backed by a native library and drives that library
 * through its exported functions. The settings part validates, copies and clones Target, Username,
 * an encrypted Password and a Filepath expression, and reads and writes them as XML. Load finds
 * Plugins\<Target>\<Target>.dll under the project directory, binds its exports to static delegates
 * and reads its description, which also sets the text Encoding. Callers use AppOpen, then
 * AppSetup, Process and SetInfo, then AppClose. The Append and GetBytes helpers build
 * zero-terminated buffers in that Encoding for the native calls.
 */
using IPSxCore;
using IPSxCore.Expression;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    /// <summary>
    /// Plugin engine settings for BOF connector.
    /// </summary>
    public class ConnectorBOFSettings : Settings
    {
        #region Variables

        private string _username = string.Empty;
        private string _password = string.Empty;
        private string _description = string.Empty;

        /// <summary>
        /// _language, _appCache and _multiUserPath go to the native library in AppOpen, and
        /// _language also goes in AppSetup. They are static and never changed here.
        /// </summary>
        private static string _language = "FR";
        private static string _appCache = @"C:\MelmeNex\Cache\Demo";
        private static string _multiUserPath = @"C:\MelmeNex\Common";
        private static string _srcRoot = @"d:\test\input";
        private static string _dstRoot = @"d:\test\output";

        /// <summary>
        /// Entry points of the loaded library. They are static, so every instance shares them and
        /// the latest Load replaces them for all instances.
        /// </summary>
        private static OutputFormatVersion _outputFormatVersion;
        private static OutputFormatDescription _outputFormatDescription;
        private static OutputFormatLabel _outputFormatLabel;
        private static OutputFormatMode _outputFormatMode;
        private static OutputFormatAppOpen _outputFormatAppOpen;
        private static OutputFormatAppClose _outputFormatAppClose;
        private static OutputFormatAppSetup _outputFormatAppSetup;
        private static OutputFormatProcess _outputFormatProcess;
        private static OutputFormatExSetInfo _outputFormatExSetInfo;

        /// <summary>
        /// _handle is the loaded module: zero until Load succeeds and zero again after Free. _hWnd
        /// caches the main window handle that GetHWnd finds.
        /// </summary>
        private IntPtr _handle = IntPtr.Zero;
        private IntPtr _hWnd = IntPtr.Zero;

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SetDllDirectory(string lpPathName);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll")]
        private static extern bool UnmapViewOfFile(IntPtr hModule);

        /// <summary>
        /// Binds a named export to delegate type T. For a missing export GetProcAddress returns
        /// zero and the marshaller throws, so Load fails with an exception rather than returning
        /// false.
        /// </summary>
        private static Delegate GetProc<T>(IntPtr hModule, string name)
        {
            return Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, name), typeof(T));
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OutputFormatVersion();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OutputFormatDescription(byte[] description);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OutputFormatLabel(string language, string label);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OutputFormatMode(Output.OUTPUTMODE mode, int structuredMode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OutputFormatAppOpen(ref Output.PMAPPOPEN appOpen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OutputFormatAppClose();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OutputFormatAppSetup(ref Output.PMOUTPUTSETUP appSetup);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OutputFormatProcess(Output.OUTPUTMESSAGE message, IntPtr param);

        /// <summary>
        /// The only entry point declared with Unicode string marshalling, so its label and value
        /// reach the library as UTF-16.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate int OutputFormatExSetInfo(string label, string value);        

        public string Target { get; set; }

        public string Username { get { return _username; } set { _username = value; OnPropertyChanged("Username"); } }

        public string Password { get { return _password; } set { _password = value; OnPropertyChanged("Password"); } }

        public string Description { get { return _description; } private set { _description = value; OnPropertyChanged("Description"); } }

        /// <summary>
        /// Starts as UTF-16, and Load replaces it to match the library's description text. Every
        /// label buffer and every string sent through GetBytes is encoded with it.
        /// </summary>
        public Encoding Encoding { get; private set; } = Encoding.Unicode;

        /// <summary>
        /// An expression, not a path. When evaluated, it joins System.OutputDirectory and
        /// System.ProjectName with a backslash.
        /// </summary>
        private const string DefaultFilepath = @"System.OutputDirectory + ""\"" + System.ProjectName";

        private StringExpression _filepath;

        public StringExpression Filepath
        {
            // Created on first read, so reading Filepath never gives null. Setting it recomputes
            // IsValid, and a null expression or one with an error makes the settings invalid.
            get { return _filepath ?? (_filepath = new StringExpression(DefaultFilepath)); }
            set { _filepath = value; IsValid = !string.IsNullOrEmpty(_filepath?.Expression) && !_filepath.HasError; }
        }

        /// <summary>
        /// Every unmanaged block made by GetBytes is recorded here, and Collect empties the list.
        /// </summary>
        private readonly List<IntPtr> Garbage = new List<IntPtr>();

        #endregion

        /// <summary>
        /// The base receives the factory's static Instance, so a ConnectorBOFFactory must already
        /// exist. A new object counts as valid even though Target stays empty until set.
        /// </summary>
        internal ConnectorBOFSettings() : base(ConnectorBOFFactory.Instance, null)
        {
            Target = "";
            IsValid = true;
        }

        public override bool Validate(bool interactive, out string message)
        {
            // Target is checked first, so settings missing both Target and a path report only the
            // output-format message.
            message = "";

            if (string.IsNullOrEmpty(Target))
            {
                message = "Invalid output format";
                return false;
            }

            if (string.IsNullOrEmpty(Filepath?.Expression) || Filepath.HasError)
            {
                message = LocalizeDictionary.GetString("InvalidPath");
                return false;
            }

            return true;
        }
       
        public override void Copy(Settings other)
        {
            // If other is a different settings type, this cast throws InvalidCastException.
            ConnectorBOFSettings src = (ConnectorBOFSettings)other;

            base.Copy(src);

            Target = src.Target;
            Username = src.Username;
            Password = src.Password;
            // The expression is cloned, so the two objects do not share one StringExpression.
            Filepath = (StringExpression)src.Filepath.Clone();
        }

        public override object Clone()
        {
            // Only these four values are set on the copy; its base state comes from the internal
            // constructor.
            return new ConnectorBOFSettings
            {
                Target = Target,
                Username = Username,
                Password = Password,
                Filepath = Filepath.Clone() as StringExpression
            };
        }

        public override void Read(XmlReader xml)
        {
            // Each attribute goes through SetOption, which ignores unknown names and decrypts the
            // password. MoveToContent then moves the reader from the last attribute back to the
            // element.
            if (xml.HasAttributes)
            {
                for (int i = 0; i < xml.AttributeCount; i++)
                {
                    xml.MoveToAttribute(i);
                    SetOption(xml.Name, xml.Value);
                }                
                xml.MoveToContent();
            }

            if (!xml.IsEmptyElement)
            {
                // Reads child nodes until the depth returns to the element's own. Only a Filepath
                // element is used; other nodes are passed over.
                int depth = xml.Depth;
                bool positioned = false;

                while ((positioned || xml.Read()) && (xml.Depth > depth))
                {
                    positioned = false;
                    if ((xml.NodeType == XmlNodeType.Element) && xml.Name.Equals("Filepath", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // ReadElementContentAsString moves past the element, so no other Read follows.
                        Filepath = new StringExpression(xml.ReadElementContentAsString());
                        positioned = true;
                    }
                }
            }
            else
            {
                // An empty element has no end tag, so one Read moves past it.
                xml.Read();
            }

            IsValid = Validate();
            // Cleared after the properties are set, so loading does not count as an edit.
            IsModified = false;
        }

        public override void Write(XmlWriter xml)
        {
            // XmlWriter needs attributes before child content, so Filepath is written last as a
            // child element.
            xml.WriteAttributeString("target", Target);
            xml.WriteAttributeString("username", Username);
            // The password is encrypted in the XML; SetOption decrypts it when Read passes it on.
            xml.WriteAttributeString("password", Crypto.Encrypt(Password));

            Filepath?.Write(xml, "Filepath");
        }

        public override bool SetOption(string name, string value)
        {
            bool isOk = true;
            bool found = false;

            // Lower-casing makes names case-insensitive: "Target" and "TARGET" both set Target.
            // The result is true only for one of the three known names.
            name = name.ToLower();

            switch (name)
            {
                case "target":
                    Target = value;
                    found = true;
                    break;
                case "username":
                    Username = value;
                    found = true;
                    break;
                case "password":
                    Password = Crypto.Decrypt(value);
                    found = true;
                    break;
            }

            return isOk && found;
        }

        /// <summary>
        /// For Target "Fmt", the library is expected at &lt;project
        /// directory&gt;\Plugins\Fmt\Fmt.dll. Both INI files sit directly in Plugins.
        /// </summary>
        public string Root => System.IO.Path.Combine(SystemVariables.ProjectDirectory, "Plugins");
        public string Path => System.IO.Path.Combine(Root, Target);
        public string AppIni => Root + @"\app.ini";
        public string AppName => SystemVariables.ProjectName;
        public string ProgIni => Root + @"\mvcs70.ini";       

        public void Reset()
        {
            // Free clears the handle, so the Load that follows calls LoadLibrary again and rebinds
            // every entry point.
            Free();
            Load();
        }

        public bool Load()
        {
            // Runs before the early return, so every call sets the current directory and DLL
            // search directory to the library folder, whether or not the library is loaded.
            SetDirectory(Path);

            if (_handle != IntPtr.Zero)
            {
                return true;
            }

            string file = Path + "\\" + Target + ".dll";
            _handle = LoadLibrary(file);

            if (_handle == IntPtr.Zero)
            {
                return false;
            }

            // Each GetProc throws if its export is missing, which stops Load before the
            // description is read.
            _outputFormatVersion = (OutputFormatVersion)GetProc<OutputFormatVersion>(_handle, "OutputFormatVersion");
            _outputFormatDescription = (OutputFormatDescription)GetProc<OutputFormatDescription>(_handle, "OutputFormatDescription");
            _outputFormatLabel = (OutputFormatLabel)GetProc<OutputFormatLabel>(_handle, "OutputFormatLabel");
            _outputFormatMode = (OutputFormatMode)GetProc<OutputFormatMode>(_handle, "OutputFormatMode");
            _outputFormatAppOpen = (OutputFormatAppOpen)GetProc<OutputFormatAppOpen>(_handle, "OutputFormatAppOpen");
            _outputFormatAppClose = (OutputFormatAppClose)GetProc<OutputFormatAppClose>(_handle, "OutputFormatAppClose");
            _outputFormatAppSetup = (OutputFormatAppSetup)GetProc<OutputFormatAppSetup>(_handle, "OutputFormatAppSetup");
            _outputFormatProcess = (OutputFormatProcess)GetProc<OutputFormatProcess>(_handle, "OutputFormatProcess");
            _outputFormatExSetInfo = (OutputFormatExSetInfo)GetProc<OutputFormatExSetInfo>(_handle, "OutputFormatExSetInfo");
            
            // The library fills a 1024-byte buffer with its description. A non-zero first byte
            // followed by a zero byte is taken as UTF-16; for example, "A" arrives as 41 00.
            byte[] sb = new byte[1024];
            _outputFormatDescription(sb);

            bool unicode = sb[0] != 0 && sb[1] == 0;

            if (unicode)
            {
                // Steps by whole UTF-16 units and cuts at the first 00 00 pair, so "AB" (41 00 42
                // 00 00 00) is trimmed to four bytes. With no terminator in the first 1022 bytes,
                // the buffer keeps all 1024 bytes.
                for (int i = 0; i < 1022; i += 2)
                {
                    if (sb[i] == 0 && sb[i + 1] == 0)
                    {
                        Array.Resize(ref sb, i);
                        break;
                    }
                }
            }
            else
            {
                // Single-byte text is cut at its first zero byte. An empty description has a zero
                // first byte, so it also lands here and gives an empty string.
                for (int i = 0; i < 1022; i++)
                {
                    if (sb[i] == 0)
                    {
                        Array.Resize(ref sb, i);
                        break;
                    }
                }
            }

            // The detected encoding is kept for later buffers, so AppSetup labels and GetBytes
            // strings use the library's text format.
            Encoding = unicode ? Encoding.Unicode : Encoding.Default;
            Description = Encoding.GetString(sb);

            return true;
        }

        public void Free()
        {
            // Only forgets the handle; the next Load calls LoadLibrary again.
            _handle = IntPtr.Zero;
        }

        private void Append(ref byte[] target, byte[] source)
        {
            // Builds a new array as long as both inputs, copies target and then source into it,
            // and replaces the caller's reference.
            byte[] bytes = new byte[target.Length + source.Length];
            int index = 0;

            foreach (byte value in target)
            {
                bytes[index++] = value;
            }

            foreach (byte value in source)
            {
                bytes[index++] = value;
            }

            target = bytes;
        }

        /// <summary>
        /// Appends one terminator: two zero bytes in UTF-16, or one zero byte in single-byte
        /// mode.
        /// </summary>
        public void Append(ref byte[] target)
        {
            Append(ref target, new byte[Encoding is UnicodeEncoding ? 2 : 1]);
        }

        /// <summary>
        /// With an index, a number padded with zeros to at least two digits comes first. Index 3
        /// and label "Name" give "03Name" plus one terminator, while index 123 stays "123". Every
        /// part is encoded with the current Encoding.
        /// </summary>
        public void Append(ref byte[] target, string text, int index = -1)
        {
            if (index != -1)
            {
                string value = index.ToString();
                while (value.Length < 2)
                {
                    value = "0" + value;
                }

                Append(ref target, Encoding.GetBytes(value));
            }

            Append(ref target, Encoding.GetBytes(text));
            Append(ref target);
        }

        public IntPtr GetBytes(byte[] bytes)
        {
            // The block is two bytes larger than the data and stays allocated after return. Its
            // pointer is recorded in Garbage.
            IntPtr param = Marshal.AllocHGlobal(bytes.Length + 2);
            Marshal.Copy(bytes, 0, param, bytes.Length);
            Garbage.Add(param);
            return param;
        }

        public IntPtr GetBytes(string text)
        {
            // Two zero bytes follow the encoded text, which ends it in both UTF-16 and single-byte
            // text. In UTF-16, "Hi" becomes 48 00 69 00 00 00.
            byte[] encoded = Encoding.GetBytes(text);
            byte[] bytes = new byte[encoded.Length + 2];
            for (int i = 0; i < encoded.Length; i++)
            {
                bytes[i] = encoded[i];
            }
            bytes[encoded.Length] = 0;
            bytes[encoded.Length + 1] = 0;

            return GetBytes(bytes);
        }

        public void Collect()
        {
            while (Garbage.Count > 0)
            {
                Garbage.RemoveAt(0);
            }
        }

        public List<string> GetValues(ItemWithFields item)
        {
            // Values follow the item's field order, so entry i here lines up with entry i of
            // GetLabels(item).
            List<string> values = new List<string>();

            foreach (Field field in item.Fields)
            {
                values.Add(field.ValueAsString);
            }

            return values;
        }

        public List<string> GetLabels(ItemWithFields item)
        {
            List<string> labels = new List<string>();

            foreach (Field field in item.Fields)
            {
                labels.Add(field.Descriptor.Name);
            }

            return labels;
        }

        public List<string> GetLabels(IndexingType type)
        {
            // Names follow the type's field order, which is the numbering AppSetup gives each
            // label.
            List<string> labels = new List<string>();

            foreach (FieldDescriptor descriptor in type.Fields)
            {
                labels.Add(descriptor.Name);
            }

            return labels;
        }

        private void GetHWnd()
        {
            // The handle is looked up once and cached, so later calls return at once.
            if (_hWnd != IntPtr.Zero)
            {
                return;
            }

            // WindowInteropHelper is used on the dispatcher thread, and EnsureHandle creates the
            // main window's native handle if it does not exist yet. A failure is logged and leaves
            // _hWnd at zero.
            if (Dispatcher.CurrentDispatcher.CheckAccess())
            {
                try
                {
                    if ((Application.Current != null) && (Application.Current.MainWindow != null))
                    {
                        WindowInteropHelper helper = new WindowInteropHelper(Application.Current.MainWindow);
                        _hWnd = helper.EnsureHandle();
                    }
                }
                catch (Exception ex)
                {
                    Log.TraceException(ex);
                }
            }
            else
            {
                // Otherwise the lookup is queued on the dispatcher, and _hWnd is set later.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(GetHWnd));
            }
        }

        public void AppOpen()
        {
            // Before the library loads, the program INI gets the Plugins folder as its
            // Install/Program entry.
            FileIO.WritePrivateProfileString("Install", "Program", Root, ProgIni);

            // A library that cannot be loaded stops AppOpen with an exception instead of a false
            // result.
            if (!Load())
            {
                throw new InvalidOperationException("Cannot load output format " + Target);
            }
            GetHWnd();

            // Combines the fixed language, cache and multi-user values with the station ID, both
            // INI paths and the project name.
            Output.PMAPPOPEN appOpen = new Output.PMAPPOPEN
            {
                StructSignature = 0x4D303276,
                StructVersion = 1,
                Language = _language,
                MultiUserPath = _multiUserPath,
                StationID = SystemVariables.StationId,
                ProgIni = ProgIni,
                AppIni = AppIni,
                AppName = AppName,
                AppCache = _appCache
            };

            // Passed by reference, so the library works on this same structure.
            _outputFormatAppOpen(ref appOpen);
        }

        public void AppSetup()
        {           
            GetHWnd();

            // Each default type's field names become one buffer of numbered labels, each ending in
            // a terminator, and one more terminator closes the list. For example, labels "Id" and
            // "Date" give "01Id", terminator, "02Date", terminator, terminator.
            List<string> values = GetLabels(TypesContext.DefaultBatchType);
            int btcCount = values.Count;
            byte[] btcBytes = new byte[0];

            for (int i = 0; i < values.Count; i++)
            {
                Append(ref btcBytes, values[i], i + 1);
            }

            Append(ref btcBytes);

            values = GetLabels(TypesContext.DefaultDocumentType);

            int docCount = values.Count;
            byte[] docBytes = new byte[0];

            for (int i = 0; i < values.Count; i++)
            {
                Append(ref docBytes, values[i], i + 1);
            }

            Append(ref docBytes);

            values = GetLabels(TypesContext.DefaultPageType);

            int pageCount = values.Count;
            byte[] pageBytes = new byte[0];

            for (int i = 0; i < values.Count; i++)
            {
                Append(ref pageBytes, values[i], i + 1);
            }

            Append(ref pageBytes);

            // Batch and document field counts are passed with their label buffers, which are
            // unmanaged copies made by GetBytes.
            Output.PMOUTPUTSETUP appSetup = new Output.PMOUTPUTSETUP
            {
                StructSignature = 0x4D343078,
                StructVersion = 1,
                Language = _language,
                ProgIni = ProgIni,
                AppIni = AppIni,
                BtcFieldCount = btcCount,
                BtcFieldLabels = GetBytes(btcBytes),
                DocFieldCount = docCount,
                DocFieldLabels = GetBytes(docBytes)
            };

            _outputFormatAppSetup(ref appSetup);
        }

        public void AppClose()
        {
            // After the native close, Free clears the handle so the next AppOpen loads the library
            // again.
            _outputFormatAppClose();
            Free();
        }

        public bool Process(Output.OUTPUTMESSAGE message, object str)
        {
            // Unlike Load, Process sets the current and DLL directories to the Plugins root, not
            // to the library folder.
            SetDirectory(Root);
            
            try
            {
                // The buffer size is the marshalled size of str, so str must be a formatted
                // struct. The buffer is freed after the call.
                IntPtr param = Marshal.AllocHGlobal(Marshal.SizeOf(str));
                
                Marshal.StructureToPtr(str, param, false);

                int result = _outputFormatProcess(message, param);

                Marshal.DestroyStructure(param, str.GetType());
                Marshal.FreeHGlobal(param);

                // A positive result from the library means success; zero or a negative value gives
                // false. Exceptions are logged and rethrown to the caller.
                return result > 0;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
                throw;
            }
        }

        public bool SetInfo(string label, string value)
        {
            // A positive result from the library counts as success.
            return _outputFormatExSetInfo(label, value) > 0;
        }  

        private static void SetDirectory(string path)
        {
            // Both settings apply to the whole process: the first affects relative paths and the
            // second affects where native libraries are searched for.
            Directory.SetCurrentDirectory(path);
            SetDllDirectory(path);
        }
    }
}
