/*
 * Defines the XPS output plugin: the list of XPS flavours, a factory for the plugin, its settings
 * and editors, the settings class, and the plugin that writes one .xps file per document. The
 * factory stores itself in a static Instance that the settings constructor hands to its base, so a
 * factory must exist before settings are built. The settings keep a CXpsOutputParameters object
 * that UpdateOutputParameters rebuilds from the type, bookmark, image and common settings. The
 * plugin's context calls that method through UpdateParameters and passes the object to EndDocument
 * when a document is finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using IPSxCore;
using IDRSNET;
using IPSxCore.Extensions;
using RenvaVel;

namespace DraneTia
{
  public class XpsType
  {
    /// <summary>
    /// The first entry is the default type for new settings. Code is the value Write stores and
    /// Read matches without case, and two codes map to the same Normal engine type.
    /// </summary>
    private static XpsType[] all = {
      new XpsType("imagetext", "Image Text", CXpsOutputParameters.eXpsType.Normal),
      new XpsType("image", "Image (iDRS)", CXpsOutputParameters.eXpsType.Normal),
      new XpsType("ihqc", "iHQC", CXpsOutputParameters.eXpsType.IHqc),
      new XpsType("textimage", "Text Image", CXpsOutputParameters.eXpsType.CombinedTextAndImage),
      new XpsType("text", "Text", CXpsOutputParameters.eXpsType.TextOnly)
    };
    public static IEnumerable<XpsType> All { get { return all; } }
    public XpsType(string code, string name, CXpsOutputParameters.eXpsType type)
    {
      Code = code;
      Name = name;
      Type = type;
    }
    public string Code {get; private set;}
    public string Name { get; private set; }
    public CXpsOutputParameters.eXpsType Type { get; private set; }
    public override string ToString() { return Name; }
  }

  public class OutputXpsFactory : PluginFactory
  {
    internal static PluginFactory Instance { get; private set; }

    public OutputXpsFactory()
    {
      Instance = this;
      Description = new PluginDescription("Output", "OutputXps", "Output xps", "Output document in .xps file format", 1, 0);
    }

    public override Plugin CreateInstance(IService service)
    {
      return new OutputXps();
    }
    public override Settings CreateSettings() 
    {
      return new OutputXpsSettings();
    }
    public override System.Windows.Controls.Control CreateUserInterface(Settings settings, object parameter)
    {
      // Either editor name, in any case, selects the iHQC editor; any other parameter, null
      // included, gives the standard XPS editor.
      if (string.Equals(parameter as string, "OutputXpsiHqcControl", StringComparison.InvariantCultureIgnoreCase) ||
        string.Equals(parameter as string, "IPSxOutputXpsiHqcControl", StringComparison.InvariantCultureIgnoreCase))
        return new IdrsProcessing.OutputXpsiHQCControl(settings as OutputXpsSettings);
      return new IdrsProcessing.OutputXpsControl(settings as OutputXpsSettings);
    }
  }

  public class OutputXpsSettings : OutputSettings
  {
    private string output;
    private bool createBookmark;
    private XpsType xpsType;
    private CXpsOutputParameters xpsOutputParameters;
    private bool ihqcSettingsIsEnabled;
    public string Output { get { return output; } }

    /// <summary>
    /// The sub-settings are created before XpsType is set because the XpsType setter writes into
    /// the iHQC and common settings.
    /// </summary>
    internal OutputXpsSettings()
      : base(OutputXpsFactory.Instance)
    {
      OutputImageSettings = new OutputImageSettings();
      OutputCommonSettings = new OutputCommonSettings(
        CommonSettingsUse.IncludeGraphics | CommonSettingsUse.RetainColorMode | CommonSettingsUse.JpegQualityFactor,
        null, true);
      OutputIhqcSettings = new OutputIhqcSettings(IhqcType.Xps);
      CreateBookmark = true;
      XpsType = XpsType.All.First();
      IconString = "xps";
    }

    public override object Clone()
    {
      // XpsType is assigned before the cloned common settings, so its setter sets the type's iHQC
      // flag on the cloned iHQC settings while the include-graphics and retain-color options come
      // from the source. The parameters object is shared by reference with the source until
      // either side rebuilds it.
      var xps = new OutputXpsSettings()
      {
        OutputIhqcSettings = (OutputIhqcSettings)OutputIhqcSettings.Clone(),
        OutputImageSettings = (OutputImageSettings)OutputImageSettings.Clone(),
        xpsOutputParameters = xpsOutputParameters,
        CreateBookmark = CreateBookmark,
        XpsType = XpsType,
        OutputCommonSettings = (OutputCommonSettings)OutputCommonSettings.Clone(),
        output = output,
      };
      xps.CopyBase(this);
      return xps;
    }

    public override bool SetOption(string name, string value)
    {
      bool result = true;
      // Option names are matched without case. The output option returns true, the external option
      // stores the path but returns false, and any other name goes to the base class.
      switch (name.ToLower())
      {
        case "output": output = value; result = true; break;
        case "external": External = value; result = false; break;
        default: return base.SetOption(name, value);
      }
      return result;
    }

    public override void Read(System.Xml.XmlReader xml)
    {
      // A missing or unparsable createBookmark attribute leaves this false. The value is assigned
      // at the end either way, so a missing attribute turns bookmarks off.
      bool createBookmark = false;
      XpsType xpsType = null;
      var value = xml.GetAttribute("type");
      if (!string.IsNullOrEmpty(value))
        xpsType = XpsType.All.FirstOrDefault(x => x.Code.Equals(value, StringComparison.InvariantCultureIgnoreCase));
      value = xml.GetAttribute("createBookmark");
      if (!string.IsNullOrEmpty(value)) bool.TryParse(value, out createBookmark);
      int i;
      value = xml.GetAttribute("language");
      if (!string.IsNullOrEmpty(value) && Int32.TryParse(value, out i))
        PrimaryLanguage = i;
      // primaryLanguage is read after language, so when both attributes are present its value
      // wins.
      value = xml.GetAttribute("primaryLanguage");
      if (!string.IsNullOrEmpty(value) && Int32.TryParse(value, out i))
        PrimaryLanguage = i;
      value = xml.GetAttribute("secondaryLanguage");
      if (!string.IsNullOrEmpty(value) && Int32.TryParse(value, out i))
        SecondaryLanguage = i;
      value = xml.GetAttribute("thirdLanguage");
      if (!string.IsNullOrEmpty(value) && Int32.TryParse(value, out i))
        ThirdLanguage = i;
      value = xml.GetAttribute("fourthLanguage");
      if (!string.IsNullOrEmpty(value) && Int32.TryParse(value, out i))
        FourthLanguage = i;
      // The type is applied before the sub-settings are read, so whatever
      // OutputCommonSettings.Read loads is applied after the type's graphics and color defaults.
      // An unknown or missing type keeps the current one.
      if (xpsType != null)
        this.XpsType = xpsType;
      if (xpsType != null && xpsType.Type == CXpsOutputParameters.eXpsType.IHqc)
        OutputIhqcSettings.Read(xml);
      OutputImageSettings.Read(xml);
      OutputCommonSettings.Read(xml);
      // For code image this gives StoreImage false and ImageOnly true, and for imagetext both
      // false. UpdateOutputParameters below then sets StoreImage false and ImageOnly to whether
      // the code is exactly image.
      if (XpsType.Code.StartsWith("image"))
      {
        StoreImage = XpsType.Code.Contains("fast", StringComparison.InvariantCultureIgnoreCase);
        ImageOnly = !XpsType.Code.Contains("text", StringComparison.InvariantCultureIgnoreCase);
      }
      else
      {
        StoreImage = false;
        ImageOnly = false;
      }
      this.CreateBookmark = createBookmark;
      UpdateOutputParameters();
      // Loading ends by marking the settings unmodified, after all the setters above have run.
      IsModified = false;
    }

    public override CDocumentOutputParameters GetOutputParameters()
    {
      // Returns the stored object as it is; unlike XpsOutputParameters, it creates none when
      // nothing has been built yet.
      return xpsOutputParameters;
    }

    public void UpdateOutputParameters()
    {
      // A new parameters object is built on every call, so an object shared with a clone or handed
      // out earlier is not changed.
      xpsOutputParameters = new CXpsOutputParameters(XpsType.Type);
      xpsOutputParameters.BookmarksMode = CreateBookmark ? eBookmarksMode.Bookmarks : eBookmarksMode.NoBookmarks;
      var compressionParameters = new CXpsImageCompressionParameters();
      compressionParameters.QualityFactor = OutputCommonSettings.JpegQualityFactor;
      xpsOutputParameters.SetImageCompressionParameters(compressionParameters);
      xpsOutputParameters.OutputImageColorMode = (ColorMode)OutputImageSettings.OutputImageType.Id;
      xpsOutputParameters.OutputImageResolution = OutputImageSettings.Resolution;
      xpsOutputParameters.IncludeGraphics = OutputCommonSettings.IncludeGraphics;
      xpsOutputParameters.RetainColorMode = OutputCommonSettings.RetainColorMode;
      StoreImage = false;
      ImageOnly = XpsType.Code == "image";
      // For iHQC the compression level is set to good before the iHQC parameters are rebuilt and
      // attached.
      if (XpsType.Type == CXpsOutputParameters.eXpsType.IHqc)
      {
        OutputIhqcSettings.CompressionLevel = CIhqcParameters.eCompressionLevel.clGood;
        OutputIhqcSettings.UpdateOutputParameters();
        xpsOutputParameters.IhqcParameters = OutputIhqcSettings.Parameters;
      }
    }

    /// <summary>
    /// Writes attributes on the current element under the same names Read looks up. iHQC settings
    /// are written only for the iHQC type, matching Read.
    /// </summary>
    public override void Write(XmlWriter xml)
    {
      xml.WriteAttributeString("type", XpsType.Code);
      xml.WriteAttributeString("createBookmark", CreateBookmark.ToString());
      xml.WriteAttributeString("primaryLanguage", PrimaryLanguage.ToString());
      xml.WriteAttributeString("secondaryLanguage", SecondaryLanguage.ToString());
      xml.WriteAttributeString("thirdLanguage", ThirdLanguage.ToString());
      xml.WriteAttributeString("fourthLanguage", FourthLanguage.ToString());
      if (XpsType.Type == CXpsOutputParameters.eXpsType.IHqc)
        OutputIhqcSettings.Write(xml);
      OutputImageSettings.Write(xml);
      OutputCommonSettings.Write(xml);
    }

    public bool CreateBookmark
    {
      get { return createBookmark; }
      // Raises the notice on every assignment, even when the value is unchanged.
      set { createBookmark = value; OnPropertyChanged("CreateBookmark"); }
    }

    public OutputCommonSettings OutputCommonSettings { get; set; }
    public OutputIhqcSettings OutputIhqcSettings { get; set; }
    public OutputImageSettings OutputImageSettings { get; set; }
    public CXpsOutputParameters XpsOutputParameters 
    { 
      // Creates a parameters object for the current type on first use when none has been built.
      get { return xpsOutputParameters ?? (xpsOutputParameters = new CXpsOutputParameters(XpsType.Type)); }
      set { xpsOutputParameters = value; } 
    }
    public XpsType XpsType
    {
      get { return xpsType; }
      set
      {
        // Each assignment first resets the iHQC flag, the include-graphics filter and the
        // retain-color mode, then adjusts one of them for the new type. iHQC enables iHQC,
        // TextOnly turns graphics off, CombinedTextAndImage turns retain color on, and Normal
        // keeps the reset values.
        xpsType = value;
        OutputIhqcSettings.IhqcIsEnabled = false;
        OutputCommonSettings.SetIncludeGraphicsFilter(true, true);
        OutputCommonSettings.RetainColorMode = IDRSNET.eRetainColorMode.RETAIN_COLOR_OFF;
        switch(XpsType.Type)
        {
        case CXpsOutputParameters.eXpsType.IHqc:
          OutputIhqcSettings.IhqcIsEnabled = true;
          break;
        case CXpsOutputParameters.eXpsType.TextOnly:
          OutputCommonSettings.SetIncludeGraphicsFilter(false, false);
          break;
        case CXpsOutputParameters.eXpsType.CombinedTextAndImage:
          OutputCommonSettings.RetainColorMode = IDRSNET.eRetainColorMode.RETAIN_COLOR_ON;
          break;
        }
        OnPropertyChanged("XpsType");
      }
    }

    public bool StoreImage { get; set; }
    public bool IhqcSettingsIsEnabled { get { return ihqcSettingsIsEnabled; } }
  }

  class OutputXps : Plugin
  {
    /// <summary>
    /// Each callback casts the context back to the private Context type that Begin creates.
    /// </summary>
    public override void Abort(IPluginContext context)
    {
      ((Context)context).Abort();
    }

    public override IPluginContext Begin(Settings settings)
    {
      return new Context(settings);
    }

    public override void End(IPluginContext context)
    {
      ((Context)context).End();
    }

    public override void Free(IPluginContext context)
    {
      ((Context)context).Free();
    }

    public override void Run(IPluginContext context)
    {
      ((Context)context).AddImage(this);
    }

    public override bool Execute(string path)
    {
      // Runs with fresh default settings rather than any configured ones.
      return new Context(new OutputXpsSettings()).Execute(path);
    }
    
    public override PluginFactory Factory { get { return OutputXpsFactory.Instance; } }

    private class Context : OutputContext
    {
      public Context(Settings settings) : base(settings as OutputXpsSettings) { }

      /// <summary>
      /// Delegates to UpdateOutputParameters so the context works with parameters built from the
      /// current settings.
      /// </summary>
      protected override void UpdateParameters(Plugin plugin)
      {
        ((OutputXpsSettings)Settings).UpdateOutputParameters();
      }

      protected override void BeginDocument()
      {
        var settings = (OutputXpsSettings)Settings;
        var documentFolder = Stream.Global.Document;
        // An External path, such as one set by the external option, replaces the folder-plus-name
        // path. Otherwise the file is named after the document's Guid inside the Output folder;
        // for example, Output out and Guid g give out\g.xps.
        if (string.IsNullOrEmpty(settings.External))
          outputPath = System.IO.Path.Combine(settings.Output, documentFolder.Guid + ".xps");
        else
          outputPath = settings.External;
        if (string.IsNullOrEmpty(outputPath))
          throw new ArgumentNullException("OutputPath");
        // The document's name plus .xps is passed on separately from the Guid-based file path.
        BeginDocument(documentFolder.Name + ".xps");
      }
      protected override void EndDocument()
      {
        var settings = (OutputXpsSettings)Settings;
        // Reads XpsOutputParameters, which builds a default object for the type if none exists
        // yet.
        EndDocument("OutputXps", settings.XpsOutputParameters);
      }
    }
  }
}
