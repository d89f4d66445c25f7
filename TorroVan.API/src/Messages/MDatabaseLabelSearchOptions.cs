/*
 * Holds the JSON settings for label search: a mode code that says how the default object type is
 * chosen, that default object type, and the fields to display. The constructor and Initialize both
 * set the mode through one private helper. The copy constructor takes every value from its source.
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
  public class MDatabaseLabelSearchOptions : IMessage
  {
    public static readonly string COMPUTEDEFAULTOBJECTTYPEMODE_MANUAL = "M";
    public static readonly string COMPUTEDEFAULTOBJECTTYPEMODE_SCRIPT = "S";
    /// <summary>
    /// The mode field accepts any string, so check a value against this array to see whether it is
    /// one of the two defined codes.
    /// </summary>
    public static readonly string[] ALL_COMPUTEDEFAULTOBJECTTYPEMODE = { COMPUTEDEFAULTOBJECTTYPEMODE_MANUAL, COMPUTEDEFAULTOBJECTTYPEMODE_SCRIPT };

    [JsonProperty(PropertyName = "computeDefaultObjectTypeMode")]
    public string ComputeDefaultObjectTypeMode;
    [JsonProperty(PropertyName = "defaultObjectType")]
    public MCode DefaultObjectType;
    [JsonProperty(PropertyName = "displayFields")]
    public IList<MCode> DisplayFields = new List<MCode>();

    public MDatabaseLabelSearchOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseLabelSearchOptions(MDatabaseLabelSearchOptions toCopy)
    {
      this.ComputeDefaultObjectTypeMode = toCopy.ComputeDefaultObjectTypeMode;
      // Clones through the runtime type's one-argument constructor, so a subclass is copied as
      // that subclass, and null stays null. DisplayFields below becomes a new list that shares the
      // same MCode items.
      this.DefaultObjectType = toCopy.DefaultObjectType != null ? (MCode) Activator.CreateInstance(toCopy.DefaultObjectType.GetType(), new Object[] { toCopy.DefaultObjectType }) : null;
      this.DisplayFields = new List<MCode>(toCopy.DisplayFields);
    }

    public virtual void Initialize()
    {
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
      this.ComputeDefaultObjectTypeMode = "M";
    }
  }
}
