/*
 * WebClient whose requests are cast to FtpWebRequest and set to passive mode with a 3000 ms
 * timeout.
 */
using System.Net;

namespace IPSx.Updater
{
    public class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(System.Uri address)
        {
            var request = (FtpWebRequest)base.GetWebRequest(address);
            request.UsePassive = true;
            request.Timeout = 3000;
            return request;
        }
    }
}
