/*
 * Adds no fields to MDatabaseLocalizedInfo. Its constructors and Initialize only run the inherited
 * setup, and its copy constructor relies wholly on the base copy.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseLanguageToUpdate : MDatabaseLocalizedInfo
  {
    public MDatabaseLanguageToUpdate() : base()
    {
      InitializeSpecificFields();
    }

    public MDatabaseLanguageToUpdate(MDatabaseLanguageToUpdate toCopy) : base(toCopy)
    {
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
