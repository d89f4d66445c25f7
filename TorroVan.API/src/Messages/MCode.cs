using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Identifier of a server object. Two codes are equal when their Code strings are equal, so a code
    /// can key the caches and dictionaries.
    /// </summary>
    [System.Serializable]
    public class MCode : MAtomicValue
    {
        [JsonProperty(PropertyName = "code")]
        public string Code;

        public override bool Equals(object obj)
        {
            MCode other = obj as MCode;
            return other != null && string.Equals(Code, other.Code);
        }

        public override int GetHashCode()
        {
            return Code != null ? Code.GetHashCode() : 0;
        }

        #region Constructor
        public MCode()
            : base()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        public MCode(string code)
            : base()
        {
            InitializeSpecificFields();
            Code = code;
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MCode(MCode toCopy)
            : base(toCopy)
        {
            Code = toCopy.Code;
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
