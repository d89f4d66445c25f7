/*
 * Wraps a REST service for entitlements and activations that speaks XML over HTTP. The constructor
 * builds one HttpClient with a base address from app settings and Basic credentials, and every
 * public method reuses it. Each method sends a request, blocks on it with Wait, passes the
 * response to CheckForError, then parses the body into an XmlDocument. CheckForError either
 * returns or throws, so the parsing code only ever sees successful responses. Service errors reach
 * callers as EMS5Exception or a plain Exception and are never returned as values.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml;
using System.Configuration;
using System.Configuration.Assemblies;
using System.Net;


namespace IPSxCore
{
    public class EMS5Wrapper
    {
        /// <summary>
        /// One client for the instance, so the Accept and Authorization headers set in the
        /// constructor apply to every request it sends.
        /// </summary>
        private HttpClient _client;

        /// <summary>
        /// The eid becomes the password of a Basic credential whose user name is the fixed text
        /// "eId". For example, eid "abc" encodes "eId:abc" as base64, and the server sees it on
        /// every call.
        /// </summary>
        public EMS5Wrapper(string eid)
        {
            _client = new HttpClient { BaseAddress = new Uri(GetRootEmsPath()) };
            _client.DefaultRequestHeaders.Add("Accept", "application/xml");
            var byteArray = Encoding.ASCII.GetBytes("eId:" + eid);
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));   
        }

        private string GetRootEmsPath()
        {
            string httpPath = null;
            string useSSL = ConfigurationManager.AppSettings["useSSL"];
            if (useSSL == null)
                throw new Exception("useSSL key not found in config file");

            httpPath = ConfigurationManager.AppSettings["httpPath"];
            if (httpPath == null)
                throw new Exception("httpPath for EMS not defined in config file");

            if (useSSL.ToUpper().Equals("TRUE"))
            {
                httpPath = ConfigurationManager.AppSettings["httpsPath"];
                if (httpPath == null)
                    throw new Exception("httpsPath for EMS not defined in config file");
            }            

            return httpPath + "api/v5/";
        }

        /// <summary>
        /// Returns quietly on any 2xx status. A 401 response is read as an XML error body and
        /// handed to HandleError, which always throws. Any other failure throws EMS5Exception with
        /// the reason phrase and the status formatted as a number, so 404 gives the code "404".
        /// </summary>
        private void CheckForError(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                if(response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var result = response.Content.ReadAsStringAsync();
                    result.Wait();
                    var xmlResponse = new XmlDocument();
                    xmlResponse.LoadXml(result.Result);
                    HandleError(xmlResponse);
                }
                else
                {                    
                    throw new EMS5Exception(response.ReasonPhrase, response.StatusCode.ToString("d"), null);
                }
            }
        }

        /// <summary>
        /// Never returns. It throws EMS5Exception built from the first errorCode, description and
        /// developerMessage elements when the first errorCode has text. Otherwise it throws a
        /// generic Exception.
        /// </summary>
        private void HandleError(XmlDocument xmlDoc)
        {
            if(xmlDoc == null)
            {       
                throw new Exception("Internal error, please contact your administrator.");
            }
            var errorCode = xmlDoc.GetElementsByTagName("errorCode");
            var description = xmlDoc.GetElementsByTagName("description");
            var developerMessage = xmlDoc.GetElementsByTagName("developerMessage");
            if (errorCode != null && (errorCode.Item(0).InnerText != string.Empty))
            {
                throw new EMS5Exception(description.Item(0).InnerText, errorCode.Item(0).InnerText, developerMessage.Item(0).InnerText);
            }
           
            throw new Exception("Internal error, please contact your administrator.");
        }

        /// <summary>
        /// Returns the whole parsed entitlement document for the given eId.
        /// </summary>
        public XmlDocument GetEntitlement(string eId)
        {           
            var response = _client.GetAsync("entitlements/eId=" + eId);
            response.Wait();            
            CheckForError(response.Result);

            var result = response.Result.Content.ReadAsStringAsync();
            result.Wait();
            var xmlResponse = new XmlDocument();
            xmlResponse.LoadXml(result.Result);
            return xmlResponse;
        }

        /// <summary>
        /// Takes two requests: a filtered search for an activated record, then a fetch of that
        /// record's full detail by its id.
        /// </summary>
        public XmlDocument GetPreviousActivation(string eId, string pkId, string lockCode)
        {
            var response = _client.GetAsync("activations/?eId=" + eId + "&productKey=" + pkId + "&lockCode=" + lockCode + "&state=ACTIVATED");
            response.Wait();
            CheckForError(response.Result);

            var result = response.Result.Content.ReadAsStringAsync();
            result.Wait();
            var xmlResponse = new XmlDocument();
            xmlResponse.LoadXml(result.Result);

            // Only the first activation's state is checked. A count of 0, or a first state other
            // than ACTIVATED, yields null instead of a document.
            var nodeCount = uint.Parse(xmlResponse.SelectSingleNode("activations/count").InnerText);
            var state = xmlResponse.SelectSingleNode("activations/activation/state");
            if (nodeCount == 0 || state.InnerText != "ACTIVATED")
            {
                return null;
            }

            // GetElementsByTagName searches every depth in document order, so this takes the first
            // "id" element anywhere in the search response.
            var nodeList = xmlResponse.GetElementsByTagName("id");
            string aId = null;
            if(nodeList != null && nodeList.Item(0).InnerText != string.Empty)
            {
                aId = nodeList.Item(0).InnerText;
            }

            // Second request, which fetches the single activation found above.
            response = _client.GetAsync("activations/" + aId);
            response.Wait();
            CheckForError(response.Result);

            result = response.Result.Content.ReadAsStringAsync();
            result.Wait();
            xmlResponse = new XmlDocument();
            xmlResponse.LoadXml(result.Result);
            return xmlResponse;
        }

        /// <summary>
        /// Activates one unit of the product key: activationQuantity is fixed at "1" inside a
        /// single activationProductKey.
        /// </summary>
        public XmlDocument CreateActivation(string pkId, string lockCode, string activationAttribute)
        {
            var xmlDoc = new XmlDocument();
            var bulkActivation = xmlDoc.CreateElement("bulkActivation");
            xmlDoc.AppendChild(bulkActivation);

            var activationProductKeys = xmlDoc.CreateElement("activationProductKeys");
            bulkActivation.AppendChild(activationProductKeys);

            var activationProductKey = xmlDoc.CreateElement("activationProductKey");
            activationProductKeys.AppendChild(activationProductKey);

            var activationQuantity = xmlDoc.CreateElement("activationQuantity");
            activationQuantity.InnerText = "1";
            activationProductKey.AppendChild(activationQuantity);

            var pk = xmlDoc.CreateElement("pkId");
            pk.InnerText = pkId;
            activationProductKey.AppendChild(pk);

            var actAttributes = xmlDoc.CreateElement("activationAttributes");
            bulkActivation.AppendChild(actAttributes);
            // The caller's activationAttribute string is inserted as raw XML. It must contain
            // activationAttribute/associatedAttribute with name CLIENT_1_INFO and a value child,
            // whose text is then overwritten with lockCode.
            actAttributes.InnerXml = activationAttribute;
            var clientInfo = actAttributes.SelectSingleNode("activationAttribute/associatedAttribute[name='CLIENT_1_INFO']/value");
            clientInfo.InnerText = lockCode;
            
            var response = _client.PostAsync("activations/bulkActivate", new StringContent(xmlDoc.InnerXml, Encoding.UTF8, "application/xml"));
            response.Wait();
            
            CheckForError(response.Result);
            
            var result = response.Result.Content.ReadAsStringAsync();
            result.Wait();
            var xmlResponse = new XmlDocument();
            xmlResponse.LoadXml(result.Result);

            // A response count of 0 is reported as null rather than as an empty document.
            var nodeCount = uint.Parse(xmlResponse.SelectSingleNode("activations/count").InnerText);
            if (nodeCount == 0)
            {
                return null;
            }

            return xmlResponse;
        }

        public string GeneratePermissionTickets(string aId)
        {
            // Posts an empty XML body. Returns the text of the first permissionTicket under
            // revocation/permissionTickets, or null when none is present.
            var response = _client.PostAsync("activations/aId=" + aId + "/generatePermissionTickets", new StringContent("", Encoding.UTF8, "application/xml"));
            response.Wait();

            CheckForError(response.Result);

            var result = response.Result.Content.ReadAsStringAsync();
            result.Wait();
            var xmlResponse = new XmlDocument();
            xmlResponse.LoadXml(result.Result);

            var node = xmlResponse.SelectSingleNode("revocation/permissionTickets/permissionTicket");
            if(node == null)
            {
                return null;
            }

            string revocationTicket = node.InnerText;
            return revocationTicket;
        }

        public void SubmitRevokeProofs(string aId, string revocationTicket)
        {
            var xmlDoc = new XmlDocument();
            var revocation = xmlDoc.CreateElement("revocation");
            xmlDoc.AppendChild(revocation);

            var revokeProofs = xmlDoc.CreateElement("revokeProofs");
            revocation.AppendChild(revokeProofs);

            var revokeProof = xmlDoc.CreateElement("revokeProof");
            revokeProofs.AppendChild(revokeProof);
            // Setting InnerText escapes any XML-special characters in the ticket before it is
            // serialized.
            revokeProof.InnerText = revocationTicket;
                           
            var response = _client.PostAsync("activations/aId=" + aId + "/submitRevokeProofs", new StringContent(xmlDoc.InnerXml, Encoding.UTF8, "application/xml"));
            response.Wait();
            CheckForError(response.Result);                      
        }
    }


    /// <summary>
    /// Carries the service's error code, description and developer message as properties. The
    /// constructors do not pass errorDesc to the base Exception, so Message does not hold it, and
    /// callers should read these properties instead.
    /// </summary>
    public class EMS5Exception : Exception
    {
        public string errorCode { get; private set; }
        public string errorDesc { get; private set; }
        public string developerMessage { get; private set; }

        public EMS5Exception(string errorDesc, string errorCode, string developerMessage = null)
        {
            this.errorCode = errorCode;
            this.errorDesc = errorDesc;
            this.developerMessage = developerMessage;
        }

        /// <summary>
        /// Leaves errorCode and developerMessage null.
        /// </summary>
        public EMS5Exception(string errorDesc)
        {
            this.errorDesc = errorDesc;
        }
    }
}
