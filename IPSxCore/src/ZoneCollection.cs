/*
 * Holds the zones of a page or template: it builds zones from an IDRS page's recognized text zones
 * and barcodes, loads and saves them as a "zones" XML element, and publishes each zone's result
 * into a variable collection. Deleted zones stay in the list until Purge or ClearDetected removes
 * them. For that reason IndexOf, GetIndex and GetAt count only non-deleted zones by default, while
 * FindZone, AddAfter and Write use raw positions. Analysis state is shared through IsAnalyzing and
 * a manual-reset event that WaitAnalyzeResults blocks on. The static IsImporting and Version must
 * be set before Read if an old-format file is to supply its resolution.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Media;
using System.Xml;

namespace IPSxCore
{


  using IDRSNET;
  using IdrsPage;
  using IdrsRect;

  using Extensions;

  public sealed class ZoneCollection : HierarchicalDataCollection<Zone>, IDisposable
  {
    /// <summary>
    /// Language used by Read when the "language" attribute is missing or does not parse.
    /// </summary>
    private const int defaultLanguage = -4;

    /// <summary>
    /// Upper bound on the numeric suffix GetUniqueName tries before giving up.
    /// </summary>
    private const int maxIndex = ushort.MaxValue;

    #region Public static fields

    /// <summary>
    /// Shared by every instance; Read only consults Version while this is true.
    /// </summary>
    public static bool IsImporting;

    /// <summary>
    /// File format version of the import in progress; values 1 to 3 make Read load a resolution
    /// attribute.
    /// </summary>
    public static int Version;

    #endregion

    #region Private fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int language = 0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int angle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isDeferNotification;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isSystem;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isAnalyzing;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isAnalyzeAborted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private OcrSettings ocrSettings = null;

    /// <summary>
    /// Manual-reset event that is unsignaled while analysis runs and signaled when IsAnalyzing
    /// turns false; created lazily on the first start.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventWaitHandle ready;

    #endregion

    #region Ctors

    /// <summary>
    /// Parent is assigned before Read so zones built from the XML can refer to it.
    /// </summary>
    public ZoneCollection(System.Xml.XmlReader xml, IHierarchicalData hierarchicalParent = null)
    {
      Parent = hierarchicalParent;

      if (xml != null)
        Read(xml);
    }

    public ZoneCollection(IHierarchicalData hierarchicalParent = null)
      : this(null, hierarchicalParent) { }

    /// <summary>
    /// Leaves Parent unset and reads nothing.
    /// </summary>
    public ZoneCollection() { }

    ~ZoneCollection()
    {
      Dispose();
    }

    #endregion

    #region Hierarchical data

    public override string DisplayName
    {
      get { return "Zones"; }
    }

    public override ImageSource Icon
    {
      get { return null; }
    }

    public IEnumerable<T> GetChildrenOfType<T>() where T : IHierarchicalData
    {
      return null;
    }

    public IEnumerable<System.Type> GetAllowedChildrenTypes()
    {
      return null;
    }

    #endregion

    #region Public properties

    public bool IsSystem
    {
      get { return isSystem; }
      set
      {
        if (value == isSystem)
          return;
        isSystem = value;
        OnPropertyChanged(new PropertyChangedEventArgs("IsSystem"));
      }
    }

    public bool IsAnalyzing
    {
      get { return isAnalyzing; }
      set
      {
        if (value == isAnalyzing)
          return;
        isAnalyzing = value;

        // Starting an analysis creates or resets the event so waiters block; ending it signals the
        // event and releases them.
        if (value)
        {
          if (ready == null)
            ready = new ManualResetEvent(false);
          else
            ready.Reset();
        }
        else if (ready != null)
          ready.Set();

        OnPropertyChanged(new PropertyChangedEventArgs("IsAnalyzing"));
      }
    }

    /// <summary>
    /// Returns false at once if no analysis is running. Otherwise it blocks until IsAnalyzing
    /// becomes false or the timeout passes, then reports whether any non-deleted zone has a Type
    /// below 6.
    /// </summary>
    public bool WaitAnalyzeResults(int millisecondsTimeout = int.MaxValue)
    {
      return IsAnalyzing && (ready.WaitOne(millisecondsTimeout) && AnyIdrs(this));
    }

    public bool IsAnalyzeAborted
    {
      get { return isAnalyzeAborted; }
      set
      {
        // Runs before the equality check, so setting this property, even to its current value,
        // always ends analysis and wakes waiters.
        IsAnalyzing = false;
        if (value == isAnalyzeAborted)
          return;
        isAnalyzeAborted = value;
        OnPropertyChanged(new PropertyChangedEventArgs("IsAnalyzeAborted"));
      }
    }

    /// <summary>
    /// Write-only; the backing field is read by Write, which emits the attribute only when it is
    /// non-zero.
    /// </summary>
    private int Language
    {
      set
      {
        if (value == language)
          return;
        language = value;
        OnPropertyChanged(new PropertyChangedEventArgs("Language"));
      }
    }

    /// <summary>
    /// Zero unless Read loaded an old-format import, in which case it is the file's resolution or
    /// 200.
    /// </summary>
    public int FileResolution { get; private set; }

    #endregion

    #region Private methods

    private void DisposeZones()
    {
      // Iterates a snapshot so disposing a zone cannot disturb the enumeration; the base list is
      // emptied afterwards.
      foreach (var zone in ToArray())
        zone.Dispose();

      base.Clear();
    }
    #endregion

    #region Public methods

    public void Dispose()
    {
      if (ready != null)
      {
        ready.Dispose();
        ready = null;
      }

      // Clear disposes every zone, so the collection owns its zones.
      Clear();
      GC.SuppressFinalize(this);
    }

    private ImageInfo imageInfo;
    public ImageInfo ImageInfo
    {
      get { return imageInfo; }
      set
      {
        imageInfo = value;

        OnPropertyChanged("ImageInfo");
      }
    }

    #region Static methods

    /// <summary>
    /// Counts every zone passed, deleted ones included.
    /// </summary>
    public static int GetActualCount(IEnumerable<Zone> zones, bool isSkipDeleted = true)
    {
      return zones.Count();
    }

    private static bool AnyIdrs(IEnumerable<Zone> zones, bool isSkipDeleted = true)
    {
      return isSkipDeleted
        ? zones.Any(z => z.Type < 6 && !z.IsDeleted)
        : zones.Any(z => z.Type < 6);
    }

    /// <summary>
    /// Position among the counted zones. For [A, B(deleted), C], C gives 1 when deleted zones are
    /// skipped and 2 otherwise; an absent zone gives -1.
    /// </summary>
    public static int GetIndex(IEnumerable<Zone> zones, Zone zone, bool isSkipDeleted = true)
    {
      var idx = 0;
      foreach (var z in zones)
      {
        if (isSkipDeleted && z.IsDeleted)
          continue;
        if (z == zone)
          return idx;
        idx++;
      }
      return -1;
    }

    /// <summary>
    /// Inverse of GetIndex: for [A, B(deleted), C] and index 1 it returns C when skipping deleted
    /// zones, B otherwise; null when the index is past the end.
    /// </summary>
    public static Zone GetAt(IEnumerable<Zone> zones, int index, bool isSkipDeleted = true)
    {
      var idx = 0;
      foreach (var z in zones)
      {
        if (isSkipDeleted && z.IsDeleted)
          continue;
        if (idx == index)
          return z;
        idx++;
      }
      return null;
    }

    public int FindZone(IpsPoint pt, IdrsZone.ZoneType zoneType)
    {
      return FindZone(this, pt, zoneType);
    }

    /// <summary>
    /// Returns the raw position of the first zone, in list order, whose area contains the point
    /// within a 5-unit tolerance. Anywhere zones are passed over unless zoneType includes the
    /// Anywhere flag, but they still advance the position.
    /// </summary>
    private static int FindZone(IEnumerable<Zone> zones, IpsPoint pt, IdrsZone.ZoneType zoneType)
    {
      if (zones == null)
        return -1;

      var clickOffset = 5;
      var idx = -1;
      foreach (var zone in zones)
      {
        idx++;
        if ((zoneType & IdrsZone.ZoneType.Anywhere) == 0 && zone.IsAnywhere)
          continue;
        if (zone.ContainPoint(pt.X, pt.Y, clickOffset))
          return idx;
      }
      return -1;
    }

    #endregion

    public void CopyCheckmarkSettings(Zone zoneToCopy)
    {
      if (zoneToCopy == null)
        return;

      foreach (var zone in this)
      {
        zone.CopyCheckmarkSettings(zoneToCopy);
      }
    }

    #region ReadData

    /// <summary>
    /// For each zone, drops its old "Image.&lt;name&gt;" variables except those ending
    /// ".LastValue", then either marks it undetected or computes its value and records rectangles,
    /// barcode or patch details, the value, the image and the confidence. A zone that fails the
    /// patch or barcode checks leaves the loop early, without a value variable and without being
    /// added to the image.
    /// </summary>
    public static void ReadData(VariableCollection variables, IEnumerable<Zone> zones, Image image = null)
    {
      const string prefix = "Image.";

      var zos = 0;
      var confidence = 100;
      foreach (var zone in zones)
      {
        var name = zone.DisplayName;

        var zonePrefix = prefix + name;

        var keysToRemove = new List<string>();
        foreach (var variable in variables.Where(variable => variable.Key.StartsWith(zonePrefix)))
          if (!variable.Key.EndsWith(".LastValue"))
            keysToRemove.Add(variable.Key);

        foreach (var item in keysToRemove)
          variables.Remove(item);

        if (!zone.HasValue)
        {
          variables[zonePrefix] = null;

          variables.AddRectangle(prefix + name + ".Undetected", zone.BoundingRect);

          continue;
        }

        zos++;
        var rect = zone.BoundingRect;
        // Anywhere zones report where they were found rather than their defined area, rescaled
        // with the same MulDiv(100, image.Resolution) step as the detected rectangles below.
        if (zone.IsAnywhere && image != null)
        {
          rect = zone.DetectedRect;
          rect.MulDiv(100, image.Resolution);
        }
        variables.AddRectangle(zonePrefix, rect);

        // Any pending value extraction is cancelled and its token source reset before this zone's
        // value is requested.
        Zone.TryCancelGetValue();
        Zone.ClearGetValueCancellationTokenSource();
        var value = FilterCharacters(zone.GetValue(variables));
        zone.Value = value;

        // add the detected rectangle
        if (zone.DetectedRect != null && image != null)
        {
          rect = zone.DetectedRect;
          rect.MulDiv(100, image.Resolution);
          rect.Clamp(image.Width, image.Height);
          variables.AddRectangle(prefix + name + ".Detected", rect);
        }

        // add the detected keyword rectangle, too
        {
          var rcKeyword = zone.DetectedKeyword;
          if (rcKeyword != null && !rcKeyword.IsEmpty && image != null)
          {
            rect = zone.DetectedKeyword;
            rect.MulDiv(100, image.Resolution);
            rect.Clamp(image.Width, image.Height);
            variables.AddRectangle(prefix + name + ".DetectedKeyword", rect);
          }
        }

        if (zone.IsBarcodeOrPatch)
        {
          var orientation = zone.DetectedOrientation;

          if (zone.IsPatch)
          {
            IdrsPatch.Patch detectedPatch = zone.DetectedPatch;
            if (detectedPatch == IdrsPatch.Patch.Type_None)
            {
              variables[zonePrefix] = null;
              continue;
            }

            BcrSettings bcrSettings = zone.BcrSettings;
            if (bcrSettings != null)
            {
              IdrsPatch.Patch patch = bcrSettings.Patch;
              bool patchMatches = true;
              if (patch != 0)
              {
                // With orientation detection on, patch types 3 and T, and 6 and 1, are treated as
                // each other turned upside down. For example, expected T and detected 3 at
                // orientation 0 is accepted as T at 180.
                if (detectedPatch != patch && bcrSettings.IsDetectingOrientation
                  && ((detectedPatch == IdrsPatch.Patch.Type_3 && patch == IdrsPatch.Patch.Type_T)
                  || (detectedPatch == IdrsPatch.Patch.Type_T && patch == IdrsPatch.Patch.Type_3)
                  || (detectedPatch == IdrsPatch.Patch.Type_6 && patch == IdrsPatch.Patch.Type_1)
                  || (detectedPatch == IdrsPatch.Patch.Type_1 && patch == IdrsPatch.Patch.Type_6)))
                {
                  detectedPatch = patch;
                  orientation += 180;
                }
                patchMatches = detectedPatch == patch;
              }
              // A mismatch records only the detected patch and skips the value, type and
              // orientation variables.
              if (!patchMatches)
              {
                variables[zonePrefix + ".patchDetected"] = detectedPatch;
                continue;
              }
              variables[zonePrefix + ".patchOk"] = detectedPatch;
            }
          }
          else if (!zone.BcrSettings.IsMatching(zone.DetectedBarcode))
            continue;

          variables[zonePrefix + ".type"] = zone.DetectedBarcode;
          variables[zonePrefix + ".orientation"] = orientation;

          // Only the first barcode or patch zone sets the image orientation, as its complement: 90
          // gives 270.
          if (!variables.ContainsKey("Image.Orientation"))
            variables["Image.Orientation"] = 360 - orientation;
        }

        variables.Add(zone.Variables);

        variables[zonePrefix] = value;
        variables[zonePrefix + ".Image"] = image;
        variables[zonePrefix + ".Confidence"] = zone.Confidence;

        if (confidence > zone.Confidence)
          confidence = zone.Confidence;

        image?.Zones.Add(zone);
      }
    }

    /// <summary>
    /// Replaces the soft hyphen U+00AD with an ordinary hyphen; null and empty input are returned
    /// as is.
    /// </summary>
    private static string FilterCharacters(string value)
    {
      if (string.IsNullOrEmpty(value))
        return value;

      char hyphenCharacter = (char) short.Parse("00ad", NumberStyles.AllowHexSpecifier);
      if (value.Contains(hyphenCharacter.ToString()))
        value = value.Replace(hyphenCharacter.ToString(), "-");

      return value;
    }
    #endregion
    #endregion

    #region Protected methods

    private void BeginDeferNotification()
    {
      isDeferNotification = true;
    }

    private bool isRefreshing;

    /// <summary>
    /// Clears the defer flag; isRefreshing keeps a nested call from running the body again while
    /// one is in progress.
    /// </summary>
    private void EndDeferNotification()
    {
      if (isRefreshing)
        return;

      try
      {
        isRefreshing = true;
        isDeferNotification = false;
      }
      finally
      {
        isRefreshing = false;
      }
    }

    #endregion

    #region Overrided methods

    public void AddRange(IEnumerable<Zone> zones)
    {
      try
      {
        BeginDeferNotification();
        // Zones are copied first, so a sequence derived from this collection is not changed while
        // it is being enumerated.
        foreach (var zone in zones.ToArray())
          Add(zone);
      }
      finally
      {
        EndDeferNotification();
      }
    }


    public void RemoveRange(IEnumerable<Zone> zones)
    {
      if (zones == null)
        return;
      try
      {
        BeginDeferNotification();
        foreach (var zone in zones.ToArray())
          Remove(zone);
      }
      finally
      {
        EndDeferNotification();
      }
    }

    /// <summary>
    /// Walks a snapshot of deleted zones from last to first, removing and disposing each one. Zones
    /// still reading are kept even if deleted.
    /// </summary>
    public void Purge()
    {
      var delZones = this.Where(z => z.IsDeleted && !z.IsReading).ToArray();
      var idx = delZones.Length;
      while (--idx >= 0)
      {
        var zone = delZones[idx];
        Remove(zone);
        zone.Dispose();
      }
    }

    public bool IsParenting { get; set; }

    /// <summary>
    /// Hides the base IndexOf: the result ignores deleted zones, unlike base.IndexOf used by
    /// AddAfter.
    /// </summary>
    public new int IndexOf(Zone zone)
    {
      return GetIndex(this, zone);
    }

    public Zone SelectedItem
    {
      get { return this.FirstOrDefault(z => z.IsSelected); }
    }

    public Zone Find(string name, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
    {
      return this.FirstOrDefault(z => !z.IsDeleted && string.Equals(z.DisplayName, name, comparison));
    }

    public Zone FindLast(string name, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
    {
      return this.LastOrDefault(z => !z.IsDeleted && string.Equals(z.DisplayName, name, comparison));
    }

    /// <summary>
    /// If the name is free among non-deleted zones (case-insensitive), it is returned unchanged.
    /// Otherwise suffixes 1, 2 and so on are appended to the TrimEndDigit result until a free name
    /// is found. If all suffixes up to maxIndex-1 are taken, the last one tried is returned.
    /// </summary>
    public string GetUniqueName(string name)
    {
      var zone = Find(name);
      if (zone == null)
        return name;

      var lead = name.TrimEndDigit();
      for (var idx = 1; idx < maxIndex; idx++)
      {
        name = string.Format("{0}{1}", lead, idx);
        zone = Find(name);
        if (zone == null)
          break;
      }
      return name;
    }

    /// <summary>
    /// Builds the localized "Zone" text plus index + 1, made unique; index 0 tries "Zone1" first.
    /// </summary>
    private string GetDefaultName(int index)
    {
      var zoneString = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Zone");
      return GetUniqueName(string.Format("{0}{1}", zoneString, index + 1));
    }

    public string GetDefaultName()
    {
      return GetDefaultName(GetActualCount(this));
    }

    public IEnumerable<Zone> EnumerateIn(IpsRect rect)
    {
      return this.Where(z => !z.IsDeleted && rect.Contains(z.BoundingRect));
    }

    #endregion

    #region Import

    /// <summary>
    /// Unless Replace or Merge is requested, existing zones are cleared first: all of them with
    /// DeleteDefined, otherwise only undefined ones. A candidate whose centi-inch rectangle
    /// overlaps any zone already in the collection is skipped. Candidates are added only after both
    /// passes, so they are not tested against each other. The returned array has one slot per text
    /// zone and barcode, and slots beyond the zones kept stay null.
    /// </summary>
    public IEnumerable<Zone> CreateFrom(CPage page, ZoneCreationFlags flags = ZoneCreationFlags.None, int angle = 0)
    {   
      Zone[] result = null;

      try
      {
        this.angle = angle;
        if ((flags & (ZoneCreationFlags.Replace | ZoneCreationFlags.Merge)) == ZoneCreationFlags.None)
        {
          if ((flags & ZoneCreationFlags.DeleteDefined) != ZoneCreationFlags.None)
            Clear();
          else
            ClearDetected();
        }

        // A null page returns null, but only after the clearing above has happened.
        if (page == null)
          return null;

        var width = (int)page.Width;
        var height = (int)page.Height;
        var resolution = (int)page.Resolution;

        var k = 0;
        var zones = page.PageContent.GetZonesInOrder();
        int zc = zones.Count;
        var barcodes = page.PageContent.Metadata.Barcodes;
        var bc = barcodes.Count;
        var rc = zones.Count + bc;

        result = new Zone[rc];

        for (var i = 0; i < zc; i++)
        {
          // Names here are provisional; GenerateName runs again once the zone is in the
          // collection.
          var name = GetDefaultName(i);

          var z = zones[i];

          
          var rect = z.BoundingPolygon.BoundingBox.ToIps();
          rect.ConvertToCentiInch(resolution);
          if (this.Any(t => rect.Intersect(t.BoundingRect)))
            continue;
          
          var zone = Zone.CreateFrom(z, resolution, name);
      
          if (zone == null)
            continue;

          if (Progress.IsAborting())
            return null;

          result[k++] = zone;
          
          // if it has (almost) same size as full image, set as anywhere
          if (zone.BoundingRect.AreClose(width, height, 10))
              zone.IsAnywhere = true;
        }

        for (var i = 0; i < bc; i++)
        {
          var name = GetDefaultName(i);

          var b = barcodes[i];
          var rect = b.BoundingBox.ToIps();
          rect.ConvertToCentiInch(resolution);
          if (this.Any(t => rect.Intersect(t.BoundingRect)))
            continue;

          var zone = Zone.CreateFrom(b, resolution, name);

          if (zone == null)
            continue;

          // The barcode's own data is applied so the zone carries its detected result immediately.
          zone.Update(new List<CBarcode>() {b});

          if (Progress.IsAborting())
            return null;

          result[k++] = zone;

          // if it has (almost) same size as full image, set as anywhere
          if (zone.BoundingRect.AreClose(width, height, 10))
            zone.IsAnywhere = true;
        }

        for (var i = 0; i < k; i++)
        {
          var z = result[i];
          z.AddToProject();
          Add(z);
          z.GenerateName();
        }
      }
      finally
      {
        // On abort every created zone is disposed, including any already added, and null is
        // returned.
        if (Progress.IsAborting() && result != null)
        {
          foreach (var zone in result)
          {
            if (zone == null)
              continue;
            zone.Dispose();
          }

          result = null;
        }
      }
      return result;
    }
    #endregion

    #region Export

    public void ClearTemporary()
    {
      RemoveRange(this.Where(z => z.IsTemporary));
    }

    /// <summary>
    /// Skips work when empty; otherwise every zone is disposed before the list is emptied.
    /// </summary>
    public void Clear()
    {
      if (Count == 0)
        return;

      DisposeZones();
    }

    /// <summary>
    /// Undefined zones are marked deleted and then Purge drops them; marked zones still reading
    /// stay until a later purge.
    /// </summary>
    public void ClearDetected()
    {
      foreach (var zone in this)
        if (!zone.IsDefined)
          zone.MarkAsDeleted();
      Purge();
    }

    public void ClearResults()
    {
      foreach (var zone in this)
        zone.ClearValue();
    }

    /// <summary>
    /// base.IndexOf gives the raw position, so the new zone lands directly after insertPoint even
    /// among deleted zones. A missing or last insertPoint appends.
    /// </summary>
    public void AddAfter(Zone zone, Zone insertPoint)
    {
      var insertAt = -1;

      if (insertPoint != null)
        insertAt = base.IndexOf(insertPoint) + 1;

      if (insertAt > 0 && insertAt < Count)
        Insert(insertAt, zone);
      else
        Add(zone);
    }

    /// <summary>
    /// Replaces the contents from the reader positioned on a "zones" element. Each child "zone"
    /// element is turned into a Zone with the given parent, or this collection. In a system
    /// collection each zone is marked as not defined. The loop stops when the reader leaves the
    /// element's subtree.
    /// </summary>
    public void Read(XmlReader xml, IHierarchicalData parent = null)
    {
      Clear();

      if (parent == null)
        parent = this;

      var attr = xml.GetAttribute("isSystem");
      bool parsedIsSystem;
      if (bool.TryParse(attr, out parsedIsSystem))
        IsSystem = parsedIsSystem;

      FileResolution = 0;
      var version = 0;
      if (IsImporting)
        version = Version;
      // Resolution is only read for imports of format versions 1 to 3, defaulting to 200 when
      // absent or unparsable.
      if (version != 0 && version <= 3)
      {
        if (FileResolution == 0)
        {
          attr = xml.GetAttribute("resolution");
          if (attr != null)
          {
            int resolution;
            if (int.TryParse(attr, out resolution))
              FileResolution = resolution;
          }
        }
        if (FileResolution == 0)
          FileResolution = 200;
      }

      attr = xml.GetAttribute("language");
      int lang;
      if (!IdrsLanguage.Language.TryParse(attr, out lang))
        lang = defaultLanguage;
      Language = lang;
      var nextDepth = xml.Depth;

      try
      {
        BeginDeferNotification();
        do
        {
          if (xml.NodeType != XmlNodeType.Element)
            continue;

          if (String.Equals(xml.Name, "zone", StringComparison.InvariantCultureIgnoreCase))
          {
            #region Zone

            var zone = new Zone(xml, parent);
            if (IsSystem)
              zone.IsDefined = false;
          }

          #endregion
        } while (xml.Read() && xml.Depth > nextDepth);
      }
      finally
      {
        EndDeferNotification();
      }
    }

    /// <summary>
    /// Every zone is written with its raw position as order, deleted ones included.
    /// </summary>
    public void Write(XmlWriter xml)
    {
      xml.WriteStartElement("zones");

      if (language != 0)
        xml.WriteAttributeString("language", IdrsLanguage.Language.GetName(language));

      var order = 0;
      foreach (var zone in this)
        zone.Write(xml, order++, false);
      xml.WriteEndElement();
    }

    public override string ToString()
    {
      return string.Format("Count={0}", Count);
    }

    #endregion
  }
}
