using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IDRSNET;
using IdrsExtensions;
using IPSxCore;
using DraneTia.Output.Document;
using Image = IPSxCore.Image;

namespace DraneTia
{
	/// <summary>
	/// The page half of OutputContext: each image handed over by the stream is copied into the
	/// document's ".Images" folder; each copy becomes a page (image plus its layout file, with the
	/// recognized text unless the output is image only), in process or in IPSxConsole -exec.
	/// </summary>
	public partial class OutputContext
	{
		/// <summary>
		/// One page of the document to write: its layout file and its image file.
		/// </summary>
		public class Page : CDocumentOutputPage
		{
			public Page(string layoutPath, string imagePath) : base(layoutPath, imagePath)
			{
			}
		}

		public class PageCollection : List<Page>
		{
		}

		/// <summary>
		/// A page thread: takes image files from the queue until it is empty, makes the layout
		/// file of each and hands it on as read.
		/// </summary>
		private class OutputPageThread
		{
			public OutputPageThread(OutputContext context)
			{
				var pageReader = context.reader == null ? null : new CPageRecognition(Idrs.Instance);
				if (pageReader != null)
				{
					var settings = context.settings;
					pageReader.CreateOCRParameters(new Int32Collection { settings.PrimaryLanguage, settings.SecondaryLanguage, settings.ThirdLanguage, settings.FourthLanguage }).Dispose();
				}

				try
				{
					while (context._bqFiles.TryTake(out var state))
					{
						context.ReadPage(pageReader, state.path);
						lock (context.m_objLock)
						{
							context._counterIndex++;
						}
						context._bqReadedFiles.Add(state);
						context.UpdateCounter(context._counterIndexSaved);
					}
				}
				finally
				{
					pageReader?.Dispose();
				}
			}
		}

		/// <summary>
		/// Stream callback: copies the image into the document's images folder. Single-threaded (or
		/// image-only) in-process output makes the page at once; otherwise the pages are made when
		/// the document ends.
		/// </summary>
		bool AddImage(Image image)
		{
			if (image == null)
				return false;

			if (!created)
				BeginDocument();

			var folder = outputPath + ".Images";
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, _files.Count.ToString("D6") + Path.GetExtension(image.PathOnDisk));
			if (!image.SaveExternalCopy(path))
				return false;

			// The page's bitonal image, when it has one, stands in for the binarization of a
			// colour image.
			var bitonal = image.BitsPerPixel != 1 ? GetBitonal(image.Node?.Parent) : null;
			bitonal?.SaveExternalCopy(path + ".tif");

			_files.Add(path);
			if (!isUsingPluginLauncher && (settings.ImageOnly || settings.Threads <= 1))
			{
				ReadPage(reader, path);
				pages.Add(new Page(path + ".xml", path));
			}

			return true;
		}

		/// <summary>
		/// Makes the layout file (path + ".xml") of one image file: the page's black and white
		/// image and, unless image only, its recognized content.
		/// </summary>
		void ReadPage(CPageRecognition pageReader, string path)
		{
			using (var image = new CImage(Idrs.Instance, path))
			using (var page = new CPage(image))
			{
				if (!settings.ImageOnly && pageReader != null)
				{
					if (image.BitsPerPixel != 1)
						Binarize(page, image, path + ".tif");
					pageReader.RecognizePage(page);
				}

				new CSerialization(Idrs.Instance, SerializationFormat.ExportIdrPage).SavePage(page, path + ".xml");
			}
		}

		/// <summary>
		/// In-process output with several threads: makes the pages of every image file of the
		/// document, in file order.
		/// </summary>
		public void Execute()
		{
			_isPageQueue = false;
			pages = new PageCollection();
			_counterIndex = 0;
			_counterIndexSaved = 0;
			_pageStates = new OutputPageState[_files.Count];
			for (var i = 0; i < _files.Count; i++)
				_pageStates[i] = new OutputPageState { path = _files[i], index = i };

			_bqFiles = new BlockingCollection<OutputPageState>(new ConcurrentQueue<OutputPageState>(_pageStates));
			_bqFiles.CompleteAdding();
			_bqReadedFiles = new BlockingCollection<OutputPageState>();

			var read = new Thread[settings.Threads > 0 ? settings.Threads : 1];
			for (var i = 0; i < read.Length; i++)
			{
				read[i] = new Thread(() => new OutputPageThread(this)) { Name = "Read" + i };
				read[i].Start();
			}

			foreach (var thread in read)
				thread.Join();
			FileIO.TryDelete(outputPath + ".counter");

			_bqReadedFiles.CompleteAdding();
			_bqReadedFiles.Dispose();
			_bqReadedFiles = null;
			_bqFiles.Dispose();
			_bqFiles = null;

			foreach (var state in _pageStates)
				pages.Add(new Page(state.path + ".xml", state.path));
			_pageStates = null;
		}

