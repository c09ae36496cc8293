/*
 * Carries a batch of parsed packets to handlers of a data event, as a read-only collection that
 * the constructor stores and the Data property returns unchanged.
 */
using System;
using System.Collections.ObjectModel;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Creates an object to contain DataReceived event parameters for the
    /// DataReceived event. The event is sent when packets packets are been received.
    /// </summary>
    [Serializable]
    public class ParsedDataEventArgs : EventArgs
    {
        #region  Private Data Members

        // Defines the member to hold data from the port.
        private ReadOnlyCollection<SyncContainerPacket> m_Data;
        #endregion

        #region Constructor

        /// <summary>
        /// Construct event argument with data received from serial port.
        /// </summary>
        /// <param name="data">
        /// Representing the data from serial port.
        /// </param>
        public ParsedDataEventArgs(ReadOnlyCollection<SyncContainerPacket> data)
        {
            // Only the reference is kept. A ReadOnlyCollection wraps its source list, so later
            // changes made to that list through other references show up in Data. Null is stored
            // without a check.
            m_Data = data;
        }
        #endregion

        #region Property
        /// <summary>
        /// Get the data parsed from serial port.
        /// </summary>
        public ReadOnlyCollection<SyncContainerPacket> Data
        {
            get
            {
                return m_Data;
            }
        }
        #endregion
    }
}
