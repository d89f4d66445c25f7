/*
 * Holds the users of a project manager as a serializable tree node, loads them from XML and writes
 * them back, and detects changes. A footprint (the concatenated user ids) is stored by
 * TakeFootPrint and later compared with a freshly computed one. HasChanges stays false until a
 * footprint exists, unless NeedMigration is set. The deep variants apply the same snapshot and
 * check to each user as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;
using WPFLocalizeExtension.Engine;

// ReSharper disable once CheckNamespace
namespace SydaDor
{
    [CollectionDataContract(IsReference = true)]
    public class UserCollection : HierarchicalDataCollection<User>
    {
        public override string DisplayName
        {
            get
            {
                return LocalizeDictionary.GetString("Users");
            }
        }

        public override ImageSource Icon
        {
            get { return Application.Current.TryFindResource("UsersSmallImage") as ImageSource; }
        }

        public override bool HasError
        {
            get { return false; }
        }

        public List<Guid> AllGroupIds
        {
            get
            {
                // Without a parent there is no access control to read, so an empty list is
                // returned.
                if (Parent == null)
                    return new List<Guid>();
                else
                    return (Parent as ProjectManager).AccessControl.Groups.Select(g => g.Id).ToList();
            }
        }

        public UserCollection()
        {
        }

        /// <summary>
        /// Read runs before Parent is assigned, so AllGroupIds returns an empty list while users
        /// are being read.
        /// </summary>
        public UserCollection(XmlReader xml, ProjectManager parent)
        {
            if (xml != null)
                Read(xml);

            Parent = parent;
        }

        public UserCollection(ProjectManager parent) : this(null, parent)
        {
        }

        internal void TakeFootPrint()
        {
            footprint = GetFootprint();
        }

        internal void TakeFootPrintDeep()
        {
            TakeFootPrint();

            foreach (var c in this)
                c.TakeFootPrint();
        }

        private bool _needMigration = false;

        public bool NeedMigration
        {
            get { return _needMigration; }
            set { _needMigration = value; }
        }

        string footprint = null;

        /// <summary>
        /// Ids are appended in collection order with no separator, so reordering the same users
        /// also counts as a change: ids A, B give "AB", and after a swap they give "BA".
        /// </summary>
        string GetFootprint()
        {
            var sb = new StringBuilder();

            foreach (var i in this)
                sb.Append(i.Id);
            
            return sb.ToString();
        }

        public bool HasChanges()
        {
            // A null footprint means no snapshot has been taken yet, so only the migration flag
            // can report a change.
            return _needMigration || (footprint != null && !string.Equals(footprint, GetFootprint()) );
        }

        public bool HasChangesDeep()
        {
            if (HasChanges())
                return true;

            foreach (var c in this)
                if (c.HasChanges())
                    return true;

            return false;
        }

        public void UpdateNetworkStatus()
        {
            foreach (var user in this)
                user.UpdateNetworkStatus();
        }

        public void Read(XmlReader xml)
        {
            // The loop stays inside the starting element: it ends once the reader returns to this
            // depth or shallower, for example on the closing tag. Elements not named "User"
            // (matched ignoring case) are skipped.
            var myDepth = xml.Depth;
            bool advance;
            do
            {
                advance = true;
                if (xml.NodeType == XmlNodeType.Element)
                {
                    if (xml.Name.Equals("User", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The User constructor attaches itself through its parent, so the new
                        // object is not added here. Its read leaves the reader on the node that
                        // follows it.
                        var user = new User(xml, this);
                        // The user read already moved the reader forward, so the loop only checks
                        // EOF here; calling Read() again would skip the following sibling.
                        advance = false;
                    }
                }
            }
            while ((advance ? xml.Read() : !xml.EOF) && xml.Depth > myDepth);
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Users");

            foreach (var user in this)
                if (!User.IsAutomaticUser(user.Id))
                    user.Write(xml);
            
            xml.WriteEndElement();
        }
    }
}
