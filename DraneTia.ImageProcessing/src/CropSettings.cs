/*
 * Crop margins that the editor binds to and the project file stores. Each setter raises a change
 * notification, Write saves the four margins as attributes, SetOption reads one back by name, and
 * Clone copies them together with the base settings.
 */
using System.Xml;
using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// Settings of the Crop operation: the margins, in pixels, cut off each side of the image.
    /// </summary>
    public class CropSettings : Settings
    {
        private int _left;
        private int _top;
        private int _right;
        private int _bottom;

        internal CropSettings() : base(CropFactory.Instance)
        {
        }

        /// <summary>
        /// The change notification refreshes a bound editor; the value is not range-checked.
        /// </summary>
        public int Left { get => _left; set { _left = value; OnPropertyChanged(nameof(Left)); } }

        public int Top { get => _top; set { _top = value; OnPropertyChanged(nameof(Top)); } }

        public int Right { get => _right; set { _right = value; OnPropertyChanged(nameof(Right)); } }

        public int Bottom { get => _bottom; set { _bottom = value; OnPropertyChanged(nameof(Bottom)); } }

        /// <summary>
        /// Copies the fields rather than the properties, so cloning raises no change notifications.
        /// </summary>
        public override object Clone()
        {
            var c = new CropSettings();
            c.CopyBase(this);
            c._left = _left;
            c._top = _top;
            c._right = _right;
            c._bottom = _bottom;
            return c;
        }

        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("left", _left.ToString());
            xml.WriteAttributeString("top", _top.ToString());
            xml.WriteAttributeString("right", _right.ToString());
            xml.WriteAttributeString("bottom", _bottom.ToString());
        }

        public override bool SetOption(string name, string value)
        {
            int margin;
            // The value is parsed before the name is looked at, so a non-integer returns false
            // whatever the name.
            if (!int.TryParse(value, out margin))
            {
                return false;
            }

            // Names match case-insensitively: ("Left", "15") sets Left to 15 and returns true,
            // while an unknown name returns false without reaching the base settings.
            switch (name.ToLower())
            {
                case "left":
                    Left = margin;
                    return true;
                case "top":
                    Top = margin;
                    return true;
                case "right":
                    Right = margin;
                    return true;
                case "bottom":
                    Bottom = margin;
                    return true;
            }

            return false;
        }
    }
}
