using System;
using System.Collections.ObjectModel;

namespace Ixdalin.GLM100C.MTProtocolHandler
{

    [Serializable()]
    public class ParsedBTDataExchangeEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed <see cref="ExchangeDataContainerPacket" />
        /// </summary>
        private ExchangeDataContainerPacket m_BTData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedBTDataExchangeEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedBTDataExchangeEventArgs(ExchangeDataContainerPacket data)
        {
            m_BTData = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public ExchangeDataContainerPacket Data
        {
            get { return m_BTData; }
        }
    }

    /// <summary>
    /// Parsed Device Settings Data Event Args
    /// </summary>
    public class ParsedDeviceSettingsDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed data <see cref="Data" />
        /// </summary>
        private DeviceSettingsPacket m_Data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedDeviceSettingsDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedDeviceSettingsDataEventArgs(DeviceSettingsPacket data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public DeviceSettingsPacket Data
        {
            get { return m_Data; }
        }
    }
}
