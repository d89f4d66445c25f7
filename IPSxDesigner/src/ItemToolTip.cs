/*
 * Shows an Item's name in bold above its description, inside a bordered box drawn with the
 * system's tooltip colours. Setting Item refills both text blocks at once.
 */
using System.Windows;
using System.Windows.Controls;
using IPSxCore;

namespace IPSxDesigner
{
    /// <summary>The pop-up over a row of the tree: the item's name and description.</summary>
    public class ItemToolTip : UserControl
    {
        private readonly TextBlock _name = new TextBlock { FontWeight = FontWeights.Bold };
        private readonly TextBlock _description = new TextBlock();
        private Item _item;

        public ItemToolTip()
        {
            var panel = new StackPanel { Margin = new Thickness(4) };
            panel.Children.Add(_name);
            panel.Children.Add(_description);
            Content = new Border { Child = panel, Background = SystemColors.InfoBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) };
        }

        public Item Item
        {
            get { return _item; }
            set
            {
                // A null item leaves both lines empty, because each text is read with the
                // null-conditional operator.
                _item = value;
                _name.Text = value?.Name;
                _description.Text = value?.Description;
            }
        }
    }
}
