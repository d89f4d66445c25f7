using System;
using DrareNo.Base;
using SignIn = global::Evernote.SignIn.SignInService;

namespace DrareNo.Evernote
{
    /// <summary>
    /// How a user authorizes this application at Evernote (OAuth 1.0): a temporary token for the
    /// application key, the user's sign-in and approval on the service's sign-in page, which
    /// sends the verifier to the callback, then the exchange for the access token. The answer is
    /// the token string the broker keeps ("oauth_token=...&amp;evernoteurl=...").
    /// </summary>
    internal class OAuthBrokerDelegate : OAuthBrokerDelegateBase
    {
        private const string ServiceUrl = "https://www.evernote.com";

        public OAuthBrokerDelegate(string appKey, string appSecret, string callback)
            : base(appKey, appSecret, callback)
        {
        }

        public override string Authorize(string user)
        {
            string temporaryToken;
            try
            {
                temporaryToken = SignIn.GetTemporaryToken(ServiceUrl, AppKey, AppSecret, Callback);
            }
            catch (UnauthorizedAccessException e)
            {
                // The application's key is refused before any user is asked: the connector's error.
                throw new ICException(ErrorCode.OAuthError, "Invalid consumer key", e.Message, e);
            }

            // The sign-in page: nobody to sign in is a cancelled authorization.
            if (string.IsNullOrEmpty(user))
                throw new ICException(ErrorCode.OAuthError, "Authorization canceled", "No user signed in");
            var redirect = new Uri(SignIn.Authorize(ServiceUrl, temporaryToken, user, true));
            var verifier = GetQueryValue(redirect, "oauth_verifier");
            if (string.IsNullOrEmpty(verifier))
                throw new ICException(ErrorCode.OAuthError, "Authorization denied", $"{user} did not authorize the application");

            string response;
            try
            {
                response = SignIn.GetAccessToken(ServiceUrl, AppKey, AppSecret, temporaryToken, verifier);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new ICException(ErrorCode.OAuthError, "Authorization denied", e.Message, e);
            }
            // The note store address is kept as "evernoteurl", the part the wrapper reads.
            var noteStoreUrl = GetValue(response, "edam_noteStoreUrl");
            return $"{response}&evernoteurl={Uri.EscapeDataString(noteStoreUrl ?? "")}";
        }

        private static string GetQueryValue(Uri uri, string name) => GetValue(uri.Query.TrimStart('?'), name);

        private static string GetValue(string query, string name)
        {
            foreach (var part in query.Split('&'))
            {
                var index = part.IndexOf('=');
                if (index > 0 && part.Substring(0, index) == name)
                    return Uri.UnescapeDataString(part.Substring(index + 1));
            }
            return null;
        }
    }
}
