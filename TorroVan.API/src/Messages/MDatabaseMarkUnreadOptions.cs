/*
 * Holds an on/off flag and an integer delay. New instances and Initialize set Active to false and
 * Delay to 62, and the copy constructor copies both values unchanged.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseMarkUnreadOptions : IMessage
  {
    [JsonProperty(PropertyName = "active")]
    public bool Active;
    [JsonProperty(PropertyName = "delay")]
    public int Delay;

    public MDatabaseMarkUnreadOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseMarkUnreadOptions(MDatabaseMarkUnreadOptions toCopy)
    {
      this.Active = toCopy.Active;
      this.Delay = toCopy.Delay;
    }

    public virtual void Initialize()
    {
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
      this.Active = false;
      this.Delay = 62;
    }
  }
}
