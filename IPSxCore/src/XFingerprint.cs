/*
 * Trains and queries a native document-fingerprint repository from sample images through the
 * IPSxFingerprint.dll entry points. XFingerPrint holds one native handle, created in the
 * constructor and passed to every native call. Update either reads an existing repository file or
 * clears the trained set, trains each keyed Fingerprint from its sample image and writes the
 * repository with its load flag set. Classify(string) runs each keyed sample through
 * Classify(CImage) and writes an XML report. Images with more than one bit per pixel are binarized
 * before their pixel buffer is passed to the native side, and Fingerprint is the keyed,
 * change-notifying entry both paths iterate.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Web;
using System.Linq;
using System.Runtime.InteropServices;

namespace IPSxCore
{
    /// <summary>
    /// Owns the native fingerprint handle and the Fingerprints collection that Update trains from
    /// and Classify reports on.
    /// </summary>
    public class XFingerPrint
    {
        #region /---- Initialize

        public const Int32 MinConfidence = 15;

        public const Int32 MaxPerturbation = 10;

        /// <summary>
        /// Handle returned by fnIPSxFingerprintInitialise; it stays IntPtr.Zero when the instance
        /// is built with initialize set to false.
        /// </summary>
        protected IntPtr _ipsxFingerprIntPtr;

        /// <summary>
        /// The error text comes back as an ANSI string, unlike the name parameters of the other
        /// entry points, which are marshalled as UTF-16.
        /// </summary>
        [DllImport("IPSxFingerprint.dll", EntryPoint = "fnIPSxFingerprintGetLastError", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        protected static extern string fnIPSxFingerprintGetLastError();
        [DllImport("IPSxFingerprint.dll", CharSet = CharSet.Unicode)]
        protected static extern IntPtr fnIPSxFingerprintInitialise(int limitExecutionTime, string sWorkingDirectory);
        [DllImport("IPSxFingerprint.dll", CharSet = CharSet.Unicode)]
        protected static extern void fnIPSxFingerprintTrainAddFingerprintFromArray(IntPtr ipsxFingerprint, string sFingerprintName, byte[] pPixelArray, Int32 iBufferSize, Int32 iWidth, Int32 iHeight, Int32 iResolutionX, Int32 iResolutionY);
        [DllImport("IPSxFingerprint.dll", CharSet = CharSet.Unicode)]
        protected static extern void fnIPSxFingerprintTrainReadRepositoryFile(IntPtr ipsxFingerprint, string sFingerprintName);
        [DllImport("IPSxFingerprint.dll")]
        protected static extern void fnIPSxFingerprintTrainClearFingerprints(IntPtr ipsxFingerprint);
        [DllImport("IPSxFingerprint.dll", CharSet = CharSet.Unicode)]
        protected static extern void fnIPSxFingerprintTrainWriteRepositoryFile(IntPtr ipsxFingerprint, string sFingerprintName, bool loadInClassify);
        [DllImport("IPSxFingerprint.dll", CharSet = CharSet.Unicode)]
        protected static extern void fnIPSxFingerprintClassifyReadRepositoryFile(IntPtr ipsxFingerprint, string sFingerprintName);
        [DllImport("IPSxFingerprint.dll")]
        protected static extern bool fnIPSxFingerprintClassifyCreateFingerprintFromArray(IntPtr ipsxFingerprint, byte[] pPixelArray, Int32 iBufferSize, Int32 iWidth, Int32 iHeight, Int32 iResolutionX, Int32 iResolutionY);
        /// <summary>
        /// The native side writes the best match name into the StringBuilder, bounded by the size
        /// argument, and returns whether a match was found.
        /// </summary>
        [DllImport("IPSxFingerprint.dll", CharSet = CharSet.Unicode)]
        protected static extern bool fnIPSxFingerprintClassifyMatchFingerprints(IntPtr ipsxFingerprint, StringBuilder sFingerprintName, Int32 size);
        [DllImport("IPSxFingerprint.dll")]
        protected static extern Int32 fnIPSxFingerprintClassifyGetMatchCount(IntPtr ipsxFingerprint);
        [DllImport("IPSxFingerprint.dll")]
        protected static extern Int32 fnIPSxFingerprintClassifyGetMatchResult(IntPtr ipsxFingerprint, Int32 iIndex);
        [DllImport("IPSxFingerprint.dll", CharSet = CharSet.Unicode)]
        protected static extern void fnIPSxFingerprintClassifyGetMatchName(IntPtr ipsxFingerprint, Int32 iIndex, StringBuilder sFingerprintName, Int32 size);

        public Fingerprints Fingerprints { get; private set; }

        string errorMessage = String.Empty;

        /// <summary>
        /// Passing false skips native initialisation, so the handle stays zero for any later native
        /// call.
        /// </summary>
        public XFingerPrint(Boolean initialize = true)
        {
            Fingerprints = new Fingerprints();
            if (initialize)
                _ipsxFingerprIntPtr = fnIPSxFingerprintInitialise(SystemVariables.FingerPrintTimeOut, XfpWorkingPath);
        }

        public String ErrorMessage { get => errorMessage; set => errorMessage = value; }

        public String FingerprintPath { get => SystemVariables.ProjectDirectory; }

        /// <summary>
        /// The repository file lives in the project directory, so each project keeps its own
        /// trained set.
        /// </summary>
        public String XfpRepositoryPath { get => Path.Combine(SystemVariables.ProjectDirectory, "fingerprints.xfp"); }

        /// <summary>
        /// Ends with a separator so the native side receives a directory path.
        /// </summary>
        public String XfpWorkingPath { get => Path.Combine(SystemVariables.DefaultRepositoryPath, "cfg\\"); }
        
        /// <summary>
        /// Adds one sample image to the native training set under key; relative paths resolve
        /// against the samples directory, and a missing file is skipped without error.
        /// </summary>
        void Train(string key, string imagePath)
        {
            if (!Path.IsPathRooted(imagePath))
                imagePath = Path.Combine(SystemVariables.SamplesDirectory, imagePath);
            if (!File.Exists(imagePath))
                return;
            IDRSNET.CImageIO iio = new IDRSNET.CImageIO(Idrs.Instance);
            IDRSNET.CImage imgSrc = iio.LoadImage(imagePath, 0);
            // Native training takes bilevel pixels, so colour or grey images are replaced by a
            // binarized copy and the loaded original is disposed.
            if (imgSrc.BitsPerPixel > 1)
            {
                IDRSNET.CImage img  = new IDRSNET.CImage(Idrs.Instance);
                Binarize.DoBinarize(ref img, imgSrc);
                imgSrc.Dispose();
                imgSrc = img;
            }
            iio.Dispose();
            var buffer = imgSrc.ImagePixels.PixelsBuffer;
            // An empty or null pixel buffer adds nothing to the training set.
            if (buffer != null && buffer.Length != 0)
            {
                // The image has a single resolution value, so it is passed for both X and Y.
                fnIPSxFingerprintTrainAddFingerprintFromArray(_ipsxFingerprIntPtr, key, buffer, buffer.Length, (int)imgSrc.Width, (int)imgSrc.Height, (int)imgSrc.Resolution, (int)imgSrc.Resolution);
            }
            imgSrc.Dispose();
        }

        public string GetLastError()
        {
            string sErrorMessage = fnIPSxFingerprintGetLastError();
            return sErrorMessage;
        }

        /// <summary>
        /// An existing repository file is read as is; the samples are retrained only when that file
        /// is absent, so deleting it forces a rebuild.
        /// </summary>
        public void Update()
        {
            if (File.Exists(XfpRepositoryPath))
            {
                fnIPSxFingerprintClassifyReadRepositoryFile(_ipsxFingerprIntPtr, XfpRepositoryPath);
            }
            else
            {
                Timer tm = Log.Start("FingerPrint.Update");
                fnIPSxFingerprintTrainClearFingerprints(_ipsxFingerprIntPtr);
                // Entries with a null or empty key are left out of training, matching the filter
                // in Classify.
                Fingerprint[] fps = Fingerprints.Where(x => !String.IsNullOrEmpty(x.Key)).ToArray();
                foreach (Fingerprint fp in fps) 
                    Train(fp.Key, fp.Path);
                // The true flag is the loadInClassify parameter, so the freshly written repository
                // is also loaded for classification on this handle.
                fnIPSxFingerprintTrainWriteRepositoryFile(_ipsxFingerprIntPtr, XfpRepositoryPath, true);
                Log.Stop(tm);
            }
        }

        /// <summary>
        /// Classifies every keyed sample image and writes one XML element per sample with its file
        /// name, confidence and matched key to path, replacing any existing file.
        /// </summary>
        public void Classify(string path)
        {
            Timer tm = Log.Start("FingerPrint.Classify");
            Fingerprint[] fps = Fingerprints.Where(x => !String.IsNullOrEmpty(x.Key)).ToArray();
            foreach (Fingerprint fp in fps)
            {
                // Result is reset first so a sample whose file is missing or whose classification
                // throws reports an empty key.
                fp.Result = "";
                string fpPath = fp.Path;
                if (!Path.IsPathRooted(fpPath))
                    fpPath = Path.Combine(SystemVariables.SamplesDirectory, fpPath);
                if (!File.Exists(fpPath))
                {
                    continue;
                }
                // A failure on one sample is logged and the loop moves on to the next.
                try
                {
                    IDRSNET.CImageIO iio = new IDRSNET.CImageIO(Idrs.Instance);
                    IDRSNET.CImage imgSrc = iio.LoadImage(fpPath, 0);
                    fp.Confidence = Classify(imgSrc, out string result);
                    fp.Result = result;
                    imgSrc.Dispose();
                    iio.Dispose();
                }
                catch (Exception ex)
                {
                    Log.TraceException(ex);
                }
            }
            XmlWriter xmlWriter = null;
            try
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings { Encoding = Encoding.Unicode, Indent = true, NewLineOnAttributes = true };
                // The report file is deleted and written again from scratch on each run.
                File.Delete(path);
                xmlWriter = XmlWriter.Create(path, xmlWriterSettings);
                xmlWriter.WriteStartElement("fingerprints");
                foreach (Fingerprint fp in fps)
                {
                    // The path parameter is reused here to hold each sample's file name; the
                    // report file is already open by this point.
                    path = Path.GetFileName(fp.Path);
                    if (path is null)
                        continue;
                    xmlWriter.WriteStartElement("fingerprint");
                    xmlWriter.WriteAttributeString("path", path);
                    xmlWriter.WriteAttributeString("confidence", fp.Confidence.ToString());
                    xmlWriter.WriteString(fp.Result);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
            finally
            {
                xmlWriter?.Dispose();
            }
            Log.Stop(tm);
        }

        /// <summary>
        /// Returns the confidence of the chosen match and sets key to its name, or returns 0 with
        /// an empty key when the image is null or has no pixels.
        /// </summary>
        public int Classify(IDRSNET.CImage source, out string key)
        {
            key = String.Empty;
            int confidence = 0;
            // The caller keeps ownership of source; only a binarized copy made here is disposed,
            // which the ReferenceEquals checks enforce.
            IDRSNET.CImage imgSrc = source;
            if (imgSrc is null)
            {
                Log.TraceError("Input iDRS image is null");
                return 0;
            }
            if (imgSrc.BitsPerPixel > 1)
            {
                IDRSNET.CImage img = new IDRSNET.CImage(Idrs.Instance);
                Binarize.DoBinarize(ref img, imgSrc);
                imgSrc = img;
            }
            var buffer = imgSrc.ImagePixels.PixelsBuffer;
            if (buffer == null || buffer.Length == 0)
            {
                if (!ReferenceEquals(imgSrc, source))
                    imgSrc.Dispose();
                Log.TraceError("Unable to get the image buffer");
                return 0;
            }
            else
            {
                Timer tm = Log.Start("FingerPrint.Create");
                fnIPSxFingerprintClassifyCreateFingerprintFromArray(_ipsxFingerprIntPtr, buffer, buffer.Length, (int)imgSrc.Width, (int)imgSrc.Height, (int)imgSrc.Resolution, (int)imgSrc.Resolution);
                if (!ReferenceEquals(imgSrc, source))
                    imgSrc.Dispose();
                Log.Stop(tm);

                tm = Log.Start("FingerPrint.Match");
                // Match names longer than the 100-character buffer cannot be returned whole.
                var sb = new StringBuilder(100);
                if (fnIPSxFingerprintClassifyMatchFingerprints(_ipsxFingerprIntPtr, sb, 100))
                    key = sb.ToString();
                // The confidence is taken from match index 0 even if the native call found no key.
                if (fnIPSxFingerprintClassifyGetMatchCount(_ipsxFingerprIntPtr) > 0)
                    confidence = fnIPSxFingerprintClassifyGetMatchResult(_ipsxFingerprIntPtr, 0);
                // Fallback when no key came back and a threshold is set: the highest match at or
                // above the threshold wins, and on ties the later index wins. Example with
                // threshold 25 and matches A=20, B=30: confidence starts at 20, A fails the
                // threshold, B passes, so the key is B with 30. If nothing qualifies, the key
                // stays empty and the index-0 confidence is returned.
                if (String.IsNullOrEmpty(key) && SystemVariables.FingerPrintConfidence > 0)
                {
                    Int32 iCount = fnIPSxFingerprintClassifyGetMatchCount(_ipsxFingerprIntPtr);
                    for (Int32 iMatch = 0; iMatch < iCount; iMatch++)
                    {
                        var value = new StringBuilder(100);
                        fnIPSxFingerprintClassifyGetMatchName(_ipsxFingerprIntPtr, iMatch, value, value.Capacity);
                        string name = value.ToString();
                        if (string.IsNullOrEmpty(name))
                            continue;
                        int currentConfidence = fnIPSxFingerprintClassifyGetMatchResult(_ipsxFingerprIntPtr, iMatch);
                        if (currentConfidence > 0 && currentConfidence >= confidence && currentConfidence >= SystemVariables.FingerPrintConfidence)
                        {
                            key = name;
                            confidence = currentConfidence;
                        }
                    }
                }
                Log.Stop(tm);
                return confidence;
            }
        }
        #endregion
    }
    
    /// <summary>
    /// One sample image with the key it should be classified as, plus the last classification
    /// result and confidence.
    /// </summary>
    public class Fingerprint : System.ComponentModel.INotifyPropertyChanged, IEquatable<Fingerprint>
    {
        private String key = String.Empty;
        public string Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        /// <summary>
        /// Converts bytes to uppercase hexadecimal, two characters per byte. For 0x1F the high
        /// nibble 1 gives 1+0x30, which is '1', and the low nibble 15 gives 15+0x37, which is 'F',
        /// so the result is "1F".
        /// </summary>
        public static String ByteArrayToString(Byte[] barray)
        {
            Char[] c = new Char[barray.Length * 2];
            for (Int32 i = 0; i < barray.Length; ++i)
            {
                Byte b = ((Byte)(barray[i] >> 4));
                c[i * 2] = (Char)(b > 9 ? b + 0x37 : b + 0x30);
                b = ((Byte)(barray[i] & 0x0F));
                c[i * 2 + 1] = (Char)(b > 9 ? b + 0x37 : b + 0x30);
            }
            return new String(c);
        }

        /// <summary>
        /// Two distinct entries are equal only when both keys are non-empty and match under the
        /// invariant culture, so two entries without keys are never equal.
        /// </summary>
        bool IEquatable<Fingerprint>.Equals(Fingerprint other)
        {
            if (other == null)
                return false;
            if ((Object)this == other)
                return true;
            if (String.IsNullOrEmpty(key))
                return false;
            if (String.IsNullOrEmpty(other.Key))
                return false;
            if (!String.Equals(key, other.Key, StringComparison.InvariantCulture))
                return false;
            return true;
        }

        /// <summary>
        /// The hash depends only on key, so entries that are equal by key also share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (this == null)
                return 0;
            return key?.GetHashCode() ?? 0;
        }

        private int confidence;
        private string result = String.Empty;
        /// <summary>
        /// Default image size, used unless the constructor receives a positive imageSize.
        /// </summary>
        private int newSize = 150;
        private Int32 perturbation;
        private Boolean isLearned;
        public static Boolean IsReady;

        /// <summary>
        /// A null or empty key leaves the key empty, which excludes the entry from training and
        /// classification.
        /// </summary>
        public Fingerprint(string path, string key = null, int imageSize = 0)
        {
            if (imageSize > 0)
                newSize = imageSize;
            if (!String.IsNullOrEmpty(key))
                this.key = key;
            Path = path;
        }

        public Int32 Size => newSize;

        public String Path { get; private set; }

        public String Key
        {
            get => key;
            set
            {
                // A null value is ignored, and no change event is raised when the key is
                // unchanged.
                if (value == null || key == value)
                    return;
                key = value;
                OnPropertyChanged(nameof(Key));
            }
        }

        public Int32 Confidence
        {
            get => confidence;
            set
            {
                // The event fires only when the value actually changes.
                if (confidence == value)
                    return;
                confidence = value;
                OnPropertyChanged("Confidence");
            }
        }

        public Boolean IsLearned
        {
            get => isLearned;
            set
            {
                if (isLearned == value)
                    return;
                isLearned = value;
                OnPropertyChanged("IsLearned");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
