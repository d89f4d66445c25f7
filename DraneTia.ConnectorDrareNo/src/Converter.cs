using System;
using System.Diagnostics;
using System.IO;

namespace DraneTia.Input
{
    /// <summary>
    /// Turns downloaded office files into PDF before their pages are imported: an office suite
    /// started headless converts the file beside itself ("x.docx" gives "x.pdf").
    /// </summary>
    public static class Converter
    {
        /// <summary>The office program that converts (soffice, or a full path).</summary>
        public static string OfficeApplication { get; set; } = "soffice";

        public static string ConvertWords(string file) => ToPdf(file);

        public static string ConvertCells(string file) => ToPdf(file);

        public static string ConvertSlides(string file) => ToPdf(file);

        private static string ToPdf(string file)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(file));
            var info = new ProcessStartInfo(OfficeApplication, $"--headless --convert-to pdf --outdir \"{folder}\" \"{file}\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            using (var process = Process.Start(info))
                process.WaitForExit();
            var pdf = Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + ".pdf");
            if (!File.Exists(pdf))
                throw new FormatException("Cannot convert \"" + file + "\" to PDF");
            return pdf;
        }
    }
}
