/*
 * Extends the shared search criteria with three substring filters on code, label and description.
 * Inherited setup runs first in both the default constructor and Initialize, and the copy
 * constructor copies the three filters after the base copy. No filter has a default, so each
 * starts null.
 */
using TorroVan.LowLevel;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters;

namespace TorroVan.Messages
{
  [Serializable()]
  public class MDatabaseSearchCriteria : MSearchCriteria
  {
    /// <summary>
    /// The three sort column codes match the three filter fields below, and ALL_SORTING_SORTCOLUMN
    /// lists them so a value can be checked.
    /// </summary>
    public static readonly string SORTING_SORTCOLUMN_CODE = "CODE";
    public static readonly string SORTING_SORTCOLUMN_LABEL = "LABEL";
    public static readonly string SORTING_SORTCOLUMN_DESCRIPTION = "DESCRIPTION";
    public static readonly string[] ALL_SORTING_SORTCOLUMN = { SORTING_SORTCOLUMN_CODE, SORTING_SORTCOLUMN_LABEL, SORTING_SORTCOLUMN_DESCRIPTION };

    [JsonProperty(PropertyName = "codeContaining")]
    public string CodeContaining;
    [JsonProperty(PropertyName = "labelContaining")]
    public string LabelContaining;
    [JsonProperty(PropertyName = "descriptionContaining")]
    public string DescriptionContaining;

    public MDatabaseSearchCriteria() : base()
    {
      InitializeSpecificFields();
    }

    public MDatabaseSearchCriteria(MDatabaseSearchCriteria toCopy) : base(toCopy)
    {
      this.CodeContaining = toCopy.CodeContaining;
      this.LabelContaining = toCopy.LabelContaining;
      this.DescriptionContaining = toCopy.DescriptionContaining;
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
