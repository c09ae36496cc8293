using Ixdalin.GLM100C.MTProtocolHandler;
using System;

namespace Ixdalin.GLM100C.CommunicationHandler
{
    /// <summary>
    /// The event argument holding measurement sync container data
    /// </summary>
    [Serializable]
    public class BTMeasurementDataEventArgs : EventArgs
    {        
        private SyncContainerPacket m_BTData;

        /// <summary>
        /// Parameterized constructor encapsulating sync container data packet
        /// </summary>
        /// <param name="data">Measurement sync container packet</param>
        public BTMeasurementDataEventArgs(SyncContainerPacket data)
        {
            m_BTData = data;
        }

        /// <summary>
        /// Gets measurement sync container packet
        /// </summary>
        public SyncContainerPacket MeasurementData
        {
            get { return m_BTData; }
        }
    }

    /// <summary>
    /// Bluetooth Event data for saved measurements
    /// </summary>
    public class BTSavedMeasurementDataEventArgs : EventArgs
    {
        private ExchangeDataContainerPacket m_BTData;

        /// <summary>
        /// Parameterized constructor encapsulating exchange data container packet
        /// </summary>
        /// <param name="data">Saved measurement exchange data container packet</param>
        public BTSavedMeasurementDataEventArgs(ExchangeDataContainerPacket data)
        {
            m_BTData = data;
        }

        /// <summary>
        /// Gets BT data packet
        /// </summary>
        public ExchangeDataContainerPacket MeasurementData
        {
            get { return m_BTData; }
        }

    }
}
