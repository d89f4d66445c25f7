/*
 * Holds six single-letter code settings for office integration: reservation, release, version,
 * attachment, format and attachment index. Each setting has its own constant group and ALL_ array.
 * The constructor and Initialize write every field's default through one helper, and the copy
 * constructor copies all six strings.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseOfficeIntegrationOptions : IMessage
  {
    public static readonly string RESERVATION_YES = "Y";
    public static readonly string RESERVATION_NO = "N";
    public static readonly string RESERVATION_ALWAYS = "A";
    /// <summary>
    /// Y, N and A recur in the release, attachment and attachment-index groups, and A also appears
    /// in VERSION and FORMAT. So a letter means something only relative to its own field, and each
    /// field should be checked against that field's ALL_ array.
    /// </summary>
    public static readonly string[] ALL_RESERVATION = { RESERVATION_YES, RESERVATION_NO, RESERVATION_ALWAYS };
    public static readonly string RELEASE_YES = "Y";
    public static readonly string RELEASE_NO = "N";
    public static readonly string RELEASE_ALWAYS = "A";
    public static readonly string[] ALL_RELEASE = { RELEASE_YES, RELEASE_NO, RELEASE_ALWAYS };
    public static readonly string VERSION_MAJOR = "J";
    public static readonly string VERSION_MINOR = "I";
    public static readonly string VERSION_ALWAYS = "A";
    public static readonly string[] ALL_VERSION = { VERSION_MAJOR, VERSION_MINOR, VERSION_ALWAYS };
    public static readonly string ATTACHMENT_YES = "Y";
    public static readonly string ATTACHMENT_NO = "N";
    public static readonly string ATTACHMENT_ALWAYS = "A";
    public static readonly string[] ALL_ATTACHMENT = { ATTACHMENT_YES, ATTACHMENT_NO, ATTACHMENT_ALWAYS };
    public static readonly string FORMAT_ALWAYS = "A";
    public static readonly string FORMAT_MSG = "M";
    public static readonly string FORMAT_EML = "E";
    public static readonly string FORMAT_BODY = "B";
    public static readonly string FORMAT_SPLIT = "S";
    /// <summary>
    /// FORMAT is the only group with five codes.
    /// </summary>
    public static readonly string[] ALL_FORMAT = { FORMAT_ALWAYS, FORMAT_MSG, FORMAT_EML, FORMAT_BODY, FORMAT_SPLIT };
    public static readonly string ATTACHMENTINDEX_YES = "Y";
    public static readonly string ATTACHMENTINDEX_NO = "N";
    public static readonly string ATTACHMENTINDEX_ALWAYS = "A";
    public static readonly string[] ALL_ATTACHMENTINDEX = { ATTACHMENTINDEX_YES, ATTACHMENTINDEX_NO, ATTACHMENTINDEX_ALWAYS };

    [JsonProperty(PropertyName = "reservation")]
    public string Reservation;
    [JsonProperty(PropertyName = "release")]
    public string Release;
    [JsonProperty(PropertyName = "version")]
    public string Version;
    [JsonProperty(PropertyName = "attachment")]
    public string Attachment;
    [JsonProperty(PropertyName = "format")]
    public string Format;
    [JsonProperty(PropertyName = "attachmentIndex")]
    public string AttachmentIndex;

    public MDatabaseOfficeIntegrationOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseOfficeIntegrationOptions(MDatabaseOfficeIntegrationOptions toCopy)
    {
      this.Reservation = toCopy.Reservation;
      this.Release = toCopy.Release;
      this.Version = toCopy.Version;
      this.Attachment = toCopy.Attachment;
      this.Format = toCopy.Format;
      this.AttachmentIndex = toCopy.AttachmentIndex;
    }

    public virtual void Initialize()
    {
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
      // Each literal equals a constant above: Y is the YES code of its group, J is VERSION_MAJOR
      // and E is FORMAT_EML. Changing a constant does not change these defaults.
      this.Reservation = "Y";
      this.Release = "Y";
      this.Version = "J";
      this.Attachment = "Y";
      this.Format = "E";
      this.AttachmentIndex = "Y";
    }
  }
}
