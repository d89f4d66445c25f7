/*
 * Subclass of WebClient that builds HTTP requests with a shared cookie container, a timeout and a
 * method, and decides which server certificates to accept through a per-request callback. A
 * certificate is accepted when it has no policy errors, when its thumbprint is in
 * TrustedCertificateThumbPrints, or when a copy within its validity dates is in the current user's
 * CertificateAuthority store. The last rejected certificate is kept in LastInvalidCertificate so a
 * caller can pass it to StoreCertificate, after which the store lookup can accept it on later
 * requests.
 */
using System.Net;
using System.Linq;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Overload of WebClient to enable CookieContainer use.
    /// </summary>
    class RestWebClient : WebClient
    {
        /// <summary>
        /// Session cookies land in this container, so every request built by GetWebRequest(uri,
        /// method, timeout) shares them, as does any other client given the same container.
        /// </summary>
        private readonly CookieContainer cookieContainer;

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="cookieContainer">Cookie jar to store session cookie.</param>
        public RestWebClient(CookieContainer cookieContainer, string[] trustedCertificateThumbPrints = null)
        {
            this.cookieContainer = cookieContainer;
            // When null is passed the property stays null, so only certificates without policy
            // errors or found in the store are accepted.
            if (trustedCertificateThumbPrints != null)
                TrustedCertificateThumbPrints = trustedCertificateThumbPrints;
        }

        /// <summary>
        /// Array of certificates thumbptint that are automatically accepted.
        /// </summary>
        public string[] TrustedCertificateThumbPrints { get; set; }

        /// <summary>
        /// Return the last certificate that could not be validated.
        /// </summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate2 LastInvalidCertificate { get; private set; }

        protected override WebRequest GetWebRequest(System.Uri uri)
        {
            WebRequest req = base.GetWebRequest(uri);
            return req;
        }

		/// <summary>
		/// Gets the web request.
		/// </summary>
		/// <returns>The web request.</returns>
		/// <param name="uri">URI.</param>
		/// <param name="method">Method.</param>
		/// <param name="timeout">Timeout.</param>
		public WebRequest GetWebRequest(System.Uri uri, string method, int timeout)
        {
            // WebRequest.Timeout is in milliseconds, so a value of 30000 gives 30 seconds.
            WebRequest req = this.GetWebRequest(uri);

            req.Timeout = timeout;

            HttpWebRequest httpReq = req as HttpWebRequest;
			// The callback is set on this request only, so requests made without this overload do
			// not go through CertificateValidation.
			httpReq.ServerCertificateValidationCallback += CertificateValidation;

            if (httpReq != null && cookieContainer != null)
                httpReq.CookieContainer = this.cookieContainer;
            req.Method = method;
            return req;
        }

        public bool CertificateValidation(
            object sender,
            System.Security.Cryptography.X509Certificates.X509Certificate cert,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors )
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 cert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2(cert);
            // Ordinal comparison: the listed thumbprints must match the Thumbprint string exactly,
            // including letter case, or the check falls through to the store lookup.
            if ((sslPolicyErrors == System.Net.Security.SslPolicyErrors.None) || (TrustedCertificateThumbPrints != null && TrustedCertificateThumbPrints.Any(t => string.CompareOrdinal(t, cert2.Thumbprint) == 0)))
            {
                return true;
            }
            else
            {
                bool trusted = false;
                try
                {
                    if (cert2 != null)
                    {
                        var store = new System.Security.Cryptography.X509Certificates.X509Store(
                          System.Security.Cryptography.X509Certificates.StoreName.CertificateAuthority,
                          System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
                        store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
                        // Passing false for validOnly finds by thumbprint alone; the date window
                        // is checked on the next step against local time.
                        var col = store.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, cert2.Thumbprint, false);
                        if (col != null)
                        {
                            // Check validity of the certificate
                            trusted = col.OfType<System.Security.Cryptography.X509Certificates.X509Certificate2>().Where(x => x.NotAfter > System.DateTime.Now && x.NotBefore <= System.DateTime.Now).Any();
                        }
                        // Kept so the caller can inspect the rejected certificate or add it with
                        // StoreCertificate.
                        if (!trusted)
                            LastInvalidCertificate = cert2;
                    }
                }
                catch (System.Exception) { }
                // Any exception while opening or searching the store leaves trusted false, so the
                // connection is refused.
                return trusted;
            }
        }

        /// <summary>
        /// Writes to the same store and location that CertificateValidation searches.
        /// </summary>
        public static void StoreCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
        {
            using (System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.CertificateAuthority,
                  System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser))
            {
                store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                store.Add(cert);
            }
        }

        /// <summary>
        /// The captured certificate belongs to this client and is released along with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (this.LastInvalidCertificate != null)
            {
                this.LastInvalidCertificate.Dispose();
                this.LastInvalidCertificate = null;
            }
        }
    }
}
