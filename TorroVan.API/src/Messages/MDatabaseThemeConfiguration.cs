/*
 * Holds a theme name and an icon set name as plain strings with no defaults, so both start null
 * and Initialize leaves them unchanged. The copy constructor copies both references, which is
 * enough because strings are immutable.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseThemeConfiguration : IMessage
  {
    [JsonProperty(PropertyName = "theme")]
    public string Theme;
    [JsonProperty(PropertyName = "iconSet")]
    public string IconSet;

    public MDatabaseThemeConfiguration()
    {
      InitializeSpecificFields();
    }

    public MDatabaseThemeConfiguration(MDatabaseThemeConfiguration toCopy)
    {
      this.Theme = toCopy.Theme;
      this.IconSet = toCopy.IconSet;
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
