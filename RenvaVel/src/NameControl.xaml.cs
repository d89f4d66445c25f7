using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// Edits the name of an object of the project tree. A name is wrong when it is empty, holds a
    /// character that is not a letter, digit, '_' or '-' (names are used in expressions), or is
    /// taken by a sibling (ignoring case). The name is written back when the box loses the focus
    /// or on ForceSave, and only when it is right.
    /// </summary>
    public partial class NameControl : UserControl
    {
        private IHierarchicalData _object;

        public NameControl()
        {
            InitializeComponent();
        }

        public IHierarchicalData Object
        {
            get { return _object; }
            set
            {
                _object = value;
                txtName.Text = value?.DisplayName ?? string.Empty;
                Check();
            }
        }

        public bool HasError { get; private set; }

        public void SetFocus()
        {
            txtName.Focus();
            txtName.SelectAll();
        }

        public void ForceSave()
        {
            if (_object != null && !HasError && _object.DisplayName != txtName.Text)
            {
                // A field is found, and its variable made, by its Name.
                if (_object is FieldDescriptor field)
                    field.Name = txtName.Text;
                _object.DisplayName = txtName.Text;
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Check();
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            ForceSave();
        }

        private void Check()
        {
            var name = txtName.Text;
            string error = null;
            if (string.IsNullOrWhiteSpace(name))
                error = LocalizeDictionary.GetString("NameEmpty");
            else if (name.Any(c => !char.IsLetterOrDigit(c) && c != '_' && c != '-'))
                error = LocalizeDictionary.GetString("NameInvalid");
            else if (_object?.Parent?.Children != null &&
                     _object.Parent.Children.OfType<IHierarchicalData>().Any(sibling => sibling != _object &&
                         string.Equals(sibling.DisplayName, name, StringComparison.InvariantCultureIgnoreCase)))
                error = LocalizeDictionary.GetString("NameExists");

            HasError = error != null;
            txtName.ToolTip = error;
            txtName.BorderBrush = HasError ? Brushes.Red : SystemColors.ControlDarkBrush;
        }
    }
}
