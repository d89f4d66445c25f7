using System.Net;

namespace TorroVan.API.TorroVan.Extensions
{
    /// <summary>
    /// Status code of an HTTP answer.
    /// </summary>
    public static class WebResponseExtension
    {
        public static int GetResponseStatusCode(this WebResponse response)
        {
            var httpResponse = response as HttpWebResponse;
            return httpResponse == null ? 0 : (int)httpResponse.StatusCode;
        }
    }
}
