using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// <p>Special values of the list.</p> <p>A package of specified values ​​will be placed in state when the list is instantiated.</p> <p>The state of the list (optional). When the value 'NEW' is specified or the parameter is not used, the values ​​of the list are taken from its definition. When the value 'EMPTY' is specified, after instantiation, the values ​​constituting the list are not placed in state.</p>
    /// </summary>
    [System.Serializable]
    public class MExternalTableListInfo : MExternalTableListCreateData
    {
        /// <summary>
        /// The list state, for example NEW or EMPTY according to the class summary.
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public MState State;


        #region Constructor
        /// <summary>
        /// The inheritance chain runs Data, then CreateData, then Info, so this type carries the
        /// full definition plus the code and the state.
        /// </summary>
        public MExternalTableListInfo()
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
        public MExternalTableListInfo(MExternalTableListInfo toCopy)
            : base(toCopy)
        {
            // The state is cloned through its runtime type; a null state stays null.
            State = toCopy.State != null ? (MState)System.Activator.CreateInstance(toCopy.State.GetType(), new object[] { toCopy.State }) : null;
        }

        /// <summary>
        /// The base resets run before this class's own reset.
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
