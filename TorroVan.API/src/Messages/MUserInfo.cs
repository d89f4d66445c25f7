using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A user as the server describes it.
    /// </summary>
    [System.Serializable]
    public class MUserInfo : MUserCreateData
    {
        [JsonProperty(PropertyName = "code")]
        public MCode Code;

        [JsonProperty(PropertyName = "data")]
        public MUserUpdateData Data;

        #region Constructor
        public MUserInfo()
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
        public MUserInfo(MUserInfo toCopy)
            : base(toCopy)
        {
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
            Data = toCopy.Data != null ? (MUserUpdateData)System.Activator.CreateInstance(toCopy.Data.GetType(), new object[] { toCopy.Data }) : null;
        }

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
