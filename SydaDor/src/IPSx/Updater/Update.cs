using System;
using System.Xml.Serialization;

namespace IPSx.Updater
{
    /// <summary>
    /// Stored as XML; each property becomes a child element named after the property.
    /// </summary>
    [Serializable]
    public class Update
    {
        /// <summary>
        /// Last date update was checked
        /// </summary>
        [XmlElement]
        public DateTime LastUpdate { get; set; }

        [XmlElement]
        public int UpdateInterval { get; set; }

        /// <summary>
        /// Checked available update
        /// </summary>
        [XmlElement]
        public string AvailableUpdate { get; set; }

        [XmlElement]
        public bool UpdateHasBeenDisplayed { get; set; }
    }

}
