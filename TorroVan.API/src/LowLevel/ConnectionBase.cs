using System;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Common part of the connections: the error event a caller can handle to retry a failed call.
    /// </summary>
    public abstract class ConnectionBase
    {
        /// <summary>
        /// Raised when a call fails; a handler may set Retry to send the call again.
        /// </summary>
        public event EventHandler<ConnectionErrorEventArgs> CallError;

        protected ConnectionBase()
        {
        }

        protected virtual void OnCallError(ConnectionErrorEventArgs e)
        {
            CallError?.Invoke(this, e);
        }

        public class ConnectionErrorEventArgs : EventArgs
        {
            public ConnectionErrorEventArgs(Exception currentException)
            {
                this.CurrentException = currentException;
            }

            /// <summary>
            /// The exception raised by the failed call.
            /// </summary>
            public Exception CurrentException { get; private set; }

            /// <summary>
            /// Set by a handler to send the failed call again.
            /// </summary>
            public bool Retry { get; set; }
        }
    }
}
