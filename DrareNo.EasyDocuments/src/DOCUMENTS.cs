/*
 * A SOAP client on SoapHttpClientProtocol: each method calls Invoke with the operation name and
 * its arguments in parameter order, then casts element 0 of the result to its return type. The
 * constructor gives the client a cookie container, and every call made through the same instance
 * uses it. The XmlType classes are the request and reply shapes; XmlSerializer writes their public
 * fields in the service namespace.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace DrareNo.EasyDocuments
{
    /// <summary>
    /// SOAP client of the document service (the service reference): the calls the wrapper makes.
    /// </summary>
    [WebServiceBinding(Name = "DOCUMENTSSoap", Namespace = DOCUMENTS.Ns)]
    internal class DOCUMENTS : SoapHttpClientProtocol
    {
        /// <summary>
        /// This string is both the request and response namespace and the prefix of every
        /// SOAPAction, such as the "/login" appended below.
        /// </summary>
        internal const string Ns = "urn:documents";

        public DOCUMENTS()
        {
            // The session is kept in a cookie between login and the later calls.
            CookieContainer = new System.Net.CookieContainer();
        }

        [SoapDocumentMethod(Ns + "/login", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string login(string user, string principal, string password, string locale, string language)
        {
            // The argument array must follow the method's parameter order, because Invoke pairs
            // values with parameters by position. Element 0 of the result is the return value.
            return (string)Invoke("login", new object[] { user, principal, password, locale, language })[0];
        }

        [SoapDocumentMethod(Ns + "/logout", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void logout()
        {
            // An empty argument array matches the method's empty parameter list.
            Invoke("logout", new object[0]);
        }

        [SoapDocumentMethod(Ns + "/getFileTypes", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public FileType[] getFileTypes(bool withRegisters)
        {
            // If the reply's type does not match, the cast throws an InvalidCastException.
            return (FileType[])Invoke("getFileTypes", new object[] { withRegisters })[0];
        }

        [SoapDocumentMethod(Ns + "/describeFileType", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public FileTypeDescription describeFileType(string fileType, string register, string flags)
        {
            // The three strings are passed through unchanged.
            return (FileTypeDescription)Invoke("describeFileType", new object[] { fileType, register, flags })[0];
        }

        [SoapDocumentMethod(Ns + "/createFile", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string createFile(string fileType, FieldData[] fields, DocUploadData[] documents)
        {
            // The fields and documents arrays are serialized as the request's child elements; the
            // string return is what the service sends back.
            return (string)Invoke("createFile", new object[] { fileType, fields, documents })[0];
        }
    }

    [XmlType(Namespace = DOCUMENTS.Ns)]
    public class FileType
    {
        public string name;
    }

    [XmlType(Namespace = DOCUMENTS.Ns)]
    public class FileTypeDescription
    {
        /// <summary>
        /// A null or empty fields array means the reply listed no fields.
        /// </summary>
        public FieldDescription[] fields;
    }

    [XmlType(Namespace = DOCUMENTS.Ns)]
    public class FieldDescription
    {
        public string id;
        public string name;
        public string type;
    }

    [XmlType(Namespace = DOCUMENTS.Ns)]
    public class FieldData
    {
        public string name;
        /// <summary>
        /// Values are sent as strings whatever the field's type, so the caller must format them
        /// itself.
        /// </summary>
        public string value;
    }

    [XmlType(Namespace = DOCUMENTS.Ns)]
    public class DocUploadData
    {
        public string name;
        public string register;
        /// <summary>
        /// XmlSerializer sends a byte[] as base64 text, so the message is about a third larger than
        /// the raw file.
        /// </summary>
        public byte[] data;
    }
}
