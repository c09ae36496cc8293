/*
 * Carries a parsed protocol-version packet to event handlers: the constructor takes it in, the
 * Data property gives it back, and no other member touches it.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Creates an object to contain DataReceived event parameters for the
    /// DataReceived event. The event is sent when packets packets are been received.
    /// </summary>
    [Serializable]
    public class ParsedMTProtocolVersionDataEventArgs : EventArgs
    {
        #region  Private Data Members

        // Defines the member to hold data from the port.
        private MTProtocolPacket m_Data;
        #endregion

        #region Constructor

        /// <summary>
        /// Construct event argument with data received from serial port.
        /// </summary>
        /// <param name="data">
        /// Representing the data from serial port.
        /// </param>
        public ParsedMTProtocolVersionDataEventArgs(MTProtocolPacket data)
        {
            // No validation happens here, so a null argument, if the type permits one, reaches
            // handlers through Data unchanged, and nothing else ever reassigns the field.
            m_Data = data;
        }
        #endregion

        #region Property

        /// <summary>
        /// Get the data parsed from serial port.
        /// </summary>
        public MTProtocolPacket Data
        {
            get
            {
                return m_Data;
            }
        }
        #endregion
    }
}
