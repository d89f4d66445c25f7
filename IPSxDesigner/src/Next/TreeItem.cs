/*
 * Shows one tree row for an Item and routes input on it to the static ItemHelper events: hovering
 * raises ShowPopup and HidePopup, a left click selects through SelectItem, and the expander writes
 * the item's IsExpanded. Set fills the row for an item and can be called again for another item,
 * and Free clears it. UI Automation gets the item's name.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using IPSxCore;

namespace Next
{
    /// <summary>
    /// One row of the tree: an expander, the item's name indented by its depth. A click selects
    /// the item, hovering asks for its pop-up.
    /// </summary>
    public class TreeItem : UserControl, IRawElementProviderSimple
    {
        private readonly FrameworkElement _owner;
        private readonly ToggleButton _expander = new ToggleButton { Width = 16, Height = 16, Margin = new Thickness(2) };
        private readonly TextBlock _name = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private readonly StackPanel _panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };

        public TreeItem(FrameworkElement owner)
        {
            _owner = owner;
            _panel.Children.Add(_expander);
            _panel.Children.Add(_name);
            Content = _panel;
            Height = 35;
            Focusable = true;
            // Set writes IsChecked without raising Click, so only a real click on the button
            // changes the item.
            _expander.Click += (s, e) => { if (Item != null) Item.IsExpanded = _expander.IsChecked == true; };
            MouseLeftButtonDown += OnClick;
            MouseEnter += (s, e) => ItemHelper.OnShowPopup(this, Item);
            MouseLeave += (s, e) => ItemHelper.OnHidePopup(this, Item);
        }

        public Item Item { get; private set; }

        /// <summary>Shows the item in this row.</summary>
        public void Set(Item item, double width)
        {
            Item = item;
            Width = width;
            var depth = 0;
            for (var node = item.Node?.Parent; node != null; node = node.Parent) depth++;
            // Depth counts the node's ancestors. Top-level rows and their direct children get no
            // indent, and each further level adds 16 pixels, so a node with three ancestors gets a
            // 32-pixel margin.
            _panel.Margin = new Thickness(Math.Max(0, depth - 1) * 16, 0, 0, 0);
            // Hidden rather than Collapsed keeps the expander's space, so names of leaf and branch
            // rows at the same depth stay aligned.
            _expander.Visibility = item.Node != null && item.Node.HasChildren() ? Visibility.Visible : Visibility.Hidden;
            _expander.IsChecked = item.IsExpanded;
            _name.Text = item.Name;
            _name.FontWeight = item.IsSelected ? FontWeights.Bold : FontWeights.Normal;
            Background = item.IsSelected ? SystemColors.HighlightBrush : null;
        }

        /// <summary>Lets the row go: it is removed from the canvas.</summary>
        public void Free()
        {
            Item = null;
            _name.Text = null;
        }

        public void SetFocus() => Focus();

        private void OnClick(object sender, MouseButtonEventArgs e)
        {
            if (Item == null) return;
            // A Ctrl-click on a selected row unselects it.
            var ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            // Whether the row counts as selected is judged by NodeSelection.Nodes, not by
            // Item.IsSelected. The click count is passed on so listeners can tell a double click
            // from a single one.
            ItemHelper.SelectItem(this, Item, e.ClickCount, !(ctrl && NodeSelection.Nodes.Contains(Item.Node)));
        }

        #region IRawElementProviderSimple
        public object GetPatternProvider(int patternId) => null;

        public object GetPropertyValue(int propertyId)
        {
            // Only the name is answered; any other property, or a freed row, gives null.
            if (propertyId == AutomationElementIdentifiers.NameProperty.Id) return Item?.Name;
            return null;
        }

        public IRawElementProviderSimple HostRawElementProvider => null;

        public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;
        #endregion
    }
}
