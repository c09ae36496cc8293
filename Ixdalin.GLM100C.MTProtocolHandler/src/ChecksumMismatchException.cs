using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// An exception when the checksum of the received packet does not match the calculated checksum. The packed is dropped.
    /// </summary>
    [Serializable]
    public class ChecksumMismatchException : Exception
    {
        /// <summary>
        /// Initialize new instance of ChecksumMismatchException.
        /// </summary>
        public ChecksumMismatchException()
        {
        }

        /// <summary>
        /// Initialize new instance of ChecksumMismatchException with exception message.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        public ChecksumMismatchException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize new instance of ChecksumMismatchException with exception message and inner exception.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        /// <param name="innerException">
        /// Representing Inner Exception to be passed.
        /// </param>
        public ChecksumMismatchException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
