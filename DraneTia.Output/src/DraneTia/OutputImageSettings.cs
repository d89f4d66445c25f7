/*
 * Describes the target image type and output resolution for image output, and saves them as
 * attributes of a single XML element. OutputImageType is a fixed catalogue of four kinds keyed by
 * Id, where 0 means automatic. OutputImageSettings holds one of them plus a resolution where 0
 * also means automatic. Write, SetAttribute and Read form a round trip that Copy and Clone reuse
 * through an in-memory XML string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace DraneTia
{
  public class OutputImageType
  {
    /// <summary>
    /// Ids 0–3 are what Write stores and SetAttribute looks up; the first entry is also the default
    /// in OutputImageSettings.
    /// </summary>
    private static OutputImageType[] all = new OutputImageType[]
    {
      new OutputImageType("Auto", 0),
      new OutputImageType("Black and white", 1),
      new OutputImageType("Greyscale", 2),
      new OutputImageType("Color", 3)
    };

    public static IEnumerable<OutputImageType> All
    {
      get
      {
        return all;
      }
    }

    public OutputImageType(string name, int id)
    {
      Name = name;
      Id = id;
    }

    public string Name
    {
      get;
      private set;
    }

    public int Id
    {
      get;
      private set;
    }

    public override string ToString()
    {
      return Name;
    }
  }

  public class OutputImageSettings : ICloneable, INotifyPropertyChanged
  {
    private const string Name = "OutputImageSettings";

    public OutputImageType OutputImageType
    {
      get { return outputImageType; }
      set
      {
        outputImageType = value; OnPropertyChanged("OutputImageType");
      }
    }

    public static IEnumerable<uint> Resolutions { get { return resolutions; } }

    /// <summary>
    /// Pairs index by index with Resolutions, except that the first slot is shown as "Auto" instead
    /// of "75".
    /// </summary>
    public static IEnumerable<string> ResolutionStrings
    {
      get
      {
        for (int i = 0; i < resolutions.Length; i++)
        {
          if (i == 0)
            yield return "Auto";
          else
            yield return resolutions[i].ToString();
        }
      }
    }

    /// <summary>
    /// 0 stands for automatic; only the ResolutionString setter changes it.
    /// </summary>
    public uint Resolution { get; private set; }

    public string ResolutionString
    {
      get
      {
        return (Resolution != 0) ? Resolution.ToString() : "Auto";
      }
      // "Auto" in any letter case, and any text that is not an unsigned integer, both give 0. For
      // example, "300" gives 300 and "abc" gives 0. The change is announced under the name
      // Resolution.
      set
      {
        if (value.Equals("Auto", StringComparison.InvariantCultureIgnoreCase))
        {
          Resolution = 0;
        }
        else
        {
          uint resolution;
          if (UInt32.TryParse(value, out resolution))
          {
            Resolution = resolution;
          }
          else
          {
            Resolution = 0;
          }
        }
        OnPropertyChanged("Resolution");
      }
    }

    public void Write(XmlWriter xml)
    {
      xml.WriteStartElement(Name);
      xml.WriteAttributeString("resolution", ResolutionString);
      // Id 0 (Auto) is the default, so its attribute is left out. Resolution is always written,
      // which keeps the element from being attribute-less for Read.
      if (this.OutputImageType.Id != 0)
      {
        xml.WriteAttributeString("outputImageType", OutputImageType.Id.ToString());
      }
      xml.WriteEndElement();
    }

    private static uint[] resolutions = new uint[]
    {
      75, 100, 150, 200, 240, 300, 600, 1200, 2400, 4800, 9600
    };

    /// <summary>
    /// Starts as the Auto entry, the first item of OutputImageType.All.
    /// </summary>
    private OutputImageType outputImageType = OutputImageType.All.First();

    public void SetAttribute(string name, string value)
    {
      if (name.Equals("resolution", StringComparison.InvariantCultureIgnoreCase))
      {
        ResolutionString = value;
      }
      else if (name.Equals("outputImageType", StringComparison.InvariantCultureIgnoreCase))
      {
        int typeId;
        // The parsed id is matched against the catalogue; an unparseable value leaves the current
        // type.
        if (Int32.TryParse(value, out typeId))
        {
          this.OutputImageType = OutputImageType.All.FirstOrDefault(x => x.Id == typeId);
        }
      }
    }

    /// <summary>
    /// Same depth-bounded walk as the other settings readers: start is the matching element's
    /// depth, and an element with no attributes ends reading immediately.
    /// </summary>
    public void Read(XmlReader xml)
    {
      int start = 0;
      do
      {
        if (xml.NodeType == XmlNodeType.Element
          && String.Equals(xml.Name, Name, StringComparison.InvariantCultureIgnoreCase))
        {
          start = xml.Depth;
          if (!xml.HasAttributes)
          {
            break;
          }
          xml.MoveToFirstAttribute();
        }

        if (xml.NodeType == XmlNodeType.Attribute)
        {
          do
          {
            string name = xml.Name;
            string value = xml.Value;
            SetAttribute(name, value);
          } while (xml.MoveToNextAttribute());
        }

      } while (xml.Read() && xml.Depth > start);
    }

    public void Copy(OutputImageSettings other)
    {
      var s = new System.Text.StringBuilder(1024);

      using (var xw = XmlWriter.Create(s))
      {
        // The wrapper has the same name as the inner element but carries no attributes.
        xw.WriteStartElement(Name);
        other.Write(xw);
        xw.WriteEndElement();
        xw.Close();
      }

      using (var xr = XmlReader.Create(new System.IO.StringReader(s.ToString())))
      {
        xr.MoveToContent();
        // Steps off the wrapper onto the inner element. Without this step, Read would match the
        // attribute-less wrapper and stop before reading anything.
        xr.Read();
        Read(xr);
        xr.Close();
      }
    }

    public object Clone()
    {
      // Copy fills the new instance through XML; the two assignments after it set the same values
      // again directly.
      var settings = new OutputImageSettings();

      settings.Copy(this);
      settings.ResolutionString = ResolutionString;
      settings.OutputImageType = this.OutputImageType;

      return settings;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    protected void OnAllPropertyChanged()
    {
      OnPropertyChanged(null);
    }
  }
}
