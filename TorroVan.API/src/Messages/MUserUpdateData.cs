using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// The changeable data of a user.
    /// </summary>
    [System.Serializable]
    public class MUserUpdateData : IMessage
    {
        /// <summary>
        /// The names the user is shown with.
        /// </summary>
        [JsonProperty(PropertyName = "labels")]
        public IList<MLocalizedLabel> Labels = new List<MLocalizedLabel>();

        #region Constructor
        public MUserUpdateData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MUserUpdateData(MUserUpdateData toCopy)
        {
            Labels = toCopy.Labels != null ? new List<MLocalizedLabel>(toCopy.Labels) : null;
        }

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
