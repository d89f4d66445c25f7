/*
 * Holds one port setting as a string. New instances and Initialize set it to "9009", and the copy
 * constructor copies the source's value, null included.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseScanOptions : IMessage
  {
    [JsonProperty(PropertyName = "port")]
    public string Port;

    public MDatabaseScanOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseScanOptions(MDatabaseScanOptions toCopy)
    {
      this.Port = toCopy.Port;
    }

    public virtual void Initialize()
    {
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
      this.Port = "9009";
    }
  }
}
