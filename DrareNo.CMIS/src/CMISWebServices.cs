/*
 * Declares the data contracts, service contracts and client classes for five SOAP services of a
 * CMIS repository. Each *ServicePort interface lists its operations, and the matching
 * *ServicePortClient derives from ClientBase. The client takes its Binding and EndpointAddress in
 * the constructor and forwards every call unchanged to Channel, which serializes the arguments
 * with the data contracts declared above. Objects come back as property bags: cmisPropertiesType
 * holds a cmisProperty array whose concrete subclasses are resolved through KnownType. Counts,
 * offsets, depths and lengths travel as strings rather than numbers.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DrareNo.CMIS.CMISWebServices
{
    // Clients of the repository's five web services (the service reference): the operations and
    // types the wrapper uses, data-contract serialized in one namespace.

    internal static class Cmis
    {
        /// <summary>
        /// Every DataContract and ServiceContract here takes its namespace from this constant, so
        /// the element names on the wire and the default SOAP actions both depend on it. Changing
        /// it makes requests and replies stop matching what the server reads and writes.
        /// </summary>
        internal const string Ns = "http://docs.oasis-open.org/ns/cmis/ws/200908/";
    }

    /// <summary>
    /// Serialized by member name, since the enum carries no DataContract attribute, so these
    /// lower-case names are the exact values sent and renaming a member changes the wire value.
    /// </summary>
    public enum enumIncludeRelationships { none, source, target, both }

    /// <summary>
    /// Passed as createDocument's versioningState; as with the other enums here, the member names
    /// are the serialized values.
    /// </summary>
    public enum enumVersioningState { none, checkedout, minor, major }

    /// <summary>
    /// The @ prefixes only let C# keywords serve as names: the members are named decimal and
    /// string, and those names are what gets serialized.
    /// </summary>
    public enum enumPropertyType { boolean, id, integer, datetime, @decimal, html, @string, uri }

    /// <summary>
    /// Whatever the cardinality, the property classes below always carry their values as arrays.
    /// </summary>
    public enum enumCardinality { single, multi }

    public enum enumUpdatability { @readonly, readwrite, whencheckedout, oncreate }

    /// <summary>
    /// Has no data members, so an instance serializes as an empty element and anything the server
    /// puts inside one is dropped on read.
    /// </summary>
    [DataContract(Namespace = Cmis.Ns)]
    public class cmisExtensionType
    {
    }

    /// <summary>
    /// Also memberless, so the addACEs and removeACEs parameters can only carry an empty element or
    /// null through this type.
    /// </summary>
    [DataContract(Namespace = Cmis.Ns)]
    public class cmisAccessControlListType
    {
    }

    /// <summary>
    /// The KnownType list lets the serializer write and read the concrete subclasses wherever
    /// cmisProperty is the declared type, with the subclass named by xsi:type. A subclass missing
    /// from this list cannot be serialized or deserialized through that declared type.
    /// </summary>
    [DataContract(Namespace = Cmis.Ns)]
    [KnownType(typeof(cmisPropertyBoolean)), KnownType(typeof(cmisPropertyId)), KnownType(typeof(cmisPropertyInteger)),
     KnownType(typeof(cmisPropertyDateTime)), KnownType(typeof(cmisPropertyDecimal)), KnownType(typeof(cmisPropertyString))]
    public abstract class cmisProperty
    {
        /// <summary>
        /// Inherited by every subclass; the serializer writes base-class members before the
        /// subclass's own value member.
        /// </summary>
        [DataMember] public string propertyDefinitionId { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisPropertyBoolean : cmisProperty
    {
        /// <summary>
        /// Values are arrays in every subclass, so one shape serves both enumCardinality members.
        /// </summary>
        [DataMember] public bool[] value { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisPropertyId : cmisProperty
    {
        [DataMember] public string[] value { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisPropertyInteger : cmisProperty
    {
        /// <summary>
        /// Held as a 64-bit long, so integers outside about plus or minus 9.2 × 10^18 cannot be
        /// represented here.
        /// </summary>
        [DataMember] public long[] value { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisPropertyDateTime : cmisProperty
    {
        /// <summary>
        /// Written in XML date-time form; each value's DateTime Kind decides whether a zone
        /// designator is written.
        /// </summary>
        [DataMember] public DateTime[] value { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisPropertyDecimal : cmisProperty
    {
        /// <summary>
        /// Decimal properties are held as double, so values keep only about 15 to 17 significant
        /// digits on the way through.
        /// </summary>
        [DataMember] public double[] value { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisPropertyString : cmisProperty
    {
        [DataMember] public string[] value { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisPropertiesType
    {
        /// <summary>
        /// A mixed array: each element keeps its runtime subclass, and through the KnownType list
        /// on cmisProperty that type decides how the element is written.
        /// </summary>
        [DataMember] public cmisProperty[] Items { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisAllowableActionsType
    {
        /// <summary>
        /// The only allowable action modelled. Data members are optional by default, so a reply
        /// that omits this element yields false, and a reply that omits allowableActions yields
        /// null, rather than an error.
        /// </summary>
        [DataMember] public bool canCheckOut { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisObjectType
    {
        /// <summary>
        /// Null when the reply has no properties element, since the member is optional.
        /// </summary>
        [DataMember] public cmisPropertiesType properties { get; set; }
        [DataMember] public cmisAllowableActionsType allowableActions { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisObjectInFolderType
    {
        /// <summary>
        /// Verbatim identifier: the member is named object on the wire.
        /// </summary>
        [DataMember] public cmisObjectType @object { get; set; }
        [DataMember] public string pathSegment { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisObjectInFolderListType
    {
        [DataMember] public cmisObjectInFolderType[] objects { get; set; }
        /// <summary>
        /// Paging flag; the next page is requested by raising skipCount, which, like maxItems, is
        /// passed as a string.
        /// </summary>
        [DataMember] public bool hasMoreItems { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisObjectParentsType
    {
        [DataMember] public cmisObjectType @object { get; set; }
        [DataMember] public string relativePathSegment { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisObjectListType
    {
        [DataMember] public cmisObjectType[] objects { get; set; }
        /// <summary>
        /// Same paging flag as on cmisObjectInFolderListType, here for query results.
        /// </summary>
        [DataMember] public bool hasMoreItems { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisContentStreamType
    {
        /// <summary>
        /// The length travels as a string, like the other numeric fields in these contracts. Parse
        /// it before doing arithmetic, and expect null when the server sends none.
        /// </summary>
        [DataMember] public string length { get; set; }
        [DataMember] public string mimeType { get; set; }
        [DataMember] public string filename { get; set; }
        /// <summary>
        /// The whole content is held as one byte array, serialized as base64, so a document sits
        /// fully in memory on both send and receive.
        /// </summary>
        [DataMember] public byte[] stream { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisRepositoryEntryType
    {
        [DataMember] public string repositoryId { get; set; }
        [DataMember] public string repositoryName { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisRepositoryCapabilitiesType
    {
        /// <summary>
        /// The only capability modelled; it reads false when the capabilities element lacks it.
        /// </summary>
        [DataMember] public bool capabilityGetDescendants { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisRepositoryInfoType
    {
        [DataMember] public string repositoryId { get; set; }
        [DataMember] public string repositoryName { get; set; }
        [DataMember] public string rootFolderId { get; set; }
        /// <summary>
        /// Null when the reply carries no capabilities element, so check it before reading
        /// capabilityGetDescendants.
        /// </summary>
        [DataMember] public cmisRepositoryCapabilitiesType capabilities { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisPropertyDefinitionType
    {
        [DataMember] public string id { get; set; }
        [DataMember] public string displayName { get; set; }
        /// <summary>
        /// Deserialized by enum member name; a value that is not among the enumPropertyType members
        /// makes deserialization throw.
        /// </summary>
        [DataMember] public enumPropertyType propertyType { get; set; }
        [DataMember] public enumCardinality cardinality { get; set; }
        [DataMember] public enumUpdatability updatability { get; set; }
        [DataMember] public bool required { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisTypeDefinitionType
    {
        [DataMember] public string id { get; set; }
        [DataMember] public string localName { get; set; }
        [DataMember] public string queryName { get; set; }
        [DataMember] public string displayName { get; set; }
        [DataMember] public string baseId { get; set; }
        [DataMember] public bool creatable { get; set; }
        [DataMember] public bool fileable { get; set; }
        [DataMember] public bool queryable { get; set; }
        [DataMember] public bool controllableACL { get; set; }
        [DataMember] public bool controllablePolicy { get; set; }
        /// <summary>
        /// The type's property definitions, under the same Items name that the properties bag uses.
        /// </summary>
        [DataMember] public cmisPropertyDefinitionType[] Items { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisTypeContainer
    {
        [DataMember] public cmisTypeDefinitionType type { get; set; }
        /// <summary>
        /// Recursive: each container holds its type and the containers of its child types, so code
        /// walking a getTypeDescendants result has to recurse through children.
        /// </summary>
        [DataMember] public cmisTypeContainer[] children { get; set; }
    }

    [DataContract(Namespace = Cmis.Ns)]
    public class cmisTypeDefinitionListType
    {
        [DataMember] public cmisTypeDefinitionType[] types { get; set; }
        [DataMember] public bool hasMoreItems { get; set; }
    }

    /// <summary>
    /// WCF derives each operation's default SOAP action from the contract namespace, the interface
    /// name and the operation name. Renaming this interface or any of its methods therefore changes
    /// the action the server receives.
    /// </summary>
    [ServiceContract(Namespace = Cmis.Ns)]
    public interface RepositoryServicePort
    {
        [OperationContract]
        cmisRepositoryEntryType[] getRepositories(cmisExtensionType extension);

        [OperationContract]
        cmisRepositoryInfoType getRepositoryInfo(string repositoryId, cmisExtensionType extension);

        /// <summary>
        /// maxItems and skipCount are strings here, as in every paged operation in these contracts,
        /// so callers pass number text.
        /// </summary>
        [OperationContract]
        cmisTypeDefinitionListType getTypeChildren(string repositoryId, string typeId, bool includePropertyDefinitions, string maxItems, string skipCount, cmisExtensionType extension);

        /// <summary>
        /// Returns an array of type trees; depth is a string, like the paging arguments.
        /// </summary>
        [OperationContract]
        cmisTypeContainer[] getTypeDescendants(string repositoryId, string typeId, string depth, bool includePropertyDefinitions, cmisExtensionType extension);

        [OperationContract]
        cmisTypeDefinitionType getTypeDefinition(string repositoryId, string typeId, cmisExtensionType extension);
    }

    /// <summary>
    /// Operations that change the repository take extension by ref: the value goes out in the
    /// request and is replaced by the one in the reply.
    /// </summary>
    [ServiceContract(Namespace = Cmis.Ns)]
    public interface ObjectServicePort
    {
        [OperationContract]
        cmisObjectType getObjectByPath(string repositoryId, string path, string filter, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, bool includePolicyIds, bool includeACL, cmisExtensionType extension);

        [OperationContract]
        cmisObjectType getObject(string repositoryId, string objectId, string filter, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, bool includePolicyIds, bool includeACL, cmisExtensionType extension);

        [OperationContract]
        cmisPropertiesType getProperties(string repositoryId, string objectId, string filter, cmisExtensionType extension);

        /// <summary>
        /// offset and length are strings; the returned content sits in cmisContentStreamType.stream
        /// as bytes.
        /// </summary>
        [OperationContract]
        cmisContentStreamType getContentStream(string repositoryId, string objectId, string streamId, string offset, string length, cmisExtensionType extension);

        /// <summary>
        /// The content goes inline in contentStream, so the whole document is built into the
        /// request message.
        /// </summary>
        [OperationContract]
        string createDocument(string repositoryId, cmisPropertiesType properties, string folderId, cmisContentStreamType contentStream, enumVersioningState versioningState, string[] policies, cmisAccessControlListType addACEs, cmisAccessControlListType removeACEs, ref cmisExtensionType extension);

        [OperationContract]
        string createFolder(string repositoryId, cmisPropertiesType properties, string folderId, string[] policies, cmisAccessControlListType addACEs, cmisAccessControlListType removeACEs, ref cmisExtensionType extension);

        [OperationContract]
        void deleteObject(string repositoryId, string objectId, bool allVersions, ref cmisExtensionType extension);
    }

    [ServiceContract(Namespace = Cmis.Ns)]
    public interface NavigationServicePort
    {
        /// <summary>
        /// Eleven parameters in fixed order. The client method below forwards them by position, so
        /// both signatures must change together.
        /// </summary>
        [OperationContract]
        cmisObjectInFolderListType getChildren(string repositoryId, string folderId, string filter, string orderBy, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, bool includePathSegment, string maxItems, string skipCount, cmisExtensionType extension);

        [OperationContract]
        cmisObjectParentsType[] getObjectParents(string repositoryId, string objectId, string filter, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, bool includeRelativePathSegment, cmisExtensionType extension);
    }

    [ServiceContract(Namespace = Cmis.Ns)]
    public interface VersioningServicePort
    {
        /// <summary>
        /// objectId is ref: it goes out as the id to check out, and after the call the variable
        /// holds the id from the reply, so callers read it instead of keeping their original value.
        /// </summary>
        [OperationContract]
        bool checkOut(string repositoryId, ref string objectId, ref cmisExtensionType extension);

        [OperationContract]
        void cancelCheckOut(string repositoryId, string objectId, ref cmisExtensionType extension);

        /// <summary>
        /// Same ref objectId handling as checkOut; the properties and content go inline.
        /// </summary>
        [OperationContract]
        void checkIn(string repositoryId, ref string objectId, bool major, cmisPropertiesType properties, cmisContentStreamType contentStream, string checkinComment, string[] policies, cmisAccessControlListType addACEs, cmisAccessControlListType removeACEs, ref cmisExtensionType extension);
    }

    [ServiceContract(Namespace = Cmis.Ns)]
    public interface DiscoveryServicePort
    {
        /// <summary>
        /// orderBy sits after extension; parameters are written into the request in declaration
        /// order, so moving it changes the element order in the request.
        /// </summary>
        [OperationContract]
        cmisObjectListType query(string repositoryId, string statement, bool searchAllVersions, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, string maxItems, string skipCount, cmisExtensionType extension, string orderBy);
    }

    /// <summary>
    /// The channel is built on first use from the binding and address given here. Endpoint
    /// behaviors such as UsernameTokenBehavior or ClientClockSyncBehavior must be added to
    /// Endpoint.Behaviors before the first call, because the channel factory is fixed once it is
    /// opened.
    /// </summary>
    public class RepositoryServicePortClient : ClientBase<RepositoryServicePort>
    {
        public RepositoryServicePortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public cmisRepositoryEntryType[] getRepositories(cmisExtensionType extension) => Channel.getRepositories(extension);

        public cmisRepositoryInfoType getRepositoryInfo(string repositoryId, cmisExtensionType extension) => Channel.getRepositoryInfo(repositoryId, extension);

        public cmisTypeDefinitionListType getTypeChildren(string repositoryId, string typeId, bool includePropertyDefinitions, string maxItems, string skipCount, cmisExtensionType extension)
            => Channel.getTypeChildren(repositoryId, typeId, includePropertyDefinitions, maxItems, skipCount, extension);

        public cmisTypeContainer[] getTypeDescendants(string repositoryId, string typeId, string depth, bool includePropertyDefinitions, cmisExtensionType extension)
            => Channel.getTypeDescendants(repositoryId, typeId, depth, includePropertyDefinitions, extension);

        public cmisTypeDefinitionType getTypeDefinition(string repositoryId, string typeId, cmisExtensionType extension) => Channel.getTypeDefinition(repositoryId, typeId, extension);
    }

    /// <summary>
    /// Built and configured like RepositoryServicePortClient; every method forwards its arguments
    /// unchanged.
    /// </summary>
    public class ObjectServicePortClient : ClientBase<ObjectServicePort>
    {
        public ObjectServicePortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public cmisObjectType getObjectByPath(string repositoryId, string path, string filter, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, bool includePolicyIds, bool includeACL, cmisExtensionType extension)
            => Channel.getObjectByPath(repositoryId, path, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeACL, extension);

        public cmisObjectType getObject(string repositoryId, string objectId, string filter, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, bool includePolicyIds, bool includeACL, cmisExtensionType extension)
            => Channel.getObject(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeACL, extension);

        public cmisPropertiesType getProperties(string repositoryId, string objectId, string filter, cmisExtensionType extension) => Channel.getProperties(repositoryId, objectId, filter, extension);

        public cmisContentStreamType getContentStream(string repositoryId, string objectId, string streamId, string offset, string length, cmisExtensionType extension)
            => Channel.getContentStream(repositoryId, objectId, streamId, offset, length, extension);

        /// <summary>
        /// extension is passed on by ref so the reply's extension reaches the caller's variable.
        /// </summary>
        public string createDocument(string repositoryId, cmisPropertiesType properties, string folderId, cmisContentStreamType contentStream, enumVersioningState versioningState, string[] policies, cmisAccessControlListType addACEs, cmisAccessControlListType removeACEs, ref cmisExtensionType extension)
            => Channel.createDocument(repositoryId, properties, folderId, contentStream, versioningState, policies, addACEs, removeACEs, ref extension);

        public string createFolder(string repositoryId, cmisPropertiesType properties, string folderId, string[] policies, cmisAccessControlListType addACEs, cmisAccessControlListType removeACEs, ref cmisExtensionType extension)
            => Channel.createFolder(repositoryId, properties, folderId, policies, addACEs, removeACEs, ref extension);

        public void deleteObject(string repositoryId, string objectId, bool allVersions, ref cmisExtensionType extension) => Channel.deleteObject(repositoryId, objectId, allVersions, ref extension);
    }

    public class NavigationServicePortClient : ClientBase<NavigationServicePort>
    {
        public NavigationServicePortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public cmisObjectInFolderListType getChildren(string repositoryId, string folderId, string filter, string orderBy, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, bool includePathSegment, string maxItems, string skipCount, cmisExtensionType extension)
            => Channel.getChildren(repositoryId, folderId, filter, orderBy, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment, maxItems, skipCount, extension);

        public cmisObjectParentsType[] getObjectParents(string repositoryId, string objectId, string filter, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, bool includeRelativePathSegment, cmisExtensionType extension)
            => Channel.getObjectParents(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, renditionFilter, includeRelativePathSegment, extension);
    }

    public class VersioningServicePortClient : ClientBase<VersioningServicePort>
    {
        public VersioningServicePortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        /// <summary>
        /// Both refs are forwarded, so the reply's objectId and extension land in the caller's
        /// variables.
        /// </summary>
        public bool checkOut(string repositoryId, ref string objectId, ref cmisExtensionType extension) => Channel.checkOut(repositoryId, ref objectId, ref extension);

        public void cancelCheckOut(string repositoryId, string objectId, ref cmisExtensionType extension) => Channel.cancelCheckOut(repositoryId, objectId, ref extension);

        public void checkIn(string repositoryId, ref string objectId, bool major, cmisPropertiesType properties, cmisContentStreamType contentStream, string checkinComment, string[] policies, cmisAccessControlListType addACEs, cmisAccessControlListType removeACEs, ref cmisExtensionType extension)
            => Channel.checkIn(repositoryId, ref objectId, major, properties, contentStream, checkinComment, policies, addACEs, removeACEs, ref extension);
    }

    public class DiscoveryServicePortClient : ClientBase<DiscoveryServicePort>
    {
        public DiscoveryServicePortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        /// <summary>
        /// Forwards orderBy in its trailing position to match the contract's order.
        /// </summary>
        public cmisObjectListType query(string repositoryId, string statement, bool searchAllVersions, bool includeAllowableActions, enumIncludeRelationships includeRelationships, string renditionFilter, string maxItems, string skipCount, cmisExtensionType extension, string orderBy)
            => Channel.query(repositoryId, statement, searchAllVersions, includeAllowableActions, includeRelationships, renditionFilter, maxItems, skipCount, extension, orderBy);
    }
}
