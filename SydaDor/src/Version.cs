/*
 * Represents one numbered version of a managed project as a node in the hierarchical data tree,
 * holding major and minor numbers, a date, an author id and a comment. A version can be built from
 * a project, taking the next number after the existing versions, or read from a Version XML
 * element, and Write emits the same element shape. Data contract serialization stores the id as
 * bytes. Update copies another instance's values in place and raises change notifications, while
 * the property setters assign without notifying.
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
    [DataContract(IsReference = true)]
    public class Version: HierarchicalData, IComparable<Version>
    {
        public override string DisplayName => VersionString;
        public override ImageSource Icon => Application.Current.TryFindResource("VersionSmallImage") as ImageSource;
        /// <summary>
        /// Orders by major number, then by minor, using subtraction: 2.3 against 2.1 gives 2, and
        /// 1.9 against 2.0 gives -1. Any version is greater than null.
        /// </summary>
        public int CompareTo(Version other)
        {
            if (other == null)
            {
                return 1;
            }

            if (major == other.major)
            {
                return minor - other.minor;
            }

            return major - other.major;
        }


        #region Properties


        private Guid id;
        public override Guid Id
        {
            get => id;
            set => id = value;
        }
        /// <summary>
        /// Serializes the Guid under the contract name Id as its 16-byte array and rebuilds it from
        /// that array on read.
        /// </summary>
        [DataMember(Name = "Id")]
        private byte[] IdBytes
        {
            get => Id.ToByteArray();
            set => Id = new Guid(value);
        }

        private int major;
        /// <summary>
        /// This setter and the ones below it assign only when the value changes and raise no change
        /// notification; Update does the notifying.
        /// </summary>
        [DataMember]
        public int Major
        {
            get => major;
            set
            {
                if (value != major)
                {
                    major = value;
                }
            }
        }

        private int minor;
        [DataMember]
        public int Minor
        {
            get => minor;
            set
            {
                if (value != minor)
                {
                    minor = value;
                }
            }
        }
        public string VersionString => new StringBuilder().Append(Major).Append(".").Append(Minor).ToString();

        private DateTime date;
        [DataMember]
        public DateTime Date
        {
            get => date;
            set
            {

                if (!DateTime.Equals(value, date))
                {
                    date = value;
                }
            }
        }

        private Guid author;
        [DataMember]
        public Guid Author
        {
            get => author;
            set
            {
                if (!Object.Equals(author, value))
                {
                    author = value;
                }
            }
        }

        private string comment;
        [DataMember]
        public string Comment
        {
            get => comment;
            set
            {

                if (!String.Equals(comment, value))
                {
                    comment = value;
                }
            }
        }

        #endregion
        #region update
        /// <summary>
        /// Copies every field from other, so other must be non-null. A major or minor change
        /// notifies VersionString, while an id change raises no notification.
        /// </summary>
        public void Update(Version other)
        {
            if (id != other.id)
            {
                id = other.id;
            }

            if (major != other.major)
            {
                major = other.major;
                OnPropertyChanged("VersionString");
            }

            if (minor != other.minor)
            {
                minor = other.minor;
                OnPropertyChanged("VersionString");
            }
            if (date != other.date)
            {
                date = other.date;
                OnPropertyChanged("Date");
            }
            if (author != other.author)
            {
                author = other.author;
                OnPropertyChanged("Author");
            }
            if (comment != other.comment)
            {
                comment = other.comment;
                OnPropertyChanged("Comment");
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Fields are filled from the reader first and Parent is set afterwards. A null reader
        /// leaves all fields at their defaults.
        /// </summary>
        public Version(XmlReader xml, IHierarchicalData parent)
        {
            if (xml != null)
            {
                Read(xml);
            }
            Parent = parent;

        }
        // used by current project to create a new version
        public Version(ManagedProject project, bool major)
        {
            // Throws a localized error for a null project, and creates the project's version
            // collection when it is missing.
            if (project == null)
            {
                throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("CurrentManagedProjectError"));
            }

            if (project.Versions == null)
            {
                project.CreateVersions();
            }
            Parent = project.Versions;
            var majr = 0;
            var minr = 0;

            // The major and minor maxima are taken separately over all siblings. With 1.5 and 2.0
            // present, a major step gives 3.0 and a minor step gives 2.6; with no siblings they
            // give 1.0 and 0.1.
            if (Parent != null && Parent.Children.OfType<Version>().Any())
            {
                majr = Parent.Children.OfType<Version>().Max(v => v.major);
                minr = Parent.Children.OfType<Version>().Max(v => v.minor);
            }
            if (major)
            {
                this.major = majr + 1;
                minor = 0;
            }
            else
            {
                this.major = majr;
                minor = minr + 1;
            }
            author = ProjectManager.CurrentUser.Id;

            id = Guid.NewGuid();
            // The creation time is UTC, but Read restores only the ticks, so a reloaded date has
            // an unspecified kind.
            date = DateTime.UtcNow;

        }

        #endregion
        #region read write

        /// <summary>
        /// Missing attributes leave their fields unchanged. Unparsable major or minor values become
        /// 0 through TryParse, while a malformed guid, author or date throws. The date attribute
        /// holds ticks, as Write produces them.
        /// </summary>
        public void Read(XmlReader xml)
        {
            string s;
            s = xml.GetAttribute("guid");
            var major = xml.GetAttribute("major");
            var minor = xml.GetAttribute("minor");
            var date = xml.GetAttribute("date");
            var author = xml.GetAttribute("author");
            if (!string.IsNullOrWhiteSpace(s)) id = Guid.Parse(s);
            if (!string.IsNullOrWhiteSpace(major)) int.TryParse(major, out this.major);
            if (!string.IsNullOrWhiteSpace(minor)) int.TryParse(minor, out this.minor);
            if (!string.IsNullOrWhiteSpace(date)) this.date = new DateTime(Int64.Parse(date));
            if (!string.IsNullOrWhiteSpace(author)) this.author = Guid.Parse(author);

            // Walks forward from the Version element through the nodes deeper than it, taking the
            // text of the Comment element. Reading that content moves the reader past the element,
            // so the loop stops if this leaves it at or above the starting depth.
            var depth = xml.Depth;
            do
            {
                if (xml.NodeType != XmlNodeType.Element) continue;
                if (xml.Name.Equals("Comment", StringComparison.InvariantCultureIgnoreCase))
                {
                    Comment = xml.ReadElementContentAsString();
                    if (xml.Depth <= depth) break;
                }

            } while (xml.Read() && xml.Depth > depth);
        }

        /// <summary>
        /// Writes the layout that Read expects: attributes for the id, the numbers, the date ticks
        /// and the author, plus the comment as a CDATA child.
        /// </summary>
        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Version");
            xml.WriteAttributeString("guid", id.ToString());
            xml.WriteAttributeString("major", major.ToString());
            xml.WriteAttributeString("minor", minor.ToString());
            xml.WriteAttributeString("date", date.Ticks.ToString());
            xml.WriteAttributeString("author", author.ToString());
            xml.WriteStartElement("Comment");
            xml.WriteCData(comment);
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        #endregion
    }
}
