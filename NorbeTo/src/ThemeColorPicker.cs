using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RenvaVel;

namespace NorbeTo
{
    /// <summary>
    /// Picks the user's theme colour: a row of preset colours plus one custom colour (the last
    /// button, set through SetCustomColor). SelectedColorChanged tells each new choice.
    /// </summary>
    public class ThemeColorPicker : UserControl
    {
        private static readonly Color[] Presets =
        {
            Color.FromRgb(0x2B, 0x57, 0x9A), Color.FromRgb(0x21, 0x73, 0x46), Color.FromRgb(0xB7, 0x47, 0x2A),
            Color.FromRgb(0x80, 0x39, 0x7B), Color.FromRgb(0x31, 0x75, 0x9B), Color.FromRgb(0x44, 0x44, 0x44)
        };

        private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly RadioButton _custom;

        public ThemeColorPicker()
        {
            foreach (Color color in Presets)
                _panel.Children.Add(CreateButton(color));
            _custom = CreateButton(Colors.Transparent);
            _panel.Children.Add(_custom);
            Content = _panel;
        }

        public Color Color { get; set; }

        public Color CustomColor { get; set; }

        public event EventHandler<SelectedColorEventArgs> SelectedColorChanged;

        /// <summary>Checks the button of Color (the custom one when no preset has it).</summary>
        public void GetSelected()
        {
            foreach (RadioButton button in _panel.Children)
                button.IsChecked = button != _custom && (Color)button.Tag == Color;
            if (Array.IndexOf(Presets, Color) < 0)
                _custom.IsChecked = true;
        }

        /// <summary>Shows CustomColor on the custom button.</summary>
        public void SetCustomColor()
        {
            _custom.Tag = CustomColor;
            _custom.Background = new SolidColorBrush(CustomColor);
        }

        private RadioButton CreateButton(Color color)
        {
            var button = new RadioButton { Tag = color, Width = 24, Height = 24, Margin = new Thickness(2), Background = new SolidColorBrush(color), GroupName = "ThemeColor" + GetHashCode() };
            button.Checked += (s, e) =>
            {
                Color = (Color)button.Tag;
                if (button == _custom)
                    CustomColor = Color;
                SelectedColorChanged?.Invoke(this, new SelectedColorEventArgs(Color));
            };
            return button;
        }
    }
}
