/*
 * Carries a device information string, parsed from a reply, to event handlers; the constructor
 * stores it and the Data property returns it.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Creates an object to contain DataReceived event parameters for the
    /// DataReceived event. The event is sent when packets packets are been received.
    /// </summary>
    [Serializable]
    public class ParsedDeviceInfoStringDataEventArgs : EventArgs
    {
        #region  Private Data Members

        // Defines the member to hold data from the port.
        private string m_Data;
        #endregion

        #region Constructor

        /// <summary>
        /// Construct event argument with data received from serial port.
        /// </summary>
        /// <param name="data">
        /// Representing the data from serial port.
        /// </param>
        public ParsedDeviceInfoStringDataEventArgs(string data)
        {
            // The string is kept as given with no check, so a null or empty argument reaches
            // handlers as is. Strings are immutable, so the value cannot change afterwards.
            m_Data = data;
        }
        #endregion

        #region Property

        /// <summary>
        /// Get the data parsed from serial port.
        /// </summary>
        public string Data
        {
            get
            {
                return m_Data;
            }
        }
        #endregion
    }
}
