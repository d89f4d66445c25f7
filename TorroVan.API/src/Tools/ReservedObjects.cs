/*
 * Holds fixed codes shared with the server. MCode values name the system fields every object has,
 * the code field of object types and the hierarchical link category, while plain strings name a
 * user and the field types. DCObjectQueryBuilder uses the id and description fields and the
 * hierarchical category to build its filters. The fields are static readonly, so the references
 * are set once and cannot be reassigned.
 */
using TorroVan.Messages;

namespace TorroVan.Tools
{
    /// <summary>
    /// Codes the server reserves: the system fields of every object, field types, the link
    /// category of parent/child links and the databases administrator.
    /// </summary>
    public static class ReservedObjects
    {
        /// <summary>
        /// Kept as a plain string, unlike the MCode field codes below.
        /// </summary>
        public static readonly string RESERVED_USER_DATABASES_SYSTEM_ADMINISTRATOR = "dbsa";

        /// <summary>
        /// Each system field code starts with "$"; the query builder uses this one both to match an
        /// object by code and as the child filter of a parent search.
        /// </summary>
        public static readonly MCode RESERVED_OBJECT_FIELD_ID = new MCode("$id");
        public static readonly MCode RESERVED_OBJECT_FIELD_TYPE = new MCode("$type");
        public static readonly MCode RESERVED_OBJECT_FIELD_DESCRIPTION = new MCode("$description");
        public static readonly MCode RESERVED_OBJECT_FIELD_DECORATION = new MCode("$decoration");
        public static readonly MCode RESERVED_OBJECT_FIELD_ANCESTORS = new MCode("$ancestors");
        /// <summary>
        /// Creation, last update, deletion and reservation each come as a pair of fields, a date
        /// and a user.
        /// </summary>
        public static readonly MCode RESERVED_OBJECT_FIELD_CREATION_DATE = new MCode("$creationDate");
        public static readonly MCode RESERVED_OBJECT_FIELD_CREATION_USER = new MCode("$creationUser");
        public static readonly MCode RESERVED_OBJECT_FIELD_LAST_UPDATE_DATE = new MCode("$lastUpdateDate");
        public static readonly MCode RESERVED_OBJECT_FIELD_LAST_UPDATE_USER = new MCode("$lastUpdateUser");
        public static readonly MCode RESERVED_OBJECT_FIELD_DELETION_DATE = new MCode("$deletionDate");
        public static readonly MCode RESERVED_OBJECT_FIELD_DELETION_USER = new MCode("$deletionUser");
        public static readonly MCode RESERVED_OBJECT_FIELD_RESERVATION_DATE = new MCode("$reservationDate");
        public static readonly MCode RESERVED_OBJECT_FIELD_RESERVATION_USER = new MCode("$reservationUser");
        /// <summary>
        /// The two full-text fields have no date or user counterpart.
        /// </summary>
        public static readonly MCode RESERVED_OBJECT_FIELD_FULLTEXT_RANKING = new MCode("$fulltextRanking");
        public static readonly MCode RESERVED_OBJECT_FIELD_FULLTEXT_HTML_SNIPPET = new MCode("$fulltextHtmlSnippet");

        /// <summary>
        /// Field of an object type holding its code (to search objects by type).
        /// </summary>
        public static readonly MCode RESERVED_OBJECTTYPE_FIELD_CODE = new MCode("$objectType.code");

        /// <summary>
        /// Link category of the parent/child (hierarchical) links.
        /// </summary>
        public static readonly MCode RESERVED_LINK_CATEGORY_HIERACHICAL = new MCode("$hierarchical");

        /// <summary>
        /// Field type names are plain lowercase strings, not MCode values, and date, time and
        /// datetime are three separate values.
        /// </summary>
        public static readonly string RESERVED_FIELD_TYPE_DATE = "date";
        public static readonly string RESERVED_FIELD_TYPE_TIME = "time";
        public static readonly string RESERVED_FIELD_TYPE_DATETIME = "datetime";
        public static readonly string RESERVED_FIELD_TYPE_USER = "user";
        /// <summary>
        /// The three list-based field types follow; each is a distinct name.
        /// </summary>
        public static readonly string RESERVED_FIELD_TYPE_AUTHORITY_LIST = "authoritylist";
        public static readonly string RESERVED_FIELD_TYPE_THESAURUS = "thesaurus";
        public static readonly string RESERVED_FIELD_TYPE_EXTERNAL_TABLE_LIST = "externaltablelist";
    }
}
