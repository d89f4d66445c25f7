using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml;
using IPSxCore;

using Image = System.Drawing.Image;

namespace DraneTia
{
    /// <summary>
    /// Settings for StampImage operation.
    /// </summary>
    public class StampImageSettings: Settings
    {
        private int x = 10;

        /// <summary>
        /// Stamps image horizontal position
        /// </summary>
        public int X { get => x; set { x = value; OnPropertyChanged(nameof(X)); } }
        
        private int y = 10;

        /// <summary>
        /// Stamps image vertical position
        /// </summary>
        public int Y { get => y; set { y = value; OnPropertyChanged(nameof(Y)); } }
        private string image;

        /// <summary>
        /// Holds current image guid
        /// </summary>
        public string Image
        {
            get => image;
            set
            {
                image = value;
                bitmap = null;
                _image = null;
                OnPropertyChanged(nameof(Image));
                OnPropertyChanged(nameof(Bitmap));
            }
        }
        
        private Image _image;
        
        public Image GetImage()
        {
            if (_image != null)
                return _image;
    
            FileStream stream = null;
    
            try
            {
                stream = File.Open(GetImagePath(image), FileMode.Open, FileAccess.Read, FileShare.Read);
                using (var loaded = new Bitmap(stream))
                    _image = new Bitmap(loaded);
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
            finally
            {
                stream?.Dispose();
            }
            return _image;
        }

        /// <summary>
        /// Holds current bitmap image
        /// </summary>
        public BitmapImage Bitmap
        {
            get
            {
                if (bitmap == null && !string.IsNullOrEmpty(image))
                {

                    bitmap = new BitmapImage();
                    FileStream stream = null;
                    try
                    {
                        stream = File.Open(GetImagePath(image), FileMode.Open, FileAccess.Read, FileShare.Read);
                        bitmap.BeginInit();
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        bitmap.StreamSource = stream;
                        bitmap.EndInit();
                        if (bitmap.CanFreeze)
                            bitmap.Freeze();
                    }
                    catch
                    {
                        bitmap = null;
                    }
                    finally
                    {
                        stream?.Dispose();
                    }
                }

                return bitmap;
            }
        }


        BitmapImage bitmap;

        /// <summary>
        /// Creates a new StampImageSettings instance
        /// </summary>
        internal StampImageSettings() : base(StampImageFactory.Instance)
        {
        }

        /// <summary>
        /// Creates a new StampImageSettings instance
        /// </summary>
        internal StampImageSettings(IPSxCore.PluginFactory pluginFactory) : base(pluginFactory)
        {
        }
        
        static string GetImagePath(string guid)
        {
            return System.IO.Path.Combine(SystemVariables.ProjectDirectory, guid);
        }

        /// <summary>
        /// Create a deep copy of this object.
        /// </summary>
        public override object Clone()
        {
            var c = new StampImageSettings();
            c.CopyBase(this);
            return c;
        }

        protected void CopyBase(StampImageSettings other)
        {
            base.CopyBase(other);
            x = other.x;
            y = other.y;
            if (!string.IsNullOrEmpty(other.Image))
                SetImage(GetImagePath(other.Image));
        }

        /// <summary>
        /// Deletes the current image file and clears the image.
        /// </summary>
        public void ResetImage()
        {
            if (string.IsNullOrEmpty(image))
                return;
            
            var path = GetImagePath(image);
            if (File.Exists(path))
                File.Delete(path);

            Image = null;
        }

        /// <summary>
        /// Set path to image name to use when stamping.
        /// </summary>
        /// <param name="source">path to image file</param>
        public void SetImage(string source)
        {
            if (!System.IO.File.Exists(source))
                return;

            ResetImage();

            if (string.IsNullOrEmpty(image))
                image = System.Guid.NewGuid().ToString();
            
            var target = GetImagePath(image);
            File.Copy(source, target, true);
            Image = image;
        }

        /// <summary>
        /// Write settings to xml format.
        /// </summary>
        /// <param name="xml">The writer to which the settings will be written to xml format.</param>
        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("x", x.ToString());
            xml.WriteAttributeString("y", y.ToString());
            if(!string.IsNullOrEmpty(image))
                xml.WriteAttributeString("image", image);
        }

        /// <summary>
        /// Set option from flow file.
        /// </summary>
        /// <param name="name">name of the option</param>
        /// <param name="value">value of the option</param>
        /// <returns>Returns true on successful option or false otherwise.</returns>
        public override bool SetOption(string name, string value)
        {
            var valid = false;
            switch (name.ToLower())
            {
                case "x":
                    valid = int.TryParse(value, out var x);
                    if( !valid )
                        break;
                    X = x;
                    break;
                case "y":
                    valid = int.TryParse(value, out var y);
                    if( !valid )
                        break;
                    Y = y;
                    break;
                case "image":
                    Image = value;
                    valid = true;
                    break;
            }
            return valid;
        }

    }
}
