/*
 * Holds a project manager's groups, reads them from a Groups XML element, writes them back and
 * clones them. The collection footprint records the group ids in order. Together with each group's
 * own footprint, it lets HasChangesDeep tell whether groups were added, removed, reordered or
 * edited since TakeFootPrintDeep.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;
using Engine = WPFLocalizeExtension.Engine;

namespace SydaDor
{
    [CollectionDataContract(IsReference=true)]
    public class GroupCollection : HierarchicalDataCollection<Group>
    {
        private string footprint;
        #region Properties (HierarchicalData)
        
        public override string DisplayName { get { return Engine.LocalizeDictionary.GetString("Groups"); } }
        public override ImageSource Icon { get { return Application.Current.TryFindResource("GroupsSmallImage") as ImageSource; } }
        public override bool HasError { get { return false; } }
        #endregion

        #region Constructors

        public GroupCollection() {}

        /// <summary>
        /// The groups are read before Parent is set, so during Read they have no ProjectManager
        /// ancestor to reach.
        /// </summary>
        public GroupCollection(XmlReader xml, ProjectManager parent)
        {
            if (xml != null)
                Read(xml);
            Parent = parent;
        }

        public GroupCollection(ProjectManager parent) : this(null, parent){}

        private GroupCollection(GroupCollection other)
        {
            Copy(other);
        }

        internal void TakeFootPrint()
        {
            footprint = GetFootprint();
        }

        internal void TakeFootPrintDeep()
        {
            TakeFootPrint();
            foreach (var group in this)
            {
                group.TakeFootPrint();
            }
        }

        private string GetFootprint()
        {
            var rval = new StringBuilder();
            foreach (var group in this)
                rval.Append(group.Id);
            return rval.ToString();
        }

        public bool HasChanges()
        {
            return footprint != null && !string.Equals(footprint, GetFootprint());
        }

        /// <summary>
        /// True when the id list changed or any group differs from its own snapshot. Groups without
        /// a snapshot count as unchanged.
        /// </summary>
        public bool HasChangesDeep()
        {
            if (HasChanges())
                return true;
            return this.Any(group => group.HasChanges());
        }

        #endregion

        public void Read(XmlReader xml)
        {
            var depth = xml.Depth;
            do
            {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;
                if (!xml.Name.Equals("Group", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                // The new group joins this collection through its Parent assignment, so the
                // reference is not kept.
                new Group(xml, this);
            } while (xml.Read() && xml.Depth > depth);

        }

        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Groups");
            foreach (Group group in this)
                group.Write(xml);
            xml.WriteEndElement();
        }

        /// <summary>
        /// Each group is cloned, which also snapshots it, and then attached through Parent. The
        /// collection's own footprint is not taken here.
        /// </summary>
        private void Copy(GroupCollection other)
        {
            foreach (var group in other)
            {
                var g = ((Group)group.Clone());
                g.Parent = this;
            }
        }

        #region ICloneable

        public override object Clone()
        {
            return new GroupCollection(this);
        }
        #endregion
    }
}
