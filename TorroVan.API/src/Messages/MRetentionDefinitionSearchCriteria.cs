/*
 * Holds the filters for a retention definition search as public fields that Json.NET maps to the
 * named JSON properties, on top of what MSearchCriteria holds. The default constructor leaves the
 * text, single-value and duration filters null and both lists empty. The copy constructor lets the
 * base copy its part first, then copies each field here.
 */
using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Search criteria for retention definitions; unset filters match everything. The duration
    /// bounds narrow the minimal retention and verification durations.
    /// </summary>
    [System.Serializable]
    public class MRetentionDefinitionSearchCriteria : MSearchCriteria
    {
        [JsonProperty(PropertyName = "action")]
        public string Action;

        [JsonProperty(PropertyName = "codeContaining")]
        public string CodeContaining;

        [JsonProperty(PropertyName = "labelContaining")]
        public string LabelContaining;

        [JsonProperty(PropertyName = "descriptionContaining")]
        public string DescriptionContaining;

        [JsonProperty(PropertyName = "id")]
        public MCode Id;

        /// <summary>
        /// Starts as an empty list rather than null, so items can be added without a check; the
        /// copy constructor still sets it to null when the source's list is null.
        /// </summary>
        [JsonProperty(PropertyName = "ids")]
        public IList<MCode> Ids = new List<MCode>();

        [JsonProperty(PropertyName = "state")]
        public MState State;

        [JsonProperty(PropertyName = "states")]
        public IList<MState> States = new List<MState>();

        /// <summary>
        /// Nullable so a bound can be left unset; all four bounds are copied by value.
        /// </summary>
        [JsonProperty(PropertyName = "retMinMinDuration")]
        public int? RetMinMinDuration;

        [JsonProperty(PropertyName = "retMinMaxDuration")]
        public int? RetMinMaxDuration;

        [JsonProperty(PropertyName = "retVerMinDuration")]
        public int? RetVerMinDuration;

        [JsonProperty(PropertyName = "retVerMaxDuration")]
        public int? RetVerMaxDuration;

        #region Constructor
        public MRetentionDefinitionSearchCriteria()
            : base()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MRetentionDefinitionSearchCriteria(MRetentionDefinitionSearchCriteria toCopy)
            : base(toCopy)
        {
            Action = toCopy.Action;
            CodeContaining = toCopy.CodeContaining;
            LabelContaining = toCopy.LabelContaining;
            DescriptionContaining = toCopy.DescriptionContaining;
            // Creates a new object of the source's runtime type through its constructor that takes
            // that object, so a subclass of MCode stays that subclass; that type needs such a
            // constructor or the call throws.
            Id = toCopy.Id != null ? (MCode)System.Activator.CreateInstance(toCopy.Id.GetType(), new object[] { toCopy.Id }) : null;
            // A new list holding the same MCode objects as the source, so adding or removing items
            // leaves the source list alone while the items themselves are shared.
            Ids = toCopy.Ids != null ? new List<MCode>(toCopy.Ids) : null;
            State = toCopy.State != null ? (MState)System.Activator.CreateInstance(toCopy.State.GetType(), new object[] { toCopy.State }) : null;
            States = toCopy.States != null ? new List<MState>(toCopy.States) : null;
            RetMinMinDuration = toCopy.RetMinMinDuration;
            RetMinMaxDuration = toCopy.RetMinMaxDuration;
            RetVerMinDuration = toCopy.RetVerMinDuration;
            RetVerMaxDuration = toCopy.RetVerMaxDuration;
        }

        public override void Initialize()
        {
            // Resets base fields before this class's own, the same order the default constructor
            // runs in.
            base.Initialize();
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
