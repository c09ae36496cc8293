/*
 * Wraps one parsed SyncContainerPacket so the bridge can pass it to user-interface subscribers
 * through the MeasurementDataReceived event. The packet is set once in the constructor and exposed
 * through a read-only property.
 */
using System;
using Ixdalin.GLM100C.MTProtocolHandler;

namespace Ixdalin.GLM100C.CommunicationHandler
{
    /// <remarks>
    /// The Generic <see cref="EventArgs" /> based on <see cref="SyncContainerPacket" />. 
    /// Used by the Communication Handler Layer to communicate a MeasurementPacket.
    /// </remarks>
    /// <seealso cref="System.EventArgs" />
    [Serializable]
    public class BTMeasurementDataEventArgs : EventArgs
    {
        /// <summary>
        /// The measurement data.
        /// </summary>
        private SyncContainerPacket m_BTData;
        /// <summary>
        /// Initializes a new instance of the <see cref="BTMeasurementDataEventArgs"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public BTMeasurementDataEventArgs(SyncContainerPacket data)
        {
            // The reference is stored as given, without a null check or a copy, so the event
            // carries the same packet object that the parser produced.
            m_BTData = data;
        }
        /// <summary>
        /// Gets the measurement data.
        /// </summary>
        /// <value>
        /// The measurement data.
        /// </value>
        public SyncContainerPacket MeasurementData
        {
            get { return m_BTData; }
        }
    }
}
