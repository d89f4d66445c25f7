/*
 * Loads a native plugin DLL through kernel32, binds its exported functions to delegates, and
 * exposes them as a plugin factory. BridgeCSettings holds a native settings pointer made by that
 * factory and moves settings between managed XML and native code through temporary files that the
 * native save and load exports write and read. PluginCategory groups factories under the category
 * of the first factory added. The factory constructor runs in a fixed order: load the library,
 * require the create-settings export, read the category and description, then bind the remaining
 * exports, each of which may be null.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using NLog;

namespace IPSxCore
{
	/// <summary>
	/// The constructor always adds one factory, so _children is never empty and Name can read
	/// element 0; categories order by that name.
	/// </summary>
	public class PluginCategory : IComparable<PluginCategory>
	{
		private readonly System.Collections.Generic.List<PluginFactory> _children = new System.Collections.Generic.List<PluginFactory> ();

		public PluginCategory (PluginFactory factory)
		{
			_children.Add (factory);
		}

		public string Name {
			get {
				return _children [0].Category;
			}
		}

		public System.Collections.Generic.IEnumerable<PluginFactory> Children {
			get {
				return _children;
			}
		}

		public void AddChild (PluginFactory factory)
		{
			_children.Add (factory);
		}

		/// <summary>
		/// List.Sort uses the default comparer, so PluginFactory must be comparable or Sort throws
		/// InvalidOperationException.
		/// </summary>
		public void SortChildren ()
		{
			_children.Sort ();
		}

		public int CompareTo (PluginCategory other)
		{
			return String.Compare (Name, other.Name);
		}
	}

	public class BridgeCFactory : PluginFactory
	{
		/// <summary>
		/// Zero when LoadLibrary failed or after FreeDll; HasDelegate and TryGetDelegate check it
		/// before any lookup.
		/// </summary>
		private IntPtr dllHandle;

		internal CreateDelegate PluginCreateSettings;
		internal DelegateWithPointer PluginFreeSettings;
		internal SetOptionDelegate PluginSetOption;
		internal SettingsDelegate PluginLoadSettings;
		internal SettingsDelegate PluginSaveSettings;
		internal DefaultSettingsDelegate PluginWriteScannerSettings;
		private ProcessMessageDelegate PluginProcessMessage;
		private RegisterEventsWIADelegate PluginRegisterEventsWIA;
		private RegisterEventsWIADelegate PluginUnregisterEventsWIA;

		[DllImport ("kernel32", EntryPoint = "LoadLibrary")]
		private static extern IntPtr LoadLibrary (string library);

		[DllImport ("kernel32", EntryPoint = "GetLastError")]
		private static extern int GetLastError ();

		[DllImport ("kernel32", EntryPoint = "GetProcAddress",
		 CharSet = CharSet.Ansi)]
		private static extern IntPtr GetProcAddress (IntPtr libraryHandle, string procedureName);

		[DllImport ("kernel32", EntryPoint = "FreeLibrary")]
		private static extern bool FreeLibrary (IntPtr libraryHandle);

		/// <summary>
		/// On a 32-bit process the decorated name, such as "_DraneTiaCreateSettings@0", is returned
		/// unchanged.
		/// </summary>
		private string MakeNamedFunction (string win32FunctionName)
		{
			// Undecorate if on 64 bit platform
			if (Environment.Is64BitProcess) {
				// On 64-bit the stdcall decoration is stripped: "_DraneTiaSetOption@12" becomes
				// "DraneTiaSetOption". A name without "@" would make Substring throw, so every
				// name passed here must carry the decorated form.
				win32FunctionName = win32FunctionName.Substring (1, win32FunctionName.IndexOf ("@", StringComparison.InvariantCulture) - 1);
			}

			return win32FunctionName;
		}

		public BridgeCFactory (string dllName)
		{
			// A failed load leaves the handle zero, so HasDelegate below is false. A missing file
			// and a DLL without the create export both end in the same DllException.
			dllHandle = LoadLibrary (dllName);

			if (!HasDelegate (MakeNamedFunction ("_DraneTiaCreateSettings@0"))) {
				FreeDll ();
				throw new DllException (dllName + WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("PluginError"));
			}

			// "Indexing" is kept when the DLL has no category export; "Input" is used when the
			// export returns a null pointer.
			string type = "Indexing";
			if (HasDelegate (MakeNamedFunction ("_DraneTiaGetCategory@0"))) {
				GetStaticStringDelegate getStaticString = (GetStaticStringDelegate)
				                                          GetDelegate (MakeNamedFunction ("_DraneTiaGetCategory@0"), typeof(GetStaticStringDelegate));
				type = Marshal.PtrToStringAuto (getStaticString ());
				if (type == null)
					type = "Input";
			}

			var name = string.Empty;
			int version = 1;
			int build = 0;
			if (HasDelegate (MakeNamedFunction ("_DraneTiaGetDescription@0"))) {
				GetDescriptionDelegate getDescription = (GetDescriptionDelegate)
				                                        GetDelegate (MakeNamedFunction ("_DraneTiaGetDescription@0"), typeof(GetDescriptionDelegate));
				var description = getDescription ();
				if (description != IntPtr.Zero) {
					var dllDescription = Marshal.PtrToStructure (description, typeof(DllDescription)) as DllDescription;
					name = dllDescription.Name;
					var veri = dllDescription.Version;
					// Values of 256 or more pack version and build: 515 (0x0203) gives version 2,
					// build 3. Smaller values are a plain version with build 0.
					if (veri >= 256) {
						version = veri >> 8;
						build = veri & 0xFF;
					} else
						version = veri;
				}
			}

			var pluginFileName = System.IO.Path.GetFileNameWithoutExtension (dllName);
			var pluginName = pluginFileName;

			// Only these two file names get fixed plugin names; any other DLL uses its file name
			// without extension.
			if (string.Equals (pluginFileName, "DraneTia.Input.Scan"))
				pluginName = "InputScan";
			else
			if (string.Equals (pluginFileName, "DraneTia.Input.ScanIsis"))
				pluginName = "InputScanIsis";

			Description = new PluginDescription (type, pluginName, pluginName, name, version, build);

			// The unchecked GetDelegate is used here because the create export was proven present
			// above. Every later export is optional and leaves its field null when absent.
			PluginCreateSettings =
				(CreateDelegate)GetDelegate (MakeNamedFunction ("_DraneTiaCreateSettings@0"), typeof(CreateDelegate));
			PluginFreeSettings =
				(DelegateWithPointer)TryGetDelegate (MakeNamedFunction ("_DraneTiaFreeSettings@4"), typeof(DelegateWithPointer));
			PluginSetOption =
				(SetOptionDelegate)TryGetDelegate (MakeNamedFunction ("_DraneTiaSetOption@12"), typeof(SetOptionDelegate));
			PluginLoadSettings =
				(SettingsDelegate)TryGetDelegate (MakeNamedFunction ("_DraneTiaLoadSettings@12"), typeof(SettingsDelegate));
			PluginSaveSettings =
				(SettingsDelegate)TryGetDelegate (MakeNamedFunction ("_DraneTiaSaveSettings@12"), typeof(SettingsDelegate));
			PluginWriteScannerSettings = (DefaultSettingsDelegate)TryGetDelegate (MakeNamedFunction ("_DraneTiaWriteScannerDefault@8"), typeof(DefaultSettingsDelegate));

			PluginProcessMessage =
				(ProcessMessageDelegate)TryGetDelegate (MakeNamedFunction ("_IPSxProcessMessage@4"), typeof(ProcessMessageDelegate));
			PluginRegisterEventsWIA =
				(RegisterEventsWIADelegate)TryGetDelegate (MakeNamedFunction ("_IPSxRegisterEventsWIA@0"), typeof(RegisterEventsWIADelegate));
			PluginUnregisterEventsWIA =
				(RegisterEventsWIADelegate)TryGetDelegate (MakeNamedFunction ("_IPSxUnregisterEventsWIA@0"), typeof(RegisterEventsWIADelegate));
		}

		[StructLayout (LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
		private class DllDescription
		{
			[MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
			public  string Name;

			public int Version;
		}

		internal bool IsLoaded {
			get{ return dllHandle != IntPtr.Zero; }
		}

		internal bool HasDelegate (string procedureName)
		{
			return IsLoaded && GetProcAddress (dllHandle, procedureName) != IntPtr.Zero;
		}

		/// <summary>
		/// Returns null when the library is not loaded or the export is missing, so callers test
		/// the field for null.
		/// </summary>
		internal Delegate TryGetDelegate (string procedureName, System.Type t)
		{
			Delegate del = null;
			if (IsLoaded) {
				IntPtr address = GetProcAddress (dllHandle, procedureName);
				if (address != IntPtr.Zero)
					del = Marshal.GetDelegateForFunctionPointer (address, t);
			}
			return del;
		}

		/// <summary>
		/// Does no checks. A missing export gives a zero pointer, and
		/// Marshal.GetDelegateForFunctionPointer throws ArgumentNullException on it.
		/// </summary>
		internal Delegate GetDelegate (string procedureName, System.Type t)
		{
			return Marshal.GetDelegateForFunctionPointer (GetProcAddress (dllHandle, procedureName), t);
		}


		public ushort ProcessMessage (ushort message)
		{
			// Without the export the result is 1.
			if (PluginProcessMessage == null)
				return (ushort)1;

			return PluginProcessMessage (message);
		}


		public bool RegisterEventsWIA (bool value = true)
		{
			// True registers and false unregisters; either way the result is false when the
			// matching export is missing.
			if (value)
				return (PluginRegisterEventsWIA != null && PluginRegisterEventsWIA ());
			else
				return (PluginUnregisterEventsWIA != null && PluginUnregisterEventsWIA ());
		}


		public override Plugin CreateInstance (IService service)
		{
			return new BridgeC (this);
		}

		public override Settings CreateSettings ()
		{
			return new BridgeCSettings (this);
		}

		/// <summary>
		/// Zeroing the handle makes IsLoaded and HasHandle false, so later lookups return null or
		/// false.
		/// </summary>
		internal void FreeDll ()
		{
			FreeLibrary (dllHandle);
			dllHandle = IntPtr.Zero;
		}

		public bool HasHandle {
			get{ return dllHandle != IntPtr.Zero; }
		}

		internal delegate IntPtr CreateDelegate ();

		internal delegate void DelegateWithPointer (IntPtr pointer);

		internal delegate bool SetOptionDelegate (IntPtr settings,
		                                          [MarshalAs (UnmanagedType.LPWStr)] string filePath,
		                                          [MarshalAs (UnmanagedType.LPWStr)] string guid);

		internal delegate int SettingsDelegate (IntPtr settings,
		                                        [MarshalAs (UnmanagedType.LPWStr)] string filePath,
		                                        [MarshalAs (UnmanagedType.LPWStr)] string guid);

		internal delegate int DefaultSettingsDelegate ([MarshalAs (UnmanagedType.LPWStr)] string filePath,
		                                               [MarshalAs (UnmanagedType.LPWStr)] string guid);

		private delegate IntPtr GetDescriptionDelegate ();

		internal delegate IntPtr GetStaticStringDelegate ();

		internal delegate string GetStringDelegate ();

		private delegate ushort ProcessMessageDelegate (ushort message);

		private delegate bool RegisterEventsWIADelegate ();
	}

	public class BridgeCSettings : Settings
	{
		public IntPtr ActualSettings { get; set; }

		public override void Dispose ()
		{
		}

		/// <summary>
		/// Only a BridgeCFactory creates a native settings object; with any other factory
		/// ActualSettings stays zero.
		/// </summary>
		internal BridgeCSettings (PluginFactory factory)
			: base (factory)
		{
			// The 32-bit scanner input's settings (Scan32Settings) have no native settings in
			// this process: the scan helper keeps them.
			if (factory is BridgeCFactory bridge)
				ActualSettings = bridge.PluginCreateSettings ();
		}

		public override bool SetOption (string name, string value)
		{
			// Returns false without a native settings object or without the set-option export;
			// otherwise the native result is returned.
			if (ActualSettings == IntPtr.Zero)
				return false;

			BridgeCFactory bridge = (BridgeCFactory)Factory;

			if (bridge.PluginSetOption == null)
				return false;

			return bridge.PluginSetOption (ActualSettings, name, value);
		}

		/// <summary>
		/// Copies native state through a temp file: the other object's settings are saved, then
		/// loaded into this one under the same guid. The load runs only when the save returns
		/// nonzero.
		/// </summary>
		protected void CopyActualSettings (BridgeCSettings other)
		{
			BridgeCFactory bridge = (BridgeCFactory)Factory;

			if (ActualSettings == IntPtr.Zero)
				ActualSettings = bridge.PluginCreateSettings ();

			int result = 0;

			// When either export is missing, nothing is copied and this object keeps the settings
			// it already has.
			if (bridge.PluginSaveSettings != null && bridge.PluginLoadSettings != null) {
				var tempPath = Path.GetTempFileName ();
				var guid = System.Guid.NewGuid().ToString();
				result = bridge.PluginSaveSettings (other.ActualSettings, tempPath, guid);

				if( result != 0 )
					result = bridge.PluginLoadSettings( ActualSettings, tempPath, guid );
				
				File.Delete (tempPath);


				// The project folder named after the source's Guid is copied to the folder named
				// after this Guid. Without a source folder the method returns early.
				var fromDir = Path.Combine (SystemVariables.ProjectDirectory, other.Guid.ToString ());
				if (!Directory.Exists (fromDir))
					return;
				var toDir = Path.Combine (SystemVariables.ProjectDirectory, this.Guid.ToString ());
				FileIO.CopyFiles (fromDir, toDir);
			}
		}

		/// <summary>
		/// The constructor creates fresh native settings first. CopyBase then runs before
		/// CopyActualSettings, which uses this.Guid to name the destination folder.
		/// </summary>
		public override object Clone ()
		{
			var copy = new BridgeCSettings (Factory);
			copy.CopyBase (this);
			copy.CopyActualSettings (this);
			return copy;
		}

		/// <summary>
		/// Managed options come first, then the native settings' XML root element, copied whole
		/// into the output after the Plugin attributes.
		/// </summary>
		public override void Write (XmlWriter xml)
		{
			// The options ReadLocal reads back, as attributes of the Plugin element.
			WriteLocal (xml);

			BridgeCFactory bridge = (BridgeCFactory)Factory;

			if (bridge.PluginSaveSettings == null)
				return;

			var path = Path.GetTempFileName ();

			XmlReader xr = null;
			try {
				int result = bridge.PluginSaveSettings (ActualSettings, path, Guid.ToString ());
				// A zero result from the native save means no file content is copied.
				if (result != 0) {
					xr = XmlReader.Create (path);
					xr.MoveToContent ();
					xml.WriteNode (xr, true);
				}
			}
			finally {
				// The reader is disposed before the delete, since an open reader holds the temp
				// file.
				if( xr != null )
					xr.Dispose();

				if (File.Exists (path))
					File.Delete (path);
			}
		}

		/// <summary>
		/// The default only skips the current element, moving the reader past it.
		/// </summary>
		public virtual void ReadLocal (XmlReader xml)
		{
			xml.Skip ();
		}

		public virtual void WriteLocal (XmlWriter xml)
		{
		}

		public override void Read (XmlReader xml)
		{
			// IsReading is reset even when ReadLocal throws.
			try {
				this.IsReading = true;
				this.ReadLocal (xml);
			}
			finally {
				this.IsReading = false;
			}

			// IsModified is cleared only for a bridge factory that has the load export.
			if (!(Factory is BridgeCFactory bridge) || bridge.PluginLoadSettings == null)
				return;

			this.IsModified = false;
		}

		/// <summary>
		/// Builds a Settings/Plugin document whose attributes are guid, pluginType and those from
		/// WriteLocal, then has the native side load it into ActualSettings.
		/// </summary>
		public bool SendOptionsToScanner()
		{
			if (!(Factory is BridgeCFactory bridge) || bridge.PluginLoadSettings == null)
				return false;

			var tempFileName = Path.GetTempFileName ();
			XmlWriter xw = null;

			try{
				xw = XmlWriter.Create (tempFileName);
				xw.WriteStartElement ("Settings");

				xw.WriteComment ("InputScan.InputScan");

				xw.WriteStartElement("Plugin");
				xw.WriteAttributeString ("guid", Guid.ToString());
				xw.WriteAttributeString ("pluginType", Factory.Name);
				this.WriteLocal(xw);
				xw.WriteEndElement();
				xw.WriteEndElement();
				// The writer is closed before the native load so the file is fully flushed when
				// the DLL opens it.
				xw.Close();

				int result = bridge.PluginLoadSettings( ActualSettings, tempFileName, Guid.ToString() );

				return (result != 0);
			}
			finally{
				if(xw != null)
					xw.Close();

				FileIO.TryDelete (tempFileName);
			}
		}

		/// <summary>
		/// The native export writes the scanner's default settings to a temp file, and LoadSettings
		/// reads it into this object.
		/// </summary>
		public bool ReadScannerDefault ()
		{
			BridgeCFactory bridge = (BridgeCFactory)Factory;

			BridgeCFactory.DefaultSettingsDelegate func = bridge.PluginWriteScannerSettings;
			if (func == null)
				return false;

			bool retVal = false;
			var tempFileName = Path.GetTempFileName ();

			try {
				func ( tempFileName, this.Guid.ToString() );

				LoadSettings (tempFileName);
				// True only once LoadSettings returns without throwing; any exception is logged
				// and the result is false.
				retVal = true;
			}
			catch (System.Exception ex) {
				Log.TraceException(ex, "ReadScannerDefault");
			}
			finally {
				// The temp file is removed on both success and failure.
				FileIO.TryDelete (tempFileName);
			}

			return retVal;
		}
	}
}
