using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IdrsZone;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// Edits a zone's name, kind and whether it is searched anywhere on the page, and shows the
    /// value read in it. Used as a wizard page and, through Edit, in a dialog. Nothing is written
    /// to the zone before EndEdit; CancelEdit leaves it as it was.
    /// </summary>
    public partial class ZoneProperties : WizardPageControl
    {
        private Zone _zone;
        private bool _isCreating;

        public ZoneProperties(Zone zone, bool create)
        {
            InitializeComponent();
            cbxType.ItemsSource = Enumerable.Range(0, 12).Select(type => new KeyValuePair<byte, string>((byte)type, ZoneNames.GetName((byte)type))).ToList();
            Set(zone, create);
        }

        /// <summary>Empty, as a panel of the main window; the zone is given later (Zone).</summary>
        public ZoneProperties() : this(null, false)
        {
        }

        /// <summary>The zone shown (an existing one: its value is shown too).</summary>
        public Zone Zone
        {
            get => _zone;
            set => Set(value, false);
        }

        /// <summary>Points the page at another zone (create: the zone is being added).</summary>
        public void Set(Zone zone, bool create)
        {
            _zone = zone;
            _isCreating = create;
            ShowZone();
        }

        private void ShowZone()
        {
            txtName.Object = _zone;
            cbxType.SelectedValue = _zone?.Type;
            cbxAnywhere.IsChecked = _zone?.IsAnywhere;
            txtValue.Text = _zone != null && _zone.HasValue ? _zone.Value : string.Empty;
            Helper.SetVisibility(!_isCreating, lblValue, txtValue);
        }

        public override bool IsValid()
        {
            return _zone != null && !txtName.HasError && cbxType.SelectedValue is byte;
        }

        public override void BeginEdit()
        {
            ShowZone();
            txtName.SetFocus();
        }

        public override void EndEdit()
        {
            if (_zone == null)
                return;
            txtName.ForceSave();
            if (cbxType.SelectedValue is byte)
                _zone.Type = (byte)cbxType.SelectedValue;
            _zone.IsAnywhere = cbxAnywhere.IsChecked == true;
            _zone.OnPropertyChanged("Settings");
        }

        public override void CancelEdit()
        {
            ShowZone();
        }

        public override void SetFocus()
        {
            txtName.SetFocus();
        }

        /// <summary>Edits the zone's properties in a dialog; true when accepted.</summary>
        public static bool Edit(Zone zone, string title, Window owner)
        {
            var dialog = new ContentDialog(new ZoneProperties(zone, false), title)
            {
                Owner = owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            return dialog.ShowDialog() == true;
        }

        /// <summary>Shows the value read in the zone.</summary>
        public static void ShowValue(Zone zone, string title, Window owner)
        {
            CMessageBox.Show(owner, zone.HasValue ? zone.Value : string.Empty, title, eMessageBoxButton.OK, eMessageBoxImage.Information);
        }
    }
}
