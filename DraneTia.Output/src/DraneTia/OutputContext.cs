/*
 * Collects page images into one output document, either building it in-process with the OCR
 * library's document writer or writing a config XML and running the external console launcher on
 * it. AddImage initializes on its first call, hands each image to the stream, counts added pages
 * and ends the document at the last image. EndDocument either runs the launcher and polls a
 * counter file for progress, or saves through a temporary file that is then moved into place. In
 * both modes it then checks the result and registers it with the stream. The _files list,
 * pageCount, outputPath and the ".counter" file next to the output are shared across these steps,
 * and End followed by Free releases everything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using BitMiracle.LibTiff.Classic;
using IDRSNET;
using IdrsExtensions;
using RenvaVel;
using IPSxCore;
using IPSxCore.Exceptions;
using DraneTia.Output.Document;
using WPFLocalizeExtension.Engine;
using Image = IPSxCore.Image;

namespace DraneTia
{
	public partial class OutputContext : IPluginContext
	{
		protected CResize proc;
		protected CPageRecognition reader;
		protected bool isInitialized;
		protected string outputPath;
		protected int pageCount;
		/// <summary>
		/// Sum of pages over every finished document; EndDocument moves pageCount into it before
		/// writing.
		/// </summary>
		protected int totalPageCount;
		/// <summary>
		/// Image paths for the current document, in page order; EndDocument clears them after a
		/// successful write.
		/// </summary>
		readonly List<string> _files = new List<string>();

		/// <summary>
		/// Replaced by BeginDocument for each document and created lazily by ExecuteNewOutput;
		/// Format saves from it when the page queue is not used.
		/// </summary>
		PageCollection pages;

		bool created;
		/// <summary>
		/// Guards the counter fields and the writes to the counter file made by UpdateCounter.
		/// </summary>
		readonly object m_objLock = new object();
		string pluginLauncher;
		/// <summary>
		/// Set by Initialize; when true no OCR reader is created and EndDocument delegates the work
		/// to the launcher process.
		/// </summary>
		bool isUsingPluginLauncher;
		protected OutputSettings settings;

		private OutputDocumentPageBlockingQueue _outputDocumentPageBlockingQueue;

		public OutputContext(OutputSettings settings)
			: base(settings)
		{
			isInitialized = false;
			reader = null;
			outputPath = string.Empty;
			pageCount = 0;
			totalPageCount = 0;
			created = false;
			this.settings = settings;
		}

		/// <summary>
		/// No-op hooks. UpdateParameters runs at the end of in-process initialization; the
		/// parameterless EndDocument is called by AddImage at the last image and by End.
		/// </summary>
		protected virtual void UpdateParameters(Plugin plugin)
		{
		}

		protected virtual void BeginDocument()
		{
		}

		protected virtual void EndDocument()
		{
		}

		protected virtual void ReportFeatureUsage()
		{
		}

		/// <summary>
		/// An existing black-and-white file at path is used unless AlwaysBinarize is set or the
		/// file is missing; if loading it throws, the error is logged and the image is binarized
		/// from the bitmap instead.
		/// </summary>
		void Binarize(CPage page, CImage bitmap, string path)
		{
			if (SystemVariables.AlwaysBinarize || !File.Exists(path))
			{
				Binarize(page, bitmap);
				return;
			}

			try
			{
				page.SetBlackAndWhiteImage(new CImage(Idrs.Instance, path));
			}
			catch (Exception e)
			{
				Log.TraceException(e);
				Binarize(page, bitmap);
			}
		}

		void Binarize(CPage page, CImage source)
		{
			// Binarizes into a fresh image; that temporary image is disposed right after it is set
			// on the page.
			var bitmap = new CImage(Idrs.Instance);

			IPSxCore.Binarize.DoBinarize(ref bitmap, source);

			page.SetBlackAndWhiteImage(bitmap);

			bitmap.Dispose();
		}

		/// <summary>
		/// Returns the first 1-bit child that is not an original, otherwise the last original 1-bit
		/// child seen, otherwise null. For children [original 1-bit A, 8-bit B, derived 1-bit C]
		/// the result is C; for [original A, original D] it is D.
		/// </summary>
		static Image GetBitonal(Node parent)
		{
			if (parent?.Children == null)
				return null;

			Image source = null;

			foreach (var child in parent.Children)
			{
				var image = child.Item as Image;
				if (image != null && image.BitsPerPixel == 1)
				{
					if (!image.IsOriginal)
						return image;

					source = image;
				}
			}

			return source;
		}

		/// <summary>
		/// Add current image to the output.
		/// </summary>
		public bool AddImage(Plugin plugin)
		{
			// Initialization runs lazily on the first call; false is returned only if it did not
			// leave the context initialized.
			if (!isInitialized)
			{
				Initialize(plugin);
				if (!isInitialized)
					return false;
			}

			if (Stream.IsNewDocument())
				created = false;

			if (Application.Current != null)
				IdrsProgressWindow.Instance.Set(Stream.Global.PageIndex - 1);

			// Skipped images are still exported when ExportAll is set, and a page is counted only
			// when Stream.AddImage reports it was added. In launcher mode feature usage is
			// reported once per added page.
			if ((SystemVariables.ExportAll || !Stream.IsSkipped()) && Stream.AddImage(AddImage, settings.Condition))
			{
				pageCount++;
				if (isUsingPluginLauncher)
					ReportFeatureUsage();
			}

			// Only finishes here when the total image count is positive; with an unknown
			// (negative) total, End finishes the document instead.
			if (Stream.IsLastImage() && Stream.Global.ImageTotalCount > 0)
				EndDocument();

			return true;
		}

		protected void Initialize(Plugin plugin)
		{
			isInitialized = true;
			pageCount = 0;

			pluginLauncher = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IPSxConsole.exe");
			// Launcher mode is chosen only when no External setting is given and IPSxConsole.exe
			// sits in the application's base directory.
			isUsingPluginLauncher = string.IsNullOrEmpty(settings.External) && File.Exists(pluginLauncher);
			if (isUsingPluginLauncher)
				return;

			reader = new CPageRecognition(Idrs.Instance);

			var languages = new Int32Collection {settings.PrimaryLanguage, settings.SecondaryLanguage, settings.ThirdLanguage, settings.FourthLanguage};
			// The returned OCR parameters object is disposed at once; only the call on the reader
			// matters here.
			reader.CreateOCRParameters(languages).Dispose();

			UpdateParameters(plugin);
		}

		/// <summary>
		/// Looks for the console first in the base directory, then in the install directory. It
		/// runs hidden with standard error redirected so EndDocument can report its error text, and
		/// throws if no process was started.
		/// </summary>
		protected Process Launch(string arguments)
		{
			var pluginLauncher = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IPSxConsole.exe");
			if (!File.Exists(pluginLauncher))
				pluginLauncher = Path.Combine(SystemVariables.InstallDir, "IPSxConsole.exe");

			var process = Process.Start(new ProcessStartInfo(pluginLauncher)
			{
				CreateNoWindow = true,
				UseShellExecute = false,
				WindowStyle = ProcessWindowStyle.Hidden,
				RedirectStandardError = true,
				Arguments = arguments
			});

			if (process == null)
				throw new Exception("Cannot start IPSxConsole");

			return process;
		}

		/// <summary>
		/// Counter file access is retried 10 times, 200 ms apart, about 2 seconds in all, before
		/// giving up.
		/// </summary>
		const int CounterRetry = 10;
		const int CounterTimeout = 200;

		/// <summary>
		/// Returns 0 when the counter file does not exist yet. Any read or parse failure, such as
		/// the file being in use or half written, is retried; after the last retry an exception is
		/// thrown.
		/// </summary>
		protected double GetCounter(string path)
		{
			if (!File.Exists(path))
				return 0;

			for (var i = 0; i < CounterRetry; i++)
				try
				{
					var value = double.Parse(File.ReadAllText(path), NumberStyles.Any, CultureInfo.InvariantCulture);
					return value;
				}
				catch
				{
					Thread.Sleep(CounterTimeout);
				}

			throw new Exception("'" + path + "' is used by another process");
		}

		protected void SetCounter(string path, double value)
		{
			for (var i = 0; i < CounterRetry; i++)
				try
				{
					File.WriteAllText(path, value.ToString(CultureInfo.InvariantCulture));
					return;
				}
				catch
				{
					Thread.Sleep(CounterTimeout);
				}

			throw new Exception("'" + path + "' is used by another process");
		}

		/// <summary>
		/// Resets the progress window to the stream's page count and starts a new page collection;
		/// only in-process mode prepares the output path for writing.
		/// </summary>
		protected void BeginDocument(string name)
		{
			if (Application.Current != null)
			{
				IdrsProgressWindow.Instance.SetMessage(LocalizeDictionary.GetString("ProgressCreateImages"));
				IdrsProgressWindow.Instance.Reset(Stream.Global.PageCount);
			}

			created = true;
			pages = new PageCollection();

			if (isUsingPluginLauncher)
				return;

			FileIO.PrepareWrite(outputPath, default(CopyFlags));
		}

		[MethodImpl(MethodImplOptions.NoOptimization)]
		protected void EndDocument(string pluginName, CDocumentOutputParameters outputParameters)
		{
			// Nothing is written when no page was added since the last document.
			if (pageCount == 0)
				return;

			totalPageCount += pageCount;
			pageCount = 0;

			created = false;

			// The bookmark config goes next to the output with the same base name, e.g.
			// C:\out\a.pdf gives C:\out\a.xml; Format looks for that same path.
			settings.CreateBookmarkConfig(Path.Combine(Path.GetDirectoryName(outputPath), Path.GetFileNameWithoutExtension(outputPath) + ".xml"), Stream.Global.Document?.Name);

			if (isUsingPluginLauncher)
			{
				// The config is written into the output's ".Images" folder, which is deleted once
				// the launcher exits.
				var path = Path.Combine(outputPath + ".Images", "config.xml");
				var xml = XmlWriter.Create(path, IPSxCore.Extensions.Xml.Settings);

				xml.WriteStartElement("Config");
				var threads = settings.Threads;
				// A thread setting below 1 means processor count minus two, e.g. 8 cores give 6
				// threads.
				if (threads < 1)
					threads = Environment.ProcessorCount - 2;
				xml.WriteAttributeString("threads", threads.ToString());
				xml.WriteAttributeString("smoothing", SystemVariables.BinarizationSmoothing.ToString());
				xml.WriteAttributeString("threshold", SystemVariables.BinarizationThreshold.ToString());
				xml.WriteAttributeString("binarizationAdvanced", SystemVariables.BinarizationAdvanced.ToString());
				xml.WriteAttributeString("oldOutputFormat", SystemVariables.OldOutputFormat.ToString());
				xml.WriteAttributeString("DocumentMaxMemory", SystemVariables.OutputDocumentMaximumMemoryConsumption.ToString());
				xml.WriteAttributeString("WorkerThreadMemoryUsage", SystemVariables.OutputDocumentThreadMemoryUsage.ToString());
				xml.WriteAttributeString("WorkerThreadMemoryUsageImageOnly", SystemVariables.OutputDocumentThreadMemoryUsageImageLoading.ToString());

				xml.WriteStartElement("Settings");
				settings.Write(xml);
				xml.WriteEndElement();

				xml.WriteStartElement("Output");
				xml.WriteCData(outputPath);
				xml.WriteEndElement();

				foreach (var imageFile in _files)
				{
					xml.WriteStartElement("File");
					xml.WriteCData(imageFile);
					xml.WriteEndElement();
				}
				xml.WriteEndElement();

				xml.Flush();
				xml.Close();

				var process =
					Launch($"-exec \"{SystemVariables.ApplicationName}\" \"{SystemVariables.AppRootDir}\" \"{path}\" {pluginName}");
				// Standard error is read asynchronously before waiting, so a full pipe cannot
				// stall the child while this thread polls.
				var readerTask = process.StandardError.ReadToEndAsync();
				// Registered with the same Processes instance whose Abort method the Abort below
				// calls.
				Processes.Instance.Add(process);

				if (Application.Current != null)
				{
					IdrsProgressWindow.Instance.SetCaption(Stream.Global.Caption);
					IdrsProgressWindow.Instance.SetMessage(LocalizeDictionary.GetString("ProgressCreateDocuments"));
					IdrsProgressWindow.Instance.Reset(_files.Count);
				}

				// Polls every 500 ms and shows progress from the ".counter" file until the
				// launcher exits.
				while (!process.WaitForExit(500))
					if (Application.Current != null)
						IdrsProgressWindow.Instance.Set(GetCounter(outputPath + ".counter"));

				FileIO.TryDeleteDirectory(outputPath + ".Images", "*.*");
				FileIO.TryDelete(outputPath + ".counter");

				// A failed launcher run returns quietly when the run was aborted, skipping the
				// result checks and leaving _files intact; otherwise its standard error text
				// becomes the user error.
				if (process.ExitCode != 0)
				{
					if (Processes.Instance.Aborted)
						return;
					throw new UserException(readerTask.Result);
				}
			}
			else
			{
				if (!settings.ImageOnly && settings.Threads > 1)
					Execute();

				// Writing to a uniquely named temp file and then moving it means outputPath only
				// ever receives the finished document.
				var outputTemp = Path.Combine(SystemVariables.TempDir, Guid.NewGuid().ToString());

				FileIO.PrepareWrite(outputTemp, CopyFlags.AllowForce | CopyFlags.PreserveModyfied);
				FileIO.PrepareWrite(outputPath, CopyFlags.AllowForce | CopyFlags.PreserveModyfied);

				Format(outputTemp, outputParameters);

				File.Move(outputTemp, outputPath);

				FileIO.TryDeleteDirectory(outputPath + ".Images", "*.*");
			}

			// In both modes a missing result is an error, and a zero-length result is deleted and
			// reported as an error.
			var file = new FileInfo(outputPath);
			if (!file.Exists)
			{
				throw new UserException("File not found '{0}'", outputPath);
			}

			if (file.Length < 1)
			{
				FileIO.TryDelete(outputPath);

				throw new UserException("File is empty '{0}'", outputPath);
			}

			Stream.Global.AddOutputDocument(outputPath);
			Stream.Global.Summary.TemporaryFiles++;

			_files.Clear();
		}

		/// <summary>
		/// Memory limits are applied only when the system values are positive. For PDF output with
		/// bookmarks taken from configuration, the bookmark XML next to the output is used if it
		/// exists, otherwise bookmarks are turned off. Pages come from the blocking queue when
		/// _isPageQueue is set, otherwise from the page collection; errors are logged and rethrown.
		/// </summary>
		void Format(string path, CDocumentOutputParameters parameters)
		{
			var formatter = new CDocumentOutput(new CIDRS());
			try
			{
				if (SystemVariables.OutputDocumentMaximumMemoryConsumption > 0)
					formatter.DocumentMaxMemoryConsumption = SystemVariables.OutputDocumentMaximumMemoryConsumption;

				if (SystemVariables.OutputDocumentThreadMemoryUsage > 0)
					formatter.WorkerThreadMemoryUsage = SystemVariables.OutputDocumentThreadMemoryUsage;

				if (SystemVariables.OutputDocumentThreadMemoryUsageImageLoading > 0)
					formatter.WorkerThreadMemoryUsageImageLoading = SystemVariables.OutputDocumentThreadMemoryUsageImageLoading;

				var pdf = parameters as CPdfOutputParameters;
				if (parameters is CPdfOutputParameters &&
				    pdf.BookmarksMode == eBookmarksMode.FromConfiguration)
				{
					var pdfParam = (CPdfOutputParameters)parameters;
					var bookmark = Path.Combine(Path.GetDirectoryName(outputPath), Path.GetFileNameWithoutExtension(outputPath) + ".xml");

					if (File.Exists(bookmark))
						pdfParam.BookHeadFootFilePath = bookmark;
					else
						pdfParam.BookmarksMode = eBookmarksMode.NoBookmarks;
				}

				if (_isPageQueue)
				{
					formatter.Save(path, parameters, _outputDocumentPageBlockingQueue);
				}
				else
				{
					formatter.Save(path, parameters, pages);
				}
			}
			catch (Exception e)
			{
				Log.TraceException(e);
				throw;
			}
			formatter.Dispose();
		}

		/// <summary>
		/// Holds every page state; it is filled and marked complete up front, so takers stop once
		/// it is empty.
		/// </summary>
		private BlockingCollection<OutputPageState> _bqFiles;
		/// <summary>
		/// Receives page states once their pages are read; the ordering thread in ExecuteNewOutput
		/// consumes it until adding is complete.
		/// </summary>
		private BlockingCollection<OutputPageState> _bqReadedFiles;
		private int _counterIndex;
		private int _counterIndexSaved;
		/// <summary>
		/// One entry per file in _files, with index equal to the file's position, so pages can be
		/// emitted in file order.
		/// </summary>
		private OutputPageState[] _pageStates;
		private bool _isPageQueue;

		/// <summary>
		/// Called when the document writer pops a page from the queue. In queue mode the counter is
		/// the mean of the popped index and _counterIndex, e.g. 10 and 20 give 15; otherwise it is
		/// _counterIndex alone.
		/// </summary>
		public void UpdateCounter(int value)
		{
			lock (m_objLock)
			{
				_counterIndexSaved = value;

				double counterValue;
				if (_isPageQueue)
				{
					counterValue = ((_counterIndexSaved + 0.0) / 2) + ((_counterIndex + 0.0) / 2);
				}
				else
				{
					counterValue = _counterIndex;
				}
				
				SetCounter(outputPath + ".counter", counterValue);
			}
		}

		/// <summary>
		/// New output engine with producer consumers files to handle big amount of pages.
		/// </summary>
		private void ExecuteNewOutput(string outputTemp)
		{
			// The page queue is used for everything except PDF output of the image type, which is
			// saved from the page collection in one call after all pages are read.
			_isPageQueue = !(settings.GetOutputParameters() is CPdfOutputParameters pdf) || pdf.PdfType != eIDRSPdfOutputType.Image;
			
			lock (m_objLock)
			{
				_counterIndex = 0;
				_counterIndexSaved = 0;
			}

			if (_isPageQueue)
			{
				_outputDocumentPageBlockingQueue = new OutputDocumentPageBlockingQueue(30);
				// Each page taken by the writer updates the progress counter file.
				_outputDocumentPageBlockingQueue.CallbackPopped = UpdateCounter;
			}
			else
			{
				if (pages == null)
				{
					pages = new PageCollection();
				}
			}

			_bqReadedFiles = new BlockingCollection<OutputPageState>();

			_pageStates = new OutputPageState[_files.Count];
			for (var i = 0; i < _files.Count; i++)
			{
				_pageStates[i] = new OutputPageState()
				{
					path = _files[i],
					index = i
				};
			}

			_bqFiles = new BlockingCollection<OutputPageState>(new ConcurrentQueue<OutputPageState>(_pageStates));
			_bqFiles.CompleteAdding();

			Thread save = null;
			Exception saveError = null;

			// In queue mode saving runs on its own thread at the same time as reading, consuming
			// pages as they are queued; its error is kept and rethrown after the joins below.
			if (_isPageQueue)
			{
				save = new Thread(() =>
				{
					try
					{
						Format(outputTemp, settings.GetOutputParameters());
					}
					catch (Exception e)
					{
						saveError = e;
						// Pages still queued are taken, so adding to a full queue never waits.
						while (_outputDocumentPageBlockingQueue.PopFront() != null) { }
					}
				})
				{
					Name = "Save",
					Priority = ThreadPriority.Normal
				};
				save.Start();
			}
			
			// A thread setting of zero or less means a single reader thread.
			var threads = settings.Threads > 0 ? settings.Threads : 1;
			var read = new Thread[threads];
			for (var i = 0; i < threads; i++)
			{
				read[i] = new Thread(() => new OutputPageThread(this));
				read[i].Name = "Read" + i;
				read[i].Priority = ThreadPriority.Normal;
				read[i].Start();
			}

			var process = new Thread(() =>
			{
				var fileIndex = 0;
				// Pages finish out of order; each is marked done and then handed on strictly in
				// file order. The loop ends once adding is complete and every page is taken.
				while (_bqReadedFiles.TryTake(out var item, Timeout.Infinite))
				{
					_pageStates[item.index].processed = true;

					//processing files in the order
					while (fileIndex < _files.Count && _pageStates[fileIndex].processed)
					{
						var outputDocumentPage =
							new CDocumentOutputPage(_pageStates[fileIndex].path + ".xml",
								_pageStates[fileIndex].path);
						// After a save error pages are dropped instead of queued, so the ordering
						// loop can still drain. Example: if page 2 finishes first nothing is
						// emitted; when 0 finishes it is emitted, and when 1 finishes both 1 and 2
						// follow.
						if (_isPageQueue)
						{
							if (saveError == null)
								_outputDocumentPageBlockingQueue.AddPage(outputDocumentPage);
						}
						else
						{
							pages.Add(new Page(_pageStates[fileIndex].path + ".xml", _pageStates[fileIndex].path));
						}
						fileIndex++;
					}
				}
			});
			process.Start();


			// Readers are joined before adding is completed so no page arrives after completion;
			// the ordering thread then ends once the collection is drained.
			for (var i = 0; i < threads; i++)
			{
				read[i].Join();
			}
			_bqReadedFiles.CompleteAdding();
			process.Join();

			if (_isPageQueue)
			{
				// Closing after every page is queued lets the writer finish; the save thread's
				// error is rethrown with its original stack.
				_outputDocumentPageBlockingQueue.Close();
				save?.Join();
				if (saveError != null)
					ExceptionDispatchInfo.Capture(saveError).Throw();
			}
			else
			{
				// Without the queue all pages are already collected, so the document is saved in
				// one call here.
				Format(outputTemp, settings.GetOutputParameters());
			}

			File.Move(outputTemp, outputPath);

			_pageStates = null;

			_bqReadedFiles.Dispose();
			_bqReadedFiles = null;

			_bqFiles.Dispose();
			_bqFiles = null;

			_outputDocumentPageBlockingQueue = null;
		}

		/// <summary>
		/// Free any resources used to write the pages.
		/// </summary>
		public void Free()
		{
			FileIO.TryDeleteDirectory(outputPath + ".Images", "*.*");

			if (reader != null)
			{
				reader.ResetOCRParameters();
				reader.Dispose();
				reader = null;
			}

			if (proc != null)
			{
				proc.Dispose();
				proc = null;
			}
		}

		/// <summary>
		/// Abort the document output. Deletes any temporary files and aborts during processing if possible.
		/// </summary>
		public void Abort()
		{
			Processes.Instance.Abort();
			if (reader != null)
			{
				Progress.Abort(ProgressPhase.OCR);
			}

			FileIO.TryDelete(outputPath);
			FileIO.TryDeleteDirectory(outputPath + ".Images", "*.*");
		}

		/// <summary>
		/// End using OutputContext object. Deletes any temporary resources not deleted yet by EndDocument
		/// </summary>
		public void End()
		{
			var success = false;
			ExceptionDispatchInfo error = null;
			try
			{
				// An unknown (negative) total always finishes the document here, since AddImage
				// only does so when the total is positive; otherwise pending pages are finished.
				if (Stream.Global.ImageTotalCount < 0 || pageCount > 0)
					EndDocument();

				success = true;
			}
			catch (Exception e)
			{
				Log.TraceException(e);
				error = ExceptionDispatchInfo.Capture(e);
			}

			// Kept because Free may reset state; a failed document is deleted after resources are
			// released, and its error then goes on to the caller.
			var outputName = outputPath;
			Free();

			if (!success && File.Exists(outputName))
				File.Delete(outputName);
			error?.Throw();
		}
	}
}
