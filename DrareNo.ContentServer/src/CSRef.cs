/*
 * Uploads one file per call. UploadContent packs the token, the context id and the file attributes
 * into SOAP headers and puts the file's Stream in the body. After sending, it hands back the token
 * from the reply's header through its ref parameter and returns the result string.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DrareNo.ContentServer.CSRef
{
    // Client of the server's content service (the service reference): a file's bytes streamed
    // into an upload context; token, context and file attributes travel as headers.

    internal static class Cs
    {
        internal const string Ns = "urn:contentserver:content";
    }

    [DataContract(Namespace = Cs.Ns)]
    public class OTAuthentication
    {
        [DataMember] public string AuthenticationToken { get; set; }
    }

    [DataContract(Namespace = Cs.Ns)]
    public class FileAtts
    {
        [DataMember] public DateTime CreatedDate { get; set; }
        [DataMember] public DateTime ModifiedDate { get; set; }
        [DataMember] public string FileName { get; set; }
        [DataMember] public long FileSize { get; set; }
    }

    /// <summary>
    /// Unwrapped, with the Stream as the only body member, which is the shape WCF needs to send a
    /// body as a stream; everything else travels as headers.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class UploadContentRequest
    {
        [MessageHeader(Namespace = Cs.Ns)] public OTAuthentication OTAuthentication;
        [MessageHeader(Namespace = Cs.Ns)] public string contextID;
        [MessageHeader(Namespace = Cs.Ns)] public FileAtts fileAtts;
        [MessageBodyMember(Namespace = Cs.Ns)] public Stream contents;
    }

    [MessageContract(WrapperName = "UploadContentResponse", WrapperNamespace = Cs.Ns, IsWrapped = true)]
    public class UploadContentResponse
    {
        [MessageHeader(Namespace = Cs.Ns)] public OTAuthentication OTAuthentication;
        [MessageBodyMember(Namespace = Cs.Ns)] public string UploadContentResult;
    }

    [ServiceContract(Namespace = Cs.Ns)]
    public interface ContentService
    {
        [OperationContract]
        UploadContentResponse UploadContent(UploadContentRequest request);
    }

    public class ContentServiceClient : ClientBase<ContentService>
    {
        public ContentServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public string UploadContent(ref OTAuthentication auth, string contextId, FileAtts fileAtts, Stream contents)
        {
            var response = Channel.UploadContent(new UploadContentRequest { OTAuthentication = auth, contextID = contextId, fileAtts = fileAtts, contents = contents });
            // The reply's token replaces the caller's through the ref parameter, so the next call
            // should send this newer value.
            auth = response.OTAuthentication;
            return response.UploadContentResult;
        }
    }
}
