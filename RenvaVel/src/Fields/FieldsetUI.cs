using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using IPSxCore;

namespace RenvaVel.Fields
{
    public delegate void FocusChangedHandler(object sender);

    /// <summary>The commands of the fields panel.</summary>
    public static class FieldsetCommands
    {
        /// <summary>Adds a field to the document type of the shown node (needs the design permission).</summary>
        public static readonly RoutedUICommand CreateField = new RoutedUICommand(LocalizeDictionary.GetString("CreateField"), "CreateField", typeof(FieldsetCommands));
    }

    /// <summary>Which fields panel the navigation commands work on.</summary>
    public class FieldsetController
    {
        public static FieldsetController Instance { get; } = new FieldsetController();

        public FieldsetUI Fieldset { get; set; }
    }

    /// <summary>
    /// The index fields of a node (batch, document or page): a label and a text box a field, the
    /// wrong ones marked red with the reason as tool tip. Typing sets the field's value (which
    /// validates it); a zone dropped on the panel gives its value to the focused field. The panel
    /// whose field takes the focus is told to FocusChangedEvent.
    /// </summary>
    public class FieldsetUI : EditableControl
    {
        private static readonly List<WeakReference> instances = new List<WeakReference>();
        private static bool isInputDisabled;

        private readonly Grid _grid = new Grid();
        private readonly Dictionary<Field, TextBox> _boxes = new Dictionary<Field, TextBox>();
        private Node _node;
        private Field _focusedField;

        public FieldsetUI()
        {
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Content = new ScrollViewer { Content = _grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            instances.Add(new WeakReference(this));
        }

        public static event FocusChangedHandler FocusChangedEvent;

        /// <summary>No field can be typed in (while the program works on the batch).</summary>
        public static bool IsInputDisabled
        {
            get { return isInputDisabled; }
            set
            {
                isInputDisabled = value;
                foreach (var fieldset in Instances)
                    fieldset.UpdateReadOnly();
            }
        }

        public static bool IsScanning { get; set; }

        private static IEnumerable<FieldsetUI> Instances
        {
            get
            {
                instances.RemoveAll(reference => !reference.IsAlive);
                return instances.Select(reference => reference.Target as FieldsetUI).Where(fieldset => fieldset != null).ToList();
            }
        }

        /// <summary>The panel showing field, null when none does.</summary>
        public static FieldsetUI GetOwner(Field field)
        {
            return field == null ? null : Instances.FirstOrDefault(fieldset => fieldset._boxes.ContainsKey(field));
        }

        /// <summary>Takes the focus mark off every panel.</summary>
        public static void UnselectField()
        {
            foreach (var fieldset in Instances)
                fieldset.FocusedItem = null;
        }

        public Node Node
        {
            get { return _node; }
            set
            {
                _node = value;
                Create();
            }
        }

        /// <summary>The node's item that holds the fields, null when it has none.</summary>
        public ItemWithFields FieldsSource
        {
            get { return _node?.Item as ItemWithFields; }
        }

        public bool HasDesignPermission { get; set; }

        /// <summary>The field whose subfields the panel shows (a table), null for the node's own fields.</summary>
        public Field Field { get; set; }

        /// <summary>
        /// Adds a field, edited in the field dialog, to the type of the shown node, then makes the
        /// panel's rows again.
        /// </summary>
        public void CreateFieldCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var type = FieldsSource?.IndexingType;
            if (type == null)
                return;
            // Among the type's fields while the dialog runs, so its name check sees the others.
            var descriptor = new FieldDescriptor("Field", type.Fields);
            if (FieldDialog.Edit(descriptor, true) != true)
            {
                type.Fields.Remove(descriptor);
                return;
            }
            // The item makes its fields again when its type's descriptors change (shown node).
            Create();
        }

        public Field FocusedField
        {
            get { return _focusedField; }
        }

        /// <summary>The text box of the focused field; null takes the focus mark off.</summary>
        public object FocusedItem
        {
            get { return _focusedField != null && _boxes.ContainsKey(_focusedField) ? _boxes[_focusedField] : null; }
            set
            {
                var box = value as TextBox;
                _focusedField = box == null ? null : _boxes.FirstOrDefault(pair => pair.Value == box).Key;
            }
        }

