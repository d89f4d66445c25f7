using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// List of values.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListSearchCriteria : MSearchCriteria
    {
        /// <summary>
        /// Allowed sort column values; the creation-date value on the wire is "CRDATE".
        /// </summary>
        public static readonly string SORTING_SORTCOLUMN_CODE = "CODE";
        public static readonly string SORTING_SORTCOLUMN_LABEL = "LABEL";
        public static readonly string SORTING_SORTCOLUMN_DESCRIPTION = "DESCRIPTION";
        public static readonly string SORTING_SORTCOLUMN_CREATION_DATE = "CRDATE";
        public static readonly string[] ALL_SORTING_SORTCOLUMN = new string[] {SORTING_SORTCOLUMN_CODE, SORTING_SORTCOLUMN_LABEL, SORTING_SORTCOLUMN_DESCRIPTION, SORTING_SORTCOLUMN_CREATION_DATE};

        // Substring that should be contained in the code of the returned lists (optional).
        [JsonProperty(PropertyName = "codeContaining")]
        public string CodeContaining;

        // Substring that should be contained in the label of the returned lists (optional).
        [JsonProperty(PropertyName = "labelContaining")]
        public string LabelContaining;

        // Substring that should be contained in the description of the returned lists (optional).
        [JsonProperty(PropertyName = "descriptionContaining")]
        public string DescriptionContaining;


        #region Constructor
        /// <summary>
        /// The three substring filters start as null, so no substring filtering applies by default.
        /// </summary>
        public MExternalTableListSearchCriteria()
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
        public MExternalTableListSearchCriteria(MExternalTableListSearchCriteria toCopy)
            : base(toCopy)
        {
            // Strings are immutable, so copying the references gives an independent copy.
            CodeContaining = toCopy.CodeContaining;
            LabelContaining = toCopy.LabelContaining;
            DescriptionContaining = toCopy.DescriptionContaining;
        }

        /// <summary>
        /// The base criteria are reset first; this class adds no defaults of its own.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
