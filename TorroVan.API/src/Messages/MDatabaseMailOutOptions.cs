/*
 * Holds outgoing mail settings: sender address and mode, receipt request, temporary link validity
 * bounds, an attachment size cap, permission flags and recipient user and group lists. The
 * constructor and Initialize fill defaults through one private helper, which never touches Email
 * or the two lists, so Initialize on a used instance keeps them. The copy constructor copies every
 * field and builds new recipient lists that hold the same MCode items.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseMailOutOptions : IMessage
  {
    public static readonly string SENDERMODE_NONE = "N";
    public static readonly string SENDERMODE_REPLYTO = "R";
    public static readonly string SENDERMODE_FROM = "F";
    public static readonly string SENDERMODE_STATIC = "S";
    /// <summary>
    /// SenderMode is a plain string, so this array is what a value is checked against.
    /// </summary>
    public static readonly string[] ALL_SENDERMODE = { SENDERMODE_NONE, SENDERMODE_REPLYTO, SENDERMODE_FROM, SENDERMODE_STATIC };

    [JsonProperty(PropertyName = "email")]
    public string Email;
    [JsonProperty(PropertyName = "senderMode")]
    public string SenderMode;
    [JsonProperty(PropertyName = "askForReceipt")]
    public bool AskForReceipt;
    [JsonProperty(PropertyName = "temporaryLinkValidityDefault")]
    public int TemporaryLinkValidityDefault;
    [JsonProperty(PropertyName = "temporaryLinkValidityMaximum")]
    public int TemporaryLinkValidityMaximum;
    [JsonProperty(PropertyName = "attachmentMaxSize")]
    public long AttachmentMaxSize;
    [JsonProperty(PropertyName = "allowMailObject")]
    public bool AllowMailObject;
    [JsonProperty(PropertyName = "allowSendOut")]
    public bool AllowSendOut;
    [JsonProperty(PropertyName = "limitMailRecipient")]
    public bool LimitMailRecipient;
    /// <summary>
    /// Both lists start empty rather than null, so the copy constructor can hand them to new List
    /// without a check. A list set to null later makes that copy throw ArgumentNullException.
    /// </summary>
    [JsonProperty(PropertyName = "recipientUsers")]
    public IList<MCode> RecipientUsers = new List<MCode>();
    [JsonProperty(PropertyName = "recipientGroups")]
    public IList<MCode> RecipientGroups = new List<MCode>();

    public MDatabaseMailOutOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseMailOutOptions(MDatabaseMailOutOptions toCopy)
    {
      this.Email = toCopy.Email;
      this.SenderMode = toCopy.SenderMode;
      this.AskForReceipt = toCopy.AskForReceipt;
      this.TemporaryLinkValidityDefault = toCopy.TemporaryLinkValidityDefault;
      this.TemporaryLinkValidityMaximum = toCopy.TemporaryLinkValidityMaximum;
      this.AttachmentMaxSize = toCopy.AttachmentMaxSize;
      this.AllowMailObject = toCopy.AllowMailObject;
      this.AllowSendOut = toCopy.AllowSendOut;
      this.LimitMailRecipient = toCopy.LimitMailRecipient;
      this.RecipientUsers = new List<MCode>(toCopy.RecipientUsers);
      this.RecipientGroups = new List<MCode>(toCopy.RecipientGroups);
    }

    public virtual void Initialize()
    {
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
      // The literal equals SENDERMODE_STATIC but is written separately, so changing the constant
      // would not change this default.
      this.SenderMode = "S";
      this.AskForReceipt = false;
      this.TemporaryLinkValidityDefault = 30;
      this.TemporaryLinkValidityMaximum = 365;
      // The default cap is 10485760, which is 10 × 1024 × 1024.
      this.AttachmentMaxSize = (long) 10485760;
      this.AllowMailObject = true;
      this.AllowSendOut = true;
      this.LimitMailRecipient = false;
    }
  }
}
