/*
 * Collects counts and lists that describe a scan run, covering pages and images scanned,
 * processed, saved or deleted, files created and output locations, and renders them as a localized
 * text report. Reset clears the per-run values, while the static Total properties keep summing
 * across all Summary instances for the life of the process. Log writes the report to any
 * TextWriter, and ToString reuses Log through an in-memory stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IDRSNET;
using WPFLocalizeExtension.Engine;

namespace IPSxCore {
	public class SummaryFile {
		public string Path { get; }
		public string Guid { get; }

		public SummaryFile(string path, string guid) {
			Path = path;
			Guid = guid;
		}
	}

	public class Summary {

		/// <summary>
		/// Per-page details, created empty by GetPage.
		/// </summary>
		public class PageSummary {
			public List<BarCodeSummary> BarCodes= new List<BarCodeSummary>();
			public bool IsBlank = false;
			public int Width = 0;
			public int Height = 0;
			public int Angle = 0;
			public bool IsColor = false;
		}

		public class BarCodeSummary {
			public BarcodeType Type { get; set; }
			public int Patch;
			public IpsRect BoundingRect;
		}

		public IEnumerable<string> Directories {
			get { return _directories; }
		}

		public List<SummaryFile> Files { get; }

		readonly HashSet<string> _directories= new HashSet<string>();
		public List<PageSummary> Pages= new List<PageSummary>();

		/// <summary>
		/// The summary of the page at index (0-based); the missing ones up to it are appended.
		/// </summary>
		public PageSummary GetPage(int index) {
			// For example, with no pages, GetPage(2) appends three entries and returns the third.
			while (Pages.Count <= index)
				Pages.Add(new PageSummary());
			return Pages[index];
		}

		public Summary() {
			Files= new List<SummaryFile>();
			// Files must exist before Reset, which clears it.
			Reset();
		}

		/// <summary>
		/// Clears the per-run counters, Files and the directory set; Pages, the timing fields and
		/// the static totals keep their values.
		/// </summary>
		public void Reset() {
			ScannedPages = 0;
			ScannedImages = 0;
			ProcessedPages= 0;
			ProcessedImages= 0;
			SavedPages = 0;
			ManuallyDeletedPages = 0;
			CreatedFiles = 0;
			TemporaryFiles = 0;
			DestinationsCount = 0;
			_directories.Clear();
			Files.Clear();
		}

		public string Path { get; set; }
		public int DestinationsCount { get; set; }
		public long Duration { get; set; }
		public long PageCount { get; set; }
		public long Skipped { get; set; }

		// scanned

		public int ScannedPages { get; set; }
		public int ScannedImages { get; private set; }

		public static int TotalScannedPages { get; private set; }
		public static int TotalScannedImages { get; private set; }

		/// <summary>
		/// Also increments the process-wide total, which Reset does not clear.
		/// </summary>
		public void AddScannedPage() {
			++ScannedPages;
			++TotalScannedPages;
		}

		public void AddScannedImage(int count= 1) {
			ScannedImages +=count;
			TotalScannedImages +=count;
		}

		// processed input

		public int ProcessedPages { get; set; }
		public int ProcessedImages { get; private set; }

		public static int TotalProcessedPages { get; private set; }
		public static int TotalProcessedImages { get; private set; }

		public void AddProcessedPage() {
			++ProcessedPages;
			++TotalProcessedPages;
		}

		public void AddProcessedImage(int count = 1) {
			ProcessedImages +=count;
			TotalProcessedImages +=count;
		}

		// saved output

		public void AddSavedPage() {
			++SavedPages;
		}

		public int SavedPages { get; private set; }

		public void AddManuallyDeletedPage(int count= 1) {
			ManuallyDeletedPages +=count;
		}

		public int ManuallyDeletedPages { get; private set; }

		public void AddAutomaticallyDeletedPage() {
			++AutomaticallyDeletedPages;
		}

		public int AutomaticallyDeletedPages { get; private set; }

		// transfer of files

		public void AddFile(string path, string guid) {
			// Linear scan: a file already listed with the same path and guid, compared without
			// regard to case, is not added again.
			foreach (var sFile in Files)
				if (sFile.Path.Equals(path, System.StringComparison.InvariantCultureIgnoreCase) && sFile.Guid.Equals(guid, System.StringComparison.InvariantCultureIgnoreCase)) return;
			Files.Add(new SummaryFile(path, guid));
		}

		/// <summary>
		/// Stores only the directory part, so out\a.pdf records out.
		/// </summary>
		public void AddDirectory(string path) {
			var directory = System.IO.Path.GetDirectoryName(path);
			if (!_directories.Contains(directory))
				_directories.Add(directory);
		}

		/// <summary>
		/// URLs are stored whole in the same set as directories, so the report lists both together.
		/// </summary>
		public void AddCreatedUrl(string url) {
			if (!_directories.Contains(url))
				_directories.Add(url);
		}

		public int CreatedFiles { get; set; }

		public void AddTemporaryFile() {
			++TemporaryFiles;
		}

		public int TemporaryFiles { get; set; }

		public string Report { get; set; }
		public string SkippedReason { get; set; }

		/// <summary>
		/// Each label is followed by its value on the same line. The directories end the report,
		/// joined by commas with no trailing newline and in the set's enumeration order, which is
		/// not guaranteed.
		/// </summary>
		public void Log (TextWriter stream) {
			stream.WriteLine(LocalizeDictionary.GetString("ScanSummaryTitle"));

			stream.Write(LocalizeDictionary.GetString("TotalPhysicalPagesScanned"));
			stream.WriteLine("{0}", ScannedPages);
			stream.Write(LocalizeDictionary.GetString("TotalImagesScanned"));
			stream.WriteLine("{0}", ScannedImages);
			stream.Write(LocalizeDictionary.GetString("BlankPagesAutomaticallyDeleted"));
			stream.WriteLine("{0}", AutomaticallyDeletedPages);
			stream.Write(LocalizeDictionary.GetString("PagesManuallyDeleted"));
			stream.WriteLine("{0}", ManuallyDeletedPages);
			stream.Write(LocalizeDictionary.GetString("PagesSaved"));
			stream.WriteLine("{0}", SavedPages);
			stream.Write(LocalizeDictionary.GetString("FilesCreated"));
			stream.WriteLine("{0}", CreatedFiles);
			stream.Write(LocalizeDictionary.GetString("TemporaryFilesRetained"));
			stream.WriteLine("{0}", TemporaryFiles);
			stream.Write(LocalizeDictionary.GetString("OutputDirectories"));
			var first= true;
			foreach (var directory in Directories) {
				if (!first)
					stream.Write(", ");
				stream.Write(directory);
				first= false;
			}
		}

		public override string ToString() {
			string result= null;
			StreamWriter stream= null;
			// Any failure while writing makes ToString return null.
			try {
				var mem= new MemoryStream(512);
				stream = new StreamWriter(mem);
				Log(stream);
				stream.Flush();
				// GetBuffer returns the whole underlying array, so only the bytes up to Position,
				// the ones the flush wrote, are decoded, using the writer's own encoding.
				result= stream.Encoding.GetString(mem.GetBuffer(), 0, (int)mem.Position);
				stream.Close();
			} catch {
			} finally {
				if (stream != null)
					stream.Dispose();
			}
			return result;
		}
	}
}
