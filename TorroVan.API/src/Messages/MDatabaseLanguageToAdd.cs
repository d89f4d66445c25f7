/*
 * Carries a language to add, with the label and description it inherits and a SourceLanguage
 * reference. Base setup runs first in every constructor and in Initialize.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseLanguageToAdd : MDatabaseLocalizedInfo
  {
    [JsonProperty(PropertyName = "sourceLanguage")]
    public MDatabaseLanguage SourceLanguage;

    public MDatabaseLanguageToAdd() : base()
    {
      InitializeSpecificFields();
    }

    public MDatabaseLanguageToAdd(MDatabaseLanguageToAdd toCopy) : base(toCopy)
    {
      // Clones SourceLanguage through its runtime type's one-argument constructor, so a subclass
      // stays that subclass, and null stays null.
      this.SourceLanguage = toCopy.SourceLanguage != null ? (MDatabaseLanguage) Activator.CreateInstance(toCopy.SourceLanguage.GetType(), new Object[] { toCopy.SourceLanguage }) : null;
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
