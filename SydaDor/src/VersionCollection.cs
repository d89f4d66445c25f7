/*
 * Holds a project's versions as a hierarchical collection and loads, saves and merges them. The
 * XML constructor creates one Version for each Version element under the reader's position. Update
 * reconciles this collection with another one by version id, reporting removed versions through a
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml;

using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// Treats versions as equal when their ids match, ignoring numbers and comments, so the set
    /// operations in Update compare versions by identity.
    /// </summary>
    public class VersionIdComparer : IEqualityComparer<Version>
    {
        public bool Equals(Version a, Version b)
        {
            return a.Id == b.Id;
        }

        public int GetHashCode(Version m)
        {
            return m.Id.GetHashCode();
        }
    }


    [CollectionDataContract(IsReference = true)]
    public class VersionCollection : HierarchicalDataCollection<Version>
    {
        readonly VersionIdComparer _comparer = new VersionIdComparer();
        public override string DisplayName => "Versions";
        public override ImageSource Icon => Application.Current.TryFindResource("VersionsSmallImage") as ImageSource;
        public bool IsVersionned => ManagedProjectServiceFacade.Versionning;

        public VersionCollection(XmlReader xml, IHierarchicalData parent)
        {
            if (xml != null)
            {

                ReadVersion(xml, this);
            }
            Parent = parent;

        }
        public VersionCollection(ManagedProject parent)
                    : this(null, parent)
        {
        }
        public VersionCollection()
        : this(null, null)
        {
        }
        #region update
        /// <summary>
        /// For example, with current {A, B} and incoming {B, C} by id, A goes to onDelete and is
        /// detached, this collection's B takes the incoming B's values, and the incoming C is
        /// reparented here. Instances from other are therefore moved rather than copied.
        /// </summary>
        public void Update(VersionCollection other, OnDelete onDelete)
        {
            var incoming = other.ToArray();
            var current = ToArray();
            var versionRemoved = current.Except(incoming, _comparer);
            var versionAdded = incoming.Except(current, _comparer);
            var versionCommon = incoming.Intersect(current, _comparer);


            foreach (var version in versionRemoved)
            {
                onDelete(version);
                version.Parent = null;
                OnPropertyChanged("Children");
            }
            foreach (var versionC in versionCommon)
            {
                // Updates the instance already held here rather than the incoming one, so the
                // existing object is kept.
                var v = current.FirstOrDefault(t => t.Id == versionC.Id);
                v?.Update(versionC);
            }
            foreach (var version in versionAdded)
            {
                version.Parent = this;
                OnPropertyChanged("Children");
            }

        }

        #endregion
        #region xml load/save
        /// <summary>
        /// Scans from the current node through deeper nodes and constructs a Version, with this
        /// collection as its parent, for each Version element. The new object is not stored in this
        /// method, and its own Read advances the reader.
        /// </summary>
        public static void ReadVersion(XmlReader xml, VersionCollection parent)
        {
            var depth = xml.Depth;
            do
            {
                if (xml.NodeType != XmlNodeType.Element) continue;
                if (!xml.Name.Equals("Version", StringComparison.InvariantCultureIgnoreCase)) continue;
                new Version(xml, parent);

            } while (xml.Read() && xml.Depth > depth);
        }

        /// <summary>
        /// Wraps each version's element in a Versions element, in enumeration order.
        /// </summary>
        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Versions");
            foreach (var item in this)
            {
                item.Write(xml);
            }
            xml.WriteEndElement();
        }
        #endregion
    }
}
