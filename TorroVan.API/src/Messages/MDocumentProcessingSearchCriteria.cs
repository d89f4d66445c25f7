using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TorroVan.Messages
{
    /// <summary>
    /// Criteria for filtering and sorting job lists.
    /// </summary>
    [System.Serializable]
    public class MDocumentProcessingSearchCriteria : MSearchCriteria
    {
        /// <summary>
        /// Allowed sort column values; ALL_SORTING_SORTCOLUMN lists them in one place for
        /// validation or for building a UI.
        /// </summary>
        public static readonly string SORTING_SORTCOLUMN_ID = "ID";
        public static readonly string SORTING_SORTCOLUMN_CREATION_DATE = "CREATION_DATE";
        public static readonly string[] ALL_SORTING_SORTCOLUMN = new string[] {SORTING_SORTCOLUMN_ID, SORTING_SORTCOLUMN_CREATION_DATE};

        /// <summary>
        /// Restricts the results to one job code; leave it null to apply no job filter.
        /// </summary>
        [JsonProperty(PropertyName = "job")]
        public MCode Job;


        #region Constructor
        public MDocumentProcessingSearchCriteria()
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
        public MDocumentProcessingSearchCriteria(MDocumentProcessingSearchCriteria toCopy)
            : base(toCopy)
        {
            // The Job is cloned through its runtime type, so a subclass instance stays a subclass.
            Job = toCopy.Job != null ? (MCode)System.Activator.CreateInstance(toCopy.Job.GetType(), new object[] { toCopy.Job }) : null;
        }

        public override void Initialize()
        {
            // The base criteria are reset before this class's own fields.
            base.Initialize();
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
