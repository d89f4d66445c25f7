using System;
using TorroVan.Messages;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// IRIS System exception.
    /// </summary>
    public class SystemException : RemoteException
    {
        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="message">Message.</param>
        public SystemException(string message) : base(message)
        {
        }

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="message">Message.</param>
        public SystemException(Error message) : base(message)
        {
        }
    }
}
