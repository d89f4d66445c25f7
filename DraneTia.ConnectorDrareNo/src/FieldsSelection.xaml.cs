/*
 * Builds a wizard page that pairs each index field of the chosen target object with a source value
 * from the current project. Load resolves the object id, has the settings fetch its index fields,
 * then runs Fill on the dispatcher to create one Mapping row per field, preselecting any source
 * already present in Settings.FieldsMapping. Save and Validate rebuild Settings.FieldsMapping from
 * those rows. The page never offers Next, and Finish depends on every row being valid.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using RenvaVel;
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
	/// <summary>
	/// Interaction logic for FieldsSelection.xaml
	/// </summary>
	public partial class FieldsSelection : WizardPageControl
	{
		public ConnectorDrareNoSettings Settings { get; set; }

		/// <summary>
		/// Rows bound to the view; Fill rebuilds them, and IsValid and UpdateFieldsMapping read
		/// them.
		/// </summary>
		private readonly ObservableCollection<Mapping> _mapping = new ObservableCollection<Mapping>();

		public ObservableCollection<Mapping> Mapping
		{
			get { return _mapping; }
		}

		public override string GetDescription()
		{
			return LocalizeDictionary.GetString("DefineFieldMapping");
		}

		public FieldsSelection(ConnectorDrareNoSettings settings)
		{
			Settings = settings;
			DataContext = this;
			InitializeComponent();
		}

		private void Fill()
		{
			if (Settings == null)
				return;

			_mapping.Clear();

			// With zero index fields the grid collapses and the NoFields element shows instead.
			Fields.Visibility = Settings.IndexFields.Count>0 ? Visibility.Visible : Visibility.Collapsed;
			NoFields.Visibility = Settings.IndexFields.Count < 1 ? Visibility.Visible : Visibility.Collapsed;

			foreach (IndexField indexField in Settings.IndexFields)
			{
				string source = "";
				string target = Settings.Normalize(indexField.Name);
				foreach (FieldMapping mapping in Settings.FieldsMapping)
				{
					// An existing mapping matches by normalized name, raw id or raw name, and the
					// first match wins; with no match the source stays empty and Mapping applies
					// its own defaults.
					if (mapping.Target == target || mapping.Target == indexField.Id || mapping.Target == indexField.Name)
					{
						source = Settings.Normalize(mapping.Source);
						break;
					}
				}

				_mapping.Add(new Mapping(indexField, source, Settings.Target));
			}
		}

		public override bool Load(Dispatcher dispatcher, out string error)
		{
			error = null;
			string objectType = Settings.ObjectType != null ? Settings.ObjectType.Id : "";
			// For these three targets the object class id replaces the object type id.
			if (Settings.Target.Equals("DrareNo.FileNet.dll", StringComparison.InvariantCultureIgnoreCase) ||
				Settings.Target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase) ||
				Settings.Target.Equals("DrareNo.CMIS.dll", StringComparison.InvariantCultureIgnoreCase))
				objectType = Settings.ObjectClass != null ? Settings.ObjectClass.Id : "";
			// With nothing selected, loading succeeds without calling Fill, so the previous rows
			// stay.
			if (string.IsNullOrEmpty(objectType))
				return true;
			bool success = Settings.GetIndexFieldsFromAsync(objectType, dispatcher);
			// Fill touches UI elements, so it is marshalled; with a null dispatcher the rows are
			// not rebuilt.
			if (success) dispatcher?.Invoke(new Action(Fill));
			return success;
		}

		public override bool Save(Dispatcher dispatcher, out string error)
		{
			error = null;
			UpdateFieldsMapping();
			return true;
		}

		public override bool IsValid()
		{
			// An empty row list counts as valid.
			return !_mapping.Any(mapping => mapping == null || !mapping.IsValid);
		}

		public override bool CanNext()
		{
			return false;
		}

		public override bool CanFinish()
		{
			return IsValid();
		}

		public override bool Validate()
		{
			UpdateFieldsMapping();
			return true;
		}

		private void UpdateFieldsMapping()
		{
			// Clearing first means a row whose code is empty drops that field from the mapping.
			Settings.FieldsMapping.Clear();

			foreach (var mapping in _mapping)
			{
				if (!string.IsNullOrEmpty(mapping.MappingValue?.Code))
				{
					foreach (IndexField indexField in Settings.IndexFields)
					{
						// Rows match index fields by name, so each index field sharing that name
						// gets its own entry, keyed by its id.
						if (indexField.Name == mapping.IndexField.Name)
						{
							FieldMapping values = new FieldMapping(mapping.MappingValue.Code, indexField.Id) { Name = indexField.Name, Type = indexField.Type };

							bool found = false;
							foreach (FieldMapping src in Settings.FieldsMapping)
							{
								// An entry with the same target id only has its source replaced,
								// so no id appears twice.
								if (src.Target == values.Target)
								{
									src.Source = values.Source;
									found = true;
									break;
								}
							}
							if (!found)
								Settings.FieldsMapping.Add(values);
						}
					}
				}
			}
		}
	}
}
