/*
 * Reads command-line switches and positional arguments, then runs a PDF converter in one of two
 * modes: writing the page count to a text file, or rendering pages to JPEG files. Exit code 1
 * means too few arguments, 2 a missing input file and 3 a failed conversion. The converter's
 * constructor initializes the IDRS service, so every normal exit finalizes it first.
 */
using IDRSNET;
using System;
using System.IO;
using System.Linq;
using SydaDor;

namespace Pdf {
  class Program {
    /// <summary>
    /// Usage text; Main returns its exit code 1 when fewer than three arguments are given.
    /// </summary>
    static int ShowSyntax() {
      Console.WriteLine("PdfConverter /c:count /s:input.pdf /d:pages.txt /pw:password");
      Console.WriteLine("PdfConverter /c:print /s:input.pdf /d:output%d.jpg /ry:resolution /pw:password");

      return 1;
    }

    static int Main(string[] args) {
      try {
        if (args.Length < 3) return ShowSyntax();

        string input = null;
        string output = null;
        // An empty password acts as none, because the converter sets OpenPassword only for
        // non-empty strings.
        string password = "";

        // Defaults
        int threadIndex = 1;
        // With threadIndex, this picks pages threadIndex, threadIndex+threadCount and so on. For a
        // 7-page file with ti=2 and tc=3, pages 2 and 5 are converted, so several processes can
        // share one document.
        int threadCount = 1;
        int resolution = 200;
        int quality = 80;
        int annotations = 0;

        // Converter
        var converter = new PDFConverter();
        // Stays false unless /c:count is given; any other /c value means convert mode.
        bool getPageCount = false;

        // Parse the arguments
        foreach (string arg in args) {
          // FirstOrDefault gives '\0' for an empty argument, so it counts as positional. The first
          // positional fills input and the second fills output; a later /s or /d overrides them.
          if (arg.FirstOrDefault() != '/' && arg.FirstOrDefault() != '-') {
            if (string.IsNullOrEmpty(input)) {
              input = arg;
            }
            else if (string.IsNullOrEmpty(output)) {
              output = arg;
            }
          }
          else {
            int pos = arg.IndexOf(':');
            if (pos > 0) {
              // Key is the text between the leading sign and the first colon, and the value keeps
              // any later colons, so /d:C:\out\p%d.jpg gives a full path.
              string key = arg.Substring(1, pos - 1);
              string value = arg.Substring(pos + 1);
              // Strips carriage returns and line feeds, so "count\r" still selects count mode and
              // int.Parse gets clean digits.
              value = value.Replace("\r", "");
              value = value.Replace("\n", "");

              if (key.Equals("c", StringComparison.InvariantCultureIgnoreCase)) {
                getPageCount = string.Equals(value, "count", StringComparison.InvariantCultureIgnoreCase);
              }
              else if (key.Equals("s", StringComparison.InvariantCultureIgnoreCase)) {
                input = value;
              }
              else if (key.Equals("d", StringComparison.InvariantCultureIgnoreCase)) {
                output = value;
              }
              else if (key.Equals("pw", StringComparison.InvariantCultureIgnoreCase)) {
                password = value;
              }
              else if (key.Equals("rx", StringComparison.InvariantCultureIgnoreCase)) {
                // int.Parse throws on non-numeric text, which the general catch prints and
                // rethrows.
                resolution = int.Parse(value);
              }
              else if (key.Equals("ti", StringComparison.InvariantCultureIgnoreCase)) {
                threadIndex = int.Parse(value);
              }
              else if (key.Equals("tc", StringComparison.InvariantCultureIgnoreCase)) {
                threadCount = int.Parse(value);
              }
              else if (key.Equals("j", StringComparison.InvariantCultureIgnoreCase)) {
                quality = int.Parse(value);
              }
              else if (key.Equals("an", StringComparison.InvariantCultureIgnoreCase)) {
                annotations = int.Parse(value);
              }
            }
          }
        }

        // Not do anything if file doesn't exist
        if (!File.Exists(input)) {
          // File.Exists is false for null, so a missing /s also lands here.
          Console.WriteLine("input " + input + " doesn't exist");
          return 2;
        }

        // Get page count
        if (getPageCount) {
          converter.WritePageCount(input, output, password);
          Service.FinalizeIdrs();
          return 0;
        } else {
          // Create directory to write to
          string directory = Path.GetDirectoryName(output);
          // Convert replaces "%d.jpg" in output with each page number, for example out\p%d.jpg
          // becomes out\p3.jpg, so the folder must exist first.
          if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            Directory.CreateDirectory(directory);
            
          // Convert
          if (!converter.Convert(input, output, password, resolution, quality, threadIndex, threadCount, annotations)) {
            Console.WriteLine("conversion of " + input + " failed");
            Service.FinalizeIdrs();
            return 3;
          }
        }

      } catch (CIDRSException idrsException) {
        Console.WriteLine(idrsException);
        Console.WriteLine("ErCode = " + idrsException.ErCode);
        Console.WriteLine("InnerException" + idrsException.IdrsInnerException);
        Console.WriteLine("SrcFile = " + idrsException.SrcFile);
        Console.WriteLine("SrcLine = " + idrsException.SrcLine);
        // Rethrowing ends the process without calling FinalizeIdrs.
        throw;
      } catch (Exception exception) {
        Console.WriteLine(exception);
        throw;
      }
      
      //Finalize the service
      Service.FinalizeIdrs();
      // Returns 0 only when Convert reported success; a failure returns exit code 3 above.
      return 0;
    }
  }
}
