using System;
using System.Security.Permissions;

using TorroVan.Messages;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Remote exception.
    /// </summary>
    public abstract class RemoteException : Exception
    {
        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="message">Message.</param>
        public RemoteException(string message) : base(message)
        {
            // Details is an empty string here, never null.
            this.details = string.Empty;
        }

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="message">Message.</param>
        public RemoteException(Error message) : base(message.Message)
        {
            // Message and Details come from the server Error. A null Error throws
            // NullReferenceException during the base call.
            this.details = message.Details;
        }

        /// <summary>
        /// Gets the details.
        /// </summary>
        /// <value>The details.</value>
        public string Details
        {
            get
            {
                return this.details;
            }
        }

        private string details;
    }
}
