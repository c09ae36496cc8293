using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// An exception when the measurement unit is invalid or not supported. The packet will be dropped.
    /// </summary>
    [Serializable]
    public class InvalidMeasurementUnitTypeException : Exception
    {
        /// <summary>
        /// Initialize new instance of InvalidMeasurementUnitTypeException.
        /// </summary>
        public InvalidMeasurementUnitTypeException()
        {
        }

        /// <summary>
        /// Initialize new instance of InvalidMeasurementUnitTypeException with exception message.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        public InvalidMeasurementUnitTypeException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize new instance of InvalidMeasurementUnitTypeException with exception message and 
        /// inner exception.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        /// <param name="innerException">
        /// Representing Inner Exception to be passed.
        /// </param>
        public InvalidMeasurementUnitTypeException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
