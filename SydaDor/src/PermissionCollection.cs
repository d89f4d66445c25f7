/*
 * Holds the Permission items under a ProjectManager and reads and writes them as a Permissions XML
 * element. Change tracking has two levels. The collection's own footprint records only the ordered
 * permission ids, so adding, removing or reordering items is detected. The Deep variants also
 * consult each Permission's own snapshot to catch edits to names or descriptions.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    [CollectionDataContractAttribute(IsReference = true)]
    public class PermissionCollection : HierarchicalDataCollection<Permission>
    {
        #region PUBLIC: Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PermissionCollection()
            : base()
        { }

        public PermissionCollection(XmlReader xml, ProjectManager parent)
        {
            // Items are read before Parent is assigned.
            if (xml != null)
                this.Read(xml);

            this.Parent = parent;
        }

        public PermissionCollection(ProjectManager parent) 
            : this(null, parent)
        { }
        #endregion

        #region PUBLIC: Methods

        /// <summary>
        /// Takes profile permissions footprint.
        /// </summary>
        internal void TakeFootPrint()
        {
            // Records the current ordered id list; HasChanges compares against it.
            _footprint = GetFootprint();
        }

        /// <summary>
        /// Takes profile permissions and all its permissions footprint.
        /// </summary>
        internal void TakeFootPrintDeep()
        {
            this.TakeFootPrint();
            // Snapshots the membership and every item, so both HasChanges levels report false
            // right afterwards.
            foreach (var permission in this)
                permission.TakeFootPrint();
        }

        /// <summary>
        /// Identify if there are any changes.
        /// </summary>
        /// <returns>Boolean value.</returns>
        public bool HasChanges()
        {
            return (_footprint != null && !string.Equals(_footprint, GetFootprint()));
        }

        /// <summary>
        /// Identify if there are any changes including Permissions.
        /// </summary>
        /// <returns>Boolean value.</returns>
        public bool HasChangesDeep()
        {
            // Returns true on any membership change first; otherwise true if any item differs from
            // its own snapshot. Items never snapshotted count as unchanged.
            if (this.HasChanges())
                return true;
            else
                return this.Any(item => item.HasChanges());
        }        

        /// <summary>
        /// Read all profile permissions.
        /// </summary>
        /// <param name="xml">XmlReader object.</param>
        public void Read(XmlReader xml)
        {
            // The reader starts on the Permissions element, and the loop covers its descendants.
            int depth = xml.Depth;
            bool advance;
            do
            {
                advance = true;
                if (xml.NodeType == XmlNodeType.Element)
                {
                    if (xml.Name.Equals("Permission", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The Permission read leaves the reader on the node that follows it.
                        new Permission(xml, this);
                        // The next Read is skipped, because another Read would step over the node
                        // Permission.Read stopped on, which may be the next Permission. The loop
                        // then only checks EOF and depth.
                        advance = false;
                    }
                }
            } while ((advance ? xml.Read() : !xml.EOF) && (xml.Depth > depth));
        }

        internal void Write(XmlWriter xml)
        {            
            xml.WriteStartElement("Permissions");

            foreach (var item in this)
                item.Write(xml);

            xml.WriteEndElement(); // Permissions 
        }

        #endregion 

        #region OVERRIDE: Properties

        public override string DisplayName
        {
            get
            {
                // The label comes from the localization key Permissions, not from stored data.
                return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Permissions");
            }
        }

        public override bool HasError
        {
            get
            {
                // The collection never reports an error.
                return false;
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return Application.Current.TryFindResource("PermissionsSmallImage") as ImageSource;
            }
        }

        #endregion

        #region PRIVATE: Methods

        /// <summary>
        /// Collects this objects state.
        /// </summary>
        /// <returns></returns>
        private string GetFootprint()
        {
            StringBuilder builder = new StringBuilder();
            // Ids in enumeration order with no separator. Swapping two permissions changes the
            // string even though the set of ids is the same.
            foreach (Permission item in this)
                builder.Append(item.Id);

            return builder.ToString();
        }

        #endregion        

        #region PRIVATE: Members
        
        private ProjectManager parent;
        /// <summary>
        /// Null until TakeFootPrint is called.
        /// </summary>
        private string _footprint;

        #endregion
    }
}
