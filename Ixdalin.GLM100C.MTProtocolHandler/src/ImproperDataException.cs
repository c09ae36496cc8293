using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// An exception for an incorrect or unexpected packet structure.
    /// </summary>
    [Serializable]
    public class ImproperDataException : Exception
    {
        /// <summary>
        /// Initialize new instance of ImproperDataException.
        /// </summary>
        public ImproperDataException()
        {
        }

        /// <summary>
        /// Initialize new instance of ImproperDataException with exception message.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        public ImproperDataException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize new instance of ImproperDataException with exception message and 
        /// inner exception.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        /// <param name="innerException">
        /// Representing Inner Exception to be passed.
        /// </param>
        public ImproperDataException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
