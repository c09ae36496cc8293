using Ixdalin.GLM100C.MTProtocolHandler;
using System;

namespace Ixdalin.GLM100C.CommunicationHandler
{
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
