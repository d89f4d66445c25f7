using System;
using System.Windows.Media;

namespace RenvaVel
{
    /// <summary>Tells the colour a colour picker changed to.</summary>
    public class SelectedColorEventArgs : EventArgs
    {
        public SelectedColorEventArgs(Color selectedColor)
        {
            SelectedColor = selectedColor;
        }

        public Color SelectedColor { get; private set; }
    }
}
