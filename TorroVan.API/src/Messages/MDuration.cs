/*
 * Holds a duration as seven separate integer components, years down to milliseconds, each mapped
 * to a lowercase JSON property. Nothing here converts between units, so 90 minutes stays Minutes =
 * 90 rather than becoming one hour and thirty minutes.
 */
using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    [System.Serializable]
    public class MDuration : IMessage
    {
        [JsonProperty(PropertyName = "years")]
        public int Years;

        [JsonProperty(PropertyName = "months")]
        public int Months;

        [JsonProperty(PropertyName = "days")]
        public int Days;

        [JsonProperty(PropertyName = "hours")]
        public int Hours;

        [JsonProperty(PropertyName = "minutes")]
        public int Minutes;

        [JsonProperty(PropertyName = "seconds")]
        public int Seconds;

        [JsonProperty(PropertyName = "milliseconds")]
        public int Milliseconds;


        #region Constructor
        public MDuration()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDuration(MDuration toCopy)
        {
            // All seven fields are ints, so copying them leaves the new instance sharing no state
            // with the source.
            Years = toCopy.Years;
            Months = toCopy.Months;
            Days = toCopy.Days;
            Hours = toCopy.Hours;
            Minutes = toCopy.Minutes;
            Seconds = toCopy.Seconds;
            Milliseconds = toCopy.Milliseconds;
        }

        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        /// <summary>
        /// Resetting every component to zero gives the same values as a newly constructed instance,
        /// so Initialize turns a used instance back into a zero duration.
        /// </summary>
        private void InitializeSpecificFields()
        {
            Years = 0;
            Months = 0;
            Days = 0;
            Hours = 0;
            Minutes = 0;
            Seconds = 0;
            Milliseconds = 0;
        }
        #endregion
    }
}
