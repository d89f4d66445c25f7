// Stand-in for the licence back-office client SDK's error check (ValmevexWrappers.Util.EMSUtil) and its
// exception (ValmevexWrappers.Util.ExceptionHandling.EMSException), as EMSWrapper calls them.
using ValmevexWrappers.Util.ExceptionHandling;

namespace ValmevexWrappers.Util
{
    public static class EMSUtil
    {
        /// <summary>Throws unless the HTTP status of the call is a success (2xx).</summary>
        public static void CheckForError(string status)
        {
            int code;
            if (!int.TryParse(status, out code) || code < 200 || code >= 300)
                throw new EMSException(status, "The server refused the request.");
        }

        /// <summary>Throws when a call brought back no answer.</summary>
        public static void CheckForError(object response)
        {
            if (response == null)
                throw new EMSException(null, "The server returned no answer.");
        }
    }
}

namespace ValmevexWrappers.Util.ExceptionHandling
{
    public class EMSException : System.Exception
    {
        public EMSException(string status, string message) : base(message)
        {
            Status = status;
        }

        public string Status { get; private set; }
    }
}
