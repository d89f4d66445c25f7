/*
 * DataFile is a process-wide singleton holding a CSV table: Headers describe the columns, and Rows
 * holds one List<DataValue> per record, in header order. Read first applies an optional XML config
 * found beside the CSV, which can set the delimiter, the header-row flag and column definitions.
 * It then fills each row by matching header names. Write saves Headers and Rows with the same
 * delimiter. Cell rules are evaluated with the cell text bound to the variable "Field". A
 * footprint of all cell data, taken after each read and write, is what HasChanges compares
 * against.
 */
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Text;
using RenvaVel;

namespace BelviLin
{
  public class DataFile : Context
  {
    /// <summary>
    /// Each row's cells are indexed in the same order as Headers.
    /// </summary>
    public ObservableCollection<List<DataValue>> Rows { get; private set; }

    /// <summary>
    /// Holds the single "Field" variable that header rules are evaluated against.
    /// </summary>
    private VariableCollection _variables;

    private static DataFile _instance;
    public static DataFile Instance 
    { 
      get
      {
        // Created on first access; after Reset, the next access builds a fresh instance with the
        // default headers and no rows.
        if (_instance == null) _instance = new DataFile();
        return _instance;
      }
    }

    public List<DataHeader> Headers { get; private set; }
    public string CSVDataFilePath { get; private set; }
    public static bool IsPartOfVelvaNiaFile
    {
      get
      {
        // The folder is scanned on every access for an executable with a fixed file name beside
        // the running process. When it is found, some default columns are hidden and
        // findConfigFile checks a second config name.
        string exeFolder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        string[] fileEntries = System.IO.Directory.GetFiles(exeFolder);
        return Array.Exists<string>(fileEntries, p => Path.GetFileName(p) == "VelvaNia File.exe");
      }
    }

    /// <summary>
    /// These defaults can be overridden by a config file, and the new values stay in effect for
    /// later Read and Write calls on the same instance.
    /// </summary>
    private char _delimiter = ';';
    private bool _headerRow = true;
    public DataFile()
    { 
      _variables = new VariableCollection();
      _variables.Add("Field", null);
      Headers = new List<DataHeader>();
      var isPartOfIris = IsPartOfVelvaNiaFile;
      Headers.Add(new DataHeader("NAME1"));
      Headers.Add(new DataHeader("NAME2") { IsVisible = !isPartOfIris });

      Headers.Add(new DataHeader("COUNTRYCODE")
      {
        Values = new List<string>() { "AT", "BE", "BG", "CH", "CY", "CZ", "DE", "DK", "EE", "EL", "ES", "FI", "FR", "HR", "HU", "IE", "IT", "LT", "LV", "MT", "NL", "NO", "PL", "PT", "SE", "SI", "SK", "GB", "RO" }
      });
      Headers.Add(new DataHeader("ZIP") { IsVisible = !isPartOfIris });
      Headers.Add(new DataHeader("CITY") { IsVisible = !isPartOfIris });
      Headers.Add(new DataHeader("BANKCOUNTRY"));
      Headers.Add(new DataHeader("BANKSORTCODE"));
      Headers.Add(new DataHeader("BANKACCOUNT"));
      Headers.Add(new DataHeader("VATREGNO"));
      Headers.Add(new DataHeader("COMPANYCODE") { IsVisible = !isPartOfIris });
      Headers.Add(new DataHeader("IBAN"));
      Headers.Add(new DataHeader("NATIONALTAX"));
      Headers.Add(new DataHeader("XPRO1") { IsVisible = !isPartOfIris });
      Headers.Add(new DataHeader("XPRO2") { IsVisible = !isPartOfIris });
      Headers.Add(new DataHeader("XPRO3"));
      Headers.Add(new DataHeader("XPRO4")); 
      Headers.Add(new DataHeader("XPRO5") { IsVisible = !isPartOfIris });
      Headers.Add(new DataHeader("CREDITORID"));
      Rows = new ObservableCollection<List<DataValue>>();
    }

    public static void Reset() { _instance = null; }

    public int Add()
    {
      List<DataValue> row = new List<DataValue>();
      // The new row gets one cell per header, filled from DefaultValue, which may be null; the
      // method returns the new row's index.
      foreach (var header in Headers) row.Add(new DataValue(header.DefaultValue));
      Rows.Add(row);
      return Rows.Count - 1;
    }

    public void Delete(int row)
    {
      // Out-of-range indexes are ignored.
      if (row < 0 || row > Rows.Count - 1) return;
      Rows.RemoveAt(row);
    }

    public void Delete(List<DataValue> item)
    {
      // A null or empty list is ignored.
      if (item == null || item.Count == 0) return;
      Rows.Remove(item);
    }

    public bool Validate(int column, string value, ref string errorMessage)
    {
      // Columns outside Headers and headers without a rule count as valid.
      if (column < 0 || column > Headers.Count - 1) return true;
      var header = Headers[column];
      if (header.Rule == null) return true;
      _variables["Field"] = value;
      return (bool)header.Rule.Evaluate(_variables, false);
    }

