/*
 * Holds one optional page limit with no default, so PageLimit stays null until it is assigned or
 * deserialized. Initialize leaves an existing value alone, and the copy constructor copies the
 * nullable value.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabasePdfGenerationOptions : IMessage
  {
    [JsonProperty(PropertyName = "pageLimit")]
    public int? PageLimit;

    public MDatabasePdfGenerationOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabasePdfGenerationOptions(MDatabasePdfGenerationOptions toCopy)
    {
      this.PageLimit = toCopy.PageLimit;
    }

    public virtual void Initialize()
    {
      InitializeSpecificFields();
    }

    private void InitializeSpecificFields()
    {
    }
  }
}
