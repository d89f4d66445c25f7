/*
 * Pairs a viewer name with a list of extension strings. The list starts empty, and the copy
 * constructor builds a new list with the same strings, so adding to or removing from the copy's
 * list leaves the source unchanged. Initialize changes nothing.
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
  public class MDatabaseViewerExtensionsOptions : IMessage
  {
    [JsonProperty(PropertyName = "viewerName")]
    public string ViewerName;
    [JsonProperty(PropertyName = "extensions")]
    public IList<string> Extensions = new List<string>();

    public MDatabaseViewerExtensionsOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseViewerExtensionsOptions(MDatabaseViewerExtensionsOptions toCopy)
    {
      this.ViewerName = toCopy.ViewerName;
      this.Extensions = new List<String>(toCopy.Extensions);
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
