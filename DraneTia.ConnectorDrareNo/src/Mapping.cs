using System;
using System.Collections.ObjectModel;
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;

namespace DraneTia
{
	public class MappingValue
	{
		public string Code { get; }
		public string Name { get; }
		public MappingValue(string code, string name)
		{
			Code = code;
			Name = name;
		}
	}

	public class Mapping
	{
		public IndexField IndexField { get; }

		private readonly ObservableCollection<MappingValue> _mappingValues = new ObservableCollection<MappingValue>();

		public ObservableCollection<MappingValue> MappingValues
		{
			get { return _mappingValues; }
		}

		public string DisplayName
		{
			get
			{
				if (IndexField == null)
					return null;
				// Required fields are marked with a trailing "*".
				return IndexField.Required ? IndexField.Name + "*" : IndexField.Name;
			}
		}

		public bool IsValid
		{
			get
			{
				if (IndexField == null)
					return false;

				return !IndexField.Required || !string.IsNullOrEmpty(MappingValue?.Code);
			}
		}

		public MappingValue MappingValue { get; set; }

		public Mapping(IndexField indexField, string source, string target)
		{
			IndexField = indexField;

			// Without a current project the list stays empty and MappingValue stays null.
			if (Project.Current != null)
			{
				_mappingValues.Add(new MappingValue("", "<none>"));
				foreach (BatchDefinition batch in Project.Current.Batches)
				{
					AddMappingValue(batch.DisplayName, batch.IndexingType.Fields);
				}
				foreach (DocumentDefinition document in Project.Current.Documents)
				{
					AddMappingValue(document.DisplayName, document.IndexingType.Fields);
				}
				foreach (Variable variable in Project.Current.GetVariablesCustom())
				{
					_mappingValues.Add(new MappingValue(variable.ShortName, variable.ShortName));
				}
			}

			SetMappingValue(source);
			if (MappingValue == null)
			{
				// Uses the fallback "Batch" when the project has no batches. With first batch
				// "Scan" and source "Invoice" it tries "Scan.Invoice".
				string batchName = Project.Current != null && Project.Current.Batches != null && Project.Current.Batches.Count > 0 ? Project.Current.Batches[0].DisplayName : "Batch";
				var sourceName = source;
				if (target.Equals("DrareNo.Therefore.dll", StringComparison.InvariantCultureIgnoreCase))
				{
					// For Therefore, '#' becomes '.', so "Table#Col" tries "Scan.Table.Col",
					// matching the dotted codes built for table columns.
					sourceName = sourceName.Replace('#', '.');
				}
				SetMappingValue(batchName + "." + sourceName);
			}
			if (MappingValue == null)
			{
				string documentName = Project.Current != null && Project.Current.Documents != null && Project.Current.Documents.Count > 0 ? Project.Current.Documents[0].DisplayName : "Document";
				var sourceName = source;
				if (target.Equals("DrareNo.Therefore.dll", StringComparison.InvariantCultureIgnoreCase))
				{
					sourceName = sourceName.Replace('#', '.');
				}

				SetMappingValue(documentName + "." + sourceName);
			}
			if (MappingValue == null && _mappingValues.Count > 0)
				MappingValue = _mappingValues[0];
		}

		private void SetMappingValue(string code)
		{
			foreach (MappingValue mappingValue in _mappingValues)
			{
				// The first entry with an exactly equal code wins; with no match MappingValue is
				// left unchanged.
				if (mappingValue.Code == code)
				{
					MappingValue = mappingValue;
					return;
				}
			}
		}

		private void AddMappingValue(string displayName, FieldDescriptorCollection fields)
		{
			foreach (FieldDescriptor field in fields)
			{
				AddMappingValue(displayName, field);
			}
		}

		private void AddMappingValue(string displayName, FieldDescriptor field)
		{
			// A table field with rows adds one entry per row descriptor, with the table's name in
			// the prefix; an empty table field is added as a plain entry.
			if (field.Type.Name == "TableField" && field.Count > 0)
			{
				foreach (FieldDescriptor row in field)
				{
					AddMappingValue(displayName + "." + field.DisplayName, row);
				}
				return;
			}

			_mappingValues.Add(new MappingValue(displayName + "." + field.DisplayName, displayName + "." + field.DisplayName));
		}
	}
}
