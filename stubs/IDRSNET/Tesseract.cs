// Stand-in for the outside OCR/imaging SDK "IDRSNET": text recognition and page orientation,
// handed on to Debian's tesseract (tesseract-ocr, its language data and tesseract-ocr-osd). The
// image goes to it as a TIFF; its TSV output (blocks, paragraphs, lines, words with rectangles and
// confidences) becomes the page's text zones, and its orientation detection (--psm 0) the angle
// that turns a page upright. Tool runs the Debian tools (tesseract, poppler's pdftoppm).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IDRSNET
{
    internal static class Tesseract
    {
        private static readonly Dictionary<Language, string> Codes = new Dictionary<Language, string>
        {
            { Language.English, "eng" }, { Language.British, "eng" }, { Language.German, "deu" }, { Language.GermanSwitzerland, "deu" },
            { Language.French, "fra" }, { Language.Spanish, "spa" }, { Language.Mexican, "spa" }, { Language.Italian, "ita" },
            { Language.Swedish, "swe" }, { Language.Danish, "dan" }, { Language.Norwegian, "nor" }, { Language.Dutch, "nld" },
            { Language.Portuguese, "por" }, { Language.Brazilian, "por" }, { Language.Galician, "glg" }, { Language.Icelandic, "isl" },
            { Language.Greek, "ell" }, { Language.Czech, "ces" }, { Language.Hungarian, "hun" }, { Language.Polish, "pol" },
            { Language.Romanian, "ron" }, { Language.Slovak, "slk" }, { Language.Croatian, "hrv" }, { Language.Serbian, "srp" },
            { Language.SerbianLatin, "srp_latn" }, { Language.Slovenian, "slv" }, { Language.Finnish, "fin" }, { Language.Turkish, "tur" },
            { Language.Russian, "rus" }, { Language.Byelorussian, "bel" }, { Language.Ukrainian, "ukr" }, { Language.Macedonian, "mkd" },
            { Language.Bulgarian, "bul" }, { Language.Estonian, "est" }, { Language.Lithuanian, "lit" }, { Language.Latvian, "lav" },
            { Language.Catalan, "cat" }, { Language.Basque, "eus" }, { Language.Japanese, "jpn" }, { Language.Korean, "kor" },
            { Language.SimplifiedChinese, "chi_sim" }, { Language.TraditionalChinese, "chi_tra" }, { Language.Hebrew, "heb" },
            { Language.Arabic, "ara" }, { Language.Farsi, "fas" }, { Language.Vietnamese, "vie" }, { Language.Thai, "tha" },
        };

        private static readonly Lazy<string[]> Installed = new Lazy<string[]>(() =>
            (Run(null, "--list-langs") ?? string.Empty).Split('\n').Skip(1).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray());

        /// <summary>The installed tesseract languages of the context (English when none is).</summary>
        private static string Languages(COcrContext context)
        {
            var codes = (context?.Languages ?? new CIDRSObjArray<Language>())
                .Select(l => Codes.TryGetValue(l, out var code) ? code : null)
                .Where(c => c != null && Installed.Value.Contains(c)).Distinct().ToList();
            return codes.Count > 0 ? string.Join("+", codes) : "eng";
        }

        /// <summary>Runs tesseract on the image (null: no image); its standard output, or null when it fails.</summary>
        private static string Run(CImage image, string arguments)
        {
            var tif = image == null ? null : Path.GetTempFileName();
            try
            {
                if (image != null)
                {
                    TiffFile.Save(image, tif, TiffCompression.Lzw, TiffCompression.Group4, false, 75);
                    arguments = "\"" + tif + "\" stdout --dpi " + (image.Resolution > 0 ? image.Resolution : 200) + " " + arguments;
                }
                string error;
                return Tool.Run("tesseract", arguments, out error);
            }
            finally
            {
                if (tif != null) File.Delete(tif);
            }
        }

        /// <summary>
        /// Reads the text of image (in the area, or the whole image when area is null) into text
        /// zones of section: one zone a block, its paragraphs, lines and words; each character a
        /// text element with its share of the word's rectangle and the word's confidence.
        /// </summary>
        internal static void Read(CImage image, CIDRSRect area, COcrContext context, CPageSection section)
        {
            int dx = 0, dy = 0;
            if (area != null)
            {
                var part = new CImage(image.Idrs);
                new CImageOperationUtils().ExtractArea(part, area, image);
                if (part.IsEmpty) return;
                image = part;
                dx = Math.Max(0, area.Left);
                dy = Math.Max(0, area.Top);
            }
            var tsv = Run(image, "-l " + Languages(context) + (area != null ? " --psm 6" : "") + " tsv");
            if (tsv == null) return;
            CPageZoneText zone = null;
            CPageParagraph paragraph = null;
            CPageTextLine line = null;
            foreach (var row in tsv.Split('\n').Skip(1).Select(r => r.TrimEnd('\r').Split('\t')).Where(r => r.Length >= 12))
            {
                int level = int.Parse(row[0]), left = int.Parse(row[6]) + dx, top = int.Parse(row[7]) + dy;
                int width = int.Parse(row[8]), height = int.Parse(row[9]);
                var box = new CIDRSRect(top, left, top + height, left + width);
                if (level == 2)
                {
                    zone = new CPageZoneText { ZoneOrder = section.Zones.Count, BoundingPolygon = new CPolygon(box) };
                    zone.ParagraphsGroups.Add(new CPageParagraphsGroup());
                }
                else if (level == 3 && zone != null)
                    zone.ParagraphsGroups[0].Paragraphs.Add(paragraph = new CPageParagraph());
                else if (level == 4 && paragraph != null)
                    paragraph.TextLines.Add(line = new CPageTextLine { BoundingPolygon = new CPolygon(box) });
                else if (level == 5 && line != null && row[11].Trim().Length > 0)
                {
                    var text = row[11].Trim();
                    var confidence = (uint)Math.Max(0, Math.Round(double.Parse(row[10], CultureInfo.InvariantCulture)));
                    var word = new CPageWord();
                    for (int i = 0; i < text.Length; i++)
                        word.TextElements.Add(new CPageTextElement
                        {
                            TextValue = text[i].ToString(),
                            OcrConfidence = confidence,
                            BoundingPolygon = new CPolygon(new CIDRSRect(box.Top, left + width * i / text.Length, box.Bottom, left + width * (i + 1) / text.Length)),
                        });
                    line.Words.Add(word);
                    if (!section.Zones.Contains(zone)) section.Zones.Add(zone);
                }
            }
        }

        /// <summary>The clockwise angle (0, 90, 180, 270) that turns the image's text upright; 0 when none is found.</summary>
        internal static int Orientation(CImage image)
        {
            var osd = Run(image, "--psm 0") ?? string.Empty;
            var rotate = osd.Split('\n').FirstOrDefault(l => l.StartsWith("Rotate:"));
            return rotate == null ? 0 : int.Parse(rotate.Substring(7).Trim()) % 360;
        }
    }

    /// <summary>Runs the Debian tools the stand-in hands on to.</summary>
    internal static class Tool
    {
        /// <summary>The tool's standard output, or null when it fails (error: what it wrote on its error output).</summary>
        internal static string Run(string tool, string arguments, out string error)
        {
            var start = new ProcessStartInfo(tool, arguments)
            {
                UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            // One thread a run (tesseract): the callers read several pages at once.
            start.EnvironmentVariables["OMP_THREAD_LIMIT"] = "1";
            Process process;
            try { process = Process.Start(start); }
            catch (Exception e) { throw new CIDRSException(0x400, "Cannot start " + tool + " (its Debian package is not installed): " + e.Message, null, 0, e); }
            using (process)
            {
                var errors = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                error = errors.Result.Trim();
                return process.ExitCode == 0 ? output : null;
            }
        }
    }
}
