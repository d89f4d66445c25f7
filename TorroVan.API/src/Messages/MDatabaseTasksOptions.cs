/*
 * Holds one flag about logically deleted objects, which is false on construction and after
 * Initialize, and the copy constructor copies it. Initialize therefore turns a true value back to
 * false.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseTasksOptions : IMessage
  {
    [JsonProperty(PropertyName = "hideLogicallyDeletedObjects")]
    public bool HideLogicallyDeletedObjects;

    public MDatabaseTasksOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseTasksOptions(MDatabaseTasksOptions toCopy)
    {
      this.HideLogicallyDeletedObjects = toCopy.HideLogicallyDeletedObjects;
    }

    public virtual void Initialize()
    {
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
      this.HideLogicallyDeletedObjects = false;
    }
  }
}
