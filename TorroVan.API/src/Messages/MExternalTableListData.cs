using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Create definition of a list of values based on the data from external source or relational database of instance.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListData : IMessage
    {
        // <p>If true, mapped table columns in localized object are used.</p> <p>If false or unspecified, no localized objects are used and a connection to another database is made.</p>
        [JsonProperty(PropertyName = "useCurrentDatabase")]
        public bool UseCurrentDatabase;

        // <p>Connection parameters of the external database to which JDBC connection is to be made.</p> <p>This option would only be taken into account if the current database is not to be used.</p> <p>If empty object or an unspecified field is specified, in an update request, the previous settings of the unspecified fields are preserved.</p>
        [JsonProperty(PropertyName = "externalConnection")]
        public MExternalTableListConnection ExternalConnection;

        // <p>If 'true', the selection into entries (abbreviations) and label sorting is requested without regard to case (ascending order).</p> <p>If this parameter is not published, the requested selection of values ​​(abbreviations) and labels will be case dependent (descending order).</p>
        [JsonProperty(PropertyName = "useAscendingOrder")]
        public bool UseAscendingOrder;

        // <p>Localized labels of the list (optional).</p> <p>If unspecified, in an update request, the previous list of localized labels is preserved.</p>
        [JsonProperty(PropertyName = "labels")]
        public IList<MLocalizedLabel> Labels = new List<MLocalizedLabel>();

        // <p>Localized descriptions of the list (optional).</p> <p>If unspecified, in an update request, the previous list of localized descriptions is preserved.</p>
        [JsonProperty(PropertyName = "descriptions")]
        public IList<MLocalizedDescription> Descriptions = new List<MLocalizedDescription>();

        // <p>Name of database table from which data to be used.</p> <p>Specify localized table name in any language in the form: {"text": "name-of-database-table", "langCode": "code", "source": "EL"}</p> <p>If the use of localized tables is not set to true, then specify table names from some other external relational database.</p> <p>Table name from a relational database of instance or from another external relational database.</p> <p>Specify a list of table names for all languages ​​supported by the system.</p> <p>Names should be recorded without distinction of case.</p>
        [JsonProperty(PropertyName = "tables")]
        public IList<MLocalizedLabel> Tables = new List<MLocalizedLabel>();

        // <p>Name of external database table column whose value is to be used as the abbreviation of the entry.</p> <p>Specify a localized column name for all supported languages ​​of the system.</p>
        [JsonProperty(PropertyName = "codesColumn")]
        public IList<MLocalizedLabel> CodesColumn = new List<MLocalizedLabel>();

        // <p>Name of the column whose value is to be used as a type of the entry.</p> <p>This parameter can be specified if each value has a type and there are no localized tables with localized data, but a connection to an external database is being made. In this case, the data selection will be for the same type of entry, which is specified by identification parameter.</p>
        [JsonProperty(PropertyName = "codesType")]
        public IList<MLocalizedLabel> CodesType = new List<MLocalizedLabel>();

        // <p>Name of the external database table column whose value is to be used as the label of the entry.</p> <p>Specify a list of localized names for all supported languages ​​of the system.</p>
        [JsonProperty(PropertyName = "labelsColumn")]
        public IList<MLocalizedLabel> LabelsColumn = new List<MLocalizedLabel>();

        // <p>Name of the external database table column whose value is to be used as the description of the entry.</p> <p>Specify a list of localized names for all supported languages ​​of the system.</p>
        [JsonProperty(PropertyName = "descriptionsColumn")]
        public IList<MLocalizedLabel> DescriptionsColumn = new List<MLocalizedLabel>();

        // <p>List of conditions for selecting values from an external database table (optional).</p> <p>If unspecified, in an update request, the previous list of localized conditions is preserved.</p>
        [JsonProperty(PropertyName = "conditions")]
        public IList<MLocalizedDescription> Conditions = new List<MLocalizedDescription>();

        // <p>A list of static values of labels and descriptions localized in all languages ​​of the system.</p> <p>It is not possible to specify a static list of values ​​if values ​​are to be taken from the localized database tables.</p>
        [JsonProperty(PropertyName = "values")]
        public IList<MExternalTableListValueData> Values = new List<MExternalTableListValueData>();


        #region Constructor
        /// <summary>
        /// InitializeSpecificFields makes both booleans true, so a default instance uses the
        /// current database and ascending order unless a caller changes them.
        /// </summary>
        public MExternalTableListData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListData(MExternalTableListData toCopy)
        {
            // Each collection is copied into a new list, but the element objects in it are shared
            // with the source.
            Labels = new List<MLocalizedLabel>(toCopy.Labels);
            Descriptions = new List<MLocalizedDescription>(toCopy.Descriptions);
            // The order of the assignments has no effect; each one touches a separate field.
            UseCurrentDatabase = toCopy.UseCurrentDatabase;
            // The connection is cloned through its runtime type; a null connection stays null.
            ExternalConnection = toCopy.ExternalConnection != null ? (MExternalTableListConnection)System.Activator.CreateInstance(toCopy.ExternalConnection.GetType(), new object[] { toCopy.ExternalConnection }) : null;
            Tables = new List<MLocalizedLabel>(toCopy.Tables);
            CodesColumn = new List<MLocalizedLabel>(toCopy.CodesColumn);
            CodesType = new List<MLocalizedLabel>(toCopy.CodesType);
            LabelsColumn = new List<MLocalizedLabel>(toCopy.LabelsColumn);
            DescriptionsColumn = new List<MLocalizedLabel>(toCopy.DescriptionsColumn);
            Conditions = new List<MLocalizedDescription>(toCopy.Conditions);
            UseAscendingOrder = toCopy.UseAscendingOrder;
            Values = new List<MExternalTableListValueData>(toCopy.Values);
        }

        /// <summary>
        /// Virtual, so that CreateData, Info and FullInfo chain their resets after this one.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
            // Both flags default to true here. Because bool fields are always serialized, the
            // false behavior described in the field comments is reached only when a caller sets
            // the flag explicitly.
            UseCurrentDatabase = true;
            UseAscendingOrder = true;
        }
        #endregion
    }
}
