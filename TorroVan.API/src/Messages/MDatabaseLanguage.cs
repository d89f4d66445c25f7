/*
 * Adds a Required flag to the localized item base. Constructors and Initialize run the base setup
 * before this level's empty helper, and the copy constructor copies Required after the base copy.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseLanguage : MLocalizedItem
  {
    [JsonProperty(PropertyName = "required")]
    public bool Required;

    public MDatabaseLanguage() : base()
    {
      InitializeSpecificFields();
    }

    public MDatabaseLanguage(MDatabaseLanguage toCopy) : base(toCopy)
    {
      this.Required = toCopy.Required;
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
