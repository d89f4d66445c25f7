/*
 * Holds the ordered activities of a project tree node, reading each one from an Activity element
 * and writing them all back inside a single Activities element. Clone copies activities into a new
 * or existing collection, and Init seeds three default steps. The lookup methods walk the list in
 * order, matching by Id or by exact name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    [CollectionDataContract(IsReference = true)]
    public class ActivityCollection : HierarchicalDataCollection<Activity>
    {
        #region Properties

        public override string DisplayName
        {
            get
            {
                return "Activities";
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return Application.Current.TryFindResource("ActivitiesSmallImage") as ImageSource;
            }
        }

        #endregion

        #region Constructors
        public ActivityCollection(XmlReader xml, IHierarchicalData parent = null)
        {
            if (xml != null)
            {
                Read(xml);
            }
            this.Parent = parent;
        }

        public ActivityCollection(IHierarchicalData parent)
            : this(null, parent)
        {
        }

        public ActivityCollection()
            : this(null, null)
        {
        }
        #endregion

        #region Members

        public ActivityCollection Clone(ManagedProject managedProject)
        {
            ActivityCollection clone = null;
            // Without a project the copies go into a new detached collection; with one, the
            // project's own Activities collection is emptied and refilled, so the returned object
            // is that existing instance.
            if (managedProject == null)
            {
                clone = new ActivityCollection();
            }
            else
            {
                clone = managedProject.Activities;
                clone.Clear();
            }

            foreach (var item in this)
            {
                // Each copy keeps its source's id and is given clone as its Parent.
                new Activity(clone, item);
            }

            return clone;
        }

        public void Init(User user)
        {
            Clear();
            // user must be non-null. All three defaults get the same membership ids, each copied
            // into the activity's own list, and all start as Manual, in the order Capture,
            // Validation, Exportation.
            var guids = user.Memberships.ToArray();
            new Activity(this, "Capture", ExecutionMode.Manual, guids);
            new Activity(this, "Validation", ExecutionMode.Manual, guids);
            new Activity(this, "Exportation", ExecutionMode.Manual, guids);
        }

        public void Read(XmlReader xml)
        {
            var initial = xml.Depth;
            do
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    if (xml.Name.Equals(@"Activity", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Activity.Read consumes this element's subtree and moves the reader
                        // forward.
                        new Activity(xml, this);
                    }
                }
            }
            while (xml.Read() && (xml.Depth > initial));
        }

        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement(@"Activities");
            foreach (var item in this)
            {
                item.Write(xml);
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// The activity this client works in: the one selected, else the first manual activity the
        /// current user is authorized for.
        /// </summary>
        public Activity Current => this.FirstOrDefault(a => a.IsSelected) ?? this.FirstOrDefault(a => a.IsManual && a.IsAuthorized);

        /// <summary>
        /// Matches by Id rather than by reference and returns the item after the first match. With
        /// Capture, Validation, Exportation and current Validation it returns Exportation; a null,
        /// unknown or last current gives null.
        /// </summary>
        public Activity NextActivity(Activity current)
        {
            var currentFound = false;
            Activity next = null;
            foreach (var item in this)
            {
                if (currentFound)
                {
                    next = item;
                    break;
                }
                currentFound = (current != null && item.Id == current.Id);
            }
            return next;
        }

        public Activity PreviousActivity(Activity current)
        {
            // Finds current with IndexOf rather than by Id; index 0 and a not-found -1 both give
            // null.
            int index = IndexOf(current);
            return index >= 1 ? this[index - 1] : null;
        }

        public int GetActivityIndex(Activity current)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Id == current.Id)
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetActivityIndex(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return -1;
            }

            for (int i = 0; i < this.Count; i++)
            {
                // string.Equals here is ordinal and case-sensitive, so validation does not find
                // Validation.
                if (string.Equals(this[i].Name, name))
                {
                    return i;
                }
            }
            return -1;
        }

        public Activity GetActivity(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (var activity in this)
            {
                if (string.Equals(activity.Name, name))
                {
                    return activity;
                }
            }
            return null;
        }
        #endregion
    }
}
