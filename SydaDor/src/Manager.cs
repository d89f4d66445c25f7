/*
 * Prepares the runtime environment from archives in the install directory: plugins, iDRS DLLs and
 * resources, project, user and data files. Each copy method extracts only when its archive exists,
 * then re-checks a marker file and sets a manual-reset handle once that file is present. Start
 * waits on the iDRS-DLL handle, so CopyIdrsFiles or CheckIdrsDlls must have set it, possibly from
 * another thread, within the 120-second Timeout. Install compares the version files in the install
 * directory and the local repository to decide whether repository data is refreshed. Uninstall and
 * registry writes go through the external IPSxSetup.exe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using IPSx;
using IPSxCore;
using IPSxCore.Exceptions;

namespace SydaDor {
	public static class Manager {
		/// <summary>
		/// Manual-reset: once Set, a handle releases every current and later waiter; nothing here
		/// resets them.
		/// </summary>
		private static EventWaitHandle scannerFilesAvailable = new EventWaitHandle(false, EventResetMode.ManualReset);
		private static EventWaitHandle idrsDllsAvailable = new EventWaitHandle(false, EventResetMode.ManualReset);
		private static EventWaitHandle idrsResourcessAvailable = new EventWaitHandle(false, EventResetMode.ManualReset);

 		public static Process JobsService {
			get;
			private set;
		}

		public static EventLog EventLog {
			get;
			private set;
		}

		/// <summary>
		/// Does nothing when SetEventLog has not created the log or failed.
		/// </summary>
		public static void WriteToAppLog(string message, EventLogEntryType type = EventLogEntryType.Information) {
			EventLog?.WriteEntry(message, type);
		}

		/// <summary>
		/// Bounds how long Start waits for the iDRS DLL handle.
		/// </summary>
		public static TimeSpan Timeout {
			get {
				return TimeSpan.FromSeconds(120);
			}
		}

		public static EventWaitHandle PluginsAvailable {
			get;
			private set;
		} = new EventWaitHandle(false, EventResetMode.ManualReset);

		public static EventWaitHandle TwainAvailable {
			get {
				return scannerFilesAvailable;
			}
		}

		public static EventWaitHandle IdrsDllsAvailable {
			get {
				return idrsDllsAvailable;
			}
		}

		public static EventWaitHandle IdrsResourcessAvailable {
			get {
				return idrsResourcessAvailable;
			}
		}

		public static void FlushLogging() {
		}

		/// <summary>
		/// Starts every ButtonManager*.exe in the install directory with /register and does not
		/// wait for them to exit.
		/// </summary>
		public static void RegisterButtonManager() {
			foreach(string exePath in Directory.EnumerateFiles(SystemVariables.InstallDir, "ButtonManager*.exe")) {
				Process.Start(exePath, "/register");
			}
		}

		/// <summary>
		/// Per-language file sets for HasIdrsResources(IEnumerable); a language counts as present
		/// only when all its files exist.
		/// </summary>
		private static readonly string[] Arabic = new string[] {
			"aelex.alf",
			"psarabic.lps",
			"aelex-farsi.alf",
			"psfarsi.lps"
		};

		private static readonly string[] Asian = new string[] {
			"jap.ytr",
			"kor.ytr",
			"sch.ytr",
			"tch.ytr"
		};

		private static readonly string[] Hebrew = new string[] {
			"heb.ytr",
			"hebrew.ocr"
		};

		/// <summary>
		/// IPSxImaging.dll in the install directory is the marker for installed plugins.
		/// </summary>
		public static bool HasPluginsFiles() {
			return File.Exists(Path.Combine(SystemVariables.InstallDir, "IPSxImaging.dll"));
		}

		public static void CheckPluginsFiles() {
			if(HasPluginsFiles()) {
				PluginsAvailable.Set();
			}
		}

		/// <summary>
		/// A null or empty name means plugins.zip, read from InstallDir\Plugins. Extraction is
		/// skipped when the marker already exists; CheckPluginsFiles runs either way, so
		/// PluginsAvailable is set whenever the marker ends up present.
		/// </summary>
		public static void CopyPluginsFiles(string name = null) {
			if(string.IsNullOrEmpty(name)) {
				name = "plugins.zip";
			}
			if(!HasPluginsFiles()) {
				string installDir = SystemVariables.InstallDir;
				string zipPath = Path.Combine(installDir, "Plugins", name);
				if(File.Exists(zipPath)) {
					FileIO.Extract(zipPath, installDir, CopyFlags.Overwrite, null);
				}
			}
			CheckPluginsFiles();
		}

		public static bool HasIdrsDll() {
			return File.Exists(Path.Combine(SystemVariables.InstallDir, "iDRS", "idrsnet15.dll"));
		}

		public static bool HasIdrsResources() {
			// The single file eng.ilex in the resource directory decides whether resources count
			// as installed.
			return File.Exists(Path.Combine(SystemVariables.IdrsResourceDir, "eng.ilex"));
		}

		public static bool HasIdrsArabicResources() {
			return HasIdrsResources(Arabic);
		}

		public static bool HasIdrsAsianResources() {
			return HasIdrsResources(Asian);
		}

		public static bool HasIdrsHebrewResources() {
			return HasIdrsResources(Hebrew);
		}

		/// <summary>
		/// True only if each listed file exists in the resource directory; an empty list gives
		/// true.
		/// </summary>
		public static bool HasIdrsResources(IEnumerable<string> files) {
			string resourceDir = SystemVariables.IdrsResourceDir;
			return files.All((string file) => File.Exists(Path.Combine(resourceDir, file)));
		}

		public static void CheckIdrsDlls() {
			if(HasIdrsDll()) {
				IdrsDllsAvailable.Set();
			}
		}

		public static void CheckIdrsResources() {
			if(HasIdrsResources()) {
				IdrsResourcessAvailable.Set();
			}
		}

		/// <summary>
		/// Default XML settings and the plugin folder are set before plugins load. iDRS is
		/// initialized only after the DLL handle is signaled; isPrefetching false skips loading
		/// plugins here.
		/// </summary>
		public static void Start(bool isPrefetching = true, Modules modules = Modules.All, bool logging = true) {
			DataFlow.InitializeDefaultXmlSettings();
			PluginManager.Folder = SystemVariables.GetApplicationDir();
			// The output formats and destinations shipped beside the programs (a file already there is kept).
			FileIO.CopyFiles(Path.Combine(SystemVariables.InstallDir, "Settings"), SystemVariables.CommonSettingsDir, CopyFlags.AsDefault);
			if(isPrefetching) {
				PluginManager.LoadAll();
			}
			// Blocks up to Timeout (120 s), then throws UserException if no one has set the
			// handle.
			if(!IdrsDllsAvailable.WaitOne(Timeout)) {
				throw new UserException("Cannot get iDRS dlls");
			}
			Service.InitializeIdrs(modules, null);
		}

		/// <summary>
		/// The two iDRS handles are disposed here, so a later Start, Check or Copy call that
		/// touches them throws ObjectDisposedException.
		/// </summary>
		public static void Stop() {
			PluginManager.DisposeAll();
			Service.FinalizeIdrs();
			idrsDllsAvailable.Dispose();
			idrsResourcessAvailable.Dispose();
			FlushLogging();
		}

		/// <summary>
		/// Extracts dlls.zip from the given directory into InstallDir\iDRS with overwrite, then
		/// signals only if idrsnet15.dll is now present.
		/// </summary>
		public static void CopyIdrsDlls(string directory) {
			string zipPath = Path.Combine(directory, "dlls.zip");
			if(File.Exists(zipPath)) {
				string installDir = SystemVariables.InstallDir;
				FileIO.Extract(zipPath, Path.Combine(installDir, "iDRS"), CopyFlags.Overwrite, null);
			}
			CheckIdrsDlls();
		}

		public static void CopyIdrsResources(string directory) {
			string zipPath = Path.Combine(directory, "resources.zip");
			if(File.Exists(zipPath)) {
				FileIO.Extract(zipPath, SystemVariables.IdrsResourceDir, CopyFlags.Overwrite, null);
			}
			CheckIdrsResources();
		}

		/// <summary>
		/// Each half copies only when its marker file is missing and otherwise just re-checks, so
		/// the handle still gets set. The return after copying resources skips a second check that
		/// CopyIdrsResources has already made.
		/// </summary>
		public static void CopyIdrsFiles() {
			string directory = Path.Combine(SystemVariables.InstallDir, "iDRS");
			if(!HasIdrsDll()) {
				CopyIdrsDlls(directory);
			} else {
				CheckIdrsDlls();
			}
			if(!HasIdrsResources()) {
				CopyIdrsResources(directory);
				return;
			}
			CheckIdrsResources();
		}

		/// <summary>
		/// zipFile is relative to InstallDir and a missing archive is silently skipped. With
		/// backup, the target tree is also copied into DataDir\Backup, adding only files not yet
		/// there.
		/// </summary>
		public static void CopyFiles(string zipFile, string targetDir, bool backup = false) {
			string zipPath = Path.Combine(SystemVariables.InstallDir, zipFile);
			string backupDir = Path.Combine(SystemVariables.GetDataDir(), "Backup");
			if(!File.Exists(zipPath)) {
				return;
			}
			FileIO.Extract(zipPath, targetDir, CopyFlags.WriteThrough | CopyFlags.Rename | CopyFlags.AsDefault, null);
			if(backup) {
				CopyAll(targetDir, backupDir);
			}
		}

		/// <summary>
		/// The extension of name is dropped. Example: "Sales.ipsx" reads
		/// InstallDir\Sales\Sales.zip, extracts into DataDir\Sales, then copies that tree's
		/// contents into DataDir\Backup itself, not a Sales subfolder.
		/// </summary>
		public static void CopyProjectFiles(string name) {
			string baseName = Path.GetFileNameWithoutExtension(name);
			string fileName = Path.ChangeExtension(baseName, "zip");
			string zipPath = Path.Combine(SystemVariables.InstallDir, baseName, fileName);
			string targetDir = Path.Combine(SystemVariables.GetDataDir(), baseName);
			string backupDir = Path.Combine(SystemVariables.GetDataDir(), "Backup");
			if(!File.Exists(zipPath)) {
				return;
			}
			FileIO.Extract(zipPath, targetDir, CopyFlags.Rename, null);
			CopyAll(targetDir, backupDir);
		}

		/// <summary>
		/// Adds only files missing from the target and never overwrites. The target directory is
		/// created only when a file is about to be copied, so an empty source subtree creates
		/// nothing.
		/// </summary>
		private static void CopyAll(string sourceDir, string targetDir) {
			string[] files = Directory.GetFiles(sourceDir);
			for(int i = 0; i < files.Length; i++) {
				string sourceFile = files[i];
				string fileName = Path.Combine(targetDir, Path.GetFileName(sourceFile));
				if(!Directory.Exists(targetDir)) {
					Directory.CreateDirectory(targetDir);
				}
				if(!File.Exists(fileName)) {
					File.Copy(sourceFile, fileName);
				}
			}
			string[] directories = Directory.GetDirectories(sourceDir);
			for(int j = 0; j < directories.Length; j++) {
				Manager.CopyAll(directories[j], Path.Combine(targetDir, Path.GetFileName(directories[j])));
			}
		}

		private static readonly string[] OverwriteFiles = new string[] {
			"outputs.xml",
			"destinations.xml",
			"languages.xml"
		};

		/// <summary>
		/// A null or empty name means data.zip; a name without extension gets .zip, e.g. "extra"
		/// becomes "extra.zip". Nothing happens when that archive is not in directory.
		/// </summary>
		public static void CopyDataFiles(string directory, string name = null) {
			if(string.IsNullOrEmpty(name)) {
				name = "data.zip";
			} else if(!Path.HasExtension(name)) {
				name += ".zip";
			}
			if(!File.Exists(Path.Combine(directory, name))) {
				return;
			}
			string dataDir = SystemVariables.GetDataDir();
			string backupDir = FileIO.BackupDir;
			try {
				// FileIO.BackupDir is shared state, pointed at a folder named "Snapshot yyyy-MM-dd
				// at HH-mm-ss" in the data directory for this copy. The finally block restores it
				// only when the old value was non-null, so a null old value leaves the snapshot
				// path in place.
				FileIO.BackupDir = Path.Combine(dataDir, "Snapshot " + DateTime.Now.ToString("yyyy-MM-dd' at 'HH-mm-ss"));
				FileIO.CopyFiles(directory, dataDir, name, CopyFlags.Backup | CopyFlags.Recursive | CopyFlags.AsDefault, OverwriteFiles, 5);
			} finally {
				if(backupDir != null) {
					FileIO.BackupDir = backupDir;
				}
			}
		}

		public static void CopyDataFiles(string name = null) {
			CopyDataFiles(SystemVariables.InstallDir, name);
		}

		/// <summary>
		/// Runs IPSxSetup.exe hidden and waits for it. The result is -1 when the exe is missing or
		/// Process.Start returns null, and otherwise its exit code. With throwsError, any non-zero
		/// result, including -1, throws ApplicationException with context as message.
		/// </summary>
		public static int Setup(string arguments, bool throwsError, string context = null) {
			int result = -1;
			string path = Path.Combine(SystemVariables.InstallDir, "IPSxSetup.exe");
			if(File.Exists(path)) {
				Process process = Process.Start(new ProcessStartInfo(path) {
					Arguments = arguments,
					CreateNoWindow = true,
					WindowStyle = ProcessWindowStyle.Hidden
				});
				if(process != null) {
					process.WaitForExit();
					result = process.ExitCode;
					process.Dispose();
				}
			}
			if(throwsError && result != 0) {
				throw new ApplicationException(context);
			}
			return result;
		}

		/// <summary>
		/// Uses ApplicationName as event source in the local Application log; any exception is
		/// traced and reported as false, leaving EventLog as it was.
		/// </summary>
		public static bool SetEventLog() {
			bool result = false;
			try {
				string applicationName = SystemVariables.ApplicationName;
				EventLog = new EventLog("Application", ".", applicationName);
				EventLog?.WriteEntry("Start application", EventLogEntryType.Information);
				result = true;
			} catch(Exception ex) {
				Log.TraceException(ex);
			}
			return result;
		}

		/// <summary>
		/// Missing Default\project.ipsx marks a first run, which extracts the data, extra, appdata
		/// and programdata archives. The rest runs only when the local repository's Install.xml
		/// version differs from the install directory's. A missing file on either side gives the
		/// defaults "system" or "user", which never match the other side's default, so it runs. It
		/// ends by writing the system version, so an unchanged install returns early next time.
		/// </summary>
		public static void Install() {
			CheckIdrsDlls();
			CheckIdrsResources();
			string dataDir = SystemVariables.GetDataDir();
			string path = Path.Combine(dataDir, "Default", "project.ipsx");
			bool firstRun = false;
			if(!File.Exists(path)) {
				CopyFiles("DataMain.zip", dataDir, false);
				CopyFiles("DataExtra.zip", dataDir, false);
				firstRun = true;
				CopyFiles("appdata.zip", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), false);
				CopyFiles("programdata.zip", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), false);
			}
			string localRepositoryPath = ProjectManager.LocalRepositoryPath;
			string version = GetVersion(Path.Combine(SystemVariables.InstallDir, "Install.xml"), "system");
			if(GetVersion(Path.Combine(localRepositoryPath, "Install.xml"), "user") == version) {
				return;
			}
			if(!firstRun) {
				// On a first run DataExtra.zip was already extracted above.
				CopyFiles("DataExtra.zip", dataDir, false);
			}
			// Checked before LocalProjects.zip is extracted. Access control is loaded only when
			// the three .ipmx files were not all present beforehand and the current configuration
			// has an AccessControl and no users.
			bool hadAccessFiles = File.Exists(Path.Combine(ProjectManager.LocalRepositoryPath, "users.ipmx")) && File.Exists(Path.Combine(ProjectManager.LocalRepositoryPath, "groups.ipmx")) && File.Exists(Path.Combine(ProjectManager.LocalRepositoryPath, "permissions.ipmx"));
			CopyFiles("LocalProjects\\LocalProjects.zip", ProjectManager.LocalRepositoryPath, false);
			if(!hadAccessFiles && ManagedProjectServiceFacade.ProjectManagerService != null && ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration != null && ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.Users.Count < 1 && ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.AccessControl != null) {
				string repositoryPath = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.RepositoryPath;
				ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.AccessControl.LoadPermissions(repositoryPath);
				ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.AccessControl.LoadGroups(repositoryPath);
				ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.AccessControl.LoadUsers(repositoryPath);
			}
			SetVersion(Path.Combine(localRepositoryPath, "Install.xml"), version);
		}

		public static void Uninstall() {
			Setup("/uninstall", true, "Uninstall");
		}

		public static void SetValueInLocalMachine(string key, string value) {
			Setup(string.Format("/key {0} {1}", QuoteArgument(key), QuoteArgument(value)), true, "Set " + key + " = " + value + " in registry LOCAL_MACHINE");
		}

		/// <summary>
		/// Quotes for the Windows command-line parser. Backslashes before a quote are doubled and
		/// the quote is escaped. Trailing backslashes are doubled so they cannot escape the closing
		/// quote. Example: C:\dir\ becomes "C:\dir\\", and say "hi" becomes "say \"hi\"". Null or
		/// empty gives "".
		/// </summary>
		private static string QuoteArgument(string argument) {
			if(string.IsNullOrEmpty(argument)) {
				return "\"\"";
			}
			string escaped = Regex.Replace(argument, @"(\\*)""", @"$1$1\""");
			escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
			return "\"" + escaped + "\"";
		}

		/// <summary>
		/// Walks the whole document, so the text of the last Version element wins, with the name
		/// matched case-insensitively. A missing path or file gives defaultVersion. A read error
		/// gives the last value read before it, or defaultVersion if none.
		/// </summary>
		public static string GetVersion(string path, string defaultVersion) {
			string version = defaultVersion;
			XmlReader xmlReader = null;
			try {
				if(!string.IsNullOrEmpty(path) && File.Exists(path)) {
					xmlReader = XmlReader.Create(path);
					xmlReader.Read();
					while(!xmlReader.EOF) {
						if(xmlReader.IsStartElement()) {
							if(string.Compare(xmlReader.Name, "Version", true) == 0) {
								version = xmlReader.ReadElementContentAsString();
							} else {
								xmlReader.Read();
							}
                        } else {
							xmlReader.Read();
						}
					}
				}
			} catch(Exception) {
			} finally {
				if(xmlReader != null) {
					xmlReader.Dispose();
				}
			}
			return version;
		}

		/// <summary>
		/// Writes a root Version element whose content is a CDATA section, the form GetVersion
		/// reads back. FileIO.PrepareWrite runs first, and FileMode.Create replaces any existing
		/// file.
		/// </summary>
		public static void SetVersion(string path, string version) {
			FileIO.PrepareWrite(path, CopyFlags.WriteThrough | CopyFlags.Rename, 0);
			FileStream fileStream = null;
			XmlWriter xmlWriter = null;
			try {
				XmlWriterSettings settings = new XmlWriterSettings {
					Indent = true
				};
				fileStream = new FileStream(path, FileMode.Create);
				xmlWriter = XmlWriter.Create(fileStream, settings);
				xmlWriter.WriteStartElement("Version");
				xmlWriter.WriteCData(version);
				xmlWriter.WriteEndElement();
			} finally {
				if(xmlWriter != null) {
					xmlWriter.Dispose();
				}
				if(fileStream != null) {
					fileStream.Dispose();
				}
			}
		}

		/// <summary>
		/// Finds the first CustomPack and its first Country descendant. country is that element's
		/// text; version is read as element content after one further Read. A missing path, file or
		/// element returns the default struct, with both fields null.
		/// </summary>
		public static Manager.CountryPackInfo GetCountryPackInfo(string path) {
			Manager.CountryPackInfo result = default(Manager.CountryPackInfo);
			if(!string.IsNullOrEmpty(path) && File.Exists(path)) {
				using(XmlReader xmlReader = XmlReader.Create(path)) {
					if(xmlReader.ReadToFollowing("CustomPack") && xmlReader.ReadToDescendant("Country")) {
						result.coutry = xmlReader.ReadElementContentAsString();
						xmlReader.Read();
						result.version = xmlReader.ReadElementContentAsString();
					}
				}
			}
			return result;
		}

		public struct CountryPackInfo {
			public string coutry;
			public string version;
		}
	}
}
