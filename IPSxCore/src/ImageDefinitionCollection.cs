/*
 * Keeps the images of a hierarchical item: it reads and writes them as an XML Images element,
 * copies added files into the samples directory under a new GUID name, and removes entries whose
 * files are gone. The collection-changed handler recomputes HasError from the children, and
 * HasError drives the warning overlay. CurrentImage prefers an image without errors.
 */
namespace IPSxCore
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Windows.Media;
    using System.Collections.Specialized;
    using IPSxCore.Exceptions;
    using Microsoft.Win32;
    using WPFLocalizeExtension.Engine;
    
    public sealed partial class ImageDefinitionCollection : HierarchicalDataCollection<ImageDefinition>
    {
        private string _displayName;
        private ImageDefinition _currentImage;
        
        public override string DisplayName 
        { 
            // If the stored name is a dictionary key, the getter returns its localized text;
            // otherwise it returns the name as stored.
            get
            {
                // Localize
                if (WPFLocalizeExtension.Engine.LocalizeDictionary.TryGetString(_displayName, out var result))
                    return result;
                else
                    return _displayName;
            }
            set
            {
                // The exact name "Image" is rejected with a localized user error; a null value
                // throws on the Equals call.
                if (value.Equals("Image"))
                    throw new UserException(LocalizeDictionary.GetString("ImageNameError"));
                _displayName = value;
            }
        }
        public override ImageSource Icon => System.Windows.Application.Current.TryFindResource("SamplesImage") as ImageSource;
        public override ImageSource WarningOverlay => HasError ? System.Windows.Application.Current.TryFindResource("WarningOverlayImage") as ImageSource : null;

        // Listen to images in cell
        private void ImageDefinitionCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasError = this.Any(image => image.HasError);
        }

        public ImageDefinitionCollection(IHierarchicalData hierarchicalParent = null) : this((XmlReader)null, hierarchicalParent)
        {
        }

        public void Read(XmlReader xml)
        {
            // Clear the children
            this.Children.Clear();

            // The loop stops once Read returns to the starting depth, for example on the closing
            // tag, or when input runs out.
            int depth = xml.Depth;
            do
            {
                // Is this an element?
                if (xml.NodeType != XmlNodeType.Element)
                {
                }
                // Parse the image
                else if(xml.Name.Equals("image", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The instance is not kept in a variable, so any link to this collection goes
                    // through the parent argument.
                    new ImageDefinition(xml, this);
                }
            } while (xml.Read() && xml.Depth > depth);
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Images");
            foreach (ImageDefinition image in this)
                image.Write(xml);
            xml.WriteEndElement();
        }

        public ImageDefinition AddImage(string path)
        {
            // Make sure it is a valid image
            ImageType imageInfo = Image.GetFromPath(path);
            // A None result stops the add before any file is copied.
            if (imageInfo == ImageType.None)
                throw new UserException(LocalizeDictionary.GetString("InvalidFileFormat"));

            // Copy the image to inner folder
            string to = Path.Combine(SystemVariables.SamplesDirectory, $"{Guid.NewGuid()}{Path.GetExtension(path)}");
            // File.Copy without overwrite throws if the target exists; the GUID name makes a clash
            // unlikely, and the source file stays where it is.
            File.Copy(path, to);

            return new ImageDefinition(to, this);
        }

        public void DeleteImage(ImageDefinition image)
        {
            Remove(image);
        }

        public void Upgrade(string path)
        {
            foreach (ImageDefinition image in Items)
                image.Upgrade(path);
        }

        /// <summary>
        /// Remove images whose files don't exist
        /// </summary>
        public bool Cleanup(string path)
        {
            bool result = false;

            // Remove image if they are missing
            for (int i = 0; i < Items.Count;)
            {
                // i advances only when the item stays, because RemoveAt shifts the next item into
                // slot i. With A (missing) and B, A is removed, B moves to 0, and B is checked
                // next.
                if (!File.Exists(Items[i].PathOnDisk))
                {
                    RemoveAt(i);
                    result = true;
                }
                else
                    i++;
            }

            return result;
        }

        public ImageDefinition CurrentImage
        {
            get
            {
                // The image is recomputed only when none is cached or the cached one now has an
                // error. Otherwise it is kept, even if an earlier image has become valid.
                if(_currentImage == null || _currentImage.HasError)
                {
                    _currentImage = null;
                    foreach (ImageDefinition image in this)
                    {
                        // If image is not in error
                        if (!image.HasError)
                        {
                            _currentImage = image;
                            break;
                        }
                    }

                    // No image found not in error, just take 1st
                    if (_currentImage == null)
                        _currentImage = this.FirstOrDefault();
                }
                // The result is null only for an empty collection; if every image has an error,
                // the first one is returned.
                return _currentImage;
            }
            set
            {
                // Any value is stored, including one with an error, but the next get replaces an
                // image that has an error.
                _currentImage = value;
                OnPropertyChanged(nameof(CurrentImage));
            }
        }

        public void OnProjectPathChanged(string oldDir, string newDir)
        {
        }
    }
}
