/*
 * Carries one parsed packet to handlers of a data event. The constructor stores the packet, and
 * the read-only Data property hands the same value back with nothing else in between.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Creates an object to contain DataReceived event parameters for the
    /// DataReceived event. The event is sent when packets packets are been received.
    /// </summary>
    [Serializable]
    public class ParsedBTDataEventArgs : EventArgs
    {
        #region Private Data Members

        // Defines the member to hold data from the port.
        private SyncContainerPacket m_BTData;
        #endregion

        #region Constructor

        /// <summary>
        /// Construct event argument with data received from serial port.
        /// </summary>
        /// <param name="data">
        /// Representing the data from serial port.
        /// </param>
        public ParsedBTDataEventArgs(SyncContainerPacket data)
        {
            // No check is made here, so whatever is passed, null included where the type allows
            // it, is what Data later returns.
            m_BTData = data;
        }
        #endregion

        #region Property

        /// <summary>
        /// Get the data parsed from serial port.
        /// </summary>
        public SyncContainerPacket Data
        {
            get
            {
                return m_BTData;
            }
        }
        #endregion
    }
}
