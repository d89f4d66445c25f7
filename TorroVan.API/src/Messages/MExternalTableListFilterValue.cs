using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Custom value filtering.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListFilterValue : IMessage
    {
        // Used to invert filter value(s). Default false.
        [JsonProperty(PropertyName = "negate")]
        public bool? Negate;

        // Filtering value(s).
        [JsonProperty(PropertyName = "values")]
        public IList<string> Values = new List<string>();


        #region Constructor
        /// <summary>
        /// The constructor sets Negate to false rather than leaving it null, so by default it is
        /// sent as false, not omitted.
        /// </summary>
        public MExternalTableListFilterValue()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListFilterValue(MExternalTableListFilterValue toCopy)
        {
            // A nullable bool is a value type, so assigning it copies it.
            Negate = toCopy.Negate;
            // The strings are immutable, so this list copy is fully independent of the source.
            Values = new List<string>(toCopy.Values);
        }

        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
            // A null Negate is treated as false by default on the wire.
            Negate = false;
        }
        #endregion
    }
}
