using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// An exception when the status value is invalid or not supported. The packet will be dropped.
    /// </summary>
    [Serializable]
    public class StatusException : Exception
    {
        /// <summary>
        /// Initialize new instance of StatusException.
        /// </summary>
        public StatusException()
        {
        }

        /// <summary>
        /// Initialize new instance of StatusException with exception message.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        public StatusException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize new instance of StatusException with exception message and 
        /// inner exception.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        /// <param name="innerException">
        /// Representing Inner Exception to be passed.
        /// </param>
        public StatusException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
