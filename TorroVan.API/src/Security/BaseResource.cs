/*
 * Gives each security resource code from MSecurityRule one shared BaseResource instance and groups
 * these instances into two arrays: ALL, which GetFromCode scans to turn a code string back into
 * its instance, and OBJECT_TYPE_RELATED, which isResourceObjectRelated checks for membership.
 * Static initializers run in the order they are written, so the instance fields must stay above
 * the arrays; if an array were moved above them, it would be filled with nulls.
 */
using System;
using TorroVan.Messages;

namespace TorroVan.Security
{
    /// <summary>
    /// The class is not partial, so everything in it is shown here: it does not override Equals,
    /// and equality between instances is reference equality.
    /// </summary>
    public class BaseResource
    {
        /// <summary>
        /// Each field wraps one MSecurityRule code. A new resource needs a field here and also an
        /// entry in ALL; without that entry, GetFromCode throws for its code.
        /// </summary>
        public static readonly BaseResource DATABASES = new BaseResource(MSecurityRule.RESOURCE_DATABASES);
        public static readonly BaseResource SPACES = new BaseResource(MSecurityRule.RESOURCE_SPACES);
        public static readonly BaseResource USERS = new BaseResource(MSecurityRule.RESOURCE_USERS);
        public static readonly BaseResource USER_CARD = new BaseResource(MSecurityRule.RESOURCE_USERS_INDEX_CARD);
        public static readonly BaseResource USER_GROUPS = new BaseResource(MSecurityRule.RESOURCE_USER_GROUPS);
        public static readonly BaseResource ACCESS_CONTROL_LISTS = new BaseResource(MSecurityRule.RESOURCE_ACCESS_CONTROL_LISTS);
        public static readonly BaseResource DELEGATION_DEFINITIONS = new BaseResource(MSecurityRule.RESOURCE_DELEGATIONDEFINITION);
        public static readonly BaseResource DELEGATIONS = new BaseResource(MSecurityRule.RESOURCE_DELEGATION);
        public static readonly BaseResource OBJECT_TYPES = new BaseResource(MSecurityRule.RESOURCE_OBJECT_TYPES);
        public static readonly BaseResource OBJECT_CLASSES = new BaseResource(MSecurityRule.RESOURCE_OBJECT_CLASSES);
        public static readonly BaseResource INDEX_MODELS = new BaseResource(MSecurityRule.RESOURCE_INDEX_MODELS);
        public static readonly BaseResource INDEXES = new BaseResource(MSecurityRule.RESOURCE_INDEXES);
        public static readonly BaseResource NOTIFICATIONS = new BaseResource(MSecurityRule.RESOURCE_NOTIFICATIONS);
        public static readonly BaseResource RENDITIONS = new BaseResource(MSecurityRule.RESOURCE_RENDITIONS);
        public static readonly BaseResource AUTHORITY_LISTS = new BaseResource(MSecurityRule.RESOURCE_AUTHORITY_LISTS);
        public static readonly BaseResource EXTERNAL_TABLE_LISTS = new BaseResource(MSecurityRule.RESOURCE_EXTERNAL_TABLE_LISTS);
        public static readonly BaseResource LINK_CATEGORIES = new BaseResource(MSecurityRule.RESOURCE_LINK_CATEGORIES);
        public static readonly BaseResource THESAURI = new BaseResource(MSecurityRule.RESOURCE_THESAURI);
        public static readonly BaseResource TASK_TYPES = new BaseResource(MSecurityRule.RESOURCE_TASK_TYPES);
        public static readonly BaseResource LOGS = new BaseResource(MSecurityRule.RESOURCE_LOGS);
        public static readonly BaseResource RESERVATIONS = new BaseResource(MSecurityRule.RESOURCE_RESERVATIONS);
        public static readonly BaseResource RETENTIONS = new BaseResource(MSecurityRule.RESOURCE_RETENTIONS);
        public static readonly BaseResource IMPORT_BATCHES = new BaseResource(MSecurityRule.RESOURCE_IMPORT_BATCHES);
        public static readonly BaseResource IMPORTS = new BaseResource(MSecurityRule.RESOURCE_IMPORTS);
        public static readonly BaseResource JOBS = new BaseResource(MSecurityRule.RESOURCE_JOBS);
        public static readonly BaseResource BARCODES = new BaseResource(MSecurityRule.RESOURCE_BARCODES);
        public static readonly BaseResource GLOBAL_BIN = new BaseResource(MSecurityRule.RESOURCE_GLOBAL_BIN);
        public static readonly BaseResource CONCURENT_CONNECTIONS = new BaseResource(MSecurityRule.RESOURCE_CONCURRENT_CONNECTIONS);
        public static readonly BaseResource UNLOCK_ACCOUNT = new BaseResource(MSecurityRule.RESOURCE_UNLOCK_ACCOUNT);
        public static readonly BaseResource HEALTH_CENTER = new BaseResource(MSecurityRule.RESOURCE_HEALTH);
        public static readonly BaseResource LTA = new BaseResource(MSecurityRule.RESOURCE_LTA);
        public static readonly BaseResource WORKFLOW_EXECUTION = new BaseResource(MSecurityRule.RESOURCE_WORKFLOW_EXECUTION);
        public static readonly BaseResource WORKFLOW_EXECUTION_FORCE_DELETE = new BaseResource(MSecurityRule.RESOURCE_WORKFLOW_EXECUTION_FORCE_DELETE);

