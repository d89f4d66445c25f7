/*
 * Represents one profile permission as a node in a HierarchicalData tree under a
 * PermissionCollection: a GUID, a name, an optional localized-name key and a description. Read
 * loads it from a Permission XML element, Write writes it back, and data-contract serialization
 * carries the GUID as a byte array. Change tracking is snapshot-based. TakeFootPrint stores a
 * string built from id, name and description, and HasChanges compares a freshly built string
 * against it. Clone copies through Copy and snapshots at once, so a new clone reports no changes.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    //---------------------------------------------------------------------------------
    /// <summary>
    /// 'Permission', profile user permission entity.
    /// </summary>
    //-------
    [DataContractAttribute(IsReference = true)]
    public class Permission : HierarchicalData
    {
        #region Datacontract_Members
        /// <summary>
        /// Profile Permission GUID.
        /// </summary>
        private Guid _id;

        /// <summary>
        /// Serialize/Deserialize attributes for data contract members.
        /// </summary>
        [DataMemberAttribute(Name = "Id")]
        private byte[] IdBytes
        {
            get
            {
                // The data contract carries the GUID as its 16-byte array. The setter rebuilds it,
                // and an array of any other length makes the Guid constructor throw.
                return Id.ToByteArray();
            }
            set
            {
                Id = new Guid(value);
            }
        }

        /// <summary>
        /// Profile Permission Name.
        /// </summary>
        private string _name;
        [DataMemberAttribute]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // DisplayName is also raised because DisplayName returns Name.
                this.OnPropertyChanged("Name");
                this.OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Profile Permission Localized Name.
        /// </summary>
        private string _localizedName;
        [DataMemberAttribute]
        public string LocalizedName
        {
            get
            {
                // A non-empty localized name is used as a key for LocalizeDictionary.GetString. Otherwise the
                // plain name is shown.
                if (!String.IsNullOrEmpty(_localizedName))
                    return LocalizeDictionary.GetString(_localizedName);

                return _name;
            }
            set
            {
                // The localized-name key is not part of Write, Copy, Update or the footprint. It
                // is set only here, by the data contract, or by the localizedName attribute in
                // Read.
                _localizedName = value;
                this.OnPropertyChanged("LocalizedName");
            }
        }

        /// <summary>
        /// Profile Permission Description.
        /// </summary>
        private string _description;
        [DataMemberAttribute]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                this.OnPropertyChanged("Description");
            }
        }
        #endregion // Datacontract_Members

        #region INTERFACE: HierarchicalData

        public override string DisplayName
        {
            get
            {
                return this.Name;
            }
            set
            {
                // The Name setter already raises both notifications, so each fires twice here.
                this.Name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("DisplayName");
            }
        }

        public override bool IsMovable
        {
            get
            {
                return false;
            }
        }

        public override ImageSource Icon
        {
            get
            {
                // Looked up in the running application's resources; null if the key is missing or
                // is not an ImageSource.
                return Application.Current.TryFindResource("PermissionSmallImage") as ImageSource;
            }
        }

        #endregion

        #region PUBLIC: Properties

        public override Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        #endregion // 'Properties Interface'

        #region PUBLIC: Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xml">XmlReader object.</param>
        public Permission(XmlReader xml, PermissionCollection parent)
        {
            // A null reader leaves every field at its default; the other public constructor relies
            // on this to start empty.
            if (xml != null)
                this.Read(xml);

            this.Parent = parent;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Permission Name.</param>
        /// <param name="description">Permission Description.</param>
        public Permission(string name, string description, PermissionCollection parent)
            : this((XmlReader)null, parent)
        {
            // Fields are set directly, so no PropertyChanged fires. No footprint is taken, so
            // HasChanges stays false until TakeFootPrint.
            _id = Guid.NewGuid();
            _name = name;
            _description = description;
        }

        #endregion // Constructors

        #region PRIVATE: Constructors

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">Permission object.</param>
        private Permission(Permission other)
        {
            this.Copy(other);
            // The snapshot is taken right after copying, so the clone starts with HasChanges
            // false.
            this.TakeFootPrint();
        }

        #endregion // PRIVATE_Members

        #region PUBLIC: Methods

        /// <summary>
        /// Takes profile permission footprint.
        /// </summary>
        internal void TakeFootPrint()
        {
            footprint = GetFootprint();
        }

        /// <summary>
        /// Identify if there are any changes.
        /// </summary>
        /// <returns>Boolean value.</returns>
        public bool HasChanges()
        {
            // A missing snapshot counts as unchanged. For example, after a snapshot with name "A",
            // renaming to "B" returns true, and renaming back to "A" returns false.
            return (footprint != null && !string.Equals(footprint, GetFootprint()));
        }

        /// <summary>
        /// Reads Profile Permission entity attributes.
        /// </summary>
        /// <param name="xml">XmlReader object.</param>
        public void Read(XmlReader xml)
        {
            // Attributes are read before the loop moves the reader off the Permission element.
            string guidStr = xml.GetAttribute("guid");
            string nameStr = xml.GetAttribute("name");
            string descriptionStr = null;
            string localizedNameStr = xml.GetAttribute("localizedName");

            // The loop starts on the Permission element and walks its descendants. It ends when
            // Read fails or the reader is back at this depth, leaving it on the node after the
            // element.
            int depth = xml.Depth;
            do
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    if (xml.Name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
                        descriptionStr = xml.ReadElementContentAsString();
                }

            } while (xml.Read() && (xml.Depth > depth));

            // Missing or blank attributes keep the current values; a guid that is not a valid GUID
            // makes Guid.Parse throw.
            if (!string.IsNullOrWhiteSpace(guidStr))
                _id = Guid.Parse(guidStr);

            if (!string.IsNullOrWhiteSpace(nameStr))
                _name = nameStr;

            if (!string.IsNullOrWhiteSpace(descriptionStr))
                _description = descriptionStr;

            if (!string.IsNullOrWhiteSpace(localizedNameStr))
                _localizedName = localizedNameStr;
        }

        /// <summary>
        /// Writes Profile Permission entity.
        /// </summary>
        /// <param name="xml"></param>
        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Permission");
            xml.WriteAttributeString("guid", _id.ToString());
            xml.WriteAttributeString("name", _name);

            xml.WriteStartElement("Description");
            // A null description produces an empty CDATA section.
            xml.WriteCData(_description);
            xml.WriteEndElement(); // Description 

            xml.WriteEndElement(); // Permission
        }

        #endregion // Methods

        #region PUBLIC: Interface Methods

        public override object Clone()
        {
            return new Permission(this);
        }

        #endregion


        #region PRIVATE: Methods

        /// <summary>
        /// Copy another Permission object into this one.
        /// </summary>
        /// <param name="other">Permission object.</param>
        private void Copy(Permission other)
        {
            this.Id = other.Id;
            this.Name = other.Name;
            this.Description = other.Description;

            // A copy is never selected, whatever the source's state.
            this.IsSelected = false;
        }

        /// <summary>
        /// Update this Permission object values based on another one.
        /// </summary>
        /// <param name="other">Permission object.</param>
        public void Update(Permission other)
        {
            // Unlike Copy, the id is assigned to the field directly, and Name and Description go
            // through their setters only when they differ. Notifications therefore fire only for
            // real changes, and the footprint is not retaken.
            if (_id != other.Id)
                _id = other.Id;

            if (_name != other.Name)
                this.Name = other.Name;

            if (_description != other.Description)
                this.Description = other.Description;
        }

        /// <summary>
        /// Collects this objects state.
        /// </summary>
        /// <returns></returns>
        private string GetFootprint()
        {
            StringBuilder builder = new StringBuilder();
            // Values are concatenated without separators. A null name or description appends
            // nothing.
            builder.Append(_id);
            builder.Append(_name);
            builder.Append(_description);

            return builder.ToString();
        }

        #endregion

        #region PRIVATE: Members
        
        /// <summary>
        /// Null until TakeFootPrint is first called, which HasChanges treats as unchanged.
        /// </summary>
        private string footprint;

        #endregion // Members
    }
}
