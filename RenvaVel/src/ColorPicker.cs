using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RenvaVel
{
    /// <summary>
    /// Picks a theme colour from a row of swatches, the last one being the user's custom colour.
    /// Color is the colour chosen; GetSelected marks the swatch showing it; SetCustomColor puts
    /// CustomColor into the custom swatch. SelectedColorChanged tells each choice.
    /// </summary>
    public class ColorPicker : UserControl
    {
        private static readonly Color[] palette =
        {
            Color.FromRgb(0x2B, 0x57, 0x9A), Color.FromRgb(0x21, 0x73, 0x46), Color.FromRgb(0xB7, 0x47, 0x2A),
            Color.FromRgb(0x80, 0x39, 0x7B), Color.FromRgb(0x00, 0x78, 0xD7), Color.FromRgb(0x44, 0x44, 0x44)
        };

        private readonly WrapPanel _panel = new WrapPanel();
        private readonly ToggleButton _custom;

        public ColorPicker()
        {
            foreach (var color in palette)
                _panel.Children.Add(CreateSwatch(color));
            _custom = CreateSwatch(Colors.White);
            _custom.ToolTip = LocalizeDictionary.GetString("CustomColor");
            _panel.Children.Add(_custom);
            Content = _panel;
        }

        public event EventHandler<SelectedColorEventArgs> SelectedColorChanged;

        public Color Color { get; set; }

        public Color CustomColor { get; set; }

        /// <summary>The colour chosen, as the brush regions are drawn with.</summary>
        public SolidColorBrush RegionColor => new SolidColorBrush(Color);

        public void SetCustomColor()
        {
            _custom.Tag = CustomColor;
            _custom.Background = new SolidColorBrush(CustomColor);
            GetSelected();
        }

        public void GetSelected()
        {
            foreach (var swatch in _panel.Children.OfType<ToggleButton>())
                swatch.IsChecked = swatch.Tag is Color && (Color)swatch.Tag == Color;
        }

        private ToggleButton CreateSwatch(Color color)
        {
            var swatch = new ToggleButton { Width = 24, Height = 24, Margin = new Thickness(2), Tag = color, Background = new SolidColorBrush(color) };
            swatch.Click += (s, e) =>
            {
                Color = (Color)swatch.Tag;
                GetSelected();
                SelectedColorChanged?.Invoke(this, new SelectedColorEventArgs(Color));
            };
            return swatch;
        }
    }
}
