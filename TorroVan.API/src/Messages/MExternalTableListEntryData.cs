using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of an entry.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListEntryData : IMessage
    {
        // Code unique within the list.
        [JsonProperty(PropertyName = "code")]
        public MCode Code;

        // The label value is a translatable string. Strings referenced by this string definition are specified in <code>labels</code> attribute of the list definition.
        [JsonProperty(PropertyName = "label")]
        public string Label;

        // The description value is a translatable string. Strings referenced by this string definition are specified in <code>descriptions</code> attribute of the list definition.
        [JsonProperty(PropertyName = "description")]
        public string Description;


        #region Constructor
        /// <summary>
        /// Code is meant to be unique within its list; Label and Description hold the translatable
        /// string values.
        /// </summary>
        public MExternalTableListEntryData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListEntryData(MExternalTableListEntryData toCopy)
        {
            // The Code is cloned through its runtime type when present; the strings are copied by
            // reference because they are immutable.
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
            Label = toCopy.Label;
            Description = toCopy.Description;
        }

        /// <summary>
        /// Resets this class's own fields, of which there are none.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
