using System;
using TorroVan.Messages;
using TorroVan.Tools;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// IRIS REST API exception.
    /// </summary>
    public class TorroVanRestApiException : Exception
    {
        /// <summary>
        /// With no server error, Message and Details are empty and ResponseCode is 0.
        /// </summary>
        public TorroVanRestApiException()
        {}

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="responseCode">Response code</param>
        /// <param name="serverError">Server error.</param>
        public TorroVanRestApiException(int responseCode, MServerError serverError)
        {
            // ResponseCode is stored apart from ServerError, so it is kept even when serverError
            // is null.
            this.ResponseCode = responseCode;
            this.ServerError = serverError;
        }

        /// <summary>
        /// Gets the server error.
        /// </summary>
        /// <value>The server error.</value>
        public MServerError ServerError{get;private set;}

        /// <summary>
        /// Response code.
        /// </summary>
        public int ResponseCode{get;private set;}

        /// <summary>
        /// Gets the message of exception.
        /// </summary>
        /// <value>The message of exception.</value>
        public override string Message{
            get {
                // Message comes only from the server error. Nothing is passed to the base
                // Exception.
                if (ServerError != null)
                {
                    return ServerError.Message;
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the detail of exception.
        /// </summary>
        /// <value>The detail of exception.</value>
        public string Details
        {
            get
            {
                if (ServerError != null)
                {
                    return ServerError.Details;
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Tools to print error in one bloc
        /// </summary>
        /// <returns>The description of  error.</returns>
        public override string ToString()
        {
            // A summary of message and details only, without ResponseCode or stack trace.
            return "Error sent by REST API: \n"
            + "\tMessage: " + Message + "\n"
            + "\tDetail: " + Details;
        }
    }
}
