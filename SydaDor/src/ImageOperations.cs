/*
 * Holds the image clean-up and stamping settings for scanning: rotation, deskew, negative,
 * binarize, despeckle, line removal, border, punch-hole and dither removal, and date/time stamps.
 * Read loads them from the attributes of the current XML element, and Write produces an
 * ImageOperations element in the same format. A Write followed by a Read restores the same values.
 * The constructor starts everything switched off.
 */
using System;
using System.Linq;
using System.Xml;
namespace SydaDor
{
    public class ImageOperations
    {
        #region Enumerations
        /// <summary>
        /// Write stores these as the attribute texts "90", "180", "270" and "Auto", and Read maps
        /// them back. None is written as no attribute at all.
        /// </summary>
        public enum RotationEnum
        {
            None,
            Rotate90,
            Rotate180,
            Rotate270,
            Auto
        }

        /// <summary>
        /// Stored under the attribute names Both, Vertical and Horizontal. None is shown by leaving
        /// the attribute out.
        /// </summary>
        public enum LineRemovalEnum
        {
            None,
            Vertical,
            Horizontal,
            Both
        }
        #endregion      // Enumerations

        #region Properties
        /// <summary>
        /// Gets or sets the Rotation to apply when scanning.
        /// </summary>
        public RotationEnum Rotation { get; set; }

        /// <summary>
        /// Gets or sets the Deskew value.
        /// </summary>
        public bool Deskew { get; set; }

        /// <summary>
        /// Gets or sets the Negative value.
        /// </summary>
        public bool Negative { get; set; }

        /// <summary>
        /// Gets or sets the Binarize value.
        /// </summary>
        public bool Binarize { get; set; }

        /// <summary>
        /// Gets or sets the despeckle value
        /// </summary>
        public bool Despeckle { get; set; }

        /// <summary>
        /// Gets or sets the Line Removal mode to apply when scanning.
        /// </summary>
        public LineRemovalEnum LineRemoval { get; set; }

        /// <summary>
        /// Gets or sets the RemoveBlackBorder value.
        /// </summary>
        public bool RemoveBlackBorder { get; set; }

        /// <summary>
        /// Gets or sets the RemovePunchHoles value.
        /// </summary>
        public bool RemovePunchHoles { get; set; }
        /// <summary>
        /// Gets or sets the RemoveDither value.
        /// </summary>
        public bool RemoveDither { get; set; }
        /// <summary>
        /// Gets or sets the StampDate value.
        /// </summary>
        public bool StampDate { get; set; }

        /// <summary>
        /// Gets or sets the StampTime value.
        /// </summary>
        public bool StampTime { get; set; }

        /// <summary>
        /// Gets or sets the StampPosition value.
        /// </summary>
        public string StampPosition { get; set; }
        #endregion    // Properties

        #region Constructors

        /// <summary>
        /// Every option starts off, with no rotation and no line removal, and StampPosition starts
        /// as an empty string rather than null.
        /// </summary>
        public ImageOperations()
        {
            Rotation = RotationEnum.None;
            Deskew = false;
            Negative = false;
            Binarize = false;
            LineRemoval = LineRemovalEnum.None;
            Despeckle = false;
            RemoveBlackBorder = false;
            RemovePunchHoles = false;
            RemoveDither = false;
            StampDate = false;
            StampTime = false;
            StampPosition = string.Empty;
        }

        #endregion    // Constructors

        #region Public

        #region Methods


        /// <summary>
        /// Returns false for a missing, empty or unparsable attribute, so any malformed value is
        /// treated as off. bool.TryParse ignores case, so the "True"/"False" text that Write
        /// produces reads back correctly.
        /// </summary>
        private bool GetValue(XmlReader xml, string name)
        {
            string s = xml.GetAttribute(name);
            bool result;
            if (string.IsNullOrEmpty(s) || !bool.TryParse(s, out result))
                return false;
            return result;
        }
        #endregion    // Methods

        #region Reader and Writer

