/*
 * Holds settings for a scanning client: thumbnail placement, size and scaling, viewer scaling,
 * file, document and page limits, and where the configuration is stored and whether it may be
 * written. Constant groups with ALL_ arrays list the defined word codes. The constructor and
 * Initialize apply defaults through one helper, and the copy constructor copies all thirteen
 * fields. All of them are strings or nullable numbers, so a copy shares nothing mutable with its
 * source.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseScanAppletOptions : IMessage
  {
    public static readonly string THUMBNAILSVIEWERLOCATION_SOUTH = "SOUTH";
    public static readonly string THUMBNAILSVIEWERLOCATION_NORTH = "NORTH";
    public static readonly string THUMBNAILSVIEWERLOCATION_EAST = "EAST";
    public static readonly string THUMBNAILSVIEWERLOCATION_WEST = "WEST";
    public static readonly string[] ALL_THUMBNAILSVIEWERLOCATION = { THUMBNAILSVIEWERLOCATION_SOUTH, THUMBNAILSVIEWERLOCATION_NORTH, THUMBNAILSVIEWERLOCATION_EAST, THUMBNAILSVIEWERLOCATION_WEST };
    public static readonly string THUMBNAILSSCALINGMETHOD_SPEED = "SPEED";
    public static readonly string THUMBNAILSSCALINGMETHOD_QUALITY = "QUALITY";
    public static readonly string THUMBNAILSSCALINGMETHOD_ULTRA_QUALITY = "ULTRA_QUALITY";
    public static readonly string THUMBNAILSSCALINGMETHOD_BALANCED = "BALANCED";
    public static readonly string THUMBNAILSSCALINGMETHOD_AUTOMATIC = "AUTOMATIC";
    /// <summary>
    /// The thumbnail and viewer scaling groups hold the same five strings, so a value valid for one
    /// is valid for the other, even though each has its own constants and array.
    /// </summary>
    public static readonly string[] ALL_THUMBNAILSSCALINGMETHOD = { THUMBNAILSSCALINGMETHOD_SPEED, THUMBNAILSSCALINGMETHOD_QUALITY, THUMBNAILSSCALINGMETHOD_ULTRA_QUALITY, THUMBNAILSSCALINGMETHOD_BALANCED, THUMBNAILSSCALINGMETHOD_AUTOMATIC };
    public static readonly string VIEWERSCALINGMETHOD_SPEED = "SPEED";
    public static readonly string VIEWERSCALINGMETHOD_QUALITY = "QUALITY";
    public static readonly string VIEWERSCALINGMETHOD_ULTRA_QUALITY = "ULTRA_QUALITY";
    public static readonly string VIEWERSCALINGMETHOD_BALANCED = "BALANCED";
    public static readonly string VIEWERSCALINGMETHOD_AUTOMATIC = "AUTOMATIC";
    public static readonly string[] ALL_VIEWERSCALINGMETHOD = { VIEWERSCALINGMETHOD_SPEED, VIEWERSCALINGMETHOD_QUALITY, VIEWERSCALINGMETHOD_ULTRA_QUALITY, VIEWERSCALINGMETHOD_BALANCED, VIEWERSCALINGMETHOD_AUTOMATIC };
    /// <summary>
    /// Unlike the upper-case codes above, the store and mode codes are lower case, so a
    /// case-sensitive comparison must match local, remote, ro and rw exactly.
    /// </summary>
    public static readonly string CONFIGURATIONSTORE_LOCAL = "local";
    public static readonly string CONFIGURATIONSTORE_REMOTE = "remote";
    public static readonly string[] ALL_CONFIGURATIONSTORE = { CONFIGURATIONSTORE_LOCAL, CONFIGURATIONSTORE_REMOTE };
    public static readonly string CONFIGURATIONMODE_READ_ONLY = "ro";
    public static readonly string CONFIGURATIONMODE_READ_WRITE = "rw";
    public static readonly string[] ALL_CONFIGURATIONMODE = { CONFIGURATIONMODE_READ_ONLY, CONFIGURATIONMODE_READ_WRITE };

    [JsonProperty(PropertyName = "thumbnailsViewerLocation")]
    public string ThumbnailsViewerLocation;
    [JsonProperty(PropertyName = "thumbnailsScalingMethod")]
    public string ThumbnailsScalingMethod;
    /// <summary>
    /// Thumbnail dimensions are nullable; the defaults set both to 128, giving a square box.
    /// </summary>
    [JsonProperty(PropertyName = "thumbnailsWidth")]
    public int? ThumbnailsWidth;
    [JsonProperty(PropertyName = "thumbnailsHeight")]
    public int? ThumbnailsHeight;
    [JsonProperty(PropertyName = "viewerScalingMethod")]
    public string ViewerScalingMethod;
    [JsonProperty(PropertyName = "maxFileSize")]
    public long? MaxFileSize;
    [JsonProperty(PropertyName = "maxNumberOfDocuments")]
    public int? MaxNumberOfDocuments;
    [JsonProperty(PropertyName = "maxNumberOfPages")]
    public int? MaxNumberOfPages;
    [JsonProperty(PropertyName = "maxNumberOfPagesPerDocument")]
    public int? MaxNumberOfPagesPerDocument;
    [JsonProperty(PropertyName = "configurationStore")]
    public string ConfigurationStore;
    [JsonProperty(PropertyName = "configurationMode")]
    public string ConfigurationMode;
    [JsonProperty(PropertyName = "configurationURL")]
    public string ConfigurationURL;
    /// <summary>
    /// The port is kept as a string rather than a number, and it has no default.
    /// </summary>
    [JsonProperty(PropertyName = "desktopClientPort")]
    public string DesktopClientPort;

    public MDatabaseScanAppletOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseScanAppletOptions(MDatabaseScanAppletOptions toCopy)
    {
      this.ThumbnailsViewerLocation = toCopy.ThumbnailsViewerLocation;
      this.ThumbnailsScalingMethod = toCopy.ThumbnailsScalingMethod;
      this.ThumbnailsWidth = toCopy.ThumbnailsWidth;
      this.ThumbnailsHeight = toCopy.ThumbnailsHeight;
      this.ViewerScalingMethod = toCopy.ViewerScalingMethod;
      this.MaxFileSize = toCopy.MaxFileSize;
      this.MaxNumberOfDocuments = toCopy.MaxNumberOfDocuments;
      this.MaxNumberOfPages = toCopy.MaxNumberOfPages;
      this.MaxNumberOfPagesPerDocument = toCopy.MaxNumberOfPagesPerDocument;
      this.ConfigurationStore = toCopy.ConfigurationStore;
      this.ConfigurationMode = toCopy.ConfigurationMode;
      this.ConfigurationURL = toCopy.ConfigurationURL;
      this.DesktopClientPort = toCopy.DesktopClientPort;
    }

    public virtual void Initialize()
    {
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
      // These literals equal the first code of the location group and of each scaling group.
      // Changing those constants leaves these defaults as they are.
      this.ThumbnailsViewerLocation = "SOUTH";
      this.ThumbnailsScalingMethod = "SPEED";
      this.ThumbnailsWidth = (int?) 128;
      this.ThumbnailsHeight = (int?) 128;
      this.ViewerScalingMethod = "SPEED";
      // The three count limits default to -1 rather than null. MaxFileSize, ConfigurationURL and
      // DesktopClientPort get no default, so they start null, and Initialize does not clear them
      // if they are already set.
      this.MaxNumberOfDocuments = (int?) -1;
      this.MaxNumberOfPages = (int?) -1;
      this.MaxNumberOfPagesPerDocument = (int?) -1;
      // Picks the local store in read-write mode, matching CONFIGURATIONSTORE_LOCAL and
      // CONFIGURATIONMODE_READ_WRITE.
      this.ConfigurationStore = "local";
      this.ConfigurationMode = "rw";
    }
  }
}
