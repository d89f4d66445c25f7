using System.Security.Permissions;

using TorroVan.Messages;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Security service exception.
    /// </summary>
    public class SecurityServiceException : UserException
    {
        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="message">Message.</param>
        public SecurityServiceException(string message) : base(message)
        {
        }

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="message">Message.</param>
        public SecurityServiceException(Error message) : base(message)
        {
        }
    }
}
