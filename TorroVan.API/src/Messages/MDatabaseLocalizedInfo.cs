/*
 * Extends the language message with label and description strings. Base setup runs before this
 * level's empty helper, and the copy constructor copies both strings after the inherited fields,
 * so a copy carries every level's values.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseLocalizedInfo : MDatabaseLanguage
  {
    [JsonProperty(PropertyName = "label")]
    public string Label;
    [JsonProperty(PropertyName = "description")]
    public string Description;

    public MDatabaseLocalizedInfo() : base()
    {
      InitializeSpecificFields();
    }

    public MDatabaseLocalizedInfo(MDatabaseLocalizedInfo toCopy) : base(toCopy)
    {
      this.Label = toCopy.Label;
      this.Description = toCopy.Description;
    }

    public override void Initialize()
    {
      base.Initialize();
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
    }
  }
}
