using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// An exception when the metric unit is invalid or not supported. The packet will be dropped.
    /// </summary>
    [Serializable]
    public class InvalidMetricUnitTypeException : Exception
    {
        /// <summary>
        /// Initialize new instance of InvalidMetricUnitTypeException.
        /// </summary>
        public InvalidMetricUnitTypeException()
        {
        }

        /// <summary>
        /// Initialize new instance of InvalidMetricUnitTypeException with exception message.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        public InvalidMetricUnitTypeException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize new instance of InvalidMetricUnitTypeException with exception message and 
        /// inner exception.
        /// </summary>
        /// <param name="message">
        /// Representing message to be stored in exception.
        /// </param>
        /// <param name="innerException">
        /// Representing Inner Exception to be passed.
        /// </param>
        public InvalidMetricUnitTypeException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
