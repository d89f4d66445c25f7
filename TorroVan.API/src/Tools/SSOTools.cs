using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace TorroVan.Tools
{
    /// <summary>
    /// A single sign-on ticket created by the web server for the Windows user.
    /// </summary>
    public class Ticket
    {
        [JsonProperty(PropertyName = "value")]
        public string value;
    }

    /// <summary>
    /// Single sign-on: asks the web server, with the Windows credentials of the process, for a
    /// ticket to log in with.
    /// </summary>
    public static class SSOTools
    {
        /// <summary>
        /// The ticket returned by the URL, or null when the server gives none.
        /// </summary>
        public static Ticket GetTicketInformation(string url)
        {
            try {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.UseDefaultCredentials = true;
                request.Method = "GET";
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream())) {
                    return JsonConvert.DeserializeObject<Ticket>(reader.ReadToEnd());
                }
            } catch (WebException) {
                return null;
            } catch (JsonException) {
                return null;
            }
        }
    }
}
