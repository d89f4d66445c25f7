using System;
using System.ComponentModel;
using System.Xml;
using IDRSNET;
using IPSxCore;

namespace DraneTia
{
  /// <summary>
  /// Base of the document outputs (PDF, XPS, RTF, Word): external target, OCR languages, number of
  /// page threads, image-only mode, and the IDRS parameters the output is formatted with.
  /// </summary>
  public abstract class OutputSettings : Settings
  {
    private int _threads;

    protected OutputSettings(PluginFactory factory) : base(factory)
    {
    }

    /// <summary>
    /// The file written instead of a file named after the document in the output folder.
    /// </summary>
    public string External { get; set; }

    public int PrimaryLanguage { get; set; }
    public int SecondaryLanguage { get; set; }
    public int ThirdLanguage { get; set; }
    public int FourthLanguage { get; set; }

    /// <summary>
    /// Page threads; below 1 means automatic.
    /// </summary>
    public int Threads
    {
      get { return _threads; }
      set { _threads = value; OnPropertyChanged("Threads"); }
    }

    /// <summary>
    /// The pages are only images: no recognition is run.
    /// </summary>
    public bool ImageOnly { get; set; }

    public bool StoreImage { get; set; }

    public abstract CDocumentOutputParameters GetOutputParameters();

    /// <summary>
    /// Writes the bookmark layout file of a document, for outputs with bookmarks.
    /// </summary>
    public virtual void CreateBookmarkConfig(string configXmlFile, string docName)
    {
    }

    public override bool SetOption(string name, string value)
    {
      int number;
      switch (name.ToLower())
      {
        case "external":
          External = value;
          return true;
        case "threads":
          if (!int.TryParse(value, out number))
            return false;
          Threads = number;
          return true;
      }
      return base.SetOption(name, value);
    }

    public new void CopyBase(Settings other)
    {
      base.CopyBase(other);
      var output = other as OutputSettings;
      if (output == null)
        return;
      External = output.External;
      PrimaryLanguage = output.PrimaryLanguage;
      SecondaryLanguage = output.SecondaryLanguage;
      ThirdLanguage = output.ThirdLanguage;
      FourthLanguage = output.FourthLanguage;
      _threads = output._threads;
      ImageOnly = output.ImageOnly;
      StoreImage = output.StoreImage;
    }
  }

  /// <summary>
  /// Options shared by the document outputs; uses says which of them the output offers.
  /// </summary>
  public class OutputCommonSettings : ICloneable, INotifyPropertyChanged
  {
    private const string Name = "OutputCommonSettings";

    private readonly CommonSettingsUse _uses;
    private readonly OutputWordProcSettings _wordProcSettings;
    private readonly bool _fixedLayout;
    private bool _includeGraphics = true;
    private bool _includeGraphicsIsEnabled = true;
    private eRetainColorMode _retainColorMode;
    private byte _jpegQualityFactor = 75;
    private bool _mergeLinesIntoParagraphs;
    private bool _addImageAsPageBackground;
    private bool _addImageIsEnabled = true;
    private bool _promptForSettings;

    public OutputCommonSettings(CommonSettingsUse uses, OutputWordProcSettings wordProcSettings, bool fixedLayout)
    {
      _uses = uses;
      _wordProcSettings = wordProcSettings;
      _fixedLayout = fixedLayout;
    }

    public bool Uses(CommonSettingsUse use) => (_uses & use) == use;

    public bool IncludeGraphics
    {
      get { return _includeGraphics; }
      set { _includeGraphics = value; OnPropertyChanged("IncludeGraphics"); }
    }

    public bool IncludeGraphicsIsEnabled => _includeGraphicsIsEnabled;

    public eRetainColorMode RetainColorMode
    {
      get { return _retainColorMode; }
      set { _retainColorMode = value; OnPropertyChanged("RetainColorMode"); }
    }

    public byte JpegQualityFactor
    {
      get { return _jpegQualityFactor; }
      set { _jpegQualityFactor = value; OnPropertyChanged("JpegQualityFactor"); }
    }

    public bool MergeLinesIntoParagraphs
    {
      get { return _mergeLinesIntoParagraphs; }
      set { _mergeLinesIntoParagraphs = value; OnPropertyChanged("MergeLinesIntoParagraphs"); }
    }

