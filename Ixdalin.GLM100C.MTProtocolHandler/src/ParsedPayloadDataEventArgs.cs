/*
 * Carries a parsed payload packet to handlers of a data event, set once in the constructor and
 * read back through the getter-only Data property.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Creates an object to contain DataReceived event parameters for the
    /// DataReceived event. The event is sent when packets packets are been received.
    /// </summary>
    [Serializable]
    public class ParsedPayloadDataEventArgs : EventArgs
    {
        #region  Private Data Members

        // Defines the member to hold data from the port.
        private PayloadPacket m_Data;
        #endregion

        #region Constructor

        /// <summary>
        /// Construct event argument with data received from serial port.
        /// </summary>
        /// <param name="data">
        /// Representing the data from serial port.
        /// </param>
        public ParsedPayloadDataEventArgs(PayloadPacket data)
        {
            // Kept exactly as passed, with no null check. Only this constructor assigns the field,
            // so the argument cannot be replaced after the event object is created.
            m_Data = data;
        }
        #endregion

        #region Property

        /// <summary>
        /// Get the data parsed from serial port.
        /// </summary>
        public PayloadPacket Data
        {
            get
            {
                return m_Data;
            }
        }
        #endregion
    }
}
