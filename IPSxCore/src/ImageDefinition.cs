/*
 * Represents one image file in an experiment, either read from an Image XML element or built from
 * a file path, and written back to XML. It works out where the file is on disk, loads it lazily,
 * and makes cached thumbnails from it. It tracks an error state when the file is missing or its
 * fingerprint differs from the first image in the owning collection, and passes that state up to
 * the collection. Property change notifications keep bound views in step after Load, Upgrade or a
 * new fingerprint.
 */
namespace IPSxCore
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using WPFLocalizeExtension.Engine;

    /// <summary>
    /// Definition of an image for normalization experiments
    /// </summary>
    public sealed class ImageDefinition : HierarchicalData
    {
        private bool _hasError = false;
        public override bool HasError
        {
            // A missing file counts as an error even if the stored flag is clear, so a file
            // deleted after loading shows up at once.
            get
            {
                // Get the source file
                if (!File.Exists(PathOnDisk))
                    return true;
                return _hasError;
            }
        }
        private void SetHasError(bool value)
        {
            _hasError = value;
            // The error state is pushed to the owning collection, which stays flagged while any
            // member image is in error.
            if (this.Parent is ImageDefinitionCollection parent)
                parent.HasError = value || parent.Children.OfType<ImageDefinition>().Any(i => i.HasError);
            // The dependent display properties are raised too, because their values come from the
            // error state or the image file.
            OnPropertyChanged("HasError");
            OnPropertyChanged("WarningOverlay");
            OnPropertyChanged("ShortDescription");
            OnPropertyChanged("DisplaySize");
        }
        public void Upgrade(string root)
        {
            // Copies the file under a new GUID name in root and keeps the original extension, for
            // example photo.tif becomes <guid>.tif. The name is unique, so the copy never
            // overwrites another file.
            var extension = Path.GetExtension(PathOnDisk);
            var outputPath = Path.Combine(root, Guid.NewGuid().ToString() + extension);
            if (File.Exists(this.PathOnDisk))
            {
                try
                {
                    // If the copy throws, the catch leaves the path, name and error state as they
                    // were.
                    File.Copy(PathOnDisk, outputPath);
                    this._pathOnDisk = outputPath;
                    this._displayName = Path.GetFileName(outputPath);
                    SetHasError(false);
                }
                catch { }
            }
        }
        private string _displayName;
        public override string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; OnPropertyChanged("DisplayName"); }
        }
        private bool _isSelected;
        public override bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Setting the same value again raises no notification.
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public override object Clone()
        {
            // The copy is built without a parent and carries only the path and orientation, not
            // the fingerprint, confidence or cached image.
            ImageDefinition result = new ImageDefinition(this.PathOnDisk, null);
            result.OrientationInDegrees = OrientationInDegrees;
            if (this.Parent != null && this.Parent.Children != null)
                this.Parent.Children.Remove(result);
            return result;
        }

        public ImageDefinition(XmlReader xml, ImageDefinitionCollection parent)
        {
            this.Parent = parent;
            // A null reader skips XML parsing. The path constructor relies on this when it chains
            // here.
            if (xml != null)
                this.Read(xml);
        }
        public ImageDefinition(string path, ImageDefinitionCollection parent = null) : this((XmlReader)null, parent)
        {
            // ImageName starts out the same as the file name, and the full path is kept as given.
            if (path != null)
            {
                this.DisplayName = Path.GetFileName(path);
                this.ImageName = DisplayName;
                _pathOnDisk = path;
            }
        }
        /// <summary>
        /// Read from XML
        /// </summary>
        /// <param name="xml">XML source</param>
        private void Read(XmlReader xml)
        {
            // Read name
            var name = xml.GetAttribute("name");
            // Only the file name part of the name attribute is kept. On reload, PathOnDisk then
            // finds the file in the project samples folder.
            if (!string.IsNullOrEmpty(name))
                DisplayName = Path.GetFileName(name);

            // Read FingerPrint
            if (!string.IsNullOrEmpty(name = xml.GetAttribute("fingerprint")))
                this.Fingerprint = name;

            // Read BPP
            if (!string.IsNullOrEmpty(name = xml.GetAttribute("bpp")))
                int.TryParse(name, out _bpp);

            // Read width
            if (!string.IsNullOrEmpty(name = xml.GetAttribute("width")))
                int.TryParse(name, out _width);

            // Read height
            if (!string.IsNullOrEmpty(name = xml.GetAttribute("height")))
                int.TryParse(name, out _height);

            // Read resolution
            if (!string.IsNullOrEmpty(name = xml.GetAttribute("resolution")))
                int.TryParse(name, out _resolution);

            // Read the image name
            if (!string.IsNullOrEmpty(name = xml.GetAttribute("imageName")))
                this.ImageName = name;
            else
            {
                // With no imageName attribute, the image name falls back to the display name.
                ImageName = DisplayName;
            }
            // Read orientation in degrees
            if (!string.IsNullOrEmpty(name = xml.GetAttribute("orientation")))
            {
                // A local is used here, so unparsable text leaves the current orientation
                // unchanged.
                if (int.TryParse(name, out var val))
                    this.OrientationInDegrees = val;
            }
        }
        /// <summary>
        /// Write definition to XML
        /// </summary>
        /// <param name="xml"></param>
        internal void Write(XmlWriter xml)
        {
            // An image with no display name is not written at all, so no element is produced for
            // it.
            if (string.IsNullOrEmpty(DisplayName))
                return;
            // Write opening tag and name
            xml.WriteStartElement("Image");
            // Only the file name is stored, not the full path.
            xml.WriteAttributeString("name", DisplayName);
            if (!string.IsNullOrEmpty(ImageName))
                xml.WriteAttributeString("imageName", ImageName);
            // Write fingerprint
            if (!string.IsNullOrEmpty(Fingerprint))
                xml.WriteAttributeString("fingerprint", Fingerprint);
            // Write bitsPerPixel
            if (_bpp != 0)
                xml.WriteAttributeString("bpp", _bpp.ToString());
            // Write width
            if (_width != 0)
                xml.WriteAttributeString("width", _width.ToString());
            // Write height
            if (_height != 0)
                xml.WriteAttributeString("height", _height.ToString());
            // Write resolution
            if (_resolution != 0)
                xml.WriteAttributeString("resolution", _resolution.ToString());
            // Write orientation
            if (OrientationInDegrees != 0)
                xml.WriteAttributeString("orientation", OrientationInDegrees.ToString());
            xml.WriteEndElement();
        }

        private string _pathOnDisk;
        private string _imageName;
        public string PathOnDisk
        {
            get
            {
                // A null or relative path is resolved to ProjectDirectory\samples\DisplayName, for
                // example a.tif becomes <ProjectDirectory>\samples\a.tif. When there is no display
                // name, the stored value is returned as it is.
                if (_pathOnDisk == null || !Path.IsPathRooted(_pathOnDisk))
                {
                    if (!string.IsNullOrEmpty(DisplayName))
                        return Path.Combine(SystemVariables.ProjectDirectory, "samples", DisplayName);
                }
                return _pathOnDisk;
            }
            set { _pathOnDisk = value; }
        }
        /// <summary>
        /// Name that will be set on the quality object
        /// (in the return xml from drc).
        /// </summary>
        public string ImageName
        {
            get { return _imageName; }
            set
            {
                // An unchanged value raises no notification.
                if (value == _imageName) return;
                _imageName = value;
                OnPropertyChanged("ImageName");
            }
        }

        /// <summary>
        /// Gets the info for the image if its loaded
        /// </summary>
        public ImageInfo Info { get { return _image?.Info; } }
        private Image _image;
        /// <summary>
        /// Gets the image from the current PathOnDisk
        /// </summary>
        public Image Image
        {
            // The first read builds and caches an Image from PathOnDisk, marked as a sample. Later
            // reads reuse it until Load or the setter replaces it.
            get { return _image ?? (_image = new Image(PathOnDisk, Image.GetFromPath(PathOnDisk), ImageSide.Front) { IsSample = true }); }
            set
            {
                if (_image == value) return;
                _image = value;
                // Clearing the cached thumbnails makes the next read rebuild them from the new
                // image.
                _thumbnail = null;
                _smallThumbnail = null;
                OnPropertyChanged("Thumbnail");
                OnPropertyChanged("SmallThumbnail");
            }
        }

        private int _bpp;
        private int _width;
        private int _height;
        private int _resolution;
        private int _orientationInDegrees;
        private BitmapSource _thumbnail;
        private BitmapSource _smallThumbnail;
        private int _confidence;
        private string _fingerprint;

        /// <summary>
        /// Gets a 512 pixel high thumbnail BitmapSource
        /// </summary>
        public BitmapSource Thumbnail
        {
            // A failed build returns null, and null is not cached, so every read tries again.
            get { return _thumbnail ?? (_thumbnail = CreateThumbnail()); }
        }
        public BitmapSource SmallThumbnail
        {
            // Same as Thumbnail, but decoded to 128 pixels high.
            get { return _smallThumbnail ?? (_smallThumbnail = CreateThumbnail(128)); }
        }

        /// <summary>
        /// Gets or sets the orientation of the image (0, 90, 180, 270 only)
        /// </summary>
        public int OrientationInDegrees
        {
            get { return _orientationInDegrees; }
            set
            {
                if (value == _orientationInDegrees) return;
                _orientationInDegrees = value;
                OnPropertyChanged("OrientationInDegrees");
            }
        }
        public int Confidence
        {
            get { return _confidence; }
            set
            {
                _confidence = value;
                OnPropertyChanged("Confidence");
            }
        }
        public string Fingerprint
        {
            get { return _fingerprint; }
            set
            {
                // Only images after the first in the parent's list are checked. An image not in
                // the list gets -1 from IndexOf and is also skipped.
                if (Parent != null)
                {
                    int index = Parent.Children.IndexOf(this);
                    if (index > 0)
                    {
                        var first = Parent.Children.OfType<ImageDefinition>().First();
                        // The image is flagged when the first image has a fingerprint that differs
                        // from the new value. If the first image's fingerprint is "A", setting "B"
                        // marks this one in error, and setting "A" clears it. A first image with
                        // no fingerprint never flags the others.
                        SetHasError(first.Fingerprint != null && first.Fingerprint.Equals((object)value) == false);
                    }
                }
                _fingerprint = value;
                OnPropertyChanged("Fingerprint");
                OnPropertyChanged("ShortDescription");
            }
        }

        public string ShortDescription
        {
            get
            {
                // The values come from the loaded Image, which is created on first use, not from
                // the fields read out of XML.
                int width, height, bpp, resolution;
                // Without a valid path this is an invalid image
                if (GetProperties(out width, out height, out bpp, out resolution) == false)
                    return "InvalidImage".GetString();
                // There is a valid path, check the properties
                string desc = "BPP".GetString() + " " + bpp.ToString() + " " + "Width".GetString() + " " + width.ToString() + " " +
                    "Height".GetString() + " " + height.ToString() + " " + "Resolution".GetString() + " " + resolution.ToString();
                // The fingerprint part is added only when a confidence above zero was set. For
                // example, fingerprint F1 with confidence 80 appends " FingerPrint F1 (80)", using
                // the localized label.
                if (_confidence > 0 && !string.IsNullOrEmpty(_fingerprint))
                    desc += string.Format(" {0} {1} ({2})", "FingerPrint".GetString(), _fingerprint, Confidence);
                return desc;
            }
        }

        public string ToolTip
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// Gets the bpp, width height and resolution of the image
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="bpp"></param>
        /// <param name="resolution"></param>
        /// <returns></returns>
        public bool GetProperties(out int width, out int height, out int bpp, out int resolution)
        {
            // Reading Image loads the file if it is not loaded yet. Any zero value makes the
            // result false.
            bpp = Image.BitsPerPixel;
            width = Image.Width;
            height = Image.Height;
            resolution = Image.Resolution;
            return bpp != 0 && width != 0 && height != 0 && resolution != 0;
        }

        public void Load(string path)
        {
            // The stored path becomes whatever Image.Load returns, given the source path and the
            // samples folder, and the display name comes from the source file name.
            _pathOnDisk = Image.Load(path, Path.Combine(SystemVariables.ProjectDirectory, "samples"), Rotation.Rotate0, 0);
            DisplayName = Path.GetFileName(path);
            // The cached image and previews are cleared so they are made again from the new file.
            _image = null;
            // Both thumbnails are cleared so they are made again from the new file.
            _thumbnail = null;
            _smallThumbnail = null;
            OnPropertyChanged("ShortDescription");
            OnPropertyChanged("DisplaySize");
            OnPropertyChanged("Thumbnail");
            OnPropertyChanged("SmallThumbnail");
        }

        /// <summary>
        /// Each thumbnail build also refreshes the error state, so reading Thumbnail or
        /// SmallThumbnail can change HasError and notify the parent.
        /// </summary>
        private BitmapImage CreateThumbnail(int height = 512)
        {
            // Get the source file
            string pathOnDisk = PathOnDisk;
            if (string.IsNullOrEmpty(pathOnDisk) || !File.Exists(pathOnDisk))
            {
                // When the file is missing, the error sample image is shown in its place.
                pathOnDisk = SystemVariables.GetErrorSampleImage();
                SetHasError(true);
            }
            else
                SetHasError(false);
            return ImageDefinition.CreateThumbnail(pathOnDisk, height);
        }
        /// <summary>
        /// Helper to create a bitmap quickly for a path
        /// </summary>
        /// <param name="pathOnDisk"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private static BitmapImage CreateThumbnail(string pathOnDisk, int height)
        {
            BitmapImage bitmap = new BitmapImage();
            FileStream stream = null;
            // Create the bitmap
            try
            {
                // FileShare.Read lets other readers open the file while it is decoded.
                stream = File.Open(pathOnDisk, FileMode.Open, FileAccess.Read, FileShare.Read);
                bitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the stream can be disposed in
                // finally without breaking the bitmap.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bitmap.StreamSource = stream as Stream;
                // Only the height is set, so WPF scales the width to keep the aspect ratio.
                bitmap.DecodePixelHeight = height;
                bitmap.EndInit();
                // A frozen bitmap can be used from threads other than the one that made it.
                if (bitmap.CanFreeze)
                    bitmap.Freeze();
            }
            catch (Exception ex)
            {
                // A file that cannot be opened or decoded is logged, and null is returned in place
                // of a bitmap.
                Log.TraceException(ex);
                return null;
            }
            finally
            {
                stream?.Dispose();
            }
            return bitmap;
        }
    }
}
