/*
 * Carries the details of a failed data read to event subscribers: the caught exception and a flag
 * marking it as a generic error. The constructor sets both properties, and both stay publicly
 * settable afterwards.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    [Serializable()]
    public class BadDataEventArgs : EventArgs
    {
        /// <summary>
        /// Defining the event arguments for the BadData Event
        /// </summary>
        /// <param name="ex">Represents the exception that has occurred</param>
        /// <param name="genericError">Represents whether the instance is a Generic Error or not</param>
        public BadDataEventArgs(Exception ex, bool genericError)
        {
            // Neither argument is checked, so a null exception is stored as given.
            IsGenericError = genericError;
            ExceptionInstance = ex;
        }

        /// <summary>
        /// Represents the IsGenericError property
        /// </summary>
        public bool IsGenericError { get; set; }

        /// <summary>
        /// Represents the exception that has occurred
        /// </summary>
        public Exception ExceptionInstance { get; set; }
    }
}
