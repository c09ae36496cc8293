using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// An exception when the device configuration is invalid or not supported. The packet will be dropped.
    /// </summary>
    [Serializable]
    public class InvalidDeviceConfigTypeException : Exception
    {
        /// <summary>
        /// Initialize new instance of InvalidDeviceConfigTypeException.
        /// </summary>
        public InvalidDeviceConfigTypeException()
        {
        }

        /// <summary>
        /// Initialize new instance of InvalidDeviceConfigTypeException with exception message.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        public InvalidDeviceConfigTypeException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize new instance of InvalidDeviceConfigTypeException with exception message and 
        /// inner exception.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        /// <param name="innerException">
        /// Representing Inner Exception to be passed.
        /// </param>
        public InvalidDeviceConfigTypeException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
