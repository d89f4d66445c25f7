/*
 * Holds one MCode provider reference with no default. The copy constructor clones it through the
 * runtime type's one-argument constructor, so that type must offer one; null stays null.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseSignatureOptions : IMessage
  {
    [JsonProperty(PropertyName = "provider")]
    public MCode Provider;

    public MDatabaseSignatureOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseSignatureOptions(MDatabaseSignatureOptions toCopy)
    {
      this.Provider = toCopy.Provider != null ? (MCode) Activator.CreateInstance(toCopy.Provider.GetType(), new Object[] { toCopy.Provider }) : null;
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
