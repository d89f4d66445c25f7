/*
 * Adds to a DC object's creation data what the server supplies: its code, who and when for
 * creation, last update, deletion and reservation, and its versions. Base constructors and
 * Initialize run first, so inherited creation fields are set before this class's own.
 * GetLastVersionInfo reads the current version from the end of Versions.
 */
using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// A DC object as the server describes it.
    /// </summary>
    [System.Serializable]
    public class MDCObjectInfo : MDCObjectCreateData
    {
        [JsonProperty(PropertyName = "code")]
        public MCode Code;

        [JsonProperty(PropertyName = "createDate")]
        public DateTime CreateDate;

        [JsonProperty(PropertyName = "creationUser")]
        public MCode CreationUser;

        [JsonProperty(PropertyName = "lastUpdateDate")]
        public DateTime LastUpdateDate;

        [JsonProperty(PropertyName = "lastUpdateUser")]
        public MCode LastUpdateUser;

        /// <summary>
        /// Nullable, unlike CreateDate and LastUpdateDate, so a missing or null JSON value leaves
        /// it null instead of DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "deletionDate")]
        public DateTime? DeletionDate;

        [JsonProperty(PropertyName = "deletionUser")]
        public MCode DeletionUser;

        [JsonProperty(PropertyName = "reservationDate")]
        public DateTime? ReservationDate;

        [JsonProperty(PropertyName = "reservationUser")]
        public MCode ReservationUser;

        /// <summary>
        /// In creation order, the last one is the current version.
        /// </summary>
        [JsonProperty(PropertyName = "versions")]
        public IList<MDCObjectVersionInfo> Versions = new List<MDCObjectVersionInfo>();

        /// <summary>
        /// The current (last created) version, or null when the object has no version.
        /// </summary>
        public MDCObjectVersionInfo GetLastVersionInfo()
        {
            // A null list can come from JSON or from copying a source whose list was null; either
            // way the result is null, as for an empty list.
            if (Versions == null || Versions.Count == 0)
            {
                return null;
            }
            // With three versions this returns index 2, the latest.
            return Versions[Versions.Count - 1];
        }

        #region Constructor
        public MDCObjectInfo()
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
        public MDCObjectInfo(MDCObjectInfo toCopy)
            : base(toCopy)
        {
            // Activator uses each code's runtime type, so a subclass of MCode is copied as that
            // subclass through its own copy constructor; that type needs a public constructor
            // taking one argument of its own type.
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
            // DateTime and DateTime? are value types, so plain assignment copies them.
            CreateDate = toCopy.CreateDate;
            CreationUser = toCopy.CreationUser != null ? (MCode)System.Activator.CreateInstance(toCopy.CreationUser.GetType(), new object[] { toCopy.CreationUser }) : null;
            LastUpdateDate = toCopy.LastUpdateDate;
            LastUpdateUser = toCopy.LastUpdateUser != null ? (MCode)System.Activator.CreateInstance(toCopy.LastUpdateUser.GetType(), new object[] { toCopy.LastUpdateUser }) : null;
            DeletionDate = toCopy.DeletionDate;
            DeletionUser = toCopy.DeletionUser != null ? (MCode)System.Activator.CreateInstance(toCopy.DeletionUser.GetType(), new object[] { toCopy.DeletionUser }) : null;
            ReservationDate = toCopy.ReservationDate;
            ReservationUser = toCopy.ReservationUser != null ? (MCode)System.Activator.CreateInstance(toCopy.ReservationUser.GetType(), new object[] { toCopy.ReservationUser }) : null;
            // The list is new, so adding or removing versions leaves the source untouched, but the
            // version objects in it are shared.
            Versions = toCopy.Versions != null ? new List<MDCObjectVersionInfo>(toCopy.Versions) : null;
        }

        public override void Initialize()
        {
            // Base first, so inherited state is reset before this class's fields.
            base.Initialize();
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
