using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// An exception when the angle unit is invalid or not supported. The packet will be dropped.
    /// </summary>
    [Serializable]
    public class InvalidAngleUnitTypeException : Exception
    {
        /// <summary>
        /// Initialize new instance of InvalidAngleUnitTypeException.
        /// </summary>
        public InvalidAngleUnitTypeException()
        {
        }

        /// <summary>
        /// Initialize new instance of InvalidAngleUnitTypeException with exception message.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        public InvalidAngleUnitTypeException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize new instance of InvalidAngleUnitTypeException with exception message and 
        /// inner exception.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        /// <param name="innerException">
        /// Representing Inner Exception to be passed.
        /// </param>
        public InvalidAngleUnitTypeException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