		/// <summary>
		/// IPSxConsole -exec: reads the config.xml written by EndDocument (system values, the
		/// output's settings, the output file, the image files) and writes the document.
		/// </summary>
		public bool Execute(string path)
		{
			var threads = 0;
			using (var xml = XmlReader.Create(path))
			{
				xml.MoveToContent();
				while (!xml.EOF)
				{
					if (xml.NodeType != XmlNodeType.Element)
					{
						xml.Read();
						continue;
					}

					switch (xml.Name)
					{
						case "Config":
							int.TryParse(xml.GetAttribute("threads"), out threads);
							if (bool.TryParse(xml.GetAttribute("smoothing"), out var smoothing))
								SystemVariables.BinarizationSmoothing = smoothing;
							if (int.TryParse(xml.GetAttribute("threshold"), out var threshold))
								SystemVariables.BinarizationThreshold = threshold;
							if (bool.TryParse(xml.GetAttribute("binarizationAdvanced"), out var advanced))
								SystemVariables.BinarizationAdvanced = advanced;
							if (bool.TryParse(xml.GetAttribute("oldOutputFormat"), out var oldFormat))
								SystemVariables.OldOutputFormat = oldFormat;
							if (ulong.TryParse(xml.GetAttribute("DocumentMaxMemory"), out var maxMemory))
								SystemVariables.OutputDocumentMaximumMemoryConsumption = maxMemory;
							if (uint.TryParse(xml.GetAttribute("WorkerThreadMemoryUsage"), out var threadMemory))
								SystemVariables.OutputDocumentThreadMemoryUsage = threadMemory;
							if (uint.TryParse(xml.GetAttribute("WorkerThreadMemoryUsageImageOnly"), out var imageMemory))
								SystemVariables.OutputDocumentThreadMemoryUsageImageLoading = imageMemory;
							xml.Read();
							break;
						case "Settings":
							// The output's own reading stays inside the Settings element.
							using (var subtree = xml.ReadSubtree())
							{
								subtree.Read();
								settings.Read(subtree);
							}
							xml.Read();
							break;
						case "Output":
							outputPath = xml.ReadElementContentAsString();
							break;
						case "File":
							_files.Add(xml.ReadElementContentAsString());
							break;
						default:
							xml.Read();
							break;
					}
				}
			}

			settings.Threads = threads;
			UpdateParameters(null);
			if (!settings.ImageOnly)
			{
				reader = new CPageRecognition(Idrs.Instance);
				reader.CreateOCRParameters(new Int32Collection { settings.PrimaryLanguage, settings.SecondaryLanguage, settings.ThirdLanguage, settings.FourthLanguage }).Dispose();
			}

			try
			{
				var outputTemp = Path.Combine(SystemVariables.TempDir, Guid.NewGuid().ToString());
				FileIO.PrepareWrite(outputTemp, CopyFlags.AllowForce | CopyFlags.PreserveModyfied);
				FileIO.PrepareWrite(outputPath, CopyFlags.AllowForce | CopyFlags.PreserveModyfied);
				ExecuteNewOutput(outputTemp);
			}
			finally
			{
				reader?.Dispose();
				reader = null;
			}

			return File.Exists(outputPath);
		}
	}

	/// <summary>
	/// The IPSxConsole processes the outputs started; an abort ends them.
	/// </summary>
	public class Processes
	{
		readonly List<Process> _processes = new List<Process>();

		public static Processes Instance { get; } = new Processes();

		public bool Aborted { get; private set; }

		public void Add(Process process)
		{
			lock (_processes)
			{
				_processes.RemoveAll(p => p.HasExited);
				_processes.Add(process);
				Aborted = false;
			}
		}

		public void Abort()
		{
			lock (_processes)
			{
				Aborted = true;
				foreach (var process in _processes)
					if (!process.HasExited)
						process.Kill();
				_processes.Clear();
			}
		}
	}
}
