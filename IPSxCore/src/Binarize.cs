/*
 * Converts a source image to a black-and-white image with the IDRS binarizer, choosing the method
 * from the global binarization settings: a threshold of zero selects Otsu, a positive threshold
 * selects a fixed global threshold, and a negative one selects adaptive binarization.
 */
using IDRSNET;
using System;
using System.Linq;

namespace IPSxCore
{
    /// <summary>
    /// Provides methods allowing to apply a binarization.
    /// </summary>
    public static class Binarize
    {
        #region Public methods
        /// <summary>
        /// Binarizes a bitmap.
        /// </summary>
        /// <param name="imageTarget">Target image</param>
        /// <param name="imageSource">Source image</param>
        public static void DoBinarize(ref CImage imageTarget, CImage imageSource)
        {
            using (var binarizer = new CBinarize(Idrs.Instance))
            {
                binarizer.Brightness = 128;
                binarizer.Contrast = Math.Max((byte)40, (byte)10);
                binarizer.SmoothingLevel = (SystemVariables.BinarizationSmoothing) ? 248 : 0;
                // The threshold is cast to byte first, so values wrap modulo 256 in the default
                // unchecked context; for example, a setting of -1 is stored as 255.
                binarizer.GlobalThreshold = (int)(byte)SystemVariables.BinarizationThreshold;

                if (SystemVariables.BinarizationThreshold > -1)
                {
                    binarizer.BinarizationType = SystemVariables.BinarizationThreshold == 0 ? BinarizationType.otsu : BinarizationType.fixedGlobalThreshold;
                    imageTarget = binarizer.Binarize(imageSource);
                }
                else
                {
                    binarizer.BinarizationType = BinarizationType.adaptive;
                    imageTarget = binarizer.Binarize(imageSource);
                }
            }
            return;
        }
        #endregion
    }
}
