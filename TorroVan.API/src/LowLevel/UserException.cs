using System.Security.Permissions;

using TorroVan.Messages;
using TorroVan.Tools;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// IRIS User exception.
    /// </summary>
    public class UserException : RemoteException
    {
        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="message">Message.</param>
        public UserException(string message) : base(message)
        {
        }

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="message">Message.</param>
        public UserException(Error message) : base(message)
        {
        }
    }
}
