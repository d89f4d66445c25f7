/*
 * Runs the console's headless jobs against the document-capture core: OCR of listed images, a
 * one-off plugin run, a single or signal-driven capture, and validation or export of one
 * server-managed batch. Each public entry point first sets up process-wide state (stored settings,
 * plugin host, OCR engine checks and, for project jobs, GlobalInit's cultures, user, plugins and
 * scan session), then loads a project or builds a data flow. Validate and Export follow one order:
 * lock, check out into Node.Master, set Started, process, check in, set the final activity status,
 * unlock. Messages gathered in _batchComments become the batch's status comment and, on error,
 * Failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Media;
using System.Xml;
using IdrsExtensions;
using IPSx.Api;
using IPSxCore;
using IPSxCore.Exceptions;
using IPSxCore.Expression;
using DraneTia;
using SydaDor;
using WPFLocalizeExtension.Engine;
using ExecutionContext = SydaDor.ExecutionContext;

namespace IPSxConsole
{
	/// <summary>
	/// Serves as the plugin application and as an IEventListener; most fields hold per-run state
	/// shared by the capture loop, node events and the file watcher's thread.
	/// </summary>
	internal class Launcher : ConsoleApplication, IEventListener
	{
		/// <summary>
		/// Recognizes each image named in the XML job file at path and writes the result beside it.
		/// Config attributes override the stored binarization and output-format settings and choose
		/// up to four language codes, which are 0 when absent. An attribute that fails to parse
		/// sets 0 or false rather than keeping the stored value, because TryParse clears its out
		/// argument. Returns false when no File element was found, after the settings have already
		/// been written back.
		/// </summary>
		public bool Read(string path)
		{
			SystemVariables.ApplicationKey = Path.Combine("SOFTWARE", SystemVariables.Company, SystemVariables.ApplicationName, "ProjectManager");
			SystemVariables.Load();
			Safenet2.Create();
			PluginManager.Application = this;
			Manager.CheckIdrsDlls();
			Manager.CheckIdrsResources();
			// Initializes the OCR engine with all modules; the recognizer, images and exporters
			// below are all built on Idrs.Instance.
			Service.InitializeIdrs(Modules.All, null);
			List<string> filenames = new List<string>();
			int primary = 0;
			int second = 0;
			int third = 0;
			int fourth = 0;
			// The binarization and format flags start from the stored settings, so a Config
			// element that omits an attribute keeps the current value.
			int binarizationThreshold = SystemVariables.BinarizationThreshold;
			bool newSmothing = SystemVariables.BinarizationSmoothing;
			bool newAdvanced = SystemVariables.BinarizationAdvanced;
			bool saveOldXmlFormat = SystemVariables.OldOutputFormat;
			using (XmlReader reader = XmlReader.Create(path))
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						// Attributes are read only from a Config element, matched without regard
						// to case.
						if (reader.Name.Equals("Config", StringComparison.InvariantCultureIgnoreCase))
						{
							string value = reader.GetAttribute("primaryLanguage");
							if (value != null)
							{
								int.TryParse(value, out primary);
							}
							value = reader.GetAttribute("secondaryLanguage");
							if (value != null)
							{
								int.TryParse(value, out second);
							}
							value = reader.GetAttribute("thirdLanguage");
							if (value != null)
							{
								int.TryParse(value, out third);
							}
							value = reader.GetAttribute("fourthLanguage");
							if (value != null)
							{
								int.TryParse(value, out fourth);
							}
							value = reader.GetAttribute("threshold");
							if (value != null)
							{
								int.TryParse(value, out binarizationThreshold);
							}
							value = reader.GetAttribute("smoothing");
							if (value != null)
							{
								bool.TryParse(value, out newSmothing);
							}
							value = reader.GetAttribute("binarizationAdvanced");
							if (value != null)
							{
								bool.TryParse(value, out newAdvanced);
							}
							value = reader.GetAttribute("oldOutputFormat");
							if (value != null)
							{
								bool.TryParse(value, out saveOldXmlFormat);
							}
						}
						// ReadElementContentAsString returns the element's text and leaves the
						// reader on the node after its end tag, so this loop continues only while
						// that next node is again a File element.
						while (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("File", StringComparison.InvariantCultureIgnoreCase))
						{
							filenames.Add(reader.ReadElementContentAsString());
						}
					}
				}
			}
			// Stored settings are updated before the file-count check, so a job file with a Config
			// element but no File elements still changes them.
			SystemVariables.BinarizationThreshold = binarizationThreshold;
			SystemVariables.BinarizationSmoothing = newSmothing;
			SystemVariables.BinarizationAdvanced = newAdvanced;
			SystemVariables.OldOutputFormat = saveOldXmlFormat;
			if (filenames.Count < 1)
			{
				return false;
			}
			var recog = new IDRSNET.CPageRecognition(Idrs.Instance);
			// Language codes are passed in order from primary to fourth; unset ones stay 0.
			var cLanguages = new Int32Collection { primary, second, third, fourth };
			var ocrParameter = recog.CreateOCRParameters(cLanguages);
			// Each image gets its own page and exporter, disposed at the end of its iteration; the
			// recognizer and OCR parameters are shared by all files.
			foreach (var filename in filenames)
			{
				var image = new IDRSNET.CImage(Idrs.Instance, filename);
				var page = new IDRSNET.CPage(image);
				// When the page has no black-and-white image, the loaded image is binarized into a
				// separate image, which is attached to the page and then disposed here.
				if (!page.IsBlackAndWhiteImageAvailable)
				{
					var gray = new IDRSNET.CImage(Idrs.Instance);
					Binarize.DoBinarize(ref gray, image);
					page.SetBlackAndWhiteImage(gray);
					gray.Dispose();
				}
				recog.RecognizePage(page);
				var export = new IDRSNET.CExport(IDRSNET.ExportType.CLAWXml);
				// The output name is the input path plus .xml, e.g. scan01.tif gives
				// scan01.tif.xml.
				export.Export(page, filename + ".xml");
				export.Dispose();
				page.Dispose();
				image.Dispose();
			}
			// Shared recognition objects are released only after every file has gone through; an
			// exception from any file leaves the method before this point.
			ocrParameter.Dispose();
			recog.ResetOCRParameters();
			recog.Dispose();
			return true;
		}

		/// <summary>
		/// Runs the output plugin registered under name on path and returns true only when that
		/// plugin exists and reports success. Before any plugin work it waits for localization
		/// lookups to succeed, writing a timestamped log under the temp Logs folder if they never
		/// do; any later exception is logged with its stack trace and rethrown.
		/// </summary>
		public bool Exec(string path, string name)
		{
			SystemVariables.ApplicationKey = Path.Combine("SOFTWARE", SystemVariables.Company, SystemVariables.ApplicationName, "ProjectManager");
			SystemVariables.Load();
			// The lookup is tried up to 10 times, 500 ms apart, about 5 s in all; only
			// Win32Exception is retried, any other exception propagates.
			int retryCount = 10;
			string error = "";
			// Base name with a yyyyMMdd-HHmmss timestamp; the suffixes added below form the actual
			// file names.
			string logFilePath = Path.Combine(SystemVariables.TempDir, "Logs",
				$"IPSxConsole.exec_{DateTime.Now:yyyyMMdd-HHmmss}");
			Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
			while (retryCount > 0)
			{
				try
				{
					LocalizeDictionary.GetString("Ok");
					break;
				}
				catch (Win32Exception ex)
				{
					error = ex.Message;
				}
				retryCount -= 1;
				Thread.Sleep(500);
			}
			// retryCount reaches 0 only when all 10 attempts threw; the last message becomes
			// Failure and is written to <base>_Win32Exception.log.
			if (retryCount < 1)
			{
				File.WriteAllText(logFilePath + "_Win32Exception.log", Failure = error);
				return false;
			}
			// A lookup that succeeded after retries leaves a marker whose extension is the
			// attempts left: failing twice and then succeeding leaves retryCount at 8, so the file
			// is <base>_ok.8.
			if (retryCount < 10)
			{
				FileIO.Touch($"{logFilePath}_ok.{retryCount}");
			}

			try
			{
				Safenet2.Create();
				PluginManager.Application = this;
				Manager.CheckIdrsDlls();
				Manager.CheckIdrsResources();
				Manager.Start();
				PluginManager.Load("DraneTia.Output.dll");
				var outputFactory = PluginManager.GetFactory(name);
				// A null factory makes the null-conditional chain yield null, so the comparison
				// with true gives false.
				return outputFactory?.GetInstance().Execute(path) == true;
			}
			catch (Exception ex)
			{
				// Message and stack trace go to <base>.log; throw; then rethrows the same
				// exception with its original stack.
				error = ex.Message + "\n" + ex.StackTrace;
				File.WriteAllText(logFilePath + ".log", error);
				throw;
			}
		}

		#region Events
		/// <summary>
		/// Raises a script event by calling the script function OnEvent with a single
		/// ScriptEventArg; nothing happens without a script context, and the returned value is
		/// ignored.
		/// </summary>
		private void OnEvent(ScriptEvent eventType)
		{
			var args = new List<object>();
			var eventArgs = new ScriptEventArg { eventType = eventType };
			args.Add(eventArgs);
			if (Core.Context != null)
			{
				Core.Context.Evaluate("OnEvent", args, out var ret);
			}
		}

		/// <summary>
		/// Joins the messages of all compilation errors with a semicolon and a space, e.g. errors A
		/// and B give "A; B"; no errors give an empty string.
		/// </summary>
		private string GetCompilationErrors(Project project)
		{
			bool first = true;
			string error = string.Empty;
			foreach (CompilationError errorItem in project.Errors)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					error += "; ";
				}
				error += errorItem.Message;
			}
			return error;
		}

		/// <summary>
		/// Always stores error as Failure, then also records it on the managed project and in the
		/// service log when both the local service and a current managed project exist.
		/// </summary>
		private void SetProjectError(string error)
		{
			Failure = error;
			IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;

			if (managedProjectService == null)
			{
				return;
			}
			var managedProject = ManagedProjectServiceFacade.ManagedProject;
			if (managedProject == null)
			{
				return;
			}
			managedProjectService.SetProjectError(managedProject.Id, error);
			managedProjectService.Log(error, managedProject.DisplayName);
		}

		/// <summary>
		/// Messages gathered for the batch in hand; UpdateActivity sends them as the status comment
		/// and clears them on success, while failures keep adding to them.
		/// </summary>
		private BatchComments _batchComments = new BatchComments();

		/// <summary>The text of the job's failure, which Main writes to stderr when the job returns false.</summary>
		public string Failure { get; private set; }


		/// <summary>
		/// Writes the pending comments to the service log with the batch's name, activity and
		/// status; the comments are not cleared, and nothing happens when the batch, the local
		/// service or the managed project is missing.
		/// </summary>
		private void BatchLog(ManagedBatch batch)
		{
			if (batch == null)
			{
				return;
			}
			IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;
			if (managedProjectService == null)
			{
				return;
			}
			var managedProject = ManagedProjectServiceFacade.ManagedProject;
			if (managedProject == null)
			{
				return;
			}
			managedProjectService.Log(_batchComments.ToString(), managedProject.DisplayName, batch.DisplayName, batch.CurrentActivity.LocalizedName, batch.CurrentActivityStatusDisplayName);
		}

		/// <summary>
		/// Moves batch to status, or on to its next activity when nextActivity is set, sending the
		/// pending comments to the server. Clears the comments and returns true on success; returns
		/// false for a null batch or missing service, and on a failed server update, where it
		/// appends an update-error comment, logs it and stores it as Failure.
		/// </summary>
		private bool UpdateActivity(ManagedBatch batch, ActivityStatus status, bool nextActivity = false)
		{
			bool error = false;
			string exceptionMessage = string.Empty;

			if (batch == null)
			{
				return false;
			}

			IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;
			if (managedProjectService == null)
			{
				return false;
			}
			try
			{
				ActivityStatus currentActivityStatus = batch.CurrentActivityStatus;
				// A request for the status the batch already has sends nothing, e.g. Started while
				// already Started only clears the comments; nextActivity bypasses this because
				// moving on is a change even with an equal status.
				if (!nextActivity && currentActivityStatus == status)
				{
					_batchComments.Clear();
					return true;
				}
				// A capture batch still Waiting gets an empty log entry before the update.
				if (batch.CurrentActivity.IsCapture && currentActivityStatus == ActivityStatus.Waiting)
				{
					managedProjectService.Log("", Project.Current.DisplayName, batch.DisplayName, batch.CurrentActivityLocalizedName, batch.CurrentActivityStatusDisplayName);
				}
				var comments = _batchComments.ToString();
				// Comments attached to an Error status also become the job's Failure text.
				if (status == ActivityStatus.Error)
					Failure = comments;
				managedProjectService.UpdateManagedBatch(batch, status, ProjectManager.CurrentUser.Id, comments, nextActivity);
				if (nextActivity || currentActivityStatus != status)
				{
					managedProjectService.Log(comments, Project.Current.DisplayName, batch.DisplayName, batch.CurrentActivityLocalizedName, batch.CurrentActivityStatusDisplayName);
				}
			}
			catch (Exception ex)
			{
				error = true;
				exceptionMessage = ex.Message;
			}
			// On failure the comments are not cleared, so they stay part of the next comment sent
			// for this batch.
			if (error)
			{
				_batchComments.Add(LocalizeDictionary.GetString("ActivityUpdateError") + " (" + exceptionMessage + ")");
				managedProjectService.Log(Failure = _batchComments.ToString(), Project.Current.DisplayName, batch.DisplayName, batch.CurrentActivityLocalizedName, batch.CurrentActivityStatusDisplayName);
				return false;
			}
			_batchComments.Clear();
			return true;
		}

		/// <summary>
		/// Sends the local copy of batch, found by id under Node.Master, back to the server,
		/// running the returned task on the current thread. Returns false with a comment when the
		/// node is missing or an exception is caught; the batch's status and lock are left to the
		/// caller.
		/// </summary>
		private bool CheckIn(ManagedBatch batch)
		{
			bool error = false;
			string exceptionMessage = string.Empty;

			IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;
			var managedProject = ManagedProjectServiceFacade.ManagedProject;

			var batchWithoutChild = Node.Master.Find(batch.Id);

			if (batchWithoutChild == null)
			{
				_batchComments.Add(LocalizeDictionary.GetString("BatchCreationError"));
				return false;
			}

			var checkInTask = managedProjectService.BatchCheckIn(managedProject, batchWithoutChild);
			try
			{
				checkInTask.RunSynchronously();
			}
			catch (Exception ex)
			{
				error = true;
				exceptionMessage = ex.Message;
			}
			if (error)
			{
				_batchComments.Add(LocalizeDictionary.GetString("CheckIn") + " (" + exceptionMessage + ")");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Downloads batch from the server into Node.Master, which serves as the one working batch
		/// tree of this process. Fails with a comment when the task throws or the result has no
		/// pages; on success a New batch is marked Modified.
		/// </summary>
		private bool CheckOut(ManagedBatch batch)
		{
			bool error = false;
			string exceptionMessage = string.Empty;

			IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;
			var managedProject = ManagedProjectServiceFacade.ManagedProject;

			var newBatch = Node.Master;
			// Children left from an earlier batch are removed first, so the checked-out content is
			// the only tree under the master node.
			if (newBatch.HasChildren())
			{
				newBatch.ClearChildren();
			}
			var checkOutTask = managedProjectService.BatchCheckOut(managedProject.Id, batch.Id, newBatch);
			try
			{
				checkOutTask.RunSynchronously();
			}
			catch (Exception ex)
			{
				error = true;
				exceptionMessage = ex.Message;
			}
			if (error)
			{
				_batchComments.Add(LocalizeDictionary.GetString("CheckOut") + " (" + exceptionMessage + ")");
				return false;
			}
			if (!newBatch.HasPages())
			{
				_batchComments.Add(LocalizeDictionary.GetString("BatchEmptyError"));
				return false;
			}
			newBatch.TraceImage("Checkout " + batch.Name);
			// Only New changes to Modified; any other content state is kept.
			if (batch.ContentState == ContentState.New)
			{
				batch.ContentState = ContentState.Modified;
			}
			return true;
		}

		/// <summary>
		/// Serializes SetBatchOnError and ReleaseBatch, since SetBatchOnError runs on the file
		/// watcher's thread-pool thread while a release may be under way on the capture thread.
		/// </summary>
		private readonly object _releaseLock = new object();

		/// <summary>
		/// Initialized from SystemVariables.ActivitySemaphore before each SetOn; switched on when a
		/// batch is created or an export starts, and off when that batch is released or the export
		/// ends.
		/// </summary>
		private InterprocessCounter _backgroundActivityCounter = new InterprocessCounter();
		/// <summary>
		/// Marks the batch being captured as Error when the process is told to stop, then unlocks
		/// it. Does nothing when no batch was created or it is already checked in; the counter is
		/// switched off on both the normal and the failed-update path.
		/// </summary>
		private void SetBatchOnError()
		{
			lock (_releaseLock)
			{
				if (_currentManagedBatch == null || _currentManagedBatch.CheckedIn)
				{
					return;
				}
				IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;
				_batchComments.Add(LocalizeDictionary.GetString("ErrorProcessInterrupted"));
				if (!UpdateActivity(_currentManagedBatch, ActivityStatus.Error))
				{
					managedProjectService.TryUnlockBatch(_currentManagedBatch, false);
					_backgroundActivityCounter.SetOff();
					return;
				}
				if (!managedProjectService.TryUnlockBatch(_currentManagedBatch, false))
				{
					_batchComments.Add(LocalizeDictionary.GetString("UnlockBatchError"));
					UpdateActivity(_currentManagedBatch, ActivityStatus.Error);
				}
				_backgroundActivityCounter.SetOff();
			}
		}

		/// <summary>
		/// Set by the watcher when a signal file appears; as an AutoResetEvent each Set releases
		/// exactly one waiting capture round in AutoCapture.
		/// </summary>
		private AutoResetEvent _signal = new AutoResetEvent(false);
		/// <summary>
		/// Signal paths from TaskManager: the start file requests a capture round and is deleted
		/// after it, while the up file is created once this process is ready and its removal stops
		/// the process.
		/// </summary>
		private string _signalDir;
		private string _startSignal;
		private string _upSignal;
		/// <summary>
		/// The .s log file the service writes to during a round; its content is copied to the
		/// per-process log after each round.
		/// </summary>
		private string _tempLogPath;
		/// <summary>
		/// Batch node whose closing was announced through OnEvent; it is released when the next
		/// batch is added or when the capture round ends.
		/// </summary>
		private Node _closingBatch;
		/// <summary>
		/// Handles signal files in _signalDir. A deletion while the up file is gone removes the
		/// temporary log, marks the current batch as Error and ends the process with exit code 0; a
		/// deletion while the up file exists is only logged. A creation calls FileIO.Wait with a 60
		/// 000 ms limit and then wakes the capture loop, or exits with code 1.
		/// </summary>
		public void watcher_OnChanged(object sender, FileSystemEventArgs e)
		{
			if (e.ChangeType == WatcherChangeTypes.Deleted)
			{
				Log.TraceWarning($"File {e.FullPath} deleted");
				if (!File.Exists(_upSignal))
				{
					if (File.Exists(_tempLogPath))
					{
						FileIO.TryDelete(_tempLogPath);
					}
					SetBatchOnError();
					Log.TraceWarning($"Exiting...");
					Environment.Exit(0);
				}
			}
			else if (e.ChangeType == WatcherChangeTypes.Created)
			{
				if (FileIO.Wait(e.FullPath, 60 * 1000))
				{
					_signal.Set();
				}
				else
				{
					Log.TraceError($"File {e.FullPath} doesn't exist or is unaccessible");
					Environment.Exit(1);
				}
			}
		}

		/// <summary>
		/// Runs a long-lived capture service for the project with id projectIdStr: it prepares the
		/// scan flow once, creates the up signal and then runs one capture round per start signal.
		/// It stops when a round finds no images and fails, memory has doubled, an exception occurs
		/// or the up signal is removed. Returns false for a malformed id or unusable project, true
		/// when leaving because of memory, otherwise the last round's result.
		/// </summary>
		public bool AutoCapture(string projectIdStr)
		{
			if (!Guid.TryParse(projectIdStr, out Guid projectId))
			{
				return false;
			}
			GlobalInit();

			// The directory must exist before it is assigned to the watcher, whose Path setter
			// rejects missing directories.
			_signalDir = TaskManager.GetSignalDir(projectId);
			if (!Directory.Exists(_signalDir))
				Directory.CreateDirectory(_signalDir);

			_startSignal = TaskManager.GetStartSignal(projectId);
			_upSignal = TaskManager.GetUpSignal(projectId);

			GlobalContext.TemporaryStorage = false;
			GlobalContext.Instance.IsExporting = false;
			GlobalContext.Instance.IsScanning = true;
			GlobalContext.Register(this);

			ScanningContext scanningContext = null;
			IManagedProjectService managedProjectService = null;
			// The watcher reports only signal file names matching TaskManager's filter and stays
			// disabled until the project is ready, so no round can start early.
			FileSystemWatcher watcher = new FileSystemWatcher();
			watcher.Path = _signalDir;
			watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
			watcher.Filter = TaskManager.GetSignalFilter();
			// Add event handler
			watcher.Deleted += watcher_OnChanged;
			watcher.Created += watcher_OnChanged;
			bool result = false;
			bool error = false;
			string exceptionMessage = string.Empty;
			Process proc = System.Diagnostics.Process.GetCurrentProcess();
			// During each round the service logs into the .s file; afterwards a non-empty .s file
			// overwrites IPSxConsole-<process id>, so that file holds the latest non-empty round.
			string logName = "IPSxConsole-" + proc.Id;
			string logNameCopy = logName + ".s";
			string logPath = Path.Combine(ManagedProjectServiceFacade.ProjectManagerService.LogDir, logName);
			_tempLogPath = Path.Combine(ManagedProjectServiceFacade.ProjectManagerService.LogDir, logNameCopy);
			Project project = null;
			try
			{
				managedProjectService = ManagedProjectServiceFacade.LocalService;
				managedProjectService.GetClientId();
				ManagedProjectServiceFacade.ProjectManagerService.SetLogFile(logNameCopy);
				project = Load(projectId);
				if (project == null)
				{
					SetProjectError(LocalizeDictionary.GetString("LoadingProjectError"));
					return false;
				}
				if (!Feature.IsActivated(FeatureType.Capture))
				{
					SetProjectError(string.Format(LocalizeDictionary.GetString("NoValidLicense0"), LocalizeDictionary.GetString("ActivityCapture")));
					return false;
				}
				project.GenerateDataFlow();
				if (project.Errors.Count > 0)
				{
					string settingError = string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), GetCompilationErrors(project));
					SetProjectError(settingError);
					return false;
				}
				// First() throws when the project has no scanning flow, which ends in the general
				// catch below.
				DataFlow scanFlow = project.Scanning.First();
				Settings input = null;
				// Only one input stays active: the first enabled InputFileSettings of the Input
				// category, with every other enabled Input plugin disabled. Only if none qualifies
				// is the first enabled Connector used and the remaining connectors disabled;
				// otherwise connectors are left untouched.
				if (scanFlow != null)
				{
					foreach (Settings setting in scanFlow.EnumerateAllInCategory("Input"))
					{
						if (setting.IsDisabled)
						{
							continue;
						}
						if (input == null && setting is InputFileSettings)
						{
							input = setting;
						}
						else
						{
							setting.IsDisabled = true;
						}
					}
					if (input == null)
					{
						foreach (Settings setting in scanFlow.EnumerateAllInCategory("Connector"))
						{
							if (setting.IsDisabled)
							{
								continue;
							}
							if (input == null)
							{
								input = setting;
							}
							else
							{
								setting.IsDisabled = true;
							}
						}
					}
				}
				if (input == null)
				{
					SetProjectError(string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), LocalizeDictionary.GetString("NoInputError")));
					return false;
				}
				// The project's JPEG quality becomes both the process-wide default and an option
				// of the chosen input.
				int jpegQuality = project.JpegQuality;
				Image.SetDefaultJpegQuality(jpegQuality);
				input.SetOption("jpegQuality", jpegQuality.ToString());
				if (!input.Validate(false, out string error0))
				{
					SetProjectError(string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), error0));
					return false;
				}

				// Private memory at start in MB, bytes divided by 1024 * 1024, is the baseline for
				// the restart check after each round.
				long initMemory = System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64 / (1024 * 1024);
				managedProjectService.Log("Memory usage at start: " + initMemory + " MB.", project.DisplayName);
				// The up file announces that this process is ready; signal events are enabled only
				// after it exists.
				FileIO.Touch(_upSignal);
				watcher.EnableRaisingEvents = true;
				// WaitOne without a timeout only returns true, so the loop ends only through a
				// return, an exception or Environment.Exit in the watcher handler.
				while (_signal.WaitOne()) // wait for external signal
				{
					// Each round gets a fresh scan session, and the OnCapture script event runs
					// before scanning.
					scanningContext = Node.NewScanningContext();
					OnEvent(ScriptEvent.OnCapture);
					_imageScanned = false;
					// OnNodeEvent creates a managed batch for each batch folder added, so it is
					// attached only while this round's capture runs.
					Node.NodeEventHandler += OnNodeEvent;
					// ObservableCollectionEx2<Node>.IsDelayed is on only for the duration of the
					// capture.
					ObservableCollectionEx2<Node>.IsDelayed = true;
					result = Capture(new ExecutionContext(scanFlow, null, Node.Master, null, false, false, false, ScanOperation.Closing));
					ObservableCollectionEx2<Node>.IsDelayed = false;
					Node.NodeEventHandler -= OnNodeEvent;
					// A batch whose closing was announced but not yet released by a following
					// batch is released here, at the end of the round.
					if (_closingBatch != null)
					{
						ReleaseBatch(_closingBatch);
						_closingBatch = null;
					}
					scanningContext.Stop();
					Node.StopScanningContext(scanningContext);
					project.WriteCounters();
					// _imageScanned is set by ReleaseBatch when a released batch held images; a
					// round with no images and a failed capture ends the service with a project
					// error.
					if (!_imageScanned && !result)
					{
						SetProjectError(string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), LocalizeDictionary.GetString("Scanning")));
						return result;
					}
					Log.TraceWarning("Autocapture finished with result = {0}", result);
					Node.Master.CleanUpChildren(true, true);

					// With no images released, the session directory of this round is deleted.
					if (!_imageScanned)
					{
						Log.TraceInformation("Autocapture - deleting " + scanningContext.DirectoryName);
						FileIO.TryDeleteDirectory(scanningContext.DirectoryName);
					}

					// ApplicationQuit is raised and the summary and global variables are reset
					// before the loop waits for the next signal.
					OnEvent(ScriptEvent.ApplicationQuit);
					scanFlow.GlobalContext.ResetSummary();

					GlobalContext.Instance.ClearVariables();
					GlobalContext.Instance.SetSystemVariables();

					var restart = false;

					proc.Refresh();
					long processMemory = proc.PrivateMemorySize64 / (1024 * 1024);
					// More than twice the start memory ends the service after this round, e.g. 150
					// MB at start and 310 MB now gives 310 > 300, so the method returns true.
					if (processMemory > 2 * initMemory)
					{
						managedProjectService.Log("Memory limit exceeded (" + processMemory + " MB allocated > 2 X " + initMemory + " MB start memory).", project.DisplayName);
						restart = true;
					}

					try
					{
						// A non-empty .s log overwrites the per-process log and is then emptied;
						// copy errors are only traced.
						if (new FileInfo(_tempLogPath).Length > 0)
						{
							File.Copy(_tempLogPath, logPath, true);
							File.WriteAllText(_tempLogPath, "");
						}
					}
					catch (Exception ex)
					{
						Log.TraceException(ex);
					}

					// Events are off while this process deletes the start file itself, so
					// watcher_OnChanged does not see that deletion; a failed delete is only
					// logged.
					watcher.EnableRaisingEvents = false;
					if (!FileIO.TryDelete(_startSignal))
						Log.TraceWarning("Unable to delete {0}", _startSignal);
					watcher.EnableRaisingEvents = true;
					if (restart)
					{
						return true;
					}
				}
			}
			catch (DirectoryNotFoundException ex)
			{
				// File-system exceptions leave error false, so the finally block only logs their
				// message under the capture activity instead of setting a project error.
				exceptionMessage = ex.Message;
				Log.TraceException(ex);
			}
			catch (UnauthorizedAccessException ex)
			{
				exceptionMessage = ex.Message;
				Log.TraceException(ex);
			}
			catch (SecurityException ex)
			{
				exceptionMessage = ex.Message;
				Log.TraceException(ex);
			}
			catch (DriveNotFoundException ex)
			{
				exceptionMessage = ex.Message;
				Log.TraceException(ex);
			}
			catch (IOException ex)
			{
				exceptionMessage = ex.Message;
				Log.TraceException(ex);
			}
			catch (UserException ex)
			{
				// A UserException counts as a project error unless it wraps an access,
				// missing-directory or missing-file exception, which is then logged like the
				// file-system cases.
				error = true;
				if (ex.InnerException is UnauthorizedAccessException || ex.InnerException is DirectoryNotFoundException || ex.InnerException is FileNotFoundException)
				{
					error = false;
				}
				exceptionMessage = ex.Message;
				Log.TraceException(ex);
			}
			catch (Exception ex)
			{
				error = true;
				exceptionMessage = ex.Message;
				Log.TraceException(ex);
			}
			finally
			{
				// Runs on every exit, including the early returns: the session is stopped and both
				// signal files are removed.
				if (scanningContext != null)
				{
					Node.StopScanningContext(scanningContext);
				}
				watcher.EnableRaisingEvents = false;
				if (!FileIO.TryDelete(_startSignal))
					Log.TraceWarning("Unable to delete {0}", _startSignal);

				if (!FileIO.TryDelete(_upSignal))
					Log.TraceWarning("Unable to delete {0}", _upSignal);

				// Reached with a message only after a caught exception; error decides between a
				// project error and a plain log entry, then a pending closing batch is released
				// and a still checked-out current batch deleted.
				if (managedProjectService != null && !string.IsNullOrEmpty(exceptionMessage))
				{
					// Trailing CR and LF characters are trimmed from the message before it is
					// stored or logged.
					exceptionMessage = exceptionMessage.TrimEnd('\r', '\n');
					if (error)
					{
						SetProjectError(exceptionMessage);
					}
					else
					{
						managedProjectService.Log(exceptionMessage, project != null ? project.DisplayName : projectIdStr, null, LocalizeDictionary.GetString("ActivityCapture"), LocalizeDictionary.GetString("ActivityStatusOnError"));
					}
					if (_closingBatch != null)
					{
						ReleaseBatch(_closingBatch);
					}
					// Delete first marks the batch Completed and then removes it locally and on
					// the server.
					if (_currentManagedBatch != null && _currentManagedBatch.CheckedOut)
					{
						Delete(_currentManagedBatch);
					}
				}

				// The last round's log is copied if non-empty and the .s file removed; failures
				// are only traced.
				try
				{
					if (new FileInfo(_tempLogPath).Length > 0)
					{
						File.Copy(_tempLogPath, logPath, true);
					}
					File.Delete(_tempLogPath);
				}
				catch (Exception ex)
				{
					Log.TraceException(ex);
				}
			}
			return result;
		}

		/// <summary>
		/// The managed batch created by the latest OnNodeEvent; SetBatchOnError and AutoCapture's
		/// cleanup act on it.
		/// </summary>
		private ManagedBatch _currentManagedBatch;

		/// <summary>
		/// Set by ReleaseBatch once a released batch holds images; AutoCapture resets it before
		/// each round.
		/// </summary>
		private bool _imageScanned;

		/// <summary>
		/// Runs a scanning flow to completion: Begin, Prepare, RunOnce until the flow stops
		/// scanning, End and FreeContext. Returns false only when Begin or Prepare refuses;
		/// exceptions propagate to the caller.
		/// </summary>
		private bool Capture(ExecutionContext context)
		{
			GlobalContext.StartTime = DateTime.UtcNow;
			DataFlow flow = context.Flow;
			if (!flow.Begin(context.Output))
			{
				return false;
			}
			// The arrangement is reset to its default, so a non-file input gets none; file input
			// supplies arrangement, size limits and sides, e.g. duplex gives Sides 2, simplex 1.
			flow.GlobalContext.Arrangement = default(Arrangement);
			InputFileSettings inputFile = Project.Current.InputType.Settings as InputFileSettings;
			if (inputFile != null)
			{
				flow.GlobalContext.Arrangement = inputFile.Arrangement;
				flow.GlobalContext.MinSize = inputFile.MinSize;
				flow.GlobalContext.MaxSize = inputFile.MaxSize;
				flow.GlobalContext.Sides = inputFile.IsDuplex ? 2 : 1;
				flow.GlobalContext.Duplex = inputFile.IsDuplex;
				inputFile.Bitonal = Project.Current.BitonalInputFile;
			}
			if (!flow.Prepare(context.Input, context.Output, context.InsertPoint, context.IsRescanning, context.IsAttaching, context.Operation))
			{
				return false;
			}
			flow.Context.Global.ResetFeatureUsage();
			Project.Current.ReadSettingsCounter();
			// The do-while runs at least one step even if the flow reports no scanning from the
			// start.
			do
			{
				flow.RunOnce();
			} while (flow.IsScanning);
			flow.End();
			flow.FreeContext(false);
			return true;
		}

		/// <summary>
		/// Runs one capture of the project, then checks in and unlocks every batch it produced,
		/// marking each Error if the capture failed. An unparseable id leaves Guid.Empty for Load;
		/// exceptions become a LoadingProjectError project error, and the session directory is
		/// deleted on every path.
		/// </summary>
		public bool Capture(string projectIdStr)
		{
			Guid.TryParse(projectIdStr, out Guid projectId);
			GlobalInit();
			GlobalContext.TemporaryStorage = false;
			GlobalContext.Instance.IsExporting = false;
			// Uses the scan session GlobalInit has just opened instead of creating one.
			ScanningContext scanningContext = Node.CurrentScanningContext;

			IManagedProjectService managedProjectService = null;
			bool result = false;
			bool error = false;
			string exceptionMessage = string.Empty;
			try
			{
				// Batch folders added during the capture each get a managed batch through
				// OnNodeEvent.
				Node.NodeEventHandler += OnNodeEvent;
				managedProjectService = ManagedProjectServiceFacade.LocalService;
				managedProjectService.GetClientId();
				Process proc = System.Diagnostics.Process.GetCurrentProcess();
				ManagedProjectServiceFacade.ProjectManagerService.SetLogFile("IPSxConsole-" + proc.Id);
				Project project = Load(projectId);
				if (project == null)
				{
					SetProjectError(LocalizeDictionary.GetString("LoadingProjectError"));
					return false;
				}
				project.GenerateDataFlow();
				if (project.Errors.Count > 0)
				{
					string settingError = string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), GetCompilationErrors(project));
					SetProjectError(settingError);
					return false;
				}
				DataFlow flow = project.Scanning.First();
				Settings input = null;
				if (flow != null)
				{
					foreach (Settings setting in flow.EnumerateAllInCategory("Input"))
					{
						if (setting.IsDisabled)
						{
							continue;
						}
						if (input == null && setting is InputFileSettings)
						{
							input = setting;
						}
						else
						{
							setting.IsDisabled = true;
						}
					}
					if (input == null)
					{
						foreach (Settings setting in flow.EnumerateAllInCategory("Connector"))
						{
							if (setting.IsDisabled)
							{
								continue;
							}
							if (input == null)
							{
								input = setting;
							}
							else
							{
								setting.IsDisabled = true;
							}
						}
					}
				}
				if (input == null)
				{
					SetProjectError(string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), LocalizeDictionary.GetString("NoInputError")));
					return false;
				}
				int jpegQuality = project.JpegQuality;
				Image.SetDefaultJpegQuality(jpegQuality);
				input.SetOption("jpegQuality", jpegQuality.ToString());
				if (!input.Validate(false, out string error0))
				{
					SetProjectError(string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), error0));
					return false;
				}
				ObservableCollectionEx2<Node>.IsDelayed = true;
				result = Capture(new ExecutionContext(flow, null, Node.Master, null, false, false, false, ScanOperation.Closing));
				ObservableCollectionEx2<Node>.IsDelayed = false;
				scanningContext.Stop();
				// A new batch exists only when the session holds files and the master node has
				// children; otherwise the result is returned directly, with a Scanning project
				// error if the capture failed.
				bool newBatch = !scanningContext.IsEmpty;
				if (Node.Master.Children == null || Node.Master.Children.Count == 0)
				{
					newBatch = false;
				}
				if (!newBatch)
				{
					if (!result)
					{
						SetProjectError(string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), LocalizeDictionary.GetString("Scanning")));
					}
					return result;
				}
				var children = Node.Master.Children.ToArray();
				if (children.Length != 0)
				{
					foreach (Node batch in children)
					{
						// Batch nodes whose managed batch cannot be found are logged and skipped.
						var managedBatch = GetManagedBatch(batch);
						if (managedBatch == null)
						{
							managedProjectService.Log(LocalizeDictionary.GetString("NoBatchError"), project.DisplayName, batch.Name, "", "");
							continue;
						}
						// Localized messages for this batch use the batch's own culture.
						LocalizeDictionary.Instance.Culture = managedBatch.BatchCulture;
						managedBatch.Name = batch.Name;
						managedBatch.Description = "Batch created by " + Environment.MachineName;
						// A failed check-in marks the batch Error and unlocks it, and the loop
						// moves on to the next batch.
						if (!CheckIn(managedBatch))
						{
							UpdateActivity(managedBatch, ActivityStatus.Error);
							managedProjectService.TryUnlockBatch(managedBatch, false);
							continue;
						}
						// After a failed capture the checked-in batch is marked Error with a
						// FlowExecutionError comment; after a successful one its comments are only
						// logged.
						if (!result)
						{
							_batchComments.Add(string.Format(LocalizeDictionary.GetString("FlowExecutionError0"), LocalizeDictionary.GetString("Scanning")));
							if (!UpdateActivity(managedBatch, ActivityStatus.Error))
							{
								managedProjectService.TryUnlockBatch(managedBatch, false);
								continue;
							}
						}
						else
						{
							BatchLog(managedBatch);
						}
						if (!managedProjectService.TryUnlockBatch(managedBatch, false))
						{
							_batchComments.Add(LocalizeDictionary.GetString("UnlockBatchError"));
							UpdateActivity(managedBatch, ActivityStatus.Error);
						}
					}
				}
				OnEvent(ScriptEvent.ApplicationQuit);
			}
			catch (Exception ex)
			{
				error = true;
				exceptionMessage = ex.Message;
			}
			finally
			{
				// The session is stopped and its directory deleted on every path, including the
				// early returns.
				Node.StopScanningContext(scanningContext);
				FileIO.TryDeleteDirectory(scanningContext.DirectoryName);
			}
			if (error)
			{
				if (managedProjectService != null)
				{
					SetProjectError(LocalizeDictionary.GetString("LoadingProjectError") + " (" + exceptionMessage + ")");
				}
			}
			return result;
		}

		/// <summary>
		/// Completes the batch, deletes all local batch nodes under Node.Master, then deletes the
		/// managed batch on the server. Returns false with a logged comment when the server
		/// deletion throws; the local nodes are gone either way.
		/// </summary>
		private bool Delete(ManagedBatch batch)
		{
			IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;

			bool error = false;
			string exceptionMessage = string.Empty;
			UpdateActivity(batch, ActivityStatus.Completed);

			var master = Node.Master;
			if (master.ChildCount > 0)
			{
				foreach (var child in master.Children.ToArray())
				{
					child.Delete(true);
				}
				master.ClearChildren();
			}
			try
			{
				managedProjectService.DeleteManagedBatch(batch.Id).RunSynchronously();
			}
			catch (Exception ex)
			{
				error = true;
				exceptionMessage = ex.Message;
			}
			if (error)
			{
				_batchComments.Add(LocalizeDictionary.GetString("BatchDelete") + " (" + exceptionMessage + ")");
				BatchLog(batch);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs the project's export flow over the checked-out batch in Node.Master and reports
		/// whether it was exported; batchDeleted is true only when delete-on-export then removed
		/// the batch. The activity counter stays on for the whole call.
		/// </summary>
		private bool DoExport(ManagedBatch batch, out bool batchDeleted)
		{
			batchDeleted = false;

			_backgroundActivityCounter.Init(SystemVariables.ActivitySemaphore);
			_backgroundActivityCounter.SetOn();
			try
			{
				Project project = Project.Current;
				// The export flow is built relative to the project file's folder; compilation
				// errors fail the export before anything runs.
				project.GenerateDataFlowForExportation(Path.GetDirectoryName(Project.Current.FilePath), true);
				if (project.Errors.Count > 0)
				{
					string settingError = string.Format(LocalizeDictionary.GetString("ProjectSettingsError0"), GetCompilationErrors(project));
					SetProjectError(settingError);
					_batchComments.Add(LocalizeDictionary.GetString("ProjectSettingsError"));
					return false;
				}
				project.ReadSettingsCounter();
				DataFlow flow = project.Exportation.FirstOrDefault();
				// Each enabled copy-file connector needs a target path expression; an empty one
				// fails the export with a settings error.
				foreach (Settings setting in flow.EnumerateAllInCategory("Connector"))
				{
					if (setting.IsDisabled)
					{ 
						continue;
					}
					ConnectorCopyFileSettings fileExport = setting as ConnectorCopyFileSettings;
					if (fileExport != null && string.IsNullOrEmpty(fileExport.Filepath.Expression))
					{
						_batchComments.Add(LocalizeDictionary.GetString("ProjectSettingsError"));
						SetProjectError(_batchComments.ToString());
						return false;
					}
				}
				// A flow without an Input plugin gets a volatile InputStorage input inserted at
				// position 0; if that plugin cannot be created the export fails with NoInputError.
				Settings input = flow.FindByCategory("Input");
				if (input == null)
				{
					PluginFactory factory = PluginManager.GetFactory("InputStorage");
					if (factory == null)
					{
						_batchComments.Add(LocalizeDictionary.GetString("NoInputError"));
						SetProjectError(_batchComments.ToString());
						return false;
					}
					input = factory.CreateSettings();
					if (input == null)
					{
						_batchComments.Add(LocalizeDictionary.GetString("NoInputError"));
						SetProjectError(_batchComments.ToString());
						return false;
					}
					input.IsVolatile = true;
					flow.InsertPlugin(0, input);
				}
				input.SetOption("imageType", "All");
				Node batchMaster = Node.Master;
				// The batch node is matched by item Guid so its IsExported flag can be checked
				// after the run; when none matches, that check is skipped.
				Node batchNode = batchMaster.Children.FirstOrDefault(b => b.Item.Guid == batch.Id);
				ExecutionContext context = new ExecutionContext(flow, batchMaster, null, null, false, true, false, 0);
				bool result = false;
				try
				{
					result = Execute(context, project);
				}
				finally
				{
					// On failure a report of the global context is written to a fixed HTML file
					// path.
					if (!result)
					{
						flow.GlobalContext.GenerateReport(@"c:\windows\temp\errorexport.html");
					}
					// A run that succeeded but left the batch node not exported is turned into a
					// failure with a BatchNotExported comment.
					if (result && batchNode != null && !batchNode.IsExported)
					{
						_batchComments.Add(LocalizeDictionary.GetString("BatchNotExported"));
						result = false;
					}
					// Deletion after export is on when either the project or the system setting
					// asks for it; batchDeleted follows Delete's result.
					bool toDelete = project.DeleteBatchOnExport || SystemVariables.DeleteBatchOnExport;
					if (result && toDelete)
					{
						result = Delete(batch);
						batchDeleted = result;
					}
				}
				project.WriteCounters();
				return result;
			}
			finally
			{
				_backgroundActivityCounter.SetOff();
			}
		}

		/// <summary>
		/// Prepares process-wide state for project jobs: working directory, cultures, server or
		/// service mode, user, repository layout, log level, Safenet2, script context, the OCR
		/// engine, all plugins and finally a new scan session. AutoCapture, Capture, Validate and
		/// Export each call it first.
		/// </summary>
		private void GlobalInit()
		{
			// The install folder becomes the working directory, so relative paths resolve there.
			Directory.SetCurrentDirectory(SystemVariables.InstallDir);
			GlobalContext.BackgroundProcessing = true;
			// The thread's UI culture sets the interface, parsing and formatting cultures and the
			// default OCR language.
			var currentUICulture = Thread.CurrentThread.CurrentUICulture;
			LocalizeDictionary.Instance.Culture = currentUICulture;
			OcrSettings.DefaultLanguage = Languages.GetIdrsLanguage(currentUICulture);

			IPSxGlobal.Instance.InterfaceCulture = currentUICulture;
			IPSxGlobal.Instance.ParsingCulture = currentUICulture;
			IPSxGlobal.Instance.FormattingCulture = currentUICulture;

			// Server mode is chosen only when the application name equals the fixed server edition
			// name, ignoring case; any other name runs as a service.
			if (string.Equals(SystemVariables.ApplicationName, "IRISPowerscan 11 Server",
				StringComparison.InvariantCultureIgnoreCase))
			{
				SystemVariables.IsServer = true;
			}
			else
			{
				SystemVariables.IsService = true;
			}

			SystemVariables.IsSharedData = true;

			Safenet2.Create();
			Core.Context = new Context();
			PluginManager.Application = this;
			Log.Initialize();

			// Server and service use different users, repository layouts and sources for the log
			// level.
			if (SystemVariables.IsServer)
			{
				ProjectManager.CurrentUser = User.ServerUser;
				ManagedProjectServiceFacade.ReposType = ReposType.CommonStructure;
				Log.LogLevel = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.LogLevel;
			}
			else if (SystemVariables.IsService)
			{
				ProjectManager.CurrentUser = User.AutomaticUser;
				ManagedProjectServiceFacade.ReposType = ReposType.ServiceStructure;
				Log.LogLevel = ManagedProjectServiceSettings.Settings.ServiceLogLevel;
			}
			ConnectorMail.IsPegasusMode = true;

			SystemVariables.Load();

			Manager.CheckIdrsDlls();
			Manager.CheckIdrsResources();
			Manager.Start();
			PluginManager.LoadAll();
			// Capture creates new batches automatically but not documents.
			GlobalContext.AutoCreateBatch = true;
			GlobalContext.AutoCreateDocument = false;
			// The jobs start in a scan session of their own: Load clears its files, Capture stops it.
			Node.NewScanningContext();
		}

		/// <summary>
		/// Returns the first batch folder under Node.Master, or null with a BatchEmptyError comment
		/// when there is none.
		/// </summary>
		private Node getBatch()
		{
			Node master = Node.Master;
			if (master.HasChildren())
			{
				Node batch = master.Find(ItemType.XFolder);
				if (batch != null)
				{
					return batch;
				}
			}
			_batchComments.Add(LocalizeDictionary.GetString("BatchEmptyError"));
			return null;
		}

		/// <summary>
		/// Validates the working batch with XtractFS and returns its status through activityStatus;
		/// Error adds a BatchValidationFailure comment with the reason and returns false, any other
		/// status returns true and is used by the caller as the final status.
		/// </summary>
		private bool Validate(ref ActivityStatus activityStatus)
		{
			Node batch = getBatch();
			if (batch == null)
			{
				return false;
			}

			activityStatus = XtractFS.Instance.Validate(batch, out string reason);
			if (activityStatus == ActivityStatus.Error)
			{
				if (LocalizeDictionary.TryGetString(reason, out string localizedReason))
				// Only use localized string if found, otherwise
				// fall back to whatever message was returned by Validate.
					reason = localizedReason;
				_batchComments.Add(LocalizeDictionary.GetString("BatchValidationFailure") + " (" + reason + ")");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Revalidates a batch folder: refreshes its validity, validates each direct child item and
		/// then the folder item itself; nodes that are not batch folders are ignored.
		/// </summary>
		private void ValidateBatch(Node node)
		{
			if (node.Type != ItemType.XFolder)
			{
				return;
			}
			node.UpdateValidity();
			if (node.HasChildren())
			{
				foreach (Node child in node.Children)
				{
					child.Item.Validate(false);
				}
			}
			node.Item.Validate(false);
		}

		/// <summary>
		/// Rule validation of the working batch: false with a comment when the batch or any direct
		/// child is invalid.
		/// </summary>
		private bool Validate()
		{
			Node batch = getBatch();
			if (batch == null)
			{
				return false;
			}

			ValidateBatch(batch);
			// && binds tighter than ||, so the children are checked only when the batch itself is
			// valid and has children.
			if (batch.IsInvalid || batch.HasChildren() && batch.Children.Any(child => child.IsInvalid))
			{
				_batchComments.Add(LocalizeDictionary.GetString("BatchValidationFailure"));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Removes a scan session directory only when no file remains anywhere beneath it, so empty
		/// subfolders alone do not keep it; a null context or missing directory is ignored.
		/// </summary>
		private void CleanupCache(ScanningContext context)
		{
			if (context == null)
			{
				return;
			}
			string path = context.DirectoryName;
			if (!Directory.Exists(path))
			{
				return;
			}
			var info = new DirectoryInfo(path);
			if (info.GetFiles("*", SearchOption.AllDirectories).Length != 0)
			{
				Log.TraceInformation("Cleaning up cache directory - still contains files, leaving");
				return;
			}
			Log.TraceInformation("Cleaning up cache directory - removing empty directory " + path);
			FileIO.TryDeleteDirectory(path);
		}

		/// <summary>
		/// Validates one Waiting or Started managed batch: lock, check out, set Started, run
		/// invoice or rule validation, then check in or keep it in progress, set the final status
		/// and unlock. Every failure after the lock unlocks the batch; exceptions become a
		/// LoadingProjectError project error.
		/// </summary>
		public bool Validate(string projectIdStr, string batchIdStr)
		{
			Guid.TryParse(projectIdStr, out Guid projectId);
			Guid.TryParse(batchIdStr, out Guid batchId);
			GlobalInit();
			GlobalContext.Instance.IsExporting = true;
			IManagedProjectService managedProjectService = null;
			bool result = false;
			bool error = false;
			string exceptionMessage = string.Empty;
			ScanningContext scanningContext = null;
			try
			{
				managedProjectService = ManagedProjectServiceFacade.LocalService;
				managedProjectService.GetClientId();
				Process proc = System.Diagnostics.Process.GetCurrentProcess();
				var currentLogFile = "IPSxConsole-" + proc.Id;
				ManagedProjectServiceFacade.ProjectManagerService.SetLogFile(currentLogFile);
				Project project = Load(projectId);
				if (project == null)
				{
					SetProjectError(LocalizeDictionary.GetString("LoadingProjectError"));
					return false;
				}

				// A fresh scan session holds this job's files; CleanupCache removes its directory
				// afterwards only if it is empty.
				scanningContext = Node.NewScanningContext();
				var managedBatch = managedProjectService.GetManagedBatch(projectId, batchId);

				if (managedBatch == null)
				{
					// Failure is set together with the log entry.
					managedProjectService.Log(Failure = LocalizeDictionary.GetString("NoBatchError"), project.DisplayName, batchIdStr);
					return false;
				}
				LocalizeDictionary.Instance.Culture = managedBatch.BatchCulture;
				// Only Waiting or Started batches are validated, whereas Export accepts only
				// Waiting.
				if (managedBatch.CurrentActivityStatus != ActivityStatus.Waiting && managedBatch.CurrentActivityStatus != ActivityStatus.Started)
				{
					managedProjectService.Log(Failure = LocalizeDictionary.GetString("BatchNotReady"), project.DisplayName, batchIdStr);
					return false;
				}
				// A batch that cannot be locked is not touched: the lock error is logged and the
				// job ends before checkout.
				if (!managedProjectService.TryLockBatch(managedBatch))
				{
					_batchComments.Add(Failure = LocalizeDictionary.GetString("LockBatchError"));
					BatchLog(managedBatch);
					return false;
				}
				if (!CheckOut(managedBatch))
				{
					UpdateActivity(managedBatch, ActivityStatus.Error);
					managedProjectService.TryUnlockBatch(managedBatch, false);
					return false;
				}

				if (!UpdateActivity(managedBatch, ActivityStatus.Started))
				{
					managedProjectService.TryUnlockBatch(managedBatch, false);
					return false;
				}
				ActivityStatus activityStatus = ActivityStatus.Completed;
				// Invoice projects in service mode use XtractFS validation, whose status may
				// differ from Completed; all others use rule validation and end Completed or
				// Error.
				if (project.Invoice && SystemVariables.IsService)
				{
					result = Validate(ref activityStatus);
				}
				else
				{
					result = Validate();
				}

				if (!result)
				{
					activityStatus = ActivityStatus.Error;
				}

				// An invoice batch whose validation returned Started stays checked out: its item's
				// session directory is deleted and its state saved on the server instead of a
				// check-in. Every other case checks in.
				if (managedBatch.ProjectRef == null || !managedBatch.ProjectRef.Invoice || activityStatus != ActivityStatus.Started)
				{ 
					if (!CheckIn(managedBatch))
					{
						UpdateActivity(managedBatch, ActivityStatus.Error);
						managedProjectService.TryUnlockBatch(managedBatch, false);
						return false;
					}
				}
				else
				{
					var scheduledJobNode = Node.Master.Find(managedBatch.Id);
					if (scheduledJobNode != null)
					{
						var scheduledJobItem = scheduledJobNode.Item;
						if (scheduledJobItem != null)
						{
							var errorDirectory = scheduledJobItem.ScanningContext;
							if (errorDirectory != null)
							{
								var errorDirectoryName = errorDirectory.DirectoryName;
								if (Directory.Exists(errorDirectoryName))
								{
									Log.TraceInformation(
										"Validation still in progress - deleting " + errorDirectoryName);
									FileIO.TryDeleteDirectory(errorDirectoryName);
								}
							}
						}
					}
					managedProjectService.SaveManagedBatchState(managedBatch);
				}
				// When activityStatus is Started this matches the status set earlier, so the call
				// sends nothing and only clears the comments.
				if (!UpdateActivity(managedBatch, activityStatus))
				{
					managedProjectService.TryUnlockBatch(managedBatch, false);
					return false;
				}

				if (!managedProjectService.TryUnlockBatch(managedBatch, false))
				{
					_batchComments.Add(LocalizeDictionary.GetString("UnlockBatchError"));
					UpdateActivity(managedBatch, ActivityStatus.Error);
					return false;
				}
			}
			catch (Exception ex)
			{
				error = true;
				exceptionMessage = ex.Message;
			}
			finally
			{
				CleanupCache(scanningContext);
			}
			if (error)
			{
				if (managedProjectService != null)
				{
					SetProjectError(LocalizeDictionary.GetString("LoadingProjectError") + " (" + exceptionMessage + ")");
				}
			}
			return result;
		}

		/// <summary>
		/// Exports one Waiting managed batch: lock, check out, set Started, raise OnExport, run
		/// DoExport, then check in, set Completed or Error and unlock, unless the export deleted
		/// the batch. Exceptions become a LoadingProjectError project error.
		/// </summary>
		public bool Export(string projectIdStr, string batchIdStr)
		{
			Guid.TryParse(projectIdStr, out var projectId);
			Guid.TryParse(batchIdStr, out var batchId);

			GlobalInit();

			GlobalContext.Instance.IsExporting = true;
			IManagedProjectService managedProjectService = null;
			bool result = false;
			bool error = false;
			string exceptionMessage = string.Empty;
			ScanningContext scanningContext = null;

			try
			{
				managedProjectService = ManagedProjectServiceFacade.LocalService;
				managedProjectService.GetClientId();
				Process proc = System.Diagnostics.Process.GetCurrentProcess();
				var logFile = "IPSxConsole-" + proc.Id;
				ManagedProjectServiceFacade.ProjectManagerService.SetLogFile(logFile);
				Project project = Load(projectId);
				if (project == null)
				{
					SetProjectError(LocalizeDictionary.GetString("LoadingProjectError"));
					return false;
				}
				// The project's reset-export-flag choice is copied to the global context before
				// the export runs.
				GlobalContext.Instance.ResetExportFlag = project.ResetExportFlag;
				scanningContext = Node.NewScanningContext();
				var managedBatch = managedProjectService.GetManagedBatch(projectId, batchId);
				if (managedBatch == null)
				{
					managedProjectService.Log(Failure = LocalizeDictionary.GetString("NoBatchError"), project.DisplayName, batchIdStr);
					return false;
				}

				LocalizeDictionary.Instance.Culture = managedBatch.BatchCulture;
				if (managedBatch.CurrentActivityStatus != ActivityStatus.Waiting)
				{
					managedProjectService.Log(Failure = LocalizeDictionary.GetString("BatchNotReady"), project.DisplayName, batchIdStr);
					return false;
				}
				if (!managedProjectService.TryLockBatch(managedBatch))
				{
					_batchComments.Add(Failure = LocalizeDictionary.GetString("LockBatchError"));
					BatchLog(managedBatch);
					return false;
				}
				if (!CheckOut(managedBatch))
				{
					UpdateActivity(managedBatch, ActivityStatus.Error);
					managedProjectService.TryUnlockBatch(managedBatch, false);
					return false;
				}

				ActivityStatus activityStatus = ActivityStatus.Completed;
				if (!UpdateActivity(managedBatch, ActivityStatus.Started))
				{
					managedProjectService.TryUnlockBatch(managedBatch, false);
					return false;
				}
				OnEvent(ScriptEvent.OnExport);
				result = DoExport(managedBatch, out var batchDeleted);
				if (!result)
				{
					activityStatus = ActivityStatus.Error;
				}
				// A batch deleted by the export has no managed record left to check in or unlock,
				// so the job ends successfully here.
				if (batchDeleted)
				{
					result = true;
				}
				else
				{
					if (!CheckIn(managedBatch))
					{
						UpdateActivity(managedBatch, ActivityStatus.Error);
						managedProjectService.TryUnlockBatch(managedBatch, false);
						return false;
					}
					if (!UpdateActivity(managedBatch, activityStatus))
					{
						managedProjectService.TryUnlockBatch(managedBatch, false);
						return false;
					}

					if (!managedProjectService.TryUnlockBatch(managedBatch, false))
					{
						_batchComments.Add(LocalizeDictionary.GetString("UnlockBatchError"));
						UpdateActivity(managedBatch, ActivityStatus.Error);
						return false;
					}
				}
				OnEvent(ScriptEvent.OnExportEnd);
			}
			catch (Exception ex)
			{
				error = true;
				exceptionMessage = ex.Message;
			}
			finally
			{
				CleanupCache(scanningContext);
			}
			if (error)
			{
				if (managedProjectService != null)
				{
					SetProjectError(LocalizeDictionary.GetString("LoadingProjectError") + " (" + exceptionMessage + ")");
				}
			}
			return result;
		}

		/// <summary>
		/// Creates default settings for the plugin registered under name, or returns null when no
		/// such plugin is loaded.
		/// </summary>
		private Settings Create(string name)
		{
			PluginFactory factory = PluginManager.GetFactory(name);
			if (factory != null)
			{
				return factory.CreateSettings();
			}
			return null;
		}

		/// <summary>
		/// Converts files without a project: an InputFile plugin reads everything under inputPath
		/// recursively, sorted by creation date, and the output plugin named by format writes to
		/// outputPath with options from each Plugin element of the settings XML. Returns false when
		/// either plugin is unavailable or the run fails; exceptions during the run are swallowed.
		/// </summary>
		public bool Execute(string settings, string inputPath, string outputPath, string format, string filter)
		{
			SystemVariables.ApplicationKey = Path.Combine("SOFTWARE", SystemVariables.Company, SystemVariables.ApplicationName, "ProjectManager");
			SystemVariables.Load();
			Safenet2.Create();
			PluginManager.Application = this;
			Manager.CheckIdrsDlls();
			Manager.CheckIdrsResources();
			Manager.Start();
			PluginManager.Load("DraneTia.Input");
			PluginManager.Load("DraneTia.Output");
			Settings inputFile = Create("InputFile");
			if (inputFile == null)
			{
				return false;
			}
			inputFile.SetOption("IncludeFolderList", inputPath);
			inputFile.SetOption("filepath", '\"' + inputPath + '\"');
			inputFile.SetOption("sorting", "SortedByCreationDate");
			inputFile.SetOption("recurse", "true");
			Settings output = Create(format);
			if (output == null)
			{
				return false;
			}
			output.SetOption("External", outputPath);
			using (XmlReader reader = XmlReader.Create(settings))
			{
				while (reader.Read())
				{
					// Every Plugin element, at any depth, is handed to the output settings to
					// read.
					if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Plugin", StringComparison.InvariantCultureIgnoreCase))
					{
						output.Read(reader);
					}
				}
			}
			DataFlow flow = new DataFlow("scan");
			flow.AddPlugin(inputFile);
			flow.AddPlugin(output);
			Node insertNode = null;
			ExecutionContext context = new ExecutionContext(flow, null, insertNode, null, true);
			bool result = false;
			try
			{
				result = Execute(context);
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Runs a prepared flow until it stops scanning, with project as script context, null for a
		/// projectless run. Returns false without a comment when Begin or Prepare refuses; an
		/// exception adds an Error comment and returns false.
		/// </summary>
		private bool Execute(ExecutionContext context, Project project = null)
		{
			bool error = false;
			string exceptionMessage = string.Empty;
			DataFlow flow = context.Flow;
			try
			{
				if (!flow.Begin(context.Output))
				{
					return false;
				}

				if (!flow.Prepare(context.Input, context.Output, context.InsertPoint, context.IsRescanning, context.IsAttaching, context.Operation))
				{
					return false;
				}

				// Set only after Prepare succeeds, so script calls during the run see this
				// project.
				Core.Context = project;
				do 
				{
					flow.RunOnce();
				} while (flow.IsScanning);
				flow.End();
			}
			catch (Exception ex)
			{
				exceptionMessage = ex.Message;
				error = true;
			}
			if (error)
			{
				_batchComments.Add(LocalizeDictionary.GetString("Error") + " (" + exceptionMessage + ")");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Comment list whose ToString joins entries with a semicolon and a space, e.g. entries
		/// "Lock failed" and "Unlock failed" give "Lock failed; Unlock failed"; an empty list gives
		/// an empty string.
		/// </summary>
		private class BatchComments : Collection<string>
		{
			public override string ToString()
			{
				bool first = true;
				string comments = string.Empty;
				foreach (var s in this)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						comments += "; ";
					}
					comments += s;
				}
				return comments;
			}
		}

		/// <summary>
		/// Reacts to each batch folder added to the node tree: switches the counter on, creates its
		/// managed batch on the server, renames it to the node's long name, marks it Started and
		/// makes it the current batch. Only then is a pending closing batch released, so the
		/// previous batch is checked in after the new one exists.
		/// </summary>
		protected void OnNodeEvent(object sender, NodeEventArgs args)
		{
			Node node = args.Node;
			if (node == null || node.Type != ItemType.XFolder || args.Event != NodeEvent.Added)
			{
				return;
			}
			ManagedProjectLocalService managedProjectService = ManagedProjectServiceFacade.LocalService;
			ManagedProject managedProject = ManagedProjectServiceFacade.ManagedProject;
			_backgroundActivityCounter.Init(SystemVariables.ActivitySemaphore);
			_backgroundActivityCounter.SetOn();
			ManagedBatch batch = managedProjectService.CreateManagedBatchSync(node.Name, managedProject.Id, node.Item.Guid);
			batch.Name = node.LongName;
			// UpdateActivity clears the comments on success, so each new batch starts with none.
			UpdateActivity(batch, ActivityStatus.Started);
			_currentManagedBatch = batch;
			if (_closingBatch == null)
			{
				return;
			}
			ReleaseBatch(_closingBatch);
			_closingBatch = null;
		}
		/// <summary>
		/// Finishes a captured batch under _releaseLock: updates its name, description and image
		/// count, optionally runs validation, checks it in, sets the final status and unlocks it,
		/// switching the counter off. A missing managed batch is only logged.
		/// </summary>
		private void ReleaseBatch(Node batchNode)
		{
			lock (_releaseLock)
			{
				IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;
				Project project = Project.Current;
				ManagedBatch batch = GetManagedBatch(batchNode);
				if (batch == null)
				{
					managedProjectService.Log(LocalizeDictionary.GetString("NoBatchError"), project.DisplayName, batchNode.Name, "", "");
					return;
				}
				managedProjectService.Log("", project.DisplayName, batch.Name, batch.CurrentActivityLocalizedName, batch.CurrentActivityStatusDisplayName);
				batchNode.TraceImage("ReleaseBatch " + batchNode.Name);
				batch.Name = batchNode.Name;
				batch.Description = "Batch created by " + Environment.MachineName;
				batch.ImageCount = batchNode.CountExternalFiles();
				ActivityStatus activityStatus = ActivityStatus.Completed;
				// A batch with images sets _imageScanned; when its next activity is an authorized
				// validation and the project is not an invoice project, the batch is moved to that
				// activity and rule-validated here, which decides between Completed and Error.
				if (batchNode.GetImageCount() > 0)
				{
					_imageScanned = true;
					Activity validation = batch.NextActivity;
					if (validation != null && validation.IsValidation && validation.IsAuthorized && !project.Invoice)
					{
						bool error = false;
						// Moving on takes two updates, Waiting on the next activity and then
						// Started; if either fails, the batch is unlocked and the release
						// abandoned.
						if (!UpdateActivity(batch, ActivityStatus.Waiting, true))
						{
							error = true;
						}
						else if (!UpdateActivity(batch, ActivityStatus.Started))
						{
							error = true;
						}
						if (error)
						{
							managedProjectService.TryUnlockBatch(batch, false);
							_backgroundActivityCounter.SetOff();
							return;
						}
						ValidateBatch(batchNode);
						if (batchNode.IsInvalid || batchNode.HasChildren() && batchNode.Children.Any(child => child.IsInvalid))
						{
							_batchComments.Add(LocalizeDictionary.GetString("BatchValidationFailure"));
							activityStatus = ActivityStatus.Error;
						}
					}
				}
				else
				{
					// A batch without images is still checked in but ends in Error with a
					// FlowExecutionError comment.
					_batchComments.Add(string.Format(LocalizeDictionary.GetString("FlowExecutionError0"), LocalizeDictionary.GetString("Scanning")));
					activityStatus = ActivityStatus.Error;
				}
				if (!CheckIn(batch))
				{
					UpdateActivity(batch, ActivityStatus.Error);
					managedProjectService.TryUnlockBatch(batch, false);
					_backgroundActivityCounter.SetOff();
					return;
				}
				if (!UpdateActivity(batch, activityStatus))
				{
					managedProjectService.TryUnlockBatch(batch, false);
					_backgroundActivityCounter.SetOff();
					return;
				}
				if (!managedProjectService.TryUnlockBatch(batch, false))
				{
					_batchComments.Add(LocalizeDictionary.GetString("UnlockBatchError"));
					UpdateActivity(batch, ActivityStatus.Error);
				}
				_backgroundActivityCounter.SetOff();
			}
		}
		/// <summary>
		/// Listener callback: a closeBatch or closePreviousBatch event for a Folder stores its node
		/// as _closingBatch, and any other event for a Folder clears it. Returns false only when
		/// parameter is not a Folder.
		/// </summary>
		public bool OnEvent(string name, object parameter)
		{
			var folder = parameter as Folder;
			if (folder == null)
			{
				return false;
			}
			_closingBatch = null;
			if (name == "closeBatch" || name == "closePreviousBatch")
			{
				_closingBatch = folder.Node;
				_closingBatch?.TraceImage("OnEvent " + _closingBatch.Name);
			}
			return true;
		}
		#endregion
	}
}
