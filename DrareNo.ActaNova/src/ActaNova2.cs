/*
 * Declares the WCF data and message contracts of a SOAP scan process service, with a ClientBase
 * proxy over them. Every contract, header and SOAP action uses the namespace in Service.Ns, so
 * that string decides the XML names and actions sent. A caller builds a UserSoapHeader. Each
 * client method except UsesWindowsAuthentication wraps it in a request message contract, along
 * with the incoming item and the group when registering. The method then sends the request through
 * Channel and returns the single member of the response.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.Serialization;

namespace DrareNo.ActaNova.ActaNova2
{
    // Client of the scan process service (the service reference): the four operations the wrapper
    // calls; the user travels in a SOAP header.

    internal static class Service
    {
        /// <summary>
        /// Namespace of every contract here, and the prefix of each operation's SOAP action, as in
        /// urn:actanova:scanprocess2/RegisterIncomingFromScan.
        /// </summary>
        internal const string Ns = "urn:actanova:scanprocess2";
    }

    /// <summary>
    /// Sent as a SOAP header, not in the body, by the three request contracts that carry the user.
    /// </summary>
    [DataContract(Namespace = Service.Ns)]
    public class UserSoapHeader
    {
        /// <summary>
        /// The Order values fix the element order in the message: Name, Password, UseSoapHeader.
        /// </summary>
        [DataMember(Order = 0)]
        public string Name { get; set; }
        [DataMember(Order = 1)]
        public string Password { get; set; }
        [DataMember(Order = 2)]
        public bool UseSoapHeader { get; set; }
    }

    /// <summary>
    /// A server object given as an identifier and a display name; GetGroupsForRequestingUser
    /// returns these, and RegisterIncomingFromScan takes one as its group.
    /// </summary>
    [DataContract(Namespace = Service.Ns)]
    public class DomainObjectProxy
    {
        [DataMember(Order = 0)]
        public string UniqueIdentifier { get; set; }
        [DataMember(Order = 1)]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Enum values are serialized by member name, General or CitizenConcern.
    /// </summary>
    [DataContract(Namespace = Service.Ns)]
    public enum IncomingTypeType
    {
        [EnumMember]
        General,
        [EnumMember]
        CitizenConcern
    }

    [DataContract(Namespace = Service.Ns)]
    public class Attachment
    {
        [DataMember(Order = 0)]
        public string FileName { get; set; }
        [DataMember(Order = 1)]
        public string Description { get; set; }
        [DataMember(Order = 2)]
        public string Barcode { get; set; }
        /// <summary>
        /// DataContractSerializer writes the byte array as base64 text inside the message.
        /// </summary>
        [DataMember(Order = 3)]
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// The item to register; its Order values fix the element order from Subject to Attachments.
    /// </summary>
    [DataContract(Namespace = Service.Ns)]
    public class Incoming2
    {
        [DataMember(Order = 0)]
        public string Subject { get; set; }
        [DataMember(Order = 1)]
        public string Sender { get; set; }
        [DataMember(Order = 2)]
        public DateTime ReceivingDate { get; set; }
        [DataMember(Order = 3)]
        public IncomingTypeType IncomingType { get; set; }
        [DataMember(Order = 4)]
        public string DefaultProcessTemplateID { get; set; }
        [DataMember(Order = 5)]
        public string ApplicationContextID { get; set; }
        [DataMember(Order = 6)]
        public string SubjectAreaID { get; set; }
        [DataMember(Order = 7)]
        public string TenantID { get; set; }
        [DataMember(Order = 8)]
        public Attachment[] Attachments { get; set; }
    }

    [ServiceContract(Namespace = Service.Ns)]
    public interface ScanProcessService2Soap
    {
        /// <summary>
        /// Sends no user header, unlike the other three operations, and returns a plain bool.
        /// </summary>
        [OperationContract(Action = Service.Ns + "/UsesWindowsAuthentication")]
        bool UsesWindowsAuthentication();

        [OperationContract(Action = Service.Ns + "/ExistsUserForRequest")]
        ExistsUserForRequestResponse ExistsUserForRequest(ExistsUserForRequestRequest request);

        [OperationContract(Action = Service.Ns + "/GetGroupsForRequestingUser")]
        GetGroupsForRequestingUserResponse GetGroupsForRequestingUser(GetGroupsForRequestingUserRequest request);

        [OperationContract(Action = Service.Ns + "/RegisterIncomingFromScan")]
        RegisterIncomingFromScanResponse RegisterIncomingFromScan(RegisterIncomingFromScanRequest request);
    }

    /// <summary>
    /// IsWrapped puts the body inside an element named by WrapperName; this request carries only a
    /// header, so its wrapper element is empty.
    /// </summary>
    [MessageContract(WrapperName = "ExistsUserForRequest", WrapperNamespace = Service.Ns, IsWrapped = true)]
    public class ExistsUserForRequestRequest
    {
        [MessageHeader(Namespace = Service.Ns)] public UserSoapHeader UserSoapHeader;
    }

    [MessageContract(WrapperName = "ExistsUserForRequestResponse", WrapperNamespace = Service.Ns, IsWrapped = true)]
    public class ExistsUserForRequestResponse
    {
        /// <summary>
        /// The response body holds one element with the result, which the client method returns.
        /// </summary>
        [MessageBodyMember(Namespace = Service.Ns, Order = 0)] public bool ExistsUserForRequestResult;
    }

    [MessageContract(WrapperName = "GetGroupsForRequestingUser", WrapperNamespace = Service.Ns, IsWrapped = true)]
    public class GetGroupsForRequestingUserRequest
    {
        [MessageHeader(Namespace = Service.Ns)] public UserSoapHeader UserSoapHeader;
    }

    [MessageContract(WrapperName = "GetGroupsForRequestingUserResponse", WrapperNamespace = Service.Ns, IsWrapped = true)]
    public class GetGroupsForRequestingUserResponse
    {
        [MessageBodyMember(Namespace = Service.Ns, Order = 0)] public DomainObjectProxy[] GetGroupsForRequestingUserResult;
    }

    [MessageContract(WrapperName = "RegisterIncomingFromScan", WrapperNamespace = Service.Ns, IsWrapped = true)]
    public class RegisterIncomingFromScanRequest
    {
        [MessageHeader(Namespace = Service.Ns)] public UserSoapHeader UserSoapHeader;
        /// <summary>
        /// Body element names come from these member names, so renaming incoming or group changes
        /// the XML sent; Order puts incoming before group.
        /// </summary>
        [MessageBodyMember(Namespace = Service.Ns, Order = 0)] public Incoming2 incoming;
        [MessageBodyMember(Namespace = Service.Ns, Order = 1)] public DomainObjectProxy group;
    }

    [MessageContract(WrapperName = "RegisterIncomingFromScanResponse", WrapperNamespace = Service.Ns, IsWrapped = true)]
    public class RegisterIncomingFromScanResponse
    {
        [MessageBodyMember(Namespace = Service.Ns, Order = 0)] public string RegisterIncomingFromScanResult;
    }

    /// <summary>
    /// Each method builds the request contract, calls the matching operation on ClientBase.Channel
    /// and returns the unwrapped result; none of them closes the channel, which is left to whoever
    /// holds the client.
    /// </summary>
    public class ScanProcessService2SoapClient : ClientBase<ScanProcessService2Soap>
    {
        public ScanProcessService2SoapClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public bool UsesWindowsAuthentication()
        {
            return Channel.UsesWindowsAuthentication();
        }

        public bool ExistsUserForRequest(UserSoapHeader userSoapHeader)
        {
            // Only ExistsUserForRequestResult is returned; the response contract itself is not
            // passed on.
            return Channel.ExistsUserForRequest(new ExistsUserForRequestRequest { UserSoapHeader = userSoapHeader }).ExistsUserForRequestResult;
        }

        public DomainObjectProxy[] GetGroupsForRequestingUser(UserSoapHeader userSoapHeader)
        {
            return Channel.GetGroupsForRequestingUser(new GetGroupsForRequestingUserRequest { UserSoapHeader = userSoapHeader }).GetGroupsForRequestingUserResult;
        }

        public string RegisterIncomingFromScan(UserSoapHeader userSoapHeader, Incoming2 incoming, DomainObjectProxy group)
        {
            // The header, the incoming item and the group go into one request message, and the
            // returned string is passed back unchanged.
            return Channel.RegisterIncomingFromScan(new RegisterIncomingFromScanRequest { UserSoapHeader = userSoapHeader, incoming = incoming, group = group }).RegisterIncomingFromScanResult;
        }
    }
}
