/*
 * Holds how a startup page is chosen: a computation code, a script string and a fixed page string.
 * Nothing sets defaults, so PageComputation starts null rather than as a listed code, and
 * Initialize leaves all fields unchanged. The copy constructor copies all three strings.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseStartupPageOptions : IMessage
  {
    public static readonly string PAGECOMPUTATION_DISABLED = "D";
    public static readonly string PAGECOMPUTATION_CONSTANT = "C";
    public static readonly string PAGECOMPUTATION_SCRIPT = "S";
    /// <summary>
    /// ALL_PAGECOMPUTATION holds the defined codes; the field itself accepts any string.
    /// </summary>
    public static readonly string[] ALL_PAGECOMPUTATION = { PAGECOMPUTATION_DISABLED, PAGECOMPUTATION_CONSTANT, PAGECOMPUTATION_SCRIPT };

    [JsonProperty(PropertyName = "pageComputation")]
    public string PageComputation;
    [JsonProperty(PropertyName = "script")]
    public string Script;
    [JsonProperty(PropertyName = "startupPage")]
    public string StartupPage;

    public MDatabaseStartupPageOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseStartupPageOptions(MDatabaseStartupPageOptions toCopy)
    {
      this.PageComputation = toCopy.PageComputation;
      this.Script = toCopy.Script;
      this.StartupPage = toCopy.StartupPage;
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
