/*
 * Defines a serializable message type whose only members besides the constructors are static
 * read-only resource codes, each a string equal to its field name without the RESOURCE_ prefix,
 * for example RESOURCE_USER_GROUPS holds "USER_GROUPS". No instance fields are declared, so the
 * parameterless constructor, the copy constructor and Initialize have no state of this class to
 * set or copy. Initialize is virtual so a derived message can run its own field setup after this
 * class's step.
 */
using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Security rules; the RESOURCE_ codes name the resources a rule is about.
    /// </summary>
    [System.Serializable]
    public class MSecurityRule : IMessage
    {
        /// <summary>
        /// These are static read-only fields, not constants, so callers read the value at run time
        /// rather than compiling it in. Json.NET skips static fields by default, so none of these
        /// codes is written into a serialized MSecurityRule. Comparing a received code with == on
        /// strings is case-sensitive, so "databases" would not match RESOURCE_DATABASES.
        /// </summary>
        public static readonly string RESOURCE_DATABASES = "DATABASES";
        public static readonly string RESOURCE_SPACES = "SPACES";
        public static readonly string RESOURCE_USERS = "USERS";
        public static readonly string RESOURCE_USERS_INDEX_CARD = "USERS_INDEX_CARD";
        public static readonly string RESOURCE_USER_GROUPS = "USER_GROUPS";
        public static readonly string RESOURCE_ACCESS_CONTROL_LISTS = "ACCESS_CONTROL_LISTS";
        public static readonly string RESOURCE_DELEGATIONDEFINITION = "DELEGATIONDEFINITION";
        public static readonly string RESOURCE_DELEGATION = "DELEGATION";
        public static readonly string RESOURCE_OBJECT_TYPES = "OBJECT_TYPES";
        public static readonly string RESOURCE_OBJECT_CLASSES = "OBJECT_CLASSES";
        public static readonly string RESOURCE_INDEX_MODELS = "INDEX_MODELS";
        public static readonly string RESOURCE_INDEXES = "INDEXES";
        public static readonly string RESOURCE_NOTIFICATIONS = "NOTIFICATIONS";
        public static readonly string RESOURCE_RENDITIONS = "RENDITIONS";
        public static readonly string RESOURCE_AUTHORITY_LISTS = "AUTHORITY_LISTS";
        public static readonly string RESOURCE_EXTERNAL_TABLE_LISTS = "EXTERNAL_TABLE_LISTS";
        public static readonly string RESOURCE_LINK_CATEGORIES = "LINK_CATEGORIES";
        public static readonly string RESOURCE_THESAURI = "THESAURI";
        public static readonly string RESOURCE_TASK_TYPES = "TASK_TYPES";
        public static readonly string RESOURCE_LOGS = "LOGS";
        public static readonly string RESOURCE_RESERVATIONS = "RESERVATIONS";
        public static readonly string RESOURCE_RETENTIONS = "RETENTIONS";
        public static readonly string RESOURCE_IMPORT_BATCHES = "IMPORT_BATCHES";
        public static readonly string RESOURCE_IMPORTS = "IMPORTS";
        public static readonly string RESOURCE_JOBS = "JOBS";
        public static readonly string RESOURCE_BARCODES = "BARCODES";
        public static readonly string RESOURCE_GLOBAL_BIN = "GLOBAL_BIN";
        public static readonly string RESOURCE_CONCURRENT_CONNECTIONS = "CONCURRENT_CONNECTIONS";
        public static readonly string RESOURCE_UNLOCK_ACCOUNT = "UNLOCK_ACCOUNT";
        public static readonly string RESOURCE_HEALTH = "HEALTH";
        public static readonly string RESOURCE_LTA = "LTA";
        public static readonly string RESOURCE_WORKFLOW_EXECUTION = "WORKFLOW_EXECUTION";
        public static readonly string RESOURCE_WORKFLOW_EXECUTION_FORCE_DELETE = "WORKFLOW_EXECUTION_FORCE_DELETE";
        /// <summary>
        /// Every code in this list follows the same rule as above, so a new resource code should
        /// keep the value identical to the part of the name after RESOURCE_ to stay consistent with
        /// the others.
        /// </summary>
        public static readonly string RESOURCE_OBJECTS = "OBJECTS";
        public static readonly string RESOURCE_DOWNLOADS_ON_OBJECTS = "DOWNLOADS_ON_OBJECTS";
        public static readonly string RESOURCE_PRINTINGS_ON_OBJECTS = "PRINTINGS_ON_OBJECTS";
        public static readonly string RESOURCE_ACLS_ON_OBJECTS = "ACLS_ON_OBJECTS";
        public static readonly string RESOURCE_ACLS_ROLES_ON_OBJECTS = "ACLS_ROLES_ON_OBJECTS";
        public static readonly string RESOURCE_INDEX_CARDS_OF_OBJECTS = "INDEX_CARDS_OF_OBJECTS";
        public static readonly string RESOURCE_LINKS_BETWEEN_OBJECTS = "LINKS_BETWEEN_OBJECTS";
        public static readonly string RESOURCE_LOGS_ON_OBJECTS = "LOGS_ON_OBJECTS";
        public static readonly string RESOURCE_NOTES_ON_OBJECTS = "NOTES_ON_OBJECTS";
        public static readonly string RESOURCE_NOTIFICATIONS_ON_OBJECTS = "NOTIFICATIONS_ON_OBJECTS";
        public static readonly string RESOURCE_TASKS_ON_OBJECTS = "TASKS_ON_OBJECTS";
        public static readonly string RESOURCE_WORKFLOW_TASKS_ON_OBJECTS = "WORKFLOW_TASKS_ON_OBJECTS";
        public static readonly string RESOURCE_VERSIONS_OF_OBJECTS = "VERSIONS_OF_OBJECTS";
        public static readonly string RESOURCE_RETENTIONDEFINITION = "RETENTIONDEFINITION";
        public static readonly string RESOURCE_LIFECYCLE = "LIFECYCLE";
        public static readonly string RESOURCE_WORKFLOW = "WORKFLOW";
        public static readonly string RESOURCE_RENDITIONS_ON_OBJECTS = "RENDITIONS_ON_OBJECTS";
        public static readonly string RESOURCE_LTA_TRANSFER = "LTA_TRANSFER";

        #region Constructor
        /// <summary>
        /// A new instance runs InitializeSpecificFields, which sets nothing here, so the object is
        /// ready as soon as it is constructed.
        /// </summary>
        public MSecurityRule()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MSecurityRule(MSecurityRule toCopy)
        {
        }

        /// <summary>
        /// A derived class overriding this should call base.Initialize() before its own setup, as
        /// the Info and search criteria messages in this namespace do, so that this class's step
        /// still runs.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        /// <summary>
        /// Being private, this method is not overridden: each class in a hierarchy has its own
        /// copy, and this constructor calls only this class's version, while Initialize calls it
        /// again to reset the object.
        /// </summary>
        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
