/*
 * Shows one StackElement as a row and turns clicks into OperationStackEvent values raised through
 * ElementChanged, leaving selection and expansion to the event's handler. Update must be called
 * after Element is set to bring the row in line with it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DraneTia
{
    /// <summary>
    /// One row of the operation stack editor: enable box, name, the element's own editor when
    /// expanded, delete. Changes are reported to the stack editor through ElementChanged.
    /// </summary>
    public partial class OperationStackElement : UserControl
    {
        public delegate void ElementChangedHandler(OperationStackElement sender, OperationStackEvent e);

        public event ElementChangedHandler ElementChanged;

        public OperationStackElement()
        {
            InitializeComponent();
        }

        public StackElement Element { get; set; }

        /// <summary>
        /// Returns without touching the row when Element or its settings are null.
        /// </summary>
        public void Update()
        {
            var settings = Element?.Settings;
            if (settings == null)
            {
                return;
            }

            Title.Text = settings.NiceName;
            Enabled.IsChecked = settings.IsEnabled;
            Expander.IsChecked = Element.IsExpanded;
            Frame.BorderBrush = Element.IsSelected ? SystemColors.HighlightBrush : Brushes.Transparent;
            if (Element.IsExpanded)
            {
                // Keeps an existing editor across repeated Update calls; a collapse drops it, so
                // the next expand builds a new one from the factory.
                if (Editor.Content == null)
                {
                    Editor.Content = settings.Factory?.CreateUserInterface(settings);
                }
            }
            else
            {
                Editor.Content = null;
            }
        }

        private void Frame_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ElementChanged?.Invoke(this, OperationStackEvent.Select);
        }

        private void Enabled_OnClick(object sender, RoutedEventArgs e)
        {
            // Writes the settings directly instead of raising an event; an indeterminate box
            // counts as disabled.
            Element.Settings.IsDisabled = Enabled.IsChecked != true;
        }

        private void Expander_OnClick(object sender, RoutedEventArgs e)
        {
            // Expand only raises the event, leaving IsExpanded to the handler, while collapse
            // clears IsExpanded here before raising.
            if (Expander.IsChecked == true)
            {
                ElementChanged?.Invoke(this, OperationStackEvent.Expand);
            }
            else
            {
                Element.IsExpanded = false;
                ElementChanged?.Invoke(this, OperationStackEvent.Collapse);
            }
        }

        private void Delete_OnClick(object sender, RoutedEventArgs e)
        {
            ElementChanged?.Invoke(this, OperationStackEvent.Delete);
        }
    }
}