        /// <summary>
        /// Reads an image operations definition from xml.
        /// </summary>
        public void Read(XmlReader xml)
        {
            // Resets to None first, so an omitted or unrecognized value such as "45" leaves no
            // rotation. The following checks are separate ifs, but the texts are distinct, so at
            // most one of them matches.
            Rotation = RotationEnum.None;
            string s = xml.GetAttribute("Rotation");
            if (!String.IsNullOrEmpty(s))
            {
                if (s.Equals("Auto", StringComparison.InvariantCultureIgnoreCase))
                    Rotation = RotationEnum.Auto;
                if (s.Equals("90", StringComparison.InvariantCultureIgnoreCase))
                    Rotation = RotationEnum.Rotate90;
                if (s.Equals("180", StringComparison.InvariantCultureIgnoreCase))
                    Rotation = RotationEnum.Rotate180;
                if (s.Equals("270", StringComparison.InvariantCultureIgnoreCase))
                    Rotation = RotationEnum.Rotate270;
            }
            Deskew = GetValue(xml, "Deskew");
            Negative = GetValue(xml, "Negative");
            Binarize = GetValue(xml, "Binarize");
            Despeckle = GetValue(xml, "Despeckle");
            // The same reset-then-match pattern as Rotation: an absent or unknown LineRemoval text
            // gives None.
            LineRemoval = LineRemovalEnum.None;
            s = xml.GetAttribute("LineRemoval");
            if (!string.IsNullOrEmpty(s))
            {
                if (s.Equals("Both", StringComparison.InvariantCultureIgnoreCase))
                    LineRemoval = LineRemovalEnum.Both;
                if (s.Equals("Vertical", StringComparison.InvariantCultureIgnoreCase))
                    LineRemoval = LineRemovalEnum.Vertical;
                if (s.Equals("Horizontal", StringComparison.InvariantCultureIgnoreCase))
                    LineRemoval = LineRemovalEnum.Horizontal;
            }
            RemoveBlackBorder = GetValue(xml, "RemoveBlackBorder");
            RemovePunchHoles = GetValue(xml, "RemovePunchHoles");
            RemoveDither = GetValue(xml, "RemoveDither");
            StampDate = GetValue(xml, "StampDate");
            StampTime = GetValue(xml, "StampTime");
            // Taken as it stands, with no default, so a missing attribute makes StampPosition null
            // instead of the empty string the constructor sets.
            StampPosition = xml.GetAttribute("StampPosition");
            // Moves the reader past the current node once every attribute has been read; callers
            // get the reader already advanced.
            xml.Read();
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("ImageOperations");
            // No case for None, so that value writes no Rotation attribute, and Read turns the
            // missing attribute back into None.
            switch (Rotation)
            {
                case RotationEnum.Auto:
                    xml.WriteAttributeString("Rotation", "Auto");
                    break;
                case RotationEnum.Rotate90:
                    xml.WriteAttributeString("Rotation", "90");
                    break;
                case RotationEnum.Rotate180:
                    xml.WriteAttributeString("Rotation", "180");
                    break;
                case RotationEnum.Rotate270:
                    xml.WriteAttributeString("Rotation", "270");
                    break;
            }
            // bool.ToString gives "True" or "False", which GetValue parses back.
            xml.WriteAttributeString("Deskew", Deskew.ToString());
            xml.WriteAttributeString("Negative", Negative.ToString());
            xml.WriteAttributeString("Binarize", Binarize.ToString());
            xml.WriteAttributeString("Despeckle", Despeckle.ToString());
            // As with Rotation, LineRemovalEnum.None writes nothing and relies on Read's reset to
            // None.
            switch (LineRemoval)
            {
                case LineRemovalEnum.Both:
                    xml.WriteAttributeString("LineRemoval", "Both");
                    break;
                case LineRemovalEnum.Vertical:
                    xml.WriteAttributeString("LineRemoval", "Vertical");
                    break;
                case LineRemovalEnum.Horizontal:
                    xml.WriteAttributeString("LineRemoval", "Horizontal");
                    break;
            }
            xml.WriteAttributeString("RemoveBlackBorder", RemoveBlackBorder.ToString());
            xml.WriteAttributeString("RemovePunchHoles", RemovePunchHoles.ToString());
            xml.WriteAttributeString("RemoveDither", RemoveDither.ToString());
            xml.WriteAttributeString("StampDate", StampDate.ToString());
            xml.WriteAttributeString("StampTime", StampTime.ToString());
            xml.WriteAttributeString("StampPosition", StampPosition);
            xml.WriteEndElement();
        }
        #endregion    // Reader and Writer

        #endregion    // Public
    }
}
