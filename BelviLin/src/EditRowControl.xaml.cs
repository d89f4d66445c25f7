/*
 * Builds a form for editing one row of a DataFile, or for creating a new row, and shows it in a
 * ContentDialog. The constructor copies the row's cell values, or the header defaults for a new
 * row, into a string list through BeginEdit; Create then adds a label and an editor for each
 * visible header. Editors keep their column index in Tag, and their change handlers validate
 * against the file, paint the InvalidValue brush on failure and write into the list. EndEdit
 * copies the list back into the file and validates that row again. Two converters turn a row's
 * per-column IsValid flag into a brush or a visibility for bindings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using WPFLocalizeExtension.Engine;

namespace BelviLin
{
    public partial class EditRowControl : RenvaVel.EditableControl
    {
        /// <summary>
        /// Holds the dialog from the most recent ShowDialog call; each call replaces it.
        /// </summary>
        static RenvaVel.ContentDialog _dlg = null;

        DataFile _file = null;
        /// <summary>
        /// Row being edited, or a negative value for a new row.
        /// </summary>
        int _index = 0;
        /// <summary>
        /// One string per header in header order, hidden columns included, so a column index
        /// reaches its value directly.
        /// </summary>
        List<string> _values = null;
        public EditRowControl(DataFile file, int index)
        {
            _file = file;
            _index = index;
            // DataContext is set before InitializeComponent so that XAML bindings resolve against
            // this control; BeginEdit has to run before Create, which reads _values.
            DataContext = this;
            InitializeComponent();
            BeginEdit();
            Create();
        }

        void Create()
        {
            var visible = DataFile.Instance.Headers.FindAll(p => p.IsVisible);
            foreach (DataHeader item in visible)
            {
                // index is the header's position among all headers and selects the value and the
                // validation column; row is its position among the visible headers and places the
                // controls. With headers A (hidden), B and C, B gets index 1 and row 0.
                int index = DataFile.Instance.Headers.IndexOf(item);
                int row = visible.IndexOf(item);

                Grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                string text = _values[index];

                FrameworkElement label = new Label() { DataContext = this, Content = item.Name, HorizontalAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Top};
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);
                Grid.Children.Add(label);

                Control box = null;
                // A header with a Values list gets a drop-down of those values; any other header
                // gets free text.
                if (item.Values != null)
                    box = CreateComboBox(item.Values, index, text);
                else
                    box = CreateTextBox(index, text);
                Grid.SetColumn(box, 1);
                Grid.SetRow(box, row);
                Grid.Children.Add(box);

                // A null value makes Validate check the stored value, so a control opens already
                // marked when its initial value fails.
                if (!Validate(index, null))
                    box.Background = Application.Current.Windows[0].FindResource("InvalidValue") as SolidColorBrush;
            }
        }

        ComboBox CreateComboBox(System.Collections.IEnumerable itemSource, int tag, string text)
        {
            ComboBox box = new ComboBox() { DataContext = this, VerticalContentAlignment = VerticalAlignment.Top, MaxDropDownHeight = 200, ItemsSource = itemSource };
            box.Tag = tag;
            box.Text = text;
            // SelectedItem takes effect only when itemSource holds an item equal to text.
            box.SelectedItem = text;
            // The handler is attached after the initial selection is set, so setting up the box
            // does not run it.
            box.SelectionChanged += OnSelectionChanged;
            return box;
        }

        TextBox CreateTextBox(int tag, string text)
        {
            TextBox box = new TextBox() { DataContext = this, VerticalContentAlignment = VerticalAlignment.Top };
            box.Tag = tag;
            box.Text = text;
            // Subscribed after Text is set, so the initial value does not fire the handler.
            box.TextChanged += OnTextChanged;
            return box;
        }

        bool Validate(int column, string value = null)
        {
            if (value == null)
                value = _values[column];
            string reason = "";
            // Only the pass or fail result is used; the reason text is discarded.
            return _file.Validate(column, value, ref reason);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = sender as TextBox;
            int column = (int)box.Tag;
            if (!Validate(column, box.Text))
                box.Background = Application.Current.Windows[0].FindResource("InvalidValue") as SolidColorBrush;
            else
                box.Background = Brushes.Transparent;
            // The value is stored even when it fails validation, so an invalid value can still
            // reach the file in EndEdit.
            _values[column] = box.Text;
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            int column = (int)box.Tag;
            // With nothing selected, the typed text is validated instead.
            if (!Validate(column, box.SelectedValue == null ? box.Text : box.SelectedValue.ToString()))
                box.Background = Application.Current.Windows[0].FindResource("InvalidValue") as SolidColorBrush;
            else
                box.Background = Brushes.Transparent;
            // The stored value comes from the selected item, as does the value validated above.
            _values[column] = box.SelectedValue.ToString();
        }

        public override bool CanAccept()
        {
            // Accepting is allowed once at least one value is neither null nor empty; a form with
            // every value empty cannot be accepted.
            return _values.Exists(p => !String.IsNullOrEmpty(p));
        }

        public override void BeginEdit()
        {
            _values = new List<string>();
            if (_index < 0)
            {
                foreach (var item in _file.Headers)
                    _values.Add(item.DefaultValue);
            }
            else
            {
                // The cell strings are copied, so edits do not reach the file until EndEdit.
                foreach (var item in _file.Rows[_index])
                    _values.Add(item.Data);
            }
        }

        public override void EndEdit()
        {
            if (_index < 0)
            {
                List<DataValue> row = new List<DataValue>();
                for (int i = 0; i < _values.Count; i++)
                    row.Add(new DataValue(_values[i]));
                // The new row is appended and then validated by its index, which is Count - 1
                // after the add.
                _file.Rows.Add(row);
                _file.Validate(_file.Rows.Count - 1);
            }
            else
            {
                // Cells are overwritten in place; _values was built from this same row, so the
                // counts match.
                for (int i = 0; i < _values.Count; i++)
                    _file.Rows[_index][i].Data = _values[i];
                _file.Validate(_index);
            }
        }

        public static bool? ShowDialog(DataFile file, int index = -1, System.Windows.Window owner = null, string title = null, string description = null, WindowStartupLocation location = WindowStartupLocation.CenterOwner)
        {
            // Without an owner the main window is used; a negative index selects the "Create"
            // title, and any other index selects "EditProject".
            if (owner == null)
                owner = Application.Current.MainWindow;
            if (String.IsNullOrEmpty(title))
                title = index < 0 ? LocalizeDictionary.GetString("Create") : LocalizeDictionary.GetString("EditProject");
            if (String.IsNullOrEmpty(description))
                description = index < 0 ? LocalizeDictionary.GetString("Create") : LocalizeDictionary.GetString("EditProject");
            EditRowControl control = new EditRowControl(file, index);
            // The dialog opens at 480 by 600 and can be resized with the grip.
            _dlg = new RenvaVel.ContentDialog(control, title, System.Windows.Controls.ScrollBarVisibility.Auto, System.Windows.Controls.ScrollBarVisibility.Auto, true, true, true, false, null, true)
            {
                Owner = owner,
                UserIcon = Application.Current.TryFindResource("DocumentImage") as ImageSource,
                WindowStartupLocation = location,
                Description = null,
                Width = 480,
                Height = 600,
                ResizeMode = ResizeMode.CanResizeWithGrip
            };
            return _dlg.ShowDialog();
        }
    }

    public class IsValidToBrushConverter : IValueConverter
    {
        /// <summary>
        /// value must be the row as a List&lt;DataValue&gt; and parameter the column index as a
        /// boxed int; an invalid cell yields the InvalidValue resource, and a valid one yields
        /// UnsetValue, so the target keeps its normal value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<DataValue> row = value as List<DataValue>;
            if (row == null || parameter == null)
                return DependencyProperty.UnsetValue;
            return row[(int)parameter].IsValid ? DependencyProperty.UnsetValue : Application.Current.Windows[0].FindResource("InvalidValue");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back is not supported.
            throw new NotSupportedException();
        }
    }

    public class IsValidToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<DataValue> row = value as List<DataValue>;
            if (row == null || parameter == null)
                return DependencyProperty.UnsetValue;
            // Hidden keeps the element's layout space, so the layout does not shift when a cell's
            // validity changes.
            return row[(int)parameter].IsValid ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, like the brush converter.
            throw new NotSupportedException();
        }
    }
}
