using System.Diagnostics;
using System.IO;
using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// Runs the PDF converter program (SystemVariables.PdfConverterApplication, the Pdf part): its
    /// page count, and the rendering of every page to JPEG files in the background.
    /// </summary>
    public class PDFConverter
    {
        public string Filename { get; set; }

        public string Password { get; set; } = "";

        /// <summary>0 when the file cannot be read as a document.</summary>
        public int GetPageCount()
        {
            var output = Path.GetTempFileName();
            try
            {
                using (var process = Start($"/c:count \"/s:{Filename}\" \"/d:{output}\" \"/pw:{Password}\""))
                    process.WaitForExit();
                int count;
                return int.TryParse(File.ReadAllText(output).Trim(), out count) ? count : 0;
            }
            finally
            {
                File.Delete(output);
            }
        }

        /// <summary>
        /// Starts rendering pages 1..count to the pattern ("%d" is the page number) and returns;
        /// the caller waits for each page file.
        /// </summary>
        public void ConvertPDF(int count, string pattern)
        {
            Start($"/c:print \"/s:{Filename}\" \"/d:{pattern}\" \"/pw:{Password}\"");
        }

        private static Process Start(string arguments)
        {
            return Process.Start(new ProcessStartInfo(SystemVariables.PdfConverterApplication, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            });
        }
    }
}
