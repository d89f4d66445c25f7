using System;
using System.Diagnostics.CodeAnalysis;

namespace FSXtractFSSetup
{
    /// <summary>
    /// SharpZipBaseException is the base exception class for the
    /// SharpZipLibrary. All library exceptions are derived from this.
    /// NOTE: Not all exceptions thrown will be derived from this class.
    /// A variety of other exceptions are possible for example <see cref="ArgumentNullException"></see>
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable")]
    public class SharpZipBaseException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the SharpZipBaseException class.
        /// </summary>
        public SharpZipBaseException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SharpZipBaseException with its message string.
        /// </summary>
        /// <param name="msg">A <see cref="string"/> that describes the error.</param>
        public SharpZipBaseException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SharpZipBaseException class.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        /// <param name="innerException">The <see cref="Exception"/> that caused this exception.</param>
        public SharpZipBaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
