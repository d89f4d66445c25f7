/*
 * Holds one history record of an activity: which activity, its status, who acted, when, and an
 * optional comment. An entry is built from a database row, from an XML element or directly from an
 * Activity, and Write emits the element shape that the XML Read parses. Activity names are
 * resolved through the given project, and missing user names through the local project service, so
 * either can end up null or empty.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml;
using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    [DataContract]
    public class HistoryLogEntry : IComparable<HistoryLogEntry>
    {
        /// <summary>
        /// Orders by Start alone, so entries with the same start compare as 0; LogEntryComparer
        /// adds a tiebreak.
        /// </summary>
        public int CompareTo(HistoryLogEntry other)
        {
            return Start.CompareTo(other.Start);
        }

        /// <summary>
        /// Matches on activity and status only, ignoring user, time and comment.
        /// </summary>
        public bool IsEqualSimple(HistoryLogEntry other)
        {
            return ActivityRef.Equals(other.ActivityRef) && Status.Equals(other.Status);
        }

        #region Serialized properties

        [DataMember]
        public Guid ActivityRef { get; private set; }
        [DataMember]
        public String ActivityName { get; set; }
        [DataMember]
        public Guid UserRef { get; private set; }
        [DataMember]
        public String UserName { get; set; }
        [DataMember]
        public DateTime Start { get; set; }
        [DataMember]
        public ActivityStatus Status { get; set; }
        [DataMember]
        public String Comment { get; set; }

        #endregion

        public Visibility CommentIsVisible => Status == ActivityStatus.Skipped ? Visibility.Visible : Visibility.Collapsed;
        public string LocalizedStatus
        {
            get
            {
                // Looks up a resource key made of "ActivityStatus" plus the enum name, and falls
                // back to the bare enum name.
                if (!LocalizeDictionary.TryGetString("ActivityStatus" + Status, out var result))
                    result = Status.ToString();
                return result;
            }
        }

        /// <summary>
        /// Returns null when the project, its activity list or a matching activity is missing.
        /// </summary>
        private string getActivityName(ManagedProject project, Guid activityId)
        {
            if (project == null)
                return null;
            
            var activities = project.Activities;
            if (activities == null)
                return null;

            var activity = activities.FirstOrDefault(a => a.Id == activityId);
            if (activity == null)
                return null;

            return activity.LocalizedName;
        }

        public HistoryLogEntry(OdbcDataReader reader, ManagedProject project)
        {
            Id = Guid.NewGuid();
            Read(reader, project);
        }

        public HistoryLogEntry(XmlReader xml, ManagedProject project)
        {
            Id = Guid.NewGuid();
            Read(xml, project);
        }

        /// <summary>
        /// Returns an empty string when no local service is available or no user has this id.
        /// </summary>
        private string GetUserName(Guid userId)
        {
            var pmService = ManagedProjectServiceFacade.LocalService;
            if (pmService == null)
                return string.Empty;
            var user = pmService.ProjectManagerService.CurrentConfiguration.FindUser(userId);
            return user == null ? string.Empty : user.DisplayName;
        }

        public HistoryLogEntry(Activity activity, Guid userRef, DateTime start, ActivityStatus status, string comment)
        {
            Id = Guid.NewGuid();
            ActivityRef = activity.Id;
            ActivityName = activity.LocalizedName;
            UserRef = userRef;
            Start = start;
            Status = status;
            Comment = comment;
            UserName = GetUserName(userRef);
        }

        /// <summary>
        /// A new random value for every instance, and never read from or written to XML or the
        /// database, so a reloaded entry gets a different Id.
        /// </summary>
        public Guid Id { get; private set; }

        public void Read(OdbcDataReader reader, ManagedProject project)
        {
            // Each column is looked up by name; a blank status leaves Status unchanged, and the
            // comment passes through TranslateErrorMessage before it is stored.
            ActivityRef = Guid.Parse(reader.GetString(reader.GetOrdinal("activity_guid")));
            ActivityName = getActivityName(project, ActivityRef);
            var statusEntry = reader.GetString(reader.GetOrdinal("status"));
            if (!string.IsNullOrWhiteSpace(statusEntry))
                Status = (ActivityStatus)Enum.Parse(typeof(ActivityStatus), statusEntry);
            Start = reader.GetDateTime(reader.GetOrdinal("start_date"));
            UserRef = Guid.Parse(reader.GetString(reader.GetOrdinal("user_guid")));
            UserName = reader.GetString(reader.GetOrdinal("user_name"));
            var comment = reader.GetString(reader.GetOrdinal("comment_text"));
            Comment = ProjectManager.TranslateErrorMessage(comment);
        }

        public void Read(XmlReader xml, ManagedProject project)
        {
            // Every attribute is optional, and an absent or blank one leaves the matching property
            // unchanged.
            var activityRef = xml.GetAttribute("activityRef");
            var statusEntry = xml.GetAttribute("status");
            var start = xml.GetAttribute("start");
            var userRef = xml.GetAttribute("userRef");
            var userName = xml.GetAttribute("userName");

            if (!string.IsNullOrWhiteSpace(activityRef))
            {
                ActivityRef = Guid.Parse(activityRef);
                ActivityName = getActivityName(project, ActivityRef);
            }

            if (!string.IsNullOrWhiteSpace(statusEntry))
                Status = (ActivityStatus)Enum.Parse(typeof(ActivityStatus), statusEntry);

            // start holds DateTime ticks as written by Write; text that does not parse yields 0
            // ticks, which is DateTime.MinValue.
            if (!string.IsNullOrWhiteSpace(start))
            {
                long ticks;
                long.TryParse(start, out ticks);
                Start = new DateTime(ticks);
            }

            if (!string.IsNullOrWhiteSpace(userRef))
                UserRef = Guid.Parse(userRef);

            // A missing user name is looked up from UserRef instead.
            if (string.IsNullOrEmpty(userName))
                userName = GetUserName(UserRef);

            UserName = userName;

            // Scans from the entry element through its descendants for a Comment child, matched
            // ignoring case, and stops on the first node that is not deeper than the entry,
            // leaving the reader there for the caller.
            var depth = xml.Depth;
            do
            {
                var isElement = xml.NodeType == XmlNodeType.Element;
                var name = xml.Name;
                var equal = name.Equals(
                    nameof(Comment), StringComparison.InvariantCultureIgnoreCase);
                if (isElement && equal)
                {
                    var comment = xml.ReadElementContentAsString();
                    Comment = ProjectManager.TranslateErrorMessage(comment);
                }
            } while (xml.Read() && xml.Depth > depth);
        }

        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement(nameof(HistoryLogEntry));

            xml.WriteAttributeString("activityRef", ActivityRef.ToString());
            xml.WriteAttributeString("status", Status.ToString());
            // Ticks keep full precision and are what the XML Read parses back.
            xml.WriteAttributeString("start", Start.Ticks.ToString());
            xml.WriteAttributeString("userRef", UserRef.ToString());
            xml.WriteAttributeString("userName", UserName);
           
            // The comment goes into CDATA, so markup characters in it need no escaping.
            xml.WriteStartElement(nameof(Comment));
            xml.WriteCData(Comment);
            xml.WriteEndElement();
            xml.WriteEndElement();
        }
    }
}
