/*
 * Keeps the parameters of a project as a localized, iconed node, and reads and writes them inside
 * a Parameters XML element. Lookups by label ignore case and return the first match. After base
 * handling, each collection change, including every step of Sort, calls Update.
 */
using IPSxCore;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class ProjectParametersCollection : HierarchicalDataCollection<ProjectParameter>
    {
        public override string DisplayName
        {
            get { return LocalizeDictionary.GetString("ParametersSimple"); }
        }

        public ProjectParametersCollection(IHierarchicalData parent)
            : this(null, parent) { }

        /// <summary>
        /// Read runs only when a reader is given; the single-argument constructor passes null and
        /// so starts empty.
        /// </summary>
        public ProjectParametersCollection(XmlReader xml, IHierarchicalData parent)
        {
            Parent = parent;
            if (xml != null)
            {
                Read(xml);
            }
        }

        /// <summary>
        /// Tries the localized base name, then the base name followed by 1, 2 and so on. For
        /// example, if Parameter and Parameter1 exist, it returns Parameter2. The comparison here
        /// is exact and case-sensitive, unlike GetParameter.
        /// </summary>
        public string GetNewName()
        {
            string candidate = LocalizeDictionary.GetString("Parameter");
            int i = 1;

            while (Children.OfType<IHierarchicalData>().Where(x => x.DisplayName == candidate).FirstOrDefault() != null)
            {
                candidate = LocalizeDictionary.GetString("Parameter") + i;
                i++;
            }

            return candidate;
        }

        /// <summary>
        /// A selection sort by DisplayName that ignores case, moving each smallest item into place
        /// one position at a time.
        /// </summary>
        public void Sort()
        {
            for (int i = 0; i < Count; ++i)
            {
                int k = i;
                for (int j = i + 1; j < Count; ++j)
                {
                    if (string.Compare(this[j].DisplayName, this[k].DisplayName, StringComparison.InvariantCultureIgnoreCase) < 0)
                    {
                        k = j;
                    }
                }
                // Inserting at i shifts the old slot right by one, hence RemoveAt(k + 1). For
                // b,c,a: i=0, k=2; Insert gives a,b,c,a; RemoveAt(3) gives a,b,c.
                if (k != i)
                {
                    // Put old at first
                    Insert(i, this[k]);
                    // Remove old
                    RemoveAt(k + 1);
                }
            }
        }
        /// <summary>
        /// A null values array gives a null list, which the ProjectParameter constructor turns into
        /// an empty one.
        /// </summary>
        public void AddParameter(string label, string value, string[] values = null, bool isDefault = false)
        {
            ObservableCollection<string> pars = null;
            if (values != null)
            {
                pars = new ObservableCollection<string>();
                foreach (string s in values)
                {
                    pars.Add(s);
                }
            }
            Add(new ProjectParameter(label, value, pars, isDefault));
        }

        public void RemoveParameter(string label)
        {
            ProjectParameter parameter = GetParameter(label);
            if (parameter != null)
            {
                // Only the first match is removed when labels differ only in case.
                Remove(parameter);
            }
        }

        public ProjectParameter GetParameter(string label)
        {
            return this.FirstOrDefault(parameter => parameter.DisplayName.Equals(label, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool ContainsParameter(string label)
        {
            return this.FirstOrDefault(parameter => parameter.DisplayName.Equals(label, StringComparison.InvariantCultureIgnoreCase)) != null;
        }

        /// <summary>
        /// With no value this only checks that the label exists. Otherwise the stored value must
        /// equal it, ignoring case, so a null stored value gives false.
        /// </summary>
        public bool FindParameter(string label, string value = null)
        {
            ProjectParameter parameter = GetParameter(label);
            if (parameter == null)
            {
                return false;
            }
            return value == null || (parameter.Value != null && parameter.Value.Equals(value, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// ProjectParameter.Read leaves the reader on each Parameter's end tag, or on the element
        /// itself if it is empty. The next xml.Read here then moves on to the following sibling.
        /// </summary>
        public void Read(XmlReader xml)
        {
            Children.Clear();
            int startDepth = xml.Depth;
            do
            {
                if (xml.NodeType == XmlNodeType.Element && xml.Name.Equals("Parameter", StringComparison.InvariantCultureIgnoreCase))
                {
                    ProjectParameter parameter = new ProjectParameter(xml, this);
                }
            } while (xml.Read() && xml.Depth > startDepth);
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Parameters");
            foreach (ProjectParameter parameter in this)
            {
                parameter.Write(xml);
            }

            xml.WriteEndElement();
        }

        public override ImageSource Icon
        {
            get
            {
                // FindResource throws if the key is missing; the as cast gives null when the
                // resource is not an ImageSource.
                return Application.Current.FindResource("ParametersIcon") as ImageSource;
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            Update();
        }
    }
}
