/*
 * Glue between the iDRS recognition engine and application types: point conversion between pixels
 * and hundredths of an inch, OCR language setup on a CTextRecognition, and image rescaling.
 * Language setup runs in a fixed order: the current contexts are reset to Unknown, a new
 * COcrContext is built through OCRContextFactory, then it is stored into the page parameters or
 * into every zonal setting. OCRContextFactory wraps each construction in PrepareIdrsLanguageDLL,
 * which redirects DLL loading to the iDRS folder only for Asian or Arabic languages and ends the
 * redirect when disposed.
 */
using IDRSNET;
using Language = IDRSNET.Language;
using IPSxCore;
using IPSxCore.Extensions;
using IPSxCore.iDRS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace IdrsExtensions
{ 
    public static class Extensions
    {
        //CZoneEdit -> Only keep if completely inside otherwise degenerate Polygon to empty Polygon
        public static bool IsIntersectRectangle(this CPolygon polygon, CIDRSRect rect)
        {
            return CPolygonUtils.IntersectsRectangle(polygon, rect);
        }

        /// <summary>
        /// Coordinates pass through ToInt, so the fractional part of a WPF point does not survive;
        /// the same holds for ToIps below.
        /// </summary>
        public static CIDRSPoint ToIdrs(this Point point)
        {
            return new CIDRSPoint(point.X.ToInt(), point.Y.ToInt());
        }

        public static IpsPoint ToIps(this Point point)
        {
            return new IpsPoint(point.X.ToInt(), point.Y.ToInt());
        }

        /// <summary>
        /// Mutates the point in place; one pixel at a given dpi is 100/dpi hundredths of an inch,
        /// so at 200 dpi the factor is 0.5 and X = 600 becomes 300.
        /// </summary>
        public static void ConvertPixelToCentiInch(this IpsPoint point, int resolution)
        {
            var factor = 100f / resolution;
            point.X = (point.X * factor).ToInt();
            point.Y = (point.Y * factor).ToInt();
        }

        /// <summary>
        /// Inverse of ConvertPixelToCentiInch, but since each step goes through ToInt a round trip
        /// can differ from the start value, e.g. 1 pixel at 300 dpi is only 0.333 hundredths before
        /// conversion.
        /// </summary>
        public static void ConvertCentiInchToPixel(this IpsPoint point, int resolution)
        {
            var factor = resolution / 100f;//res 200 : 2; res 300 : 3
            point.X = (point.X * factor).ToInt();
            point.Y = (point.Y * factor).ToInt();
        }

        /// <summary>
        /// Only the parameter object matching the reported Type is touched; a null OcrParams or a
        /// Type that does not match the object's class leaves everything unchanged. Each zonal
        /// setting receives its own new Unknown context.
        /// </summary>
        public static void ResetOCRParameters(this CTextRecognition reader)
        {
            if (reader.OcrParams?.Type == RecognitionType.Page)
            {
                if (reader.OcrParams is COcrPageParams param)
                {
                    param.Context = new COcrContext(Language.Unknown);
                }
            }
            else if (reader.OcrParams?.Type == RecognitionType.Zonal)
            {
                if (reader.OcrParams is COcrZonalParams param)
                {
                    foreach (var zoneParam in param.ZonalSettings)
                        zoneParam.Context = new COcrContext(Language.Unknown);
                }
            }
        }

        /// <summary>
        /// Same traversal as ResetOCRParameters, except that each fresh Unknown context also gets
        /// TextType.Normal.
        /// </summary>
        public static void ResetICRParameters(this CTextRecognition reader)
        {
            if (reader.OcrParams?.Type == RecognitionType.Page)
            {
                if (reader.OcrParams is COcrPageParams param)
                {
                    param.Context = new COcrContext(Language.Unknown) { TextType = TextType.Normal };
                }
            }
            else if (reader.OcrParams?.Type == RecognitionType.Zonal)
            {
                if (reader.OcrParams is COcrZonalParams param)
                    foreach (var zoneParam in param.ZonalSettings)
                        zoneParam.Context = new COcrContext(Language.Unknown) { TextType = TextType.Normal };
            }
        }

        public static COcrContext CreateOCRParameters(this CTextRecognition reader, int language)
        {
            // Valid codes are 0 to 138; anything outside falls back to 0, so -1 or 139 both become
            // 0.
            if (language < 0 || language >= 139) language = 0;
            reader.ResetOCRParameters();
            var recoLanguage = OCRContextFactory.Create(language);
            // If OcrParams is null or of another type nothing is stored, but the new context is
            // still returned to the caller.
            if (reader.OcrParams?.Type == RecognitionType.Page)
            {
                if (reader.OcrParams is COcrPageParams param)
                {
                    param.Context = recoLanguage;
                }
            }
            else if (reader.OcrParams?.Type == RecognitionType.Zonal)
            {
                if (reader.OcrParams is COcrZonalParams param)
                {
                    // Unlike the reset, every zonal setting receives this one context instance, so
                    // a later change to it affects all zones.
                    foreach (var zoneParam in param.ZonalSettings)
                        zoneParam.Context = recoLanguage;
                }
            }

            return recoLanguage;
        }

        /// <summary>
        /// Zero or one language is routed to the single-language overload, so its range check
        /// applies there; two or more go straight to the factory without a range check.
        /// </summary>
        public static COcrContext CreateOCRParameters(this CTextRecognition reader, Int32Collection languages)
        {
            if (languages == null || languages.Count == 0)
                return reader.CreateOCRParameters(0);

            if (languages.Count == 1)
                return reader.CreateOCRParameters(languages[0]);

            reader.ResetOCRParameters();

            // The factory drops Unknown entries, so a collection of Unknown and one other code
            // yields a context for that other code alone.
            var recoLanguages = OCRContextFactory.Create(languages);

            if (reader.OcrParams?.Type == RecognitionType.Page)
            {
                if (reader.OcrParams is COcrPageParams param)
                {
                    param.Context = recoLanguages;
                }
            }
            else if (reader.OcrParams?.Type == RecognitionType.Zonal)
            {
                if (reader.OcrParams is COcrZonalParams param)
                {
                    foreach (var zoneParam in param.ZonalSettings)
                        zoneParam.Context = recoLanguages;
                }
            }

            return recoLanguages;
        }

        /// <summary>
        /// Resize takes a percentage: going from 200 to 300 dpi gives factor 1.5 and Resize(bitmap,
        /// 150), after which Resolution is set explicitly to the target. Equal resolutions return
        /// without touching the image.
        /// </summary>
        public static void UpdateResolution(ref CImage bitmap, uint resolution)
        {
            if (resolution == bitmap.Resolution)
                return;

            // The double cast avoids unsigned integer division, where 300 / 200 would give 1
            // instead of 1.5.
            var factor = (double)resolution / bitmap.Resolution;
            using (var resize = new CResize(Idrs.Instance))
            {
                resize.Resize(bitmap, (uint)Math.Round(factor * 100));
                bitmap.Resolution = resolution;
            }
        }
    }

    // Use DLL outside IDRS folder and handle Arabic module
    public class PrepareIdrsLanguageDLL : IDisposable
    {
        /// <summary>
        /// Non-null only while a DLL directory swap is active; Dispose releases it once and clears
        /// the field, so a second Dispose does nothing.
        /// </summary>
        private SwapDLLDirectory swapDir;

        public PrepareIdrsLanguageDLL(Int32Collection languages)
        {
            // The swap starts in the constructor and lasts until Dispose; for languages that are
            // neither Asian nor Arabic no swap is made and Dispose has nothing to release.
            if (MustSetIdrsDirectory(languages))
                swapDir = new SwapDLLDirectory(GetIdrsBinFolder());
        }

        public PrepareIdrsLanguageDLL(int language)
        {
            if (MustSetIdrsDirectory(language))
                swapDir = new SwapDLLDirectory(GetIdrsBinFolder());
        }

        public void Dispose()
        {
            if (swapDir != null)
            {
                swapDir.Dispose();
                swapDir = null;
            }
        }

        public static bool MustSetIdrsDirectory(Int32Collection languages)
        {
            // True when at least one code needs the swap; an empty collection gives false.
            return languages.Any((language) => MustSetIdrsDirectory(language));
        }

        public static bool MustSetIdrsDirectory(int language)
        {
            return IdrsLanguage.Language.IsAsian(language) || IdrsLanguage.Language.IsArabic(language);
        }

        public static string GetIdrsBinFolder()
        {
            // Resolves the iDRS subfolder of the application base directory, independent of the
            // current working directory.
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iDRS");
        }
    }

    //Create a Language instance, to avoid recopy IDRSIxxx.dll  on bin (IDRS.dll will crash otherwise)

    public static class OCRContextFactory
    {
        public static COcrContext Create(int language)
        {
            // For Arabic and Asian language, dll has to be in the "iDRS" folder because they use idrs_mod.ini and the path info is NOT transfered to their dependencies which reside in the IDRS folder
            // To change dll path, we have to add this folder in the dll list. Although this Addpath is Local, the dll search engine makes it global
            using (new PrepareIdrsLanguageDLL(language))
            {
                // The cast does not validate the code; the wrapper is disposed right after the
                // context is built, as the return leaves the using block.
                return new COcrContext((Language)language);
            }
        }

        public static COcrContext Create(Int32Collection languages)
        {
            using (new PrepareIdrsLanguageDLL(languages))
            {
                var recoLanguages = new List<Language>();
                foreach (var language in languages)
                {
                    // Unknown codes are skipped, so a collection holding only Unknown produces a
                    // context from an empty language array.
                    if (language == (int)Language.Unknown)
                        continue;

                    recoLanguages.Add((Language)language);
                }

                return new COcrContext(recoLanguages.ToArray());
            }
        }

        public static COcrContext Create(int language, byte type)
        {
            // For Arabic and Asian language, dll has to be in the "iDRS" folder because they use idrs_mod.ini and the path info is NOT transfered to their dependencies which reside in the IDRS folder
            // To change dll path, we have to add this folder in the dll list. Although this Addpath is Local, the dll search engine makes it global
            using (new PrepareIdrsLanguageDLL(language))
            {
                return new COcrContext((Language)language) { TextType = (TextType)type };
            }
        }

        /// <summary>
        /// Unlike Create(Int32Collection), Unknown codes are passed through here, and the type byte
        /// is cast straight to TextType without any range check.
        /// </summary>
        public static COcrContext Create(Int32Collection languages, byte type)
        {
            using (new PrepareIdrsLanguageDLL(languages))
            {
                var recoLanguages = new List<Language>();
                foreach (var language in languages)
                    recoLanguages.Add((Language)language);
                return new COcrContext(recoLanguages.ToArray()) { TextType = (TextType)type };
            }
        }
    }
}
