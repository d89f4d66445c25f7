/*
 * Edits one FieldDescriptor held as DataContext inside a dialog. A DataContext change clones the
 * descriptor into a backup and syncs the type combo box, while UpdateControls shows, hides and
 * enables option groups and rebuilds expression samples by the field's base type. BeginEdit
 * snapshots state that CancelEdit restores and EndEdit compares against. _isRefreshing is shared
 * by Refresh and OnTypeChanged so a selection made by code is not taken as a user type change.
 * Structure fields list child fields, which are added and edited through FieldDialog with names
 * made unique by ValidateName.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IPSxCore;

namespace RenvaVel
{
    
    /// <summary>
    /// Interaction logic for FieldDescriptorControl.xaml
    /// </summary>
    public partial class FieldDescriptorControl : EditableControl
    {
        /// <summary>
        /// Passed to the FieldDescriptor copy constructor each time a backup is cloned.
        /// </summary>
        private readonly FieldDescriptorCollection _clipboard = new FieldDescriptorCollection();
        /// <summary>
        /// Snapshot of the descriptor that CancelEdit copies back; null until the first clone.
        /// </summary>
        private FieldDescriptor _backup;

        /// <summary>
        /// Provider parameter as it was at BeginEdit, so EndEdit can tell whether it changed.
        /// </summary>
        private string _valuesProviderParameter;

        /// <summary>
        /// Starts true so OnTypeChanged ignores selection changes until Loaded clears it.
        /// </summary>
        private bool _isRefreshing = true;

        public FieldDescriptorControl(FieldDescriptor fieldDescriptor) : this()
        {
            DataContext = fieldDescriptor;

            // Child fields get the DefaultNoTable type list in place of the Types.Default list set
            // by the parameterless constructor.
            if (this.Descriptor?.ParentField != null)
            {
                var types = Types.DefaultNoTable;
                cbxTypes.ItemsSource = types;
            }
            UpdateControls();
        }

        public FieldDescriptorControl()
        {
            InitializeComponent();

            // Selecting a child field re-runs UpdateControls so the Edit and Delete buttons follow
            // the selection.
            lstFields.SelectionChanged += LstFields_SelectionChanged;
            cbxTypes.ItemsSource = Types.Default;
            Loaded += OnLoaded;
            DataContextChanged += OnDataContextChanged;
            UpdateControls();
        }

        private void LstFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Invoked when this window has finished loading
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Clears the initial guard; Refresh is skipped when no descriptor is bound yet.
            _isRefreshing = false;
            if (DataContext != null)
                Refresh();
        }

        public FieldDescriptor Descriptor
        {
            get { return DataContext as FieldDescriptor; }
            set
            {
                // Clearing first makes DataContextChanged fire even when the same object is
                // assigned again, which forces a new backup and refresh.
                DataContext = null;
                DataContext = value;
            }
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Non-descriptor values, including null, are ignored here.
            var fieldDescriptor = e.NewValue as FieldDescriptor;
            if (fieldDescriptor != null)
            {
                ForceRefresh(fieldDescriptor);
            }
        }

        private void ForceRefresh(FieldDescriptor field)
        {
            if (field == null)
                return;
            // Each new descriptor gets a fresh backup before the combo box is synced.
            _backup = new FieldDescriptor(field, _clipboard); //clone (for the cacel)
            Refresh();
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private void btnClearDataSource_Click(object sender, RoutedEventArgs e)
        {
            Descriptor.ValuesProviderParameter = null;
        }

        public override bool IsValid()
        {
            // Only the name box's error state decides validity.
            return (!txtName.HasError);
        }

        /// <summary>
        /// Invoked when edit begins
        /// </summary>
        public override void BeginEdit()
        {
            if (DataContext == null)
                return;

            // The first backup uses the copy constructor with the clipboard; later calls use
            // Clone.
            if (_backup == null)
            {
                _backup = new FieldDescriptor(Descriptor, _clipboard); //clone (for the cacel)
            }
            else
            {
                _backup = Descriptor.Clone() as FieldDescriptor;
            }

            _valuesProviderParameter = Descriptor.ValuesProviderParameter;

            // Resetting ItemsSource to null first makes the combo box re-read the current data
            // source list.
            cbxDataSource.ItemsSource = null;
            cbxDataSource.ItemsSource = DataSourceContext.Instance.DataSources;

            // Writes back the value saved above so the ItemsSource reset cannot leave it changed.
            Descriptor.ValuesProviderParameter = _valuesProviderParameter;

            txtName.Object = Descriptor;
            UpdateControls();
            txtName.SetFocus();
        }

        /// <summary>
        /// Invoked when edit is cancelled
        /// </summary>
        public override void CancelEdit()
        {
            if (DataContext != null)
            {
                // Without a backup there is nothing to restore and the descriptor keeps its edits.
                if (_backup != null)
                    Descriptor.Copy(_backup);
            }
        }

        /// <summary>
        /// Invoked when edit is done
        /// </summary>
        public override void EndEdit()
        {
            if (DataContext == null)
                return;

            // The provider is updated only when the parameter differs from the one saved in
            // BeginEdit.
            if (Descriptor.ValuesProviderParameter != _valuesProviderParameter)
                Descriptor.UpdateProvider();

            txtName.ForceSave();
        }


        /// <summary>
        /// Refreshes the labels from the locale
        /// </summary>
        private void Refresh()
        {
            var fieldDescriptor = Descriptor;

            // Raising the guard makes OnTypeChanged skip the SelectionChanged this assignment
            // triggers; callers ensure a descriptor is bound.
            _isRefreshing = true;

            cbxTypes.SelectedItem = fieldDescriptor.Type;

            _isRefreshing = false;
        }

	    /// <summary>
	    /// Rebuilds the whole form from the descriptor's current type; it returns early when there
	    /// is no descriptor or no type, leaving controls as they were.
	    /// </summary>
	    private void UpdateControls()
	    {
            if (Descriptor == null) 
                return;
            

		    var isChildField = this.Descriptor.ParentField != null;
		    var isStruct = Descriptor.Type != null && Descriptor.Type.BaseType == BaseType.Structure;
		    // isTiffImage is true when the type name equals Supplier, ignoring case.
		    var isTiffImage = Descriptor.Type != null && Descriptor.Type.Name.Equals("Supplier", StringComparison.InvariantCultureIgnoreCase);
            if (Descriptor.Type == null)
                return;

            // The type editor button is enabled only for Double, Decimal, Float and Month.
            if (Descriptor.Type.BaseType == BaseType.Double ||
                Descriptor.Type.BaseType == BaseType.Decimal ||
                Descriptor.Type.BaseType == BaseType.Float ||
                Descriptor.Type.BaseType == BaseType.Month)
                btnEditType.IsEnabled = true;
            else
                btnEditType.IsEnabled = false;

            // Formula samples are cleared and rebuilt from the full default list each time.
            Formula.Samples = null;
            Formula.Samples = ExpressionExtension.AddExpressions(this.Formula.Samples);

            // Type-specific condition samples, e.g. for String the empty, equals and contains
            // checks.
            var newSamples = new ObservableCollection<ExpressionSample>();

            if (Descriptor.Type.BaseType == BaseType.String)
            {
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("IsNotNullOrEmptyExpr"), "!IsNullOrEmpty(Field)"));
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("Equals"), "Field == \"abc\""));
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("Contains"), "Contains(Field, \"abc\")"));
            }

            if (Descriptor.Type.BaseType == BaseType.Money
                || Descriptor.Type.BaseType == BaseType.Double
                || Descriptor.Type.BaseType == BaseType.Decimal
                || Descriptor.Type.BaseType == BaseType.Float) 
            {
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("NotZeroExpr"), "Double(Field) != 0"));
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("LessThanExpr"), "Double(Field) < 0"));
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("GreaterThanExpr"), "Double(Field) > 0"));
            }

            if (Descriptor.Type.BaseType == BaseType.Integer)
            {
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("NotZeroExpr"), "Integer(Field) != 0"));
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("LessThanExpr"), "Integer(Field) < 0"));
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("GreaterThanExpr"), "Integer(Field) > 0"));
            }

            if (Descriptor.Type.BaseType == BaseType.DateTime || Descriptor.Type.BaseType == BaseType.FiscalPeriod
                || Descriptor.Type.BaseType == BaseType.Month)
            {
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("PastExpr"), "DateTime(Field) < Now"));
                newSamples.Add(new ExpressionSample(LocalizeDictionary.GetString("FutureExpr"), "DateTime(Field) > Now"));
            }

            Condition.Samples = null;
            // Condition defaults omit functions and lookups.
            Condition.Samples = ExpressionExtension.AddExpressions(this.Condition.Samples, includeFunctions: false, includeLookups: false);
            // Each sample is inserted at index 0, so they end up on top in reverse order: for
            // String the list starts Contains, Equals, IsNotNullOrEmpty.
            foreach(var sample in newSamples)
                Condition.Samples.Insert(0, sample);

            // Format samples are built fresh; only date-like types get entries, every other type
            // gets an empty list.
            newSamples = new ObservableCollection<ExpressionSample>();
            

            if (Descriptor.Type.BaseType == BaseType.DateTime  || Descriptor.Type.BaseType == BaseType.FiscalPeriod
                || Descriptor.Type.BaseType == BaseType.Month)
            {
                newSamples.Add(new ExpressionSample("DD MM YYYY", "String(DateTime(Field), \"dd MM yyyy\")"));
                newSamples.Add(new ExpressionSample("MM DD YYYY", "String(DateTime(Field), \"MM dd yyyy\")"));
            }

            Format.Samples = newSamples;


            // The format control gets the descriptor for Double, Decimal, Float and Month, and
            // null otherwise.
            if (Descriptor.Type.BaseType == BaseType.Double
                || Descriptor.Type.BaseType == BaseType.Decimal
                || Descriptor.Type.BaseType == BaseType.Float
                || Descriptor.Type.BaseType == BaseType.Month)
            {
                Format.FieldDescriptor = Descriptor;
            }
            else
            {
                Format.FieldDescriptor = null;
            }
            
            // Options ... the whole group
            lblOptions.Visibility = Descriptor.Type.BaseType == BaseType.String
                || Descriptor.Type.BaseType == BaseType.Money
                || Descriptor.Type.BaseType == BaseType.Double
                || Descriptor.Type.BaseType == BaseType.Integer
                || Descriptor.Type.BaseType == BaseType.Decimal
                || Descriptor.Type.BaseType == BaseType.Float ? Visibility.Visible : Visibility.Collapsed;


            // Money shares the double options group with Double, Decimal and Float.
            var doubleOption = Descriptor.Type.BaseType == BaseType.Money
                || Descriptor.Type.BaseType == BaseType.Double
                || Descriptor.Type.BaseType == BaseType.Decimal
                || Descriptor.Type.BaseType == BaseType.Float;
            grdDoubleOptions.Visibility = doubleOption ? Visibility.Visible : Visibility.Collapsed;

            grdStringOptions.Visibility = Descriptor.Type.BaseType == BaseType.String ? Visibility.Visible : Visibility.Collapsed;
            grdIntegerOptions.Visibility = Descriptor.Type.BaseType == BaseType.Integer  ? Visibility.Visible : Visibility.Collapsed;
            // Format is hidden for Bool, structures and isTiffImage types, and for one specific
            // assembly name.
            var isFormatVisible = Descriptor.Type.BaseType != BaseType.Bool && !isStruct && !isTiffImage;
            isFormatVisible &= SystemVariables.AssemblyName != "IPSxForXtract";
            lblFormat.Visibility = isFormatVisible ? Visibility.Visible : Visibility.Collapsed;
            Format.Visibility = isFormatVisible ? Visibility.Visible : Visibility.Collapsed;

            lblFormula.Visibility = Descriptor.Type == null || isStruct ? Visibility.Collapsed : Visibility.Visible;
            Formula.Visibility = Descriptor.Type == null || isStruct ? Visibility.Collapsed : Visibility.Visible;

            // Data source controls are hidden for child fields, structures and isTiffImage types.
            lblDataSource.Visibility = Descriptor.Type == null || isChildField || isStruct || isTiffImage ? Visibility.Collapsed : Visibility.Visible;
            grdDatasource.Visibility = Descriptor.Type == null || isChildField || isStruct || isTiffImage ? Visibility.Collapsed : Visibility.Visible;
            cbxDataSource.Visibility = Descriptor.Type == null || isChildField || isStruct || isTiffImage ? Visibility.Collapsed : Visibility.Visible;
            btnDataSource.Visibility = Descriptor.Type == null || isChildField || isStruct || isTiffImage ? Visibility.Collapsed : Visibility.Visible;
            

            // The child field list shows only for structures; Edit and Delete need a selected
            // child.
            grdFields.Visibility = isStruct ? Visibility.Visible : Visibility.Collapsed;
            lblFields.Visibility = isStruct ? Visibility.Visible : Visibility.Collapsed;
            EditField.IsEnabled = (lstFields.SelectedItem != null);
            DeleteField.IsEnabled = (lstFields.SelectedItem != null);

            cbxHistory.Visibility = isStruct ? Visibility.Collapsed : Visibility.Visible;
            cbxOverwrite.Visibility = isStruct ? Visibility.Collapsed : Visibility.Visible;
            lblCondition.Visibility = isStruct ? Visibility.Collapsed : Visibility.Visible;
            Condition.Visibility = isStruct ? Visibility.Collapsed : Visibility.Visible;
            // History can be toggled only while VisibleLines is below 2.
            cbxHistory.IsEnabled = Descriptor.VisibleLines < 2;
	    }

	    private void OnTypeChanged(object sender, SelectionChangedEventArgs e)
	    {
	        // Ignores changes made by Refresh or before Loaded, and selections that add nothing.
	        if (_isRefreshing || e.AddedItems.Count <= 0) return;
	        if (!(e.AddedItems[0] is IPSxCore.Type type)) return;
	        // Writes the new type straight into the descriptor, so CancelEdit depends on the
	        // backup to undo it.
	        Descriptor.Type = type;
	        UpdateControls();
	    }

        private void btnEditType_Click(object sender, RoutedEventArgs e)
        {
            Core.Wizard.Show(Descriptor);
        }

        private void btnAddField_Click(object sender, RoutedEventArgs e)
        {
            // A new child starts named Field and is opened in creating mode; it is added only when
            // the dialog returns true.
            var newField = new FieldDescriptor("Field");
            if (FieldDialog.Edit(newField, true) == true)
            {
				// Renamed before being added, so it is compared only against existing children.
				ValidateName(newField);
                if (!(DataContext is FieldDescriptor descriptor)) return;
                descriptor.Add(newField);
                UpdateControls();
            }

        }

        private void btnDeleteField_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstFields.SelectedItem is FieldDescriptor selectedField)) 
                return;

            if (!(DataContext is FieldDescriptor parentField)) return;
            // Removes the selected child from the bound structure, then refreshes button states.
            parentField.Remove(selectedField);
            UpdateControls();
        }

        private void btnEditField_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstFields.SelectedItem is FieldDescriptor selectedField))
                return;

            // UpdateControls runs even when the dialog is cancelled.
            if (FieldDialog.Edit(selectedField) == true)
            {
				ValidateName(selectedField);
            }
            UpdateControls();
        }

        private void lstFields_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click reuses the Edit handler, so it does nothing without a selected child.
            this.btnEditField_Click(sender, e);
        }



		/// <summary>
		/// Makes the field's DisplayName unique among the bound descriptor's children, ignoring
		/// case and skipping the field itself. With fieldName Field, counter 0 and children Field
		/// and Field1, the first pass matches Field and sets counter 1, the second matches Field1
		/// and sets 2, and the third finds nothing, giving Field2.
		/// </summary>
		private void ValidateName(FieldDescriptor fieldDescriptor)
		{
			string fieldName = fieldDescriptor.DisplayName;
			// GetCounter takes fieldName by ref and yields a counter or null; null counts as 0,
			// which means no suffix.
			int counter = IHierarchicalDataExtensions.GetCounter(ref fieldName) ?? 0;

		    if (!(DataContext is FieldDescriptor descriptor)) return;
		    bool found;
		        var suffix = counter == 0 ? "" : counter.ToString();
			do
			{
				found = false;
				foreach (FieldDescriptor child in descriptor)
				{
					if (child.DisplayName.Equals(fieldName + suffix, StringComparison.InvariantCultureIgnoreCase) && !child.Equals(fieldDescriptor))
					{
						counter++;
						found = true;
					}
				}
			    // The suffix is recomputed only after a full pass, and the loop repeats until a
			    // pass finds no clash.
			    suffix = counter == 0 ? "" : counter.ToString();
            } while (found);

			fieldDescriptor.DisplayName = fieldName + suffix;
		}

        private void btnVariablesUp(object sender, MouseButtonEventArgs e)
        {
            popVariables.IsOpen = false;
        }
     
        private void btnVariablesDown(object sender, MouseButtonEventArgs e)
        {
            // The popup binds to the same descriptor as the control.
            popVariables.DataContext = DataContext;
            popVariables.IsOpen = true;
        }

        public override bool CanCancel()
        {
            return true;
        }

        private void NumericUpDown_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Re-runs UpdateControls after any numeric change, which also re-reads VisibleLines
            // for cbxHistory.
            UpdateControls();
        }
    }

}
