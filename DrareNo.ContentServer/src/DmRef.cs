/*
 * Declares the WCF data and service contracts of the document management service, plus a client
 * that forwards each call to the channel. Each operation takes the authentication record by ref:
 * the caller's variable goes out with the request and is replaced by the record the reply carries,
 * so the next call should reuse that same variable. A Node's Metadata holds AttributeGroups, and
 * each group's Values hold typed DataValue subclasses. Category definitions follow the same
 * pattern, with an Attribute base and typed subclasses. The KnownType lists are what let the
 * serializer carry these subclasses where only the base type is declared.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DrareNo.ContentServer.DmRef
{
    // Client of the server's document management service (the service reference): nodes,
    // categories (attribute groups) and the contexts uploads go to. The token travels with every
    // call and comes back renewed.

    internal static class Dm
    {
        /// <summary>
        /// Every contract here is qualified with this namespace, so a message's element names only
        /// match the service's when this string is identical to the one the service uses.
        /// </summary>
        internal const string Ns = "urn:contentserver:documentmanagement";
    }

    /// <summary>
    /// This is the ref parameter of every operation. After a call, the caller's variable points to
    /// the instance deserialized from the reply, not the one that was sent.
    /// </summary>
    [DataContract(Namespace = Dm.Ns)]
    public class OTAuthentication
    {
        [DataMember] public string AuthenticationToken { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class VersionInfo
    {
        /// <summary>
        /// A long, unlike the int IDs on Node, so version numbers have the full 64-bit range.
        /// </summary>
        [DataMember] public long VersionNum { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class Node
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public int ParentID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public string Comment { get; set; }
        [DataMember] public string Nickname { get; set; }
        /// <summary>
        /// Carries the node's category values; the same Metadata shape is what CreateFolder,
        /// CreateDocumentContext and AddVersionContext accept.
        /// </summary>
        [DataMember] public Metadata Metadata { get; set; }
        [DataMember] public VersionInfo VersionInfo { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class Metadata
    {
        [DataMember] public AttributeGroup[] AttributeGroups { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class AttributeGroup
    {
        /// <summary>
        /// Key names the group and Type its kind; the template and definition lookups below take
        /// this same type and key pair.
        /// </summary>
        [DataMember] public string Key { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public DataValue[] Values { get; set; }
    }

    /// <summary>
    /// Each typed subclass must be listed here: without its KnownType entry, the
    /// DataContractSerializer rejects a subclass instance placed in a DataValue[] and cannot read
    /// one back from a reply.
    /// </summary>
    [DataContract(Namespace = Dm.Ns)]
    [KnownType(typeof(StringValue)), KnownType(typeof(BooleanValue)), KnownType(typeof(IntegerValue)), KnownType(typeof(RealValue)), KnownType(typeof(DateValue))]
    public class DataValue
    {
        /// <summary>
        /// Names the attribute inside its group; the subclass's Values array holds that attribute's
        /// values, one entry per value.
        /// </summary>
        [DataMember] public string Key { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class StringValue : DataValue
    {
        [DataMember] public string[] Values { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class BooleanValue : DataValue
    {
        /// <summary>
        /// The elements are nullable, so a slot in the array can hold no value while the array's
        /// length still counts it.
        /// </summary>
        [DataMember] public bool?[] Values { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class IntegerValue : DataValue
    {
        [DataMember] public int?[] Values { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class RealValue : DataValue
    {
        [DataMember] public double?[] Values { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class DateValue : DataValue
    {
        /// <summary>
        /// Sent as the serializer's DateTime form; the Kind of each DateTime affects how it is
        /// written, so it is worth keeping consistent.
        /// </summary>
        [DataMember] public DateTime?[] Values { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class AttributeGroupDefinition
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Key { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public Attribute[] Attributes { get; set; }
    }

    /// <summary>
    /// MultiLineAttribute needs its own entry even though it derives from StringAttribute: a
    /// subclass is not known just because its base type is.
    /// </summary>
    [DataContract(Namespace = Dm.Ns)]
    [KnownType(typeof(StringAttribute)), KnownType(typeof(MultiLineAttribute)), KnownType(typeof(IntegerAttribute)), KnownType(typeof(DateAttribute))]
    public class Attribute
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Key { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string Type { get; set; }
        /// <summary>
        /// Nullable, so a definition can leave the flag unset rather than reading as false.
        /// </summary>
        [DataMember] public bool? Required { get; set; }
        /// <summary>
        /// A plain int that defaults to 0 when the reply leaves the element out.
        /// </summary>
        [DataMember] public int MaxValues { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class StringAttribute : Attribute
    {
        [DataMember] public string[] ValidValues { get; set; }
    }

    /// <summary>
    /// It adds no members; its separate contract name is what keeps a multi-line attribute apart
    /// from a plain StringAttribute on the wire.
    /// </summary>
    [DataContract(Namespace = Dm.Ns)]
    public class MultiLineAttribute : StringAttribute
    {
    }

    [DataContract(Namespace = Dm.Ns)]
    public class IntegerAttribute : Attribute
    {
        [DataMember] public long[] ValidValues { get; set; }
    }

    [DataContract(Namespace = Dm.Ns)]
    public class DateAttribute : Attribute
    {
        [DataMember] public DateTime[] ValidValues { get; set; }
    }

    /// <summary>
    /// The operation names and parameter names here are the ones used on the wire, so renaming a
    /// parameter changes the message the service receives.
    /// </summary>
    [ServiceContract(Namespace = Dm.Ns)]
    public interface DocumentManagement
    {
        [OperationContract] Node GetNode(ref OTAuthentication OTAuthentication, int ID);
        [OperationContract] Node GetRootNode(ref OTAuthentication OTAuthentication, string rootName);
        /// <summary>
        /// partialData asks the service for reduced node data; what it leaves out depends on the
        /// service, not on this code.
        /// </summary>
        [OperationContract] Node[] ListNodes(ref OTAuthentication OTAuthentication, int parentID, bool partialData);
        [OperationContract] Node GetNodeByName(ref OTAuthentication OTAuthentication, int parentID, string name);
        [OperationContract] Node GetNodeByNickname(ref OTAuthentication OTAuthentication, string nickname);
        [OperationContract] void UpdateNode(ref OTAuthentication OTAuthentication, Node node);
        [OperationContract] Node CreateFolder(ref OTAuthentication OTAuthentication, int parentID, string name, string comment, Metadata metadata);
        /// <summary>
        /// Returns a context string and no Node. The upload that uses this context happens outside
        /// this contract.
        /// </summary>
        [OperationContract] string CreateDocumentContext(ref OTAuthentication OTAuthentication, int parentID, string name, string comment, bool advancedVersionControl, Metadata metadata);
        /// <summary>
        /// Like CreateDocumentContext, but it targets the existing node ID and adds a version
        /// instead of creating a document.
        /// </summary>
        [OperationContract] string AddVersionContext(ref OTAuthentication OTAuthentication, int ID, Metadata metadata);
        /// <summary>
        /// Takes an array of category IDs, so several definitions come back in one call;
        /// GetCategoryDefinition below fetches one.
        /// </summary>
        [OperationContract] AttributeGroupDefinition[] GetCategoryDefinitions(ref OTAuthentication OTAuthentication, int[] categoryIDs);
        [OperationContract] AttributeGroupDefinition GetCategoryDefinition(ref OTAuthentication OTAuthentication, int categoryID);
        [OperationContract] AttributeGroupDefinition GetAttributeGroupDefinition(ref OTAuthentication OTAuthentication, string type, string key);
        [OperationContract] AttributeGroup GetAttributeGroupTemplate(ref OTAuthentication OTAuthentication, string type, string key);
    }

    /// <summary>
    /// Each method passes its ref argument straight through to Channel. Because of that, the token
    /// from the reply reaches the caller's own variable, not a copy held by the client.
    /// </summary>
    public class DocumentManagementClient : ClientBase<DocumentManagement>
    {
        /// <summary>
        /// ClientBase builds Channel from this binding and address; the client has no other
        /// constructor.
        /// </summary>
        public DocumentManagementClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public Node GetNode(ref OTAuthentication auth, int id) => Channel.GetNode(ref auth, id);
        public Node GetRootNode(ref OTAuthentication auth, string rootName) => Channel.GetRootNode(ref auth, rootName);
        public Node[] ListNodes(ref OTAuthentication auth, int parentId, bool partialData) => Channel.ListNodes(ref auth, parentId, partialData);
        public Node GetNodeByName(ref OTAuthentication auth, int parentId, string name) => Channel.GetNodeByName(ref auth, parentId, name);
        public Node GetNodeByNickname(ref OTAuthentication auth, string nickname) => Channel.GetNodeByNickname(ref auth, nickname);
        public void UpdateNode(ref OTAuthentication auth, Node node) => Channel.UpdateNode(ref auth, node);
        public Node CreateFolder(ref OTAuthentication auth, int parentId, string name, string comment, Metadata metadata) => Channel.CreateFolder(ref auth, parentId, name, comment, metadata);
        public string CreateDocumentContext(ref OTAuthentication auth, int parentId, string name, string comment, bool advancedVersionControl, Metadata metadata)
            => Channel.CreateDocumentContext(ref auth, parentId, name, comment, advancedVersionControl, metadata);
        public string AddVersionContext(ref OTAuthentication auth, int id, Metadata metadata) => Channel.AddVersionContext(ref auth, id, metadata);
        public AttributeGroupDefinition[] GetCategoryDefinitions(ref OTAuthentication auth, int[] categoryIds) => Channel.GetCategoryDefinitions(ref auth, categoryIds);
        public AttributeGroupDefinition GetCategoryDefinition(ref OTAuthentication auth, int categoryId) => Channel.GetCategoryDefinition(ref auth, categoryId);
        public AttributeGroupDefinition GetAttributeGroupDefinition(ref OTAuthentication auth, string type, string key) => Channel.GetAttributeGroupDefinition(ref auth, type, key);
        public AttributeGroup GetAttributeGroupTemplate(ref OTAuthentication auth, string type, string key) => Channel.GetAttributeGroupTemplate(ref auth, type, key);
    }
}