    public bool AddImageAsPageBackground
    {
      get { return _addImageAsPageBackground; }
      set { _addImageAsPageBackground = value; OnPropertyChanged("AddImageAsPageBackground"); }
    }

    public bool AddImageIsEnabled => _addImageIsEnabled;

    /// <summary>
    /// Asks for the file name (save dialog) before each document.
    /// </summary>
    public bool PromptForSettings
    {
      get { return _promptForSettings; }
      set { _promptForSettings = value; OnPropertyChanged("PromptForSettings"); }
    }

    /// <summary>
    /// Enables or disables the include-graphics option (by output type) and sets its value.
    /// </summary>
    public void SetIncludeGraphicsFilter(bool isEnabled, bool value)
    {
      _includeGraphicsIsEnabled = isEnabled;
      IncludeGraphics = value;
      OnPropertyChanged("IncludeGraphicsIsEnabled");
    }

    /// <summary>
    /// Enables or disables the page-background option and sets its value; notify raises the
    /// change of the enabled state.
    /// </summary>
    public void SetAddImageFilter(bool isEnabled, bool value, bool notify)
    {
      _addImageIsEnabled = isEnabled;
      AddImageAsPageBackground = value;
      if (notify)
        OnPropertyChanged("AddImageIsEnabled");
    }

    public void SetAttribute(string name, string value)
    {
      bool parsed;
      byte number;
      switch (name.ToLower())
      {
        case "includegraphics":
          if (bool.TryParse(value, out parsed))
            IncludeGraphics = parsed;
          break;
        case "retaincolormode":
          eRetainColorMode mode;
          if (Enum.TryParse(value, out mode))
            RetainColorMode = mode;
          break;
        case "jpeg":
        case "jpegqualityfactor":
          if (byte.TryParse(value, out number))
            JpegQualityFactor = number;
          break;
        case "mergelinesintoparagraphs":
          if (bool.TryParse(value, out parsed))
            MergeLinesIntoParagraphs = parsed;
          break;
        case "addimageaspagebackground":
          if (bool.TryParse(value, out parsed))
            AddImageAsPageBackground = parsed;
          break;
        case "promptforsettings":
          if (bool.TryParse(value, out parsed))
            PromptForSettings = parsed;
          break;
      }
    }

    /// <summary>
    /// Writes the options the output uses, as attributes of an element of their own.
    /// </summary>
    public void Write(XmlWriter xml)
    {
      xml.WriteStartElement(Name);
      if (Uses(CommonSettingsUse.IncludeGraphics))
        xml.WriteAttributeString("includeGraphics", IncludeGraphics.ToString());
      if (Uses(CommonSettingsUse.RetainColorMode))
        xml.WriteAttributeString("retainColorMode", RetainColorMode.ToString());
      if (Uses(CommonSettingsUse.JpegQualityFactor))
        xml.WriteAttributeString("jpegQualityFactor", JpegQualityFactor.ToString());
      if (Uses(CommonSettingsUse.MergeLinesIntoParagraphs))
        xml.WriteAttributeString("mergeLinesIntoParagraphs", MergeLinesIntoParagraphs.ToString());
      if (Uses(CommonSettingsUse.AddImageAsPageBackground))
        xml.WriteAttributeString("addImageAsPageBackground", AddImageAsPageBackground.ToString());
      if (PromptForSettings)
        xml.WriteAttributeString("promptForSettings", PromptForSettings.ToString());
      xml.WriteEndElement();
    }

    /// <summary>
    /// Scans forward to the element written by Write and applies its attributes, in the way of
    /// the other nested output settings.
    /// </summary>
    public void Read(XmlReader xml)
    {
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

    public object Clone()
    {
      return new OutputCommonSettings(_uses, _wordProcSettings, _fixedLayout)
      {
        _includeGraphics = _includeGraphics,
        _includeGraphicsIsEnabled = _includeGraphicsIsEnabled,
        _retainColorMode = _retainColorMode,
        _jpegQualityFactor = _jpegQualityFactor,
        _mergeLinesIntoParagraphs = _mergeLinesIntoParagraphs,
        _addImageAsPageBackground = _addImageAsPageBackground,
        _addImageIsEnabled = _addImageIsEnabled,
        _promptForSettings = _promptForSettings
      };
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  /// <summary>
  /// The common output options in the simplified editor: only the JPEG quality.
  /// </summary>
  public class OutputCommonSimplifiedSettings
  {
    public uint JpegQuality { get; set; }
  }
}
