/*
 * Holds the iHQC compression options for output as observable properties. It saves them as
 * attributes of one XML element and pushes them into an IDRSNET parameters object. The IhqcType
 * passed to the constructor decides whether Parameters is a CPdfIhqcParameters or a
 * CIhqcParameters, and which branch UpdateOutputParameters takes. Read hands each attribute of the
 * matching element to SetAttribute and then calls UpdateOutputParameters, so the parameters object
 * reflects what was loaded. Copy and Clone reuse that path by writing another instance to an
 * in-memory XML string and reading it back.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace DraneTia
{
  public class OutputIhqcSettings : ICloneable, INotifyPropertyChanged
  {
    /// <summary>
    /// These defaults match what Write treats as implicit (smoothing off, auto-adjust, advanced
    /// off, 200 dpi, smAuto), so a freshly built instance writes only compressionLevel and
    /// qualityFactor.
    /// </summary>
    public OutputIhqcSettings(IhqcType type)
    {
      BinSmoothing = false;
      BinManualAdjust = false;
      BinThreshold = 127;
      AdvUse = false;
      AdvSmooth = 127;
      AdvContrast = 127;
      AdvBrightness = 127;
      AdvFactorPhoto = 127;
      CompressionLevel = IDRSNET.CIhqcParameters.eCompressionLevel.esCompNormal;
      QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.qfHighStrong;
      MinOutputResolution = 200;
      SegmentationMode = IDRSNET.CIhqcParameters.eSegmentationMode.smAuto;
      _type = type;
    }

    private const string Name = "OutputIhqcSettings";

    /// <summary>
    /// Fixed for the instance's lifetime; it selects both the concrete parameters class and the
    /// branch taken in UpdateOutputParameters.
    /// </summary>
    private readonly IhqcType _type;

    /// <summary>
    /// Created lazily by the Parameters getter; typed as object because it holds one of two IDRSNET
    /// classes.
    /// </summary>
    private object _parameters;

    public object Parameters
    {
      get
      {
        // The first access creates the object that matches _type, so the getter never returns
        // null.
        if (_parameters == null)
        {
          _parameters = _type == IhqcType.Pdf ?
            (object)new IDRSNET.CPdfIhqcParameters() : new IDRSNET.CIhqcParameters();
        }
        return _parameters;
      }
      set
      {
        // Only a value of the class matching _type is kept; any other value stores null, and the
        // next get then creates a fresh default object.
        if (_type == IhqcType.Pdf)
          _parameters = value as IDRSNET.CPdfIhqcParameters;
        else
          _parameters = value as IDRSNET.CIhqcParameters;
      }
    }

    /// <summary>
    /// Each setter below raises PropertyChanged with its own property name, even when the new value
    /// equals the old one.
    /// </summary>
    private bool _binSmoothing;
    public bool BinSmoothing
    {
      get { return _binSmoothing; }
      set
      {
        _binSmoothing = value;
        OnPropertyChanged("BinSmoothing");
      }
    }

    private bool _binManualAdjust;
    /// <summary>
    /// True means the fixed BinThreshold is used. It is the inverse of the auto-adjust flag that
    /// both the XML and IDRSNET carry.
    /// </summary>
    public bool BinManualAdjust
    {
      get { return _binManualAdjust; }
      set
      {
        _binManualAdjust = value;
        OnPropertyChanged("BinManualAdjust");
      }
    }

    private int _binThreshold;
    /// <summary>
    /// Written to XML only while BinManualAdjust is true. UpdateOutputParameters narrows it to a
    /// byte, so it must stay within 0–255 to keep its value.
    /// </summary>
    public int BinThreshold
    {
      get { return _binThreshold; }
      set
      {
        _binThreshold = value;
        OnPropertyChanged("BinThreshold");
      }
    }

    private bool _advUse;
    /// <summary>
    /// Gates the four Adv* values in both Write and UpdateOutputParameters; while false, they are
    /// neither saved nor passed on.
    /// </summary>
    public bool AdvUse
    {
      get { return _advUse; }
      set
      {
        _advUse = value;
        OnPropertyChanged("AdvUse");
      }
    }

    private int _advSmooth;
    public int AdvSmooth
    {
      get { return _advSmooth; }
      set
      {
        _advSmooth = value;
        OnPropertyChanged("AdvSmooth");
      }
    }

    private int _advContrast;
    public int AdvContrast
    {
      get { return _advContrast; }
      set
      {
        _advContrast = value;
        OnPropertyChanged("AdvContrast");
      }
    }

    private int _advBrightness;
    public int AdvBrightness
    {
      get { return _advBrightness; }
      set
      {
        _advBrightness = value;
        OnPropertyChanged("AdvBrightness");
      }
    }

    private int _advFactorPhoto;
    public int AdvFactorPhoto
    {
      get { return _advFactorPhoto; }
      set
      {
        _advFactorPhoto = value;
        OnPropertyChanged("AdvFactorPhoto");
      }
    }

    /// <summary>
    /// Not touched by Write, SetAttribute, UpdateOutputParameters or Clone, so it exists only in
    /// memory.
    /// </summary>
    private OutputImageType _outputImageType;
    public OutputImageType OutputImageType
    {
      get { return _outputImageType; }
      set
      {
        _outputImageType = value;
        OnPropertyChanged("OutputImageType");
      }
    }

    private IDRSNET.CIhqcParameters.eCompressionLevel _compressionLevel;
    public IDRSNET.CIhqcParameters.eCompressionLevel CompressionLevel
    {
      get { return _compressionLevel; }
      set
      {
        _compressionLevel = value;
        OnPropertyChanged("CompressionLevel");
      }
    }

    private IDRSNET.CIhqcParameters.eQualityFactor _qualityFactor;
    public IDRSNET.CIhqcParameters.eQualityFactor QualityFactor
    {
      get { return _qualityFactor; }
      set
      {
        _qualityFactor = value;
        OnPropertyChanged("QualityFactor");
      }
    }

    private IDRSNET.CIhqcParameters.eSegmentationMode _segmentationMode;
    public IDRSNET.CIhqcParameters.eSegmentationMode SegmentationMode
    {
      get { return _segmentationMode; }
      set
      {
        _segmentationMode = value;
        OnPropertyChanged("SegmentationMode");
      }
    }

    /// <summary>
    /// 200 is the default and Write omits the attribute at that value. A missing attribute on read
    /// leaves whatever value the instance already holds.
    /// </summary>
    private uint _minOutputResolution;
    public uint MinOutputResolution
    {
      get { return _minOutputResolution; }
      set
      {
        _minOutputResolution = value;
        OnPropertyChanged("MinOutputResolution");
      }
    }


    /// <summary>
    /// Like OutputImageType, this flag is not persisted or cloned by this class.
    /// </summary>
    private bool _ihqcIsEnabled;

    public bool IhqcIsEnabled
    {
      get { return _ihqcIsEnabled; }
      set
      {
        _ihqcIsEnabled = value;
        OnPropertyChanged("IhqcIsEnabled");
      }
    }

    /// <summary>
    /// Emits one element whose attributes cover only non-default state. For example,
    /// BinManualAdjust=true with threshold 90 adds binAutoAdjust="False" and binThreshold="90",
    /// while the default state adds nothing.
    /// </summary>
    public void Write(XmlWriter xml)
    {
      xml.WriteStartElement(Name);

      if (BinSmoothing)
        xml.WriteAttributeString("binSmoothing", BinSmoothing.ToString());

      if (BinManualAdjust)
      {
        // This always writes "False", because the branch runs only when BinManualAdjust is true;
        // SetAttribute inverts it back on read.
        xml.WriteAttributeString("binAutoAdjust", (!BinManualAdjust).ToString());
        xml.WriteAttributeString("binThreshold", BinThreshold.ToString());
      }

      if (AdvUse)
      {
        xml.WriteAttributeString("advUse", AdvUse.ToString());
        xml.WriteAttributeString("advSmooth", AdvSmooth.ToString());
        xml.WriteAttributeString("advContrast", AdvContrast.ToString());
        xml.WriteAttributeString("advBrightness", AdvBrightness.ToString());
        xml.WriteAttributeString("advFactorPhoto", AdvFactorPhoto.ToString());
      }

      // These two are written unconditionally, which also guarantees the element has attributes,
      // so Read does not stop at it early.
      xml.WriteAttributeString("compressionLevel",
        CompressionLevelEx.ToString(CompressionLevel));
      xml.WriteAttributeString("qualityFactor", QualityFactorEx.ToString(QualityFactor));

      // Compared with the constructor default, so the attribute appears only after a change.
      if (MinOutputResolution != 200)
      {
        xml.WriteAttributeString("minOutputResolution", MinOutputResolution.ToString());
      }
      if (SegmentationMode != IDRSNET.CIhqcParameters.eSegmentationMode.smAuto)
      {
        xml.WriteAttributeString("segmentationMode",
          SegmentationModeEx.ToString(SegmentationMode));
      }

      xml.WriteEndElement();
    }

    /// <summary>
    /// Matches names case-insensitively. Unknown names and unparseable values are ignored and leave
    /// the property unchanged, except for the compression-level rule below.
    /// </summary>
    public void SetAttribute(string name, string value)
    {
      if (name.Equals("BinSmoothing", StringComparison.InvariantCultureIgnoreCase))
      {
        bool iblBinSmoothing;
        if (bool.TryParse(value, out iblBinSmoothing))
        {
          BinSmoothing = iblBinSmoothing;
        }
      }
      else if (name.Equals("BinAutoAdjust", StringComparison.InvariantCultureIgnoreCase))
      {
        bool iblBinAutoAdjust;
        if (bool.TryParse(value, out iblBinAutoAdjust))
        {
          // The XML carries auto-adjust, so the stored manual flag is its negation:
          // binAutoAdjust="False" yields BinManualAdjust = true.
          BinManualAdjust = !iblBinAutoAdjust;
        }
      }
      else if (name.Equals("BinThreshold", StringComparison.InvariantCultureIgnoreCase))
      {
        int iblBinThreshold;
        if (int.TryParse(value, out iblBinThreshold))
        {
          BinThreshold = iblBinThreshold;
        }
      }
      else if (name.Equals("AdvUse", StringComparison.InvariantCultureIgnoreCase))
      {
        bool iblAdvUse;
        if (bool.TryParse(value, out iblAdvUse))
        {
          AdvUse = iblAdvUse;
        }
      }
      else if (name.Equals("AdvSmooth", StringComparison.InvariantCultureIgnoreCase))
      {
        int iblSmooth;
        if (int.TryParse(value, out iblSmooth))
        {
          AdvSmooth = iblSmooth;
        }
      }
      else if (name.Equals("AdvContrast", StringComparison.InvariantCultureIgnoreCase))
      {
        int iblContrast;
        if (int.TryParse(value, out iblContrast))
        {
          AdvContrast = iblContrast;
        }
      }
      else if (name.Equals("AdvBrightness", StringComparison.InvariantCultureIgnoreCase))
      {
        int iblBrightness;
        if (int.TryParse(value, out iblBrightness))
        {
          AdvBrightness = iblBrightness;
        }
      }
      else if (name.Equals("AdvFactor", StringComparison.InvariantCultureIgnoreCase)
        || name.Equals("AdvFactorPhoto", StringComparison.InvariantCultureIgnoreCase))
      {
        // Both "AdvFactor" and "AdvFactorPhoto" arrive here, while Write only ever emits the
        // longer name.
        int iblFactorPhoto;
        if (int.TryParse(value, out iblFactorPhoto))
        {
          AdvFactorPhoto = iblFactorPhoto;
        }
      }
      else if (name.Equals("CompressionLevel", StringComparison.InvariantCultureIgnoreCase))
      {
        // The parsed level is honoured only when the iHQC feature is present or the process runs
        // as a service or server. Otherwise the stored level is forced to esCompStrongSmooth
        // whatever the attribute says.
        if (IPSxCore.Feature.HasIhqc() || IPSxCore.SystemVariables.IsService
          || IPSxCore.SystemVariables.IsServer)
        {
          // Seed passed by ref to Parse; it is copied into the property only when Parse reports
          // success.
          var level = IDRSNET.CIhqcParameters.eCompressionLevel.esCompNormal;

          if (CompressionLevelEx.Parse(value, ref level))
            CompressionLevel = level;
        }
        else
        {
          CompressionLevel = IDRSNET.CIhqcParameters.eCompressionLevel.esCompStrongSmooth;
          return;
        }
      }
      else if (name.Equals("QualityFactor", StringComparison.InvariantCultureIgnoreCase))
      {
        var factor = IDRSNET.CIhqcParameters.eQualityFactor.qfHighStrong;

        if (QualityFactorEx.Parse(value, ref factor))
          QualityFactor = factor;
      }
      else if (name.Equals("MinOutputResolution", StringComparison.InvariantCultureIgnoreCase))
      {
        uint resolution;
        if (uint.TryParse(value, out resolution))
        {
          MinOutputResolution = resolution;
        }
      }
      else if (name.Equals("SegmentationMode", StringComparison.InvariantCultureIgnoreCase))
      {
        var mode = IDRSNET.CIhqcParameters.eSegmentationMode.smAuto;

        if (SegmentationModeEx.Parse(value, ref mode))
          SegmentationMode = mode;
      }
    }

    /// <summary>
    /// Sets the property directly, so unlike SetAttribute it is not subject to the feature check.
    /// </summary>
    public void SetCompressionLevel(IDRSNET.CIhqcParameters.eCompressionLevel compressionLevel)
    {
      CompressionLevel = compressionLevel;
    }

    /// <summary>
    /// Copies the stored values into Parameters. Read calls it at the end; property changes made
    /// afterwards reach the parameters object only when this runs again.
    /// </summary>
    public void UpdateOutputParameters()
    {
      if (_type == IhqcType.Pdf)
      {
        var parameters = (IDRSNET.CPdfIhqcParameters)Parameters;

        parameters.Smoothing = BinSmoothing;
        parameters.AutoAdjust = !BinManualAdjust;
        // BinThreshold must lie in 0–255 to pass through this cast unchanged; the default 127
        // does.
        parameters.Threshold = (byte)BinThreshold;
        parameters.CompressionLevel = CompressionLevel;
        parameters.QualityFactor = QualityFactor;
        parameters.MinOutputResolution = MinOutputResolution;
        parameters.SegmentationMode = SegmentationMode;

        // Advanced values are passed only when AdvUse is on. Otherwise only the flag is cleared,
        // and the advanced values already on the object stay as they were.
        if (AdvUse)
        {
          parameters.UseAdvancedParameters = true;
          parameters.AdvancedSmooth = (uint)AdvSmooth;
          parameters.AdvancedContrast = (uint)AdvContrast;
          parameters.AdvancedBrightness = (uint)AdvBrightness;
          parameters.AdvancedFactorPhoto = (uint)AdvFactorPhoto;
        }
        else
        {
          parameters.UseAdvancedParameters = false;
        }
      }
      else
      {
        var parameters = (IDRSNET.CIhqcParameters)Parameters;
        parameters.Smoothing = BinSmoothing;
        parameters.AutoAdjust = !BinManualAdjust;
        parameters.Threshold = (byte)BinThreshold;
        // This branch always sends esCompStrongSmooth, regardless of the CompressionLevel
        // property.
        parameters.CompressionLevel = IDRSNET.CIhqcParameters.eCompressionLevel.esCompStrongSmooth;
        parameters.QualityFactor = QualityFactor;
        parameters.MinOutputResolution = MinOutputResolution;
        parameters.SegmentationMode = SegmentationMode;

        if (AdvUse)
        {
          parameters.UseAdvancedParameters = true;
          parameters.AdvancedSmooth = (uint)AdvSmooth;
          parameters.AdvancedContrast = (uint)AdvContrast;
          parameters.AdvancedBrightness = (uint)AdvBrightness;
          parameters.AdvancedFactorPhoto = (uint)AdvFactorPhoto;
        }
        else
        {
          parameters.UseAdvancedParameters = false;
        }
      }
    }

    /// <summary>
    /// Expects the reader on or before the element named by Name, compared case-insensitively.
    /// start records that element's depth, and the loop continues only while Read lands on deeper
    /// nodes, so an empty element ends the loop on the very next node.
    /// </summary>
    public void Read(XmlReader xml)
    {
      var start = 0;
      do
      {
        if (xml.NodeType == XmlNodeType.Element && String.Compare(xml.Name, Name, true) == 0)
        {
          start = xml.Depth;
          // An element with no attributes carries nothing to apply, so the loop stops at once;
          // UpdateOutputParameters still runs afterwards.
          if (!xml.HasAttributes)
          {
            break;
          }
          xml.MoveToFirstAttribute();
        }


        // Reached right after MoveToFirstAttribute; each attribute goes to SetAttribute in
        // document order before Read moves past the element.
        if (xml.NodeType == XmlNodeType.Attribute)
        {
          do
          {
            SetAttribute(xml.Name, xml.Value);
          } while (xml.MoveToNextAttribute());
        }

      } while (xml.Read() && xml.Depth > start);

      // Runs on every exit from the loop, so Parameters matches what was just loaded.
      UpdateOutputParameters();
    }

    /// <summary>
    /// Serialises other inside a wrapper element whose name differs from Name, then reads it back.
    /// The wrapper sits at depth 0, so Read passes over it, handles the inner element at depth 1,
    /// and stops at the wrapper's end tag.
    /// </summary>
    public void Copy(OutputIhqcSettings other)
    {
      var s = new System.Text.StringBuilder(1024);
      using (var xw = XmlWriter.Create(s))
      {
        xw.WriteStartElement(Name + "Copy");
        other.Write(xw);
        xw.WriteEndElement();
        xw.Close();
      }
      using (var xr = XmlReader.Create(new System.IO.StringReader(s.ToString())))
      {
        xr.MoveToContent();
        Read(xr);
        xr.Close();
      }
    }

    /// <summary>
    /// Copy goes through SetAttribute, which can force esCompStrongSmooth when the iHQC feature is
    /// absent. The direct assignments afterwards set all twelve persisted values exactly, including
    /// CompressionLevel.
    /// </summary>
    public object Clone()
    {
      var settings = new OutputIhqcSettings(_type);
      settings.Copy(this);
      settings.BinSmoothing = BinSmoothing;
      settings.BinManualAdjust = BinManualAdjust;
      settings.BinThreshold = BinThreshold;
      settings.AdvUse = AdvUse;
      settings.AdvSmooth = AdvSmooth;
      settings.AdvContrast = AdvContrast;
      settings.AdvBrightness = AdvBrightness;
      settings.AdvFactorPhoto = AdvFactorPhoto;
      settings.CompressionLevel = CompressionLevel;
      settings.QualityFactor = QualityFactor;
      settings.MinOutputResolution = MinOutputResolution;
      settings.SegmentationMode = SegmentationMode;
      return settings;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copies the delegate to a local first, so a handler removed between the null check and the
    /// call cannot cause a null invocation.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// A null property name tells INotifyPropertyChanged listeners that every property may have
    /// changed.
    /// </summary>
    protected void OnAllPropertyChanged()
    {
      OnPropertyChanged(null);
    }
  }
}
