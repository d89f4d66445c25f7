using IDRSNET;
using IPSxCore;
using System;
using System.IO;
using System.Threading;

using SydaDor;

namespace Pdf {
  /// <summary>
  /// Wraps the iDRS PDF module to count pages or render them to JPEG. Every public entry point
  /// calls Initialize first, so it runs once per construction and once per page count.
  /// </summary>
  public class PDFConverter {
    private const bool IsAborting = false;

    /// <summary> Intializes the IDRSNET library </summary>
    public static void Initialize() {
      Manager.CheckIdrsDlls();
      Manager.CheckIdrsResources();
      Service.InitializeIdrs(Modules.IDRS_MODULE_PDF, null);
    }

    /// <summary> Constructor </summary>
    public PDFConverter() {
      Initialize();
    }

    /// <summary> Gets the number of pages in the document </summary>
    public int GetPageCount(string filename, string password = null) {
      // Called again here so a page count works whether or not a converter was constructed.
      Initialize();

      // Return 0 pages if file doesn't exist
      int pageCount = 0;
      if (!File.Exists(filename)) return pageCount;

      // Define load options
      var loadOptions = new CImageLoadOptionsPdf();
      if (!string.IsNullOrEmpty(password)) loadOptions.OpenPassword = password;

      // Get page count
      pageCount = (int)CImage.GetPageCount(Idrs.Instance, filename, loadOptions);
      return pageCount;
    }

    /// <summary> Verify we can load this PDF with a given password </summary>
    public bool VerifyPassword(string filename, string password = null) {
      // A document that opens but reports zero pages also counts as a failed password, as does a
      // missing file.
      return (GetPageCount(filename, password) != 0);
    }

    /// <summary> WritePageCount </summary>
    public void WritePageCount(string input, string output, string password) {
      // The output file holds only the decimal count, with 0 when the input does not exist.
      int count = GetPageCount(input, password);
      File.WriteAllText(output, count.ToString());
    }

    /// <summary> Checks the file exists and is not currently locked </summary>
    public static bool IsReadable(string filePath) {
      FileStream stream = null;
      var result = false;
      try {
        if (!File.Exists(filePath)) return false;
        // FileShare.Read makes the open fail while another process holds the file for writing,
        // which is how a file still being written is detected.
        stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        result = true;
      } catch (Exception) { }
      finally {
        if (stream != null) stream.Dispose();
      }
      return result;
    }

    /// <summary>Waits for the given file to have stopped being written to and exist</summary>
    /// <param name="filePath">The file</param>
    /// <param name="timeout">Maximum time to wait in milliseconds or -1 for infinite</param>
    /// <returns>True if the file has stopped being written to and exists</returns>
    private static bool Wait(string filePath, int timeout = -1) {
      var isReadable = IsReadable(filePath);
      if (isReadable) return true;

      try {
        // Find out how long has passed
        var start = DateTime.Now;
        // A timeout of -1 loops until the file becomes readable, polling every 300 ms.
        while (timeout == -1 || (DateTime.Now - start).TotalMilliseconds < timeout) {
          // Try the file
          isReadable = IsReadable(filePath);
          if (isReadable) return true;

          //Wait a bit before we try the file again
          Thread.Sleep(300);
        }
        return false;
      }
      catch (IOException) { }

      return isReadable;
    }

    /// <summary> Process a PDF </summary>
    /// <param name="inputFile">PdfConverter input file</param>
    /// <param name="password">PDF password</param>
    /// <param name="index">Page index to convert</param>
    /// <param name="path">path to write PdfConverter output</param>
    /// <param name="resolution">resolution to conver to</param>
    /// <param name="quality">JPEG Quality</param>
    /// <param name="annotations">non-zero to burn them in</param>
    private bool Process(string inputFile, string password, int index, string path, int resolution, int quality, int annotations) {
      #region Load in image

      CImage image = null;
      try {
        using (CImage image2 = new CImage(Idrs.Instance)) {
          // The SDK takes a zero-based page index and a flag that burns annotations into the
          // render.
          var loadOptions = new CImageLoadOptionsPdf((uint)index, annotations != 0);
          if (!string.IsNullOrEmpty(password)) loadOptions.OpenPassword = password;

          // Load the file
          image2.Load(inputFile, loadOptions);
          
          // JPEG and Quality to burn in annotations for web site
          image2.Save(path, FileFormat.FILE_JPEG, new CImageOptionsJpeg((byte)quality));
          // Disposal is reached only on success, and the resolution argument is never passed to
          // the SDK.
          loadOptions.Dispose();
        }
      }
      catch (Exception) {
        return false;
      }
      finally {
        if (image != null) image.Dispose();
      }

      #endregion

      return true;
    }

    // Convert
    public bool Convert(string input, string output, string password, int resolution, int quality, int threadIndex, int threadCount, int annotations) {
      try {
        // Get page count
        int pageCount = GetPageCount(input, password);

        // Thread count and index
        int start = threadIndex;
        // Worker threadIndex of threadCount handles pages threadIndex, threadIndex+threadCount and
        // so on; with 3 workers, worker 2 renders pages 2, 5, 8.
        int delta = threadCount;

        // Identical single threaded
        int end = 0;

        // If end is 0 or above page count, set it to page count
        if (end <= 0 || end > pageCount) end = pageCount;

        // Start conversion
        for (int i = start; i <= end; i += delta) {
          // Create in temporary file
          string tmpOutput = output.Replace("%d.jpg", i + ".tmp");
          // The output pattern must contain "%d.jpg"; without it both names equal the pattern and
          // every page writes the same file.
          string pageOutput = output.Replace("%d.jpg", i + ".jpg");
          
          // Process the file
          if (Process(input, password, i - 1, tmpOutput, resolution, quality, annotations)) {
            // Rendering into a .tmp name and then moving it means a .jpg appears only once it is
            // complete, so a watcher never reads a half-written page.
            if (File.Exists(pageOutput)) File.Delete(pageOutput);
            File.Move(tmpOutput, pageOutput);
          } else throw new Exception("Corrupted PDF");
        }
        // Pages are one-based, so a page count of 0 renders nothing and still returns true.
        return true;
      } catch (Exception inner) {
        // Write error to debug output
        System.Diagnostics.Trace.TraceError(
            "input = " + input
          + "; output = " + output
          + "; threadindex = " + threadIndex.ToString()
          + "; threadcount = " + threadCount.ToString());
        System.Diagnostics.Trace.TraceError(inner.Message);
      }
      return false;
    }
  }
}
