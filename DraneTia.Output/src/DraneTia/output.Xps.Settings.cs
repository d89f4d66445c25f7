/*
 * Holds a column mode and an ordered list of preferred document sizes, saved as attributes of one
 * XML element and read back from the same shape. Copy and Clone reuse that XML path: the source is
 * written into a string and parsed into the target, so only values that Write emits are carried
 * over. ColumnMode raises PropertyChanged only when its value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using IDRSNET;
using IPSxCore;
using IPSxCore.Extensions;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace DraneTia
{
  public class OutputWordProcSettings : ICloneable, INotifyPropertyChanged
  {
    private const string Name = "OutputWordProcSettings";

    private readonly ObservableCollection<DocumentSize> documentSizes;
    private eColumnMode _columnMode;

    public OutputWordProcSettings()
    {
      documentSizes = new ObservableCollection<DocumentSize>();
    }

    public IEnumerable<DocumentSize> DocumentSizes { get { return documentSizes; } }
    /// <summary>
    /// Yields enum names via ToString. Write joins them with ';' and SetAttribute parses them back
    /// with Enum.TryParse.
    /// </summary>
    public IEnumerable<string> DocumentSizeIds { get { foreach (var ds in documentSizes) yield return ds.Id.ToString(); } }

    public void ClearDocumentSizes()
    {
      documentSizes.Clear();
    }

    public void AddDocumentSize(DocumentSize documentSize)
    {
      documentSizes.Add(documentSize);
    }

    public void AddDocumentSize(eDocumentSize id)
    {
      var ds = DocumentSize.All.FirstOrDefault(x => x.Id == id);
      documentSizes.Add(ds);
    }

    /// <summary>
    /// Returns a new list of the ids in insertion order, or an empty list when no sizes are set.
    /// </summary>
    public List<eDocumentSize> GetIdrsDocumentSizes()
    {
      int len = documentSizes.Count;
      var result = new List<eDocumentSize>();
      result.Capacity = len;
      if (len == 0)
        return result;
      for (int i = 0; i < len; i++)
        result.Add(documentSizes[i].Id);
      return result;
    }

    public eColumnMode ColumnMode
    {
      get { return _columnMode; }
      set
      {
        if (value == _columnMode)
          return;
        _columnMode = value;
        OnPropertyChanged("ColumnMode");
      }
    }

    public void Write(XmlWriter xml)
    {
      xml.WriteStartElement(Name);
      // An unspecified column mode and an empty size list are left out, so reading this output
      // leaves those values in the target unchanged.
      if (ColumnMode != eColumnMode.ecmColumnUnspecified)
        xml.WriteAttributeString("columnMode", ColumnModeEx.ToString(ColumnMode));
      if (documentSizes.Count > 0)
        xml.WriteAttributeString("preferredDocumentSizes", String.Join(";", DocumentSizeIds));
      xml.WriteEndElement();
    }

    public void SetAttribute(string name, string value)
    {
      if (name.Equals("preferredDocumentSizes", StringComparison.InvariantCultureIgnoreCase))
      {
        // The list is cleared before parsing. Entries that don't parse as an eDocumentSize are
        // skipped, and duplicates are kept.
        var ps = value.Split(';');
        documentSizes.Clear();
        if (ps.Any())
          foreach (var v in ps)
        {
          eDocumentSize n;
          if (Enum.TryParse(v, out n))
            AddDocumentSize(n);
        }
      }
      else if (name.Equals("columnMode", StringComparison.InvariantCultureIgnoreCase))
      {
        eColumnMode n = eColumnMode.ecmColumnUnspecified;
        if (ColumnModeEx.Parse(value, ref n))
          ColumnMode = n;
      }
    }
    public void Read(XmlReader xml)
    {
      // Scans from the current node for an element with this name, matched without case. It feeds
      // each of that element's attributes to SetAttribute and stops once reading leaves that
      // element's depth; an element without attributes ends the scan at once.
      int depth = 0;
      do
      {
        if (xml.NodeType == XmlNodeType.Element && String.Compare(xml.Name, Name, true) == 0)
        {
          depth = xml.Depth;
          if (!xml.HasAttributes) break;
          xml.MoveToFirstAttribute();
        }
        if (xml.NodeType == XmlNodeType.Attribute)
          do { SetAttribute(xml.Name, xml.Value); } while (xml.MoveToNextAttribute());
      } while (xml.Read() && xml.Depth > depth);
    }

    public void Copy(OutputWordProcSettings other)
    {
      var sb = new StringBuilder(1024);
      using (var xts = XmlWriter.Create(sb))
      {
        // The wrapper element gives MoveToContent a root to land on, so Read then finds the
        // settings element one level below it.
        xts.WriteStartElement("Root");
        other.Write(xts);
        xts.WriteEndElement();
        xts.Close();
      }
      using (var xtr = XmlReader.Create(new StringReader(sb.ToString())))
      {
        xtr.MoveToContent();
        Read(xtr);
        xtr.Close();
      }
    }

    public object Clone()
    {
      var sp = new OutputWordProcSettings();
      sp.Copy(this);
      sp.ColumnMode = ColumnMode;
      return sp;
    }

    #region Notify property set
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
      var ph = PropertyChanged;
      if (ph != null) ph(this, new PropertyChangedEventArgs(propertyName));
    }
    protected void OnAllPropertyChanged()
    {
      // A null property name tells WPF bindings that all properties changed.
      OnPropertyChanged(null);
    }
    #endregion
  }
}
