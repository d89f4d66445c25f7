/*
 * Holds the settings for a data source backed by a DrareNo connection, and acts as a values
 * provider that reads rows through Config. Selection pages call GetDataSources or
 * GetDataSourcesFromAsync, which query Config and rebuild the sorted DataSources list while
 * keeping the current DataSource selected. Read, Write, Copy and Clone persist and duplicate the
 * chosen source. GetValues, GetValuesProvider and GetDependencies connect on demand, split
 * "key:value" rows and share a bounded cache that the StartScanning event clears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Xml;
using IPSx.Api;
using IPSxCore;
using IPSxDesigner;
using SydaDor;
using DrareNo;

namespace DraneTia
{
	public class DataSourceDrareNoSettings : ConnectorDrareNoSettings, IDataSourceProvider, IEventListener
	{
		/// <summary>
		/// Reads the factory's static Instance, so a factory must already have been constructed.
		/// </summary>
		public DataSourceDrareNoSettings() : base(DataSourceDrareNoFactory.Instance)
		{
			DataSource = null;
			DataSourcePath = null;
			DataSources = new ObservableCollection<DataSource>();
		}

		public string Name { get; set; }

		private DataSource _dataSource;
		/// <summary>
		/// Besides DataSource itself, Summary is reported as changed, because the summary text
		/// depends on the chosen source.
		/// </summary>
		public DataSource DataSource
		{
			get { return _dataSource; }
			set
			{
				_dataSource = value;
				OnPropertyChanged("Summary");
                OnPropertyChanged("DataSource");
			}
		}

		private string _dataSourcePath;
		/// <summary>
		/// Holds a "/"-joined chain of ids. Changes raise no property notification, and a null
		/// value is left out when writing.
		/// </summary>
		public string DataSourcePath
		{
			get { return _dataSourcePath; }
			set { _dataSourcePath = value; }
		}

		public ObservableCollection<DataSource> DataSources { get; set; }

		/// <summary>
		/// The query runs on the calling thread, and only the list update is marshalled to the
		/// dispatcher because DataSources is a bound collection. With a null dispatcher the list is
		/// not filled at all, but the query's success is still returned.
		/// </summary>
		public bool GetDataSourcesFromAsync(Dispatcher dispatcher)
		{
			if (Config == null) return false;
			// The selected database id is set on the config before the query runs.
			if (Database != null) SetConfigParameter("database", Database.Id);
			// Clearing the error first makes the error read after GetDataSources reflect only this
			// query.
			Config.ClearLastError();

			var dataSources = Config.GetDataSources();
			var error = Config.GetLastError();

			dispatcher?.Invoke(new Action(() => { FillDataSources(dataSources); }));

			return error.Code == ErrorCode.Success;
		}

		public bool GetDataSources()
		{
			if (Config == null) return false;
			if (Database != null) SetConfigParameter("database", Database.Id);
			Config.ClearLastError();
			var dataSources = Config.GetDataSources();
			var error = Config.GetLastError();

			FillDataSources(dataSources);

			return error.Code == ErrorCode.Success;
		}

		/// <summary>
		/// Rebuilds DataSources as a list sorted by name, without regard to case. Each new entry is
		/// inserted before the first existing entry whose name sorts after it. Example: with
		/// [Alpha, Gamma] in the list, Beta compares as not less than Alpha and less than Gamma, so
		/// it lands at index 1. Equal names go after entries already present.
		/// </summary>
		private void FillDataSources(DrareNo.DataSource[] dataSources)
		{
			// The previous selection is captured first, because the loop may replace DataSource.
			var current = DataSource;
			DataSources?.Clear();

			foreach (var item in dataSources)
			{
				var dataSource = new DataSource(item.Id, item.Name);
				// The fresh object replaces the selection when its id or name matches the old one,
				// ignoring case. If several entries match, the last one wins, and if none match
				// the old object stays selected.
				if (current != null && (current.Id.Equals(dataSource.Id, StringComparison.InvariantCultureIgnoreCase) || current.Name.Equals(dataSource.Name, StringComparison.InvariantCultureIgnoreCase))) DataSource = dataSource;

				if (DataSources != null)
				{
					for (var i = 0; i < DataSources.Count; i++)
					{
						if (string.Compare(dataSource.Name, DataSources[i].Name, StringComparison.OrdinalIgnoreCase) >= 0) continue;
						DataSources.Insert(i, dataSource);
						// Clearing the local variable marks the entry as inserted, so it is not
						// appended again below.
						dataSource = null;
						break;
					}
				}

				if (dataSource != null) DataSources?.Add(dataSource);
			}
		}

		/// <summary>
		/// The base always sees the option, but only "name", in any case, sets Name and returns
		/// true.
		/// </summary>
		public override bool SetOption(string name, string value)
		{
			base.SetOption(name, value);
			var ret = false;
			switch (name.ToLower())
			{
				case "name":
					Name = value;
					ret = true;
					break;
			}
			return ret;
		}

		public override void Read(XmlReader xml)
		{
			var dataSource = xml.GetAttribute("dataSource");
			if (!string.IsNullOrEmpty(dataSource))
			{
				// An existing DataSource object is reused and mutated in place rather than
				// replaced.
				if(DataSource == null) DataSource = new DataSource(dataSource, dataSource);
				DataSource.Id = dataSource;
				var dataSourceName = xml.GetAttribute("dataSourceName");
				// A missing or empty dataSourceName falls back to the id.
				DataSource.Name = string.IsNullOrEmpty(dataSourceName) ? dataSource : dataSourceName;
			}
			// When the attribute is absent, the path becomes null.
			_dataSourcePath = xml.GetAttribute("dataSourcePath");
			base.Read(xml);
		}

		public override void Write(XmlWriter xml)
		{
			base.Write(xml);
			if (DataSource != null)
			{
				xml.WriteAttributeString("dataSource", DataSource.Id);
				xml.WriteAttributeString("dataSourceName", DataSource.Name);
			}
			if (DataSourcePath != null) xml.WriteAttributeString("dataSourcePath", DataSourcePath);
		}

		/// <summary>
		/// DataSource is assigned by reference, so both settings objects share one DataSource
		/// instance afterwards.
		/// </summary>
		public override void Copy(Settings other)
		{
			base.Copy(other);
			var dataSource = other as DataSourceDrareNoSettings;
			if (dataSource == null) return;

			DataSource = dataSource.DataSource;
			DataSourcePath = dataSource.DataSourcePath;
			Name = dataSource.Name;
		}

		public override object Clone()
		{
			var clone = new DataSourceDrareNoSettings();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// The wizard edits a clone. Changes are copied back only when the dialog returns true, so
		/// cancelling leaves this object untouched.
		/// </summary>
		public void Edit()
		{
			var dataSourceType = new DataSourceType(null) {Settings = Clone() as Settings};

			int level;
			// Maps the log level to a trace level: Error gives 1, Warning gives 2, and any other
			// level gives 3.
			switch (Log.LogLevel)
			{
				case LogLevel.Error:
					level = 1;
					break;
				case LogLevel.Warning:
					level = 2;
					break;
				default:
					level = 3;
					break;
			}

			// Tracing to the design log brackets the dialog and is stopped once it closes.
			Logger.StartTracing(SystemVariables.ApplicationName, System.Diagnostics.SourceLevels.All, System.IO.Path.Combine(SystemVariables.TempDir, "Logs"), "DrareNo.log", "design", level);
			var wiz = new WizardControl(dataSourceType) { Flow = WizardFlow.DrareNoSource };
			if (wiz.ShowDialog(640, 540) == true) Copy(dataSourceType.Settings);
			Logger.StopTracing(SystemVariables.ApplicationName);
		}

		#region IDataSourceProvider Members

		/// <summary>
		/// Makes sure that registration as a global event listener happens once, however often
		/// RegisterDataSources runs.
		/// </summary>
		private bool _registered;

		public bool RegisterDataSources()
		{
			// Registers under the current Name on every call.
			DataSourceContext.Instance.Register(Name, this);

			if (!_registered)
			{
				GlobalContext.Register(this);
				_registered = true;
			}

			// Connects on demand and loads the source's rows; the result is discarded.
			GetValuesProvider("");
			return true;
		}

		/// <summary>
		/// The parameter is only logged. Any exception while reading rows, including one from a
		/// null DataSource, is swallowed, and the provider is returned with whatever rows it
		/// received.
		/// </summary>
		public IDataSourceValuesProvider GetValuesProvider(string parameter)
		{
			if (!Connected || Config == null) Connect(false);
			var valuesProvider = new DataSourceValuesProvider();
			Log.TraceInformation("DataSourceDrareNo:GetValuesProvider(" + parameter + ")");
			try
			{
				foreach (var row in Config.GetData(DataSource.Id))
				{
					valuesProvider.Add(row);
				}
			}
			catch (Exception)
			{
			}
			return valuesProvider;
		}

		/// <summary>
		/// Reads the part after the first colon, then splits it at its next colon into a reference
		/// and a value. Example: "x:1:y" gives reference "1" and value "y", which leads to the pair
		/// branch. "x:1" gives no reference and leads to the label branch. An input with no colon,
		/// or with a colon only at position 0, becomes "0".
		/// </summary>
		public object GetValues(string parameter)
		{
			parameter = parameter ?? "";
			Log.TraceInformation("DataSourceDrareNoSettings:GetValues(" + parameter + ")");
			if (string.IsNullOrEmpty(parameter)) parameter = "0";
			var pos = parameter.IndexOf(":", StringComparison.Ordinal);
			parameter = pos > 0 ? parameter.Substring(pos + 1) : "0";
			pos = parameter.IndexOf(":", StringComparison.Ordinal);
			var reference = pos > 0 ? parameter.Substring(0, pos) : null;
			var value = pos > 0 ? parameter.Substring(pos + 1) : parameter;
			if (!string.IsNullOrEmpty(reference) && !string.IsNullOrEmpty(value))
			{
				// The cache is looked up by DataSource.Id alone, so the reference and value parsed
				// above do not change which result is returned.
				if (_caching)
				{
					foreach (var pair in _cache)
					{
						if (pair.Key == DataSource.Id) return pair.Value;
					}
				}
				var ret = new List<KeyValuePair<string, string>>();
				if (!Connected || Config == null) Connect(false);
				foreach (var row in Config.GetData(DataSource.Id))
				{
					// Rows take the form "a:b;c:d". Only the first half is used, and it is
					// returned as (second part, first part). Example: "Red:1;Color:2" yields the
					// pair ("1", "Red").
					var rows = row.Split(';');
					if (rows.Length != 2) continue;
					var cols = rows[0].Split(':');
					if (cols.Length != 2) continue;
					ret.Add(new KeyValuePair<string, string>(cols[1], cols[0]));
				}
				if (_caching)
				{
					_cache.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(DataSource.Id, ret));
					// The cache keeps at most 99 entries. Adding the 100th drops the oldest one.
					if (_cache.Count > _cacheSize) _cache.RemoveAt(0);
				}
				return ret;
			}
			else
			{
				var values = new List<KeyValuePair<string, string>>();
				var labels = new List<string>();
				try
				{
					var dataSource = DataSource.Id;
					// The data source id is cut at its first colon. Example: "src:extra" is
					// queried as "src".
					if (DataSource.Id.Contains(":")) dataSource = DataSource.Id.Substring(0, DataSource.Id.IndexOf(":", StringComparison.Ordinal));
					if (_caching)
					{
						foreach (var pair in _cache)
						{
							if (pair.Key != dataSource) continue;
							// A cache hit returns the first parts of the stored pairs as labels.
							foreach (var pair2 in pair.Value) labels.Add(pair2.Value);
							return labels;
						}
					}
					if (!Connected || Config == null) Connect(false);
					foreach (var row in Config.GetData(dataSource))
					{
						var cols = row.Split(':');
						if (cols.Length == 2) values.Add(new KeyValuePair<string, string>(cols[1], cols[0]));
						// Every row adds its first colon-separated part as a label, while only
						// rows with exactly two parts are kept for the cache.
						labels.Add(cols[0]);
					}
					if (_caching)
					{
						_cache.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(dataSource, values));
						if (_cache.Count > _cacheSize) _cache.RemoveAt(0);
					}
					Log.TraceInformation("DataSourceDrareNoSettings:GetValues:" + labels.Count);
				}
				catch (Exception exception)
				{
					// On failure, the labels gathered so far are returned and a warning is logged.
					Log.TraceWarning("DataSourceDrareNoSettings:GetValues:" + exception);
				}
				return labels;
			}
		}

		/// <summary>
		/// Takes a type from the second colon-separated segment of the parameter. In each "a:b;c:d"
		/// row, the type picks which half is matched by its second part against value, and the
		/// other half is returned as "0" and "1". Example: type 0, row "Red:1;Color:2" and value
		/// "1" give {"0": "Color", "1": "2"}.
		/// </summary>
		public Dictionary<string, object> GetDependencies(string parameter, string label, string value)
		{
			var row = new Dictionary<string, object>();
			if (string.IsNullOrEmpty(parameter)) parameter = "0";
			var pos = parameter.IndexOf(":", StringComparison.Ordinal);
			parameter = pos > 0 ? parameter.Substring(pos + 1) : "0";
			pos = parameter.IndexOf(":", StringComparison.Ordinal);
			if (pos > 0) parameter = parameter.Substring(0, pos);
			if (Int32.TryParse(parameter, out var type) && type < 2)
			{
				if (!Connected || Config == null) Connect(false);
				foreach (var col in Config.GetData(DataSource.Id))
				{
					var cols = col.Split(';');
					if (cols.Length != 2) continue;
					var rows = cols[type].Split(':');
					if (rows.Length != 2 || rows[1] != value) continue;
					var pair = cols[type == 0 ? 1 : 0].Split(':');
					if (pair.Length != 2) continue;
					row.Add("0", pair[0]);
					row.Add("1", pair[1]);
				}
			}
			return row;
		}

		/// <summary>
		/// These editing members report failure or return nothing, so this provider cannot be
		/// changed through the interface.
		/// </summary>
		public bool RemoveItem(string parameter, string id)
		{
			return false;
		}

		public bool EditItem(string parameter, string oldKey, string key, string value)
		{
			return false;
		}

		public bool InsertItem(string parameter, string afterKey, string key, string value)
		{
			return false;
		}

		public IList<string> GetRow(string parameter, string id)
		{
			return null;
		}

		public int SetRow(string parameter, string id, string[] content, int uniqueColumnIndex)
		{
			return -1;
		}

		public string GetProviderName()
		{
			return DisplayName;
		}

		/// <summary>
		/// Clears the base cache together with the local value cache.
		/// </summary>
		public override void ClearCache()
		{
			base.ClearCache();
			_cache.Clear();
		}

		#endregion

		private readonly bool _caching = true;
		private readonly int _cacheSize = 99;
		/// <summary>
		/// Holds (key, list of pairs) entries in insertion order. Lookups return the first entry
		/// whose key matches.
		/// </summary>
		private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> _cache = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
		#region IEventListener members

		public bool OnEvent(string name, object parameter)
		{
			// Clears the cache when a scan starts, so that scanning reads current rows. Every
			// event is acknowledged with true.
			if (name == "StartScanning") ClearCache();
			return true;
		}

		#endregion IEventListener Members
	}
}
