using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// An exception when the value of the parameter is invalid or not supported. The packet will be dropped.
    /// </summary>
    [Serializable]
    public class DataNotAvailableException : Exception
    {
        /// <summary>
        /// Initialize new instance of DataNotAvailableException.
        /// </summary>
        public DataNotAvailableException()
        {
        }

        /// <summary>
        /// Initialize new instance of DataNotAvailableException with exception message.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        public DataNotAvailableException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize new instance of DataNotAvailableException with exception message and 
        /// inner exception.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        /// <param name="innerException">
        /// Representing Inner Exception to be passed.
        /// </param>
        public DataNotAvailableException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