    public void Validate(int row, int column)
    {
      if (row < 0 || row > Rows.Count - 1) return;
      if (column < 0 || column > Headers.Count - 1) return;
      // Also skips rows shorter than the column index, so a short row does not throw.
      if (column > Rows[row].Count - 1) return;
      string error = "";
      Rows[row][column].IsValid = Validate(column, Rows[row][column].Data, ref error);
    }

    public void Validate(int row)
    {
      if (row < 0 || row > Rows.Count - 1) return;
      for (int column = 0; column < Rows[row].Count; column++)
      {
        Validate(row, column);
      }
    }

    public bool Read(string path)
    {
      CSVDataFilePath = path;
      // Both lists are cleared, so headers come only from the config or from the file's header
      // line.
      Rows.Clear();
      Headers.Clear();
      var config = findConfigFile(path);
      // The config is read before the CSV so its delimiter and headerRow apply. Its columns take
      // precedence: names from the file's header line are added only when the config defined none.
      if (!string.IsNullOrEmpty(config)) ReadConfig(config);
      using (var csv = new CsvFileReader(path, EmptyLineBehavior.Ignore))
      {
        csv.Delimiter = _delimiter;
        var row = new List<string>();
        // When headerRow is false, row stays empty and no name matches. Rows then get config
        // defaults, or no cells at all when there are no headers.
        if (_headerRow && csv.ReadRow(row))
        {
          if (Headers.Count == 0)
          {
            foreach (string col in row)
              Headers.Add(new DataHeader(col));
          }
        }

        var values = new List<string>();
        while (csv.ReadRow(values))
        {
          List<DataValue> inrow = new List<DataValue>();
          foreach (var col in Headers)
          {
            // Values are mapped by header name against the file's header line, so the column order
            // can differ from the file. Config columns missing from the file take their default.
            int index = row.IndexOf(col.Name);
            inrow.Add(new DataValue(index >= 0 ? values[index] : col.DefaultValue));
          }
          Rows.Add(inrow);
          values = new List<string>();
        }
      }
      // Shorter rows are padded with null cells up to the length of the longest row.
      DataValue.UniformListLength(Rows);
      Core.Context = this;
      // Sets the baseline that HasChanges compares against.
      _footprint = TakeFootprint();
      return true;
    }

    private string findConfigFile(string csvPath)
    {
        // For "data/list.csv" the base name is "data/list", and the plain config name is
        // "data/list.cfg". The suffixed name is checked first only when the executable is present.
        var pattern1 = Path.Combine(Path.GetDirectoryName(csvPath), Path.GetFileNameWithoutExtension(csvPath));
        if (IsPartOfVelvaNiaFile)
        {
            var pattern2 = pattern1 + ".VelvaNia File.cfg";
            if (File.Exists(pattern2)) return pattern2;
        }
        var configFile = pattern1 + ".cfg";
        if (File.Exists(configFile)) return configFile;
        return null;
    }

    public bool Write(string path = null)
    {
      // Without a path, the last read or written path is used.
      if (path == null) path = CSVDataFilePath;
      if (File.Exists(path)) FileIO.TryDelete(path);
      var csv = new CsvFileWriter(path);
      csv.Delimiter = _delimiter;
      if (_headerRow)
      {
        var headerRow = new List<string>();
        foreach (var col in Headers) headerRow.Add(col.Name);
        csv.WriteRow(headerRow);
      }

      // Cells are written in list order, not matched by header name, so every row must stay
      // aligned with Headers.
      foreach (var row in Rows)
      {
        var outRow = new List<string>();
        foreach (var col in row) outRow.Add(col.Data);
        csv.WriteRow(outRow);
      }
      csv.Flush();
      csv.Dispose();

      // The path becomes the new default, and the reset footprint makes HasChanges return false.
      CSVDataFilePath = path;
      _footprint = TakeFootprint();
      return true;
    }

