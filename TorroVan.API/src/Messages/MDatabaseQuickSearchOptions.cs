/*
 * Holds quick search settings: a mode code, an object type, a script string and display fields. No
 * defaults are set, so SearchMode starts null rather than as one of the three codes, and
 * Initialize changes nothing. The copy constructor clones ObjectType by its runtime type and
 * copies DisplayFields into a new list that shares the same MCode items.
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
  public class MDatabaseQuickSearchOptions : IMessage
  {
    public static readonly string SEARCHMODE_DISABLED = "D";
    public static readonly string SEARCHMODE_OBJECT_TYPE = "O";
    public static readonly string SEARCHMODE_GLOBAL = "G";
    public static readonly string[] ALL_SEARCHMODE = { SEARCHMODE_DISABLED, SEARCHMODE_OBJECT_TYPE, SEARCHMODE_GLOBAL };

    [JsonProperty(PropertyName = "searchMode")]
    public string SearchMode;
    [JsonProperty(PropertyName = "objectType")]
    public MCode ObjectType;
    [JsonProperty(PropertyName = "searchScript")]
    public string SearchScript;
    /// <summary>
    /// Starts as an empty list, which the copy constructor depends on: new List throws
    /// ArgumentNullException if given null.
    /// </summary>
    [JsonProperty(PropertyName = "displayFields")]
    public IList<MCode> DisplayFields = new List<MCode>();

    public MDatabaseQuickSearchOptions()
    {
      InitializeSpecificFields();
    }

    public MDatabaseQuickSearchOptions(MDatabaseQuickSearchOptions toCopy)
    {
      this.SearchMode = toCopy.SearchMode;
      this.ObjectType = toCopy.ObjectType != null ? (MCode) Activator.CreateInstance(toCopy.ObjectType.GetType(), new Object[] { toCopy.ObjectType }) : null;
      this.SearchScript = toCopy.SearchScript;
      this.DisplayFields = new List<MCode>(toCopy.DisplayFields);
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
