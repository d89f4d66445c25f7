/*
 * Declares a sign-in contract with one operation, AuthenticateUser, which sends a user name and
 * password and returns a string, plus a client that forwards the call over the binding and address
 * given to its constructor.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DrareNo.ContentServer.AuthRef
{
    // Client of the server's authentication service (the service reference): user sign-in giving
    // the token the other services take.

    [DataContract(Namespace = AuthenticationClient.Ns)]
    public class OTAuthentication
    {
        [DataMember] public string AuthenticationToken { get; set; }
    }

    [ServiceContract(Namespace = AuthenticationClient.Ns)]
    public interface Authentication
    {
        [OperationContract]
        string AuthenticateUser(string userName, string userPassword);
    }

    public class AuthenticationClient : ClientBase<Authentication>
    {
        /// <summary>
        /// Shared by the contract and by OTAuthentication; changing it changes the element names
        /// and the default action on the wire.
        /// </summary>
        internal const string Ns = "urn:contentserver:authentication";

        public AuthenticationClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public string AuthenticateUser(string userName, string userPassword) => Channel.AuthenticateUser(userName, userPassword);
    }
}
