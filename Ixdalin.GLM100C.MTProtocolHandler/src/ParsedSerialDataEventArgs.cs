/*
 * Carries a parsed serial-information packet to event handlers; the constructor stores it and the
 * read-only Data property returns that same value.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Creates an object to contain DataReceived event parameters for the
    /// DataReceived event. The event is sent when packets packets are been received.
    /// </summary>
    [Serializable]
    public class ParsedSerialDataEventArgs : EventArgs
    {
        #region  Private Data Members

        // Defines the member to hold data from the port.
        private SerialInfoPacket m_Data;
        #endregion

        #region Constructor

        /// <summary>
        /// Construct event argument with data received from serial port.
        /// </summary>
        /// <param name="data">
        /// Representing the data from serial port.
        /// </param>
        public ParsedSerialDataEventArgs(SerialInfoPacket data)
        {
            // Assigned without any check, so whatever the caller passes, null included where
            // allowed, is what handlers receive; nothing else writes this field afterwards.
            m_Data = data;
        }
        #endregion

        #region Property

        /// <summary>
        /// Get the data parsed from serial port.
        /// </summary>
        public SerialInfoPacket Data
        {
            get
            {
                return m_Data;
            }
        }
        #endregion
    }
}
