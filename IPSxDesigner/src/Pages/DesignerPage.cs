/*
 * Base page that lays its inputs out top to bottom in one StackPanel and keeps the WizardControl
 * for subclasses. The Add helpers append a localized label plus a control in call order and return
 * the control, so the page can read its value later.
 */
using System.Windows;
using System.Windows.Controls;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace IPSxDesigner
{
    /// <summary>
    /// Base of the wizard's own pages: the wizard they fill and a plain column of labelled inputs.
    /// </summary>
    public class DesignerPage : WizardPageControl
    {
        protected readonly WizardControl _wizard;
        protected readonly StackPanel Panel = new StackPanel { Margin = new Thickness(4) };

        public DesignerPage(WizardControl wizard)
        {
            _wizard = wizard;
            Content = Panel;
        }

        protected TextBox AddText(string textKey, string value)
        {
            Panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString(textKey), Margin = new Thickness(0, 4, 0, 2) });
            var box = new TextBox { Text = value };
            Panel.Children.Add(box);
            return box;
        }

        protected CheckBox AddCheck(string textKey, bool value)
        {
            // The check box carries its own label, so no separate TextBlock precedes it.
            var box = new CheckBox { Content = LocalizeDictionary.GetString(textKey), IsChecked = value, Margin = new Thickness(0, 4, 0, 2) };
            Panel.Children.Add(box);
            return box;
        }

        protected ListBox AddList(string textKey, System.Collections.IEnumerable items, object selected = null)
        {
            Panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString(textKey), Margin = new Thickness(0, 4, 0, 2) });
            // The list shows the items as given; selected preselects one of them, or none when
            // null.
            var list = new ListBox { ItemsSource = items, SelectedItem = selected, MinHeight = 120 };
            Panel.Children.Add(list);
            return list;
        }
    }
}