        public void Set(Node node)
        {
            Node = node;
        }

        /// <summary>Builds the rows of the fields of the shown node.</summary>
        public void Create()
        {
            _grid.Children.Clear();
            _grid.RowDefinitions.Clear();
            _boxes.Clear();
            _focusedField = null;
            var fields = FieldsSource?.Fields;
            Visibility = fields == null ? Visibility.Collapsed : Visibility.Visible;
            if (fields == null)
                return;
            var row = 0;
            foreach (var field in fields)
            {
                _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var label = new Label { Content = field.DisplayName };
                var box = new TextBox { Margin = new Thickness(2), DataContext = field };
                box.SetBinding(TextBox.TextProperty, new Binding(nameof(Field.ValueAsString)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
                box.GotKeyboardFocus += (s, e) => OnFieldFocused(field);
                Grid.SetRow(label, row);
                Grid.SetRow(box, row);
                Grid.SetColumn(box, 1);
                _grid.Children.Add(label);
                _grid.Children.Add(box);
                _boxes[field] = box;
                row++;
            }
            UpdateReadOnly();
            Refresh();
        }

        /// <summary>Shows the fields' values and validity again.</summary>
        public void Refresh()
        {
            foreach (var pair in _boxes)
            {
                BindingOperations.GetBindingExpression(pair.Value, TextBox.TextProperty)?.UpdateTarget();
                ShowValidity(pair.Key, pair.Value);
            }
        }

        /// <summary>Checks every field of the node; true when all are right.</summary>
        public bool Validate()
        {
            var valid = true;
            foreach (var pair in _boxes)
            {
                valid &= pair.Key.Validate(_node);
                ShowValidity(pair.Key, pair.Value);
            }
            return valid;
        }

        public void FocusField(Field field)
        {
            TextBox box;
            if (field != null && _boxes.TryGetValue(field, out box))
            {
                box.Focus();
                box.SelectAll();
            }
        }

        public bool CanDrop(SimpleDropInfo info)
        {
            return !IsInputDisabled && info.CurrentObject is Zone && _boxes.Count > 0;
        }

        public bool OnDrop(SimpleDropInfo info)
        {
            return OnDrop(info, false);
        }

        /// <summary>
        /// Gives the dropped zone's value to the field named as the zone, else (or always with
        /// toFocused) to the focused field.
        /// </summary>
        public bool OnDrop(SimpleDropInfo info, bool toFocused)
        {
            var zone = info?.CurrentObject as Zone;
            if (zone == null || IsInputDisabled)
                return false;
            var field = toFocused ? null : _boxes.Keys.FirstOrDefault(f => string.Equals(f.Name, zone.DisplayName, StringComparison.InvariantCultureIgnoreCase));
            field = field ?? _focusedField;
            if (field == null || !field.IsEditable)
                return false;
            field.Value = zone.HasValue ? zone.Value : string.Empty;
            Refresh();
            return true;
        }

        public override bool IsValid()
        {
            return _boxes.Keys.All(field => field.IsValid);
        }

        public override void BeginEdit()
        {
            FieldsSource?.BeginEdit();
        }

        public override void EndEdit()
        {
            foreach (var box in _boxes.Values)
                BindingOperations.GetBindingExpression(box, TextBox.TextProperty)?.UpdateSource();
            FieldsSource?.EndEdit();
        }

        public override void CancelEdit()
        {
            FieldsSource?.CancelEdit();
            Refresh();
        }

        private void OnFieldFocused(Field field)
        {
            _focusedField = field;
            FocusChangedEvent?.Invoke(this);
        }

        private void UpdateReadOnly()
        {
            foreach (var pair in _boxes)
                pair.Value.IsReadOnly = IsInputDisabled || !pair.Key.IsEditable;
        }

        private static void ShowValidity(Field field, TextBox box)
        {
            box.BorderBrush = field.IsValid ? SystemColors.ControlDarkBrush : Brushes.Red;
        }
    }
}
