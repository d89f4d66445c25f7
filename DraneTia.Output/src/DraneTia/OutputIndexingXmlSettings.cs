/*
 * Holds the options of the index file output. SetOption parses them from name/value pairs, Write
 * stores them as attributes, and Clone copies them; Format is normalised on the way in so that
 * IndexFile can match it exactly.
 */
using System;
using System.Xml;
using IPSxCore;

namespace DraneTia
{
  /// <summary>
  /// Settings of the index file output: the folder, the format (XML, "CSV" or "XLSX"), one file per
  /// document or per batch, and the CSV delimiter.
  /// </summary>
  public class OutputIndexingXmlSettings : Settings
  {
    private string _format = "XML";
    private string _delimiter = ";";
    private bool _oneFilePerBatch;

    internal OutputIndexingXmlSettings() : base(OutputIndexingXmlFactory.Instance)
    {
      IconString = "xml";
    }

    public string Output { get; set; }

    public string External { get; set; }

    public string Format
    {
      get { return _format; }
      // Null or empty resets the format to XML; other values are upper-cased with the invariant
      // culture, so csv becomes CSV and selects the CSV writer.
      set { _format = string.IsNullOrEmpty(value) ? "XML" : value.ToUpperInvariant(); OnPropertyChanged("Format"); }
    }

    public string Delimiter
    {
      get { return _delimiter; }
      set { _delimiter = value; OnPropertyChanged("Delimiter"); }
    }

    public bool OneFilePerBatch
    {
      get { return _oneFilePerBatch; }
      set { _oneFilePerBatch = value; OnPropertyChanged("OneFilePerBatch"); }
    }

    /// <summary>
    /// Backing fields are set directly, so the copy raises no change notifications for format,
    /// delimiter or per-batch mode.
    /// </summary>
    public override object Clone()
    {
      var settings = new OutputIndexingXmlSettings();
      settings.CopyBase(this);
      settings.Output = Output;
      settings.External = External;
      settings._format = _format;
      settings._delimiter = _delimiter;
      settings._oneFilePerBatch = _oneFilePerBatch;
      return settings;
    }

    public override bool SetOption(string name, string value)
    {
      // Option names are matched case-insensitively; any name not handled here goes to the base
      // settings.
      switch (name.ToLower())
      {
        case "output":
          Output = value;
          return true;
        case "external":
          External = value;
          return true;
        case "format":
          Format = value;
          return true;
        case "delimiter":
          Delimiter = value;
          return true;
        case "onefileperbatch":
          bool perBatch;
          // Only true or false, in any case, is accepted; anything else returns false and leaves
          // the setting unchanged.
          if (!bool.TryParse(value, out perBatch))
            return false;
          OneFilePerBatch = perBatch;
          return true;
      }
      return base.SetOption(name, value);
    }

    public override void Write(XmlWriter xml)
    {
      xml.WriteAttributeString("format", Format);
      // A null delimiter is written as an empty attribute, which WriteCsv treats as a semicolon.
      xml.WriteAttributeString("delimiter", Delimiter ?? string.Empty);
      xml.WriteAttributeString("oneFilePerBatch", OneFilePerBatch.ToString());
      base.Write(xml);
    }
  }
}
