// Stand-in for the licence back-office client SDK's session token (ValmevexWrappers.Http.Resource.EMSToken),
// as EMSWrapper passes it to every HTTPSession.
namespace ValmevexWrappers.Http.Resource
{
    public class EMSToken
    {
        public EMSToken(string sessionId)
        {
            SessionId = sessionId;
        }

        /// <summary>The session id the server gave at log-in; sent with every request.</summary>
        public string SessionId { get; private set; }
    }
}