        /// <summary>
        /// Every field from OBJECTS to LTA_TRANSFER is also listed in OBJECT_TYPE_RELATED, except
        /// RETENTION_DEFINITION, LIFECYCLE and WORKFLOW.
        /// </summary>
        public static readonly BaseResource OBJECTS = new BaseResource(MSecurityRule.RESOURCE_OBJECTS);
        public static readonly BaseResource DOWNLOADS_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_DOWNLOADS_ON_OBJECTS);
        public static readonly BaseResource PRINTINGS_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_PRINTINGS_ON_OBJECTS);
        public static readonly BaseResource ACLS_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_ACLS_ON_OBJECTS);
        public static readonly BaseResource ACLS_ROLES_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_ACLS_ROLES_ON_OBJECTS);
        public static readonly BaseResource INDEX_CARDS_OF_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_INDEX_CARDS_OF_OBJECTS);
        public static readonly BaseResource LINKS_BETWEEN_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_LINKS_BETWEEN_OBJECTS);
        public static readonly BaseResource LOGS_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_LOGS_ON_OBJECTS);
        public static readonly BaseResource NOTES_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_NOTES_ON_OBJECTS);
        public static readonly BaseResource NOTIFICATIONS_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_NOTIFICATIONS_ON_OBJECTS);
        public static readonly BaseResource TASKS_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_TASKS_ON_OBJECTS);
        public static readonly BaseResource WORKFLOW_TASKS_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_WORKFLOW_TASKS_ON_OBJECTS);
        public static readonly BaseResource VERSIONS_OF_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_VERSIONS_OF_OBJECTS);
        public static readonly BaseResource RETENTION_DEFINITION = new BaseResource(MSecurityRule.RESOURCE_RETENTIONDEFINITION);
        public static readonly BaseResource LIFECYCLE = new BaseResource(MSecurityRule.RESOURCE_LIFECYCLE);
        public static readonly BaseResource WORKFLOW = new BaseResource(MSecurityRule.RESOURCE_WORKFLOW);
        public static readonly BaseResource RENDITIONS_ON_OBJECTS = new BaseResource(MSecurityRule.RESOURCE_RENDITIONS_ON_OBJECTS);
        public static readonly BaseResource LTA_TRANSFER = new BaseResource(MSecurityRule.RESOURCE_LTA_TRANSFER);

        /// <summary>
        /// Lists every instance declared above, 51 in all. GetFromCode returns the first match in
        /// this order, so if two MSecurityRule constants held the same string, the earlier entry
        /// here would win.
        /// </summary>
        public static readonly BaseResource[] ALL = {
            DATABASES, SPACES, USERS, USER_CARD, USER_GROUPS,
            ACCESS_CONTROL_LISTS, DELEGATION_DEFINITIONS, DELEGATIONS,
            OBJECT_TYPES, OBJECT_CLASSES, INDEX_MODELS, INDEXES, NOTIFICATIONS, RENDITIONS,
            AUTHORITY_LISTS, EXTERNAL_TABLE_LISTS, LINK_CATEGORIES, THESAURI,
            TASK_TYPES, LOGS, RESERVATIONS, RETENTIONS, IMPORT_BATCHES, IMPORTS, JOBS,
            BARCODES, GLOBAL_BIN, CONCURENT_CONNECTIONS, UNLOCK_ACCOUNT, HEALTH_CENTER, LTA,
            WORKFLOW_EXECUTION, WORKFLOW_EXECUTION_FORCE_DELETE,

            OBJECTS, DOWNLOADS_ON_OBJECTS, PRINTINGS_ON_OBJECTS,
            ACLS_ON_OBJECTS, ACLS_ROLES_ON_OBJECTS, INDEX_CARDS_OF_OBJECTS,
            LINKS_BETWEEN_OBJECTS, LOGS_ON_OBJECTS, NOTES_ON_OBJECTS,
            NOTIFICATIONS_ON_OBJECTS, TASKS_ON_OBJECTS,
            WORKFLOW_TASKS_ON_OBJECTS, 
            VERSIONS_OF_OBJECTS,
            RETENTION_DEFINITION, LIFECYCLE, WORKFLOW,
            RENDITIONS_ON_OBJECTS,
            LTA_TRANSFER
        };

        /// <summary>
        /// Holds the same instances as the fields, so the reference comparison in
        /// isResourceObjectRelated finds them.
        /// </summary>
        public static readonly BaseResource[] OBJECT_TYPE_RELATED = {
            OBJECTS,
            DOWNLOADS_ON_OBJECTS, PRINTINGS_ON_OBJECTS,
            ACLS_ON_OBJECTS, ACLS_ROLES_ON_OBJECTS, INDEX_CARDS_OF_OBJECTS,
            LINKS_BETWEEN_OBJECTS, LOGS_ON_OBJECTS, NOTES_ON_OBJECTS,
            NOTIFICATIONS_ON_OBJECTS, TASKS_ON_OBJECTS,
            WORKFLOW_TASKS_ON_OBJECTS,
            VERSIONS_OF_OBJECTS, RENDITIONS_ON_OBJECTS,
            LTA_TRANSFER
        };

        /// <summary>
        /// Only the constructor writes this field, so an instance's code never changes after it is
        /// created.
        /// </summary>
        private string code;
        public string Code { get { return code; } }

        /// <summary>
        /// Scans ALL in order and compares codes with string ==, which is ordinal and
        /// case-sensitive, so "abc" does not match "ABC". It returns the shared instance rather
        /// than a new one, which lets isResourceObjectRelated recognise the result. A null code
        /// matches only an entry whose Code is itself null.
        /// </summary>
        public static BaseResource GetFromCode(string code)
        {
            foreach (BaseResource resource in ALL)
                if (resource.Code == code)
                    return resource;
            // Throws a plain System.Exception, so callers cannot catch a narrower exception type
            // for an unknown code.
            throw new Exception("Unknown base resource '" + code + "'");
        }

        /// <summary>
        /// Because the constructor is public, callers can build extra instances, but these are
        /// never added to ALL or OBJECT_TYPE_RELATED. An instance built with the same code as a
        /// predefined one is still a separate object.
        /// </summary>
        public BaseResource(string code)
        {
            this.code = code;
        }

        /// <summary>
        /// Calls Equals without an override, so this is an identity check. For example,
        /// BaseResource.OBJECTS and GetFromCode(MSecurityRule.RESOURCE_OBJECTS) both give true, but
        /// new BaseResource(MSecurityRule.RESOURCE_OBJECTS) gives false, and LIFECYCLE gives false
        /// because it is not in the array. A null argument throws NullReferenceException on the
        /// first iteration, since the array is not empty.
        /// </summary>
        public static Boolean isResourceObjectRelated(BaseResource resource)
        {
            foreach (BaseResource r in OBJECT_TYPE_RELATED)
                if (resource.Equals(r))
                    return true;
            return false;
        }
    }
}