    private void ReadConfig(string path)
    {
      // Reads the config element's attributes and processes every column element; a column is
      // matched to an existing header case-insensitively or appended as a new one.
      using (XmlReader reader = XmlReader.Create(path))
      {
        while (reader.Read())
        {
          if (reader.NodeType == XmlNodeType.Element)
          {
            if (reader.Name.Equals("config", StringComparison.InvariantCultureIgnoreCase))
            {
              var value = reader.GetAttribute("delimiter");
              // Only the first character is used, so delimiter="," gives ','.
              if (!string.IsNullOrEmpty(value)) _delimiter = value[0];
              value = reader.GetAttribute("headerRow");
              // bool.TryParse writes false when parsing fails, so a value such as "yes" turns the
              // header row off.
              if (!string.IsNullOrEmpty(value)) bool.TryParse(value, out _headerRow);
            }
            if (reader.Name.Equals("column", StringComparison.InvariantCultureIgnoreCase))
            {
              string name = reader.GetAttribute("name");
              var header = Headers.Find(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
              if (header == null)
              {
                header = new DataHeader(name);
                Headers.Add(header);
              }
              header.Read(reader);
            }
          }
        }
      }
    }

    private string _footprint = null;
    private string TakeFootprint()
    {
      // Every cell is followed by ';' and a null cell adds only the separator. For example,
      // [["a",null]] gives "a;;".
      string footprint = "";
      foreach (var row in Rows)
      {
        foreach (var cell in row)
          footprint += cell.Data + ";";
      }
      return footprint;
    }
    public bool HasChanges()
    {
      var footprint = TakeFootprint();
      // A null baseline and an empty table count as unchanged.
      if (string.IsNullOrEmpty(_footprint) && string.IsNullOrEmpty(footprint)) return false;
      return !string.Equals(_footprint, footprint);
    }

    private static XmlWriterSettings _xmlWriterSettings = new XmlWriterSettings() { Encoding = Encoding.Unicode, Indent = true, NewLineOnAttributes = true };
  }

  public class DataHeader
  {
    private string _name = null;
    private bool _isUnique = false;
    private bool _isEditable = true;
    private bool _isReadOnly = false;
    private bool _isVisible = true;
    private string _defaultValue = null;
    private List<string> _values = null;
    private BooleanExpression _rule = null;
    public string Name { get { return _name; } set { _name = value; } }
    public bool IsUnique { get { return _isUnique; } set { _isUnique = value; } }
    public bool IsEditable { get { return _isEditable; } set { _isEditable = value; } }
    public bool IsReadOnly { get { return _isReadOnly; } set { _isReadOnly = value; } }
    public bool IsVisible { get { return _isVisible; } set { _isVisible = value; } }
    public string DefaultValue { get { return _defaultValue; } set { _defaultValue = value; } }
    public List<string> Values { get { return _values; } set { _values = value; } }
    public BooleanExpression Rule { get { return _rule; } set { _rule = value; } }

    public DataHeader(string name)
    {
      _name = name;
    }

    public void Read(XmlReader xml)
    {
      // Attributes are read while the reader is still on the column element; an unparseable value
      // sets the flag to false.
      TryParseIfAttributeExists(xml, "isUnique", ref _isUnique);
      TryParseIfAttributeExists(xml, "isEditable", ref _isEditable);
      TryParseIfAttributeExists(xml, "isReadOnly", ref _isReadOnly);
      TryParseIfAttributeExists(xml, "isVisible", ref _isVisible);
      // Walks the column element and its descendants until the depth returns to the column's own.
      // Each value element is appended to Values, and a later rule or default replaces an earlier
      // one.
      var depth = xml.Depth;
      do
      {
        if (xml.NodeType == XmlNodeType.Element)
        {
          if (xml.Name.Equals("rule", StringComparison.InvariantCultureIgnoreCase)) _rule = new BooleanExpression(xml.ReadElementContentAsString());
          if (xml.Name.Equals("value", StringComparison.InvariantCultureIgnoreCase))
          {
            if (_values == null) _values = new List<string>();
            _values.Add(xml.ReadElementContentAsString());
          }
          if (xml.Name.Equals("default", StringComparison.InvariantCultureIgnoreCase)
            || xml.Name.Equals("defaultValue", StringComparison.InvariantCultureIgnoreCase)) _defaultValue = xml.ReadElementContentAsString();
        }
      }
      while (xml.Read() && xml.Depth > depth);
    }

    private static void TryParseIfAttributeExists(XmlReader xml, string attrName, ref bool attrValue)
    {
      string value = xml.GetAttribute(attrName);
      if (!string.IsNullOrEmpty(value)) bool.TryParse(value, out attrValue);
    }
  }

  /// <summary>
  /// Holds one cell. Setting Data or IsValid raises PropertyChanged so bound grid cells update, and
  /// the IDataErrorInfo members always return empty strings.
  /// </summary>
  public class DataValue : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
  {
    public string Data
    {
      get { return _data; }
      set { _data = value; OnPropertyChanged("Data"); }
    }
    public bool IsValid
    {
      get { return _isValid; }
      set { _isValid = value; OnPropertyChanged("IsValid"); } 
    }

    private string _data = null;
    private bool _isValid = true;
    public DataValue(string data)
    {
      Data = data;
    }
    public string Error
    {
      get { return ""; }      
    }
    public string this[string columnName]
    {
      get { return ""; }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    internal void OnPropertyChanged(string propertyName)
    {
      var e = PropertyChanged;
      if (e != null) e(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
    public static void UniformListLength(ObservableCollection<List<DataValue>> items)
    {
      // Pads every row with null cells to the longest row's length; for example, rows of 3 and 5
      // cells leave the first with two added null cells.
      int maxCount = 0;
      foreach (var row in items) if (maxCount < row.Count) maxCount = row.Count;
      foreach (var row in items)
      {
        while (row.Count < maxCount) row.Add(new DataValue(null));
      }
    }
  }
}
