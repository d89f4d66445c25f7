using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// The index values of an object or user.
    /// </summary>
    [System.Serializable]
    public class MIndexCard : IMessage
    {
        [JsonProperty(PropertyName = "groups")]
        public IList<MIndexGroup> Groups = new List<MIndexGroup>();

        /// <summary>
        /// Sets the value at position fieldIdx among the fields fieldCode of the occurrence groupIdx of
        /// the group groupCode, adding the group occurrences and field values missing up to them.
        /// </summary>
        public void SetValueForField(string groupCode, int groupIdx, string fieldCode, int fieldIdx, string value)
        {
            List<MIndexGroup> groups = new List<MIndexGroup>();
            foreach (MIndexGroup candidate in Groups)
            {
                if (candidate.Code != null && candidate.Code.Code == groupCode)
                {
                    groups.Add(candidate);
                }
            }
            while (groups.Count <= groupIdx)
            {
                MIndexGroup added = new MIndexGroup();
                added.Code = new MCode(groupCode);
                Groups.Add(added);
                groups.Add(added);
            }
            MIndexGroup group = groups[groupIdx];

            List<MIndexField> fields = new List<MIndexField>();
            foreach (MIndexField candidate in group.Fields)
            {
                if (candidate.Code != null && candidate.Code.Code == fieldCode)
                {
                    fields.Add(candidate);
                }
            }
            while (fields.Count <= fieldIdx)
            {
                MIndexField added = new MIndexField();
                added.Code = new MCode(fieldCode);
                group.Fields.Add(added);
                fields.Add(added);
            }
            fields[fieldIdx].Value = value;
        }

        #region Constructor
        public MIndexCard()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MIndexCard(MIndexCard toCopy)
        {
            Groups = toCopy.Groups != null ? new List<MIndexGroup>(toCopy.Groups) : null;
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
