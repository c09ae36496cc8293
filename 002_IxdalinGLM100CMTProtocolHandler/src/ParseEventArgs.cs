using System;
using System.Collections.ObjectModel;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Parsed sensor data event argument.
    /// </summary>
    [Serializable()]
    public class ParsedBTDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed <see cref="SyncContainerPacket" />
        /// </summary>
        private SyncContainerPacket m_BTData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedBTDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedBTDataEventArgs(SyncContainerPacket data)
        {
            m_BTData = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public SyncContainerPacket Data
        {
            get { return m_BTData; }
        }
    }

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
    /// Parsed sensor data event argument.
    /// </summary>
    [Serializable()]
    public class ParsedDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed <see cref="SyncContainerPacket" /> collection
        /// </summary>
        private ReadOnlyCollection<SyncContainerPacket> m_Data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedDataEventArgs(ReadOnlyCollection<SyncContainerPacket> data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public ReadOnlyCollection<SyncContainerPacket> Data
        {
            get { return m_Data; }
        }
    }

    /// <summary>
    /// Parsed Device Info String Data Event Args
    /// </summary>
    [Serializable()]
    public class ParsedDeviceInfoStringDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed data <see cref="Data" />
        /// </summary>
        private string m_Data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedDeviceInfoStringDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedDeviceInfoStringDataEventArgs(string data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public string Data
        {
            get { return m_Data; }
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

    /// <summary>
    /// Parsed Unit Settings Data Event Args
    /// </summary>
    [Serializable()]
    public class ParsedDeviceUnitSettingsDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed data <see cref="DeviceUnitSettingsPacket" />
        /// </summary>
        private DeviceUnitSettingsPacket m_Data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedDeviceUnitSettingsDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedDeviceUnitSettingsDataEventArgs(DeviceUnitSettingsPacket data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public DeviceUnitSettingsPacket Data
        {
            get { return m_Data; }
        }
    }

    /// <summary>
    /// Parsed MTProtocol Version Data Event Args
    /// </summary>
    [Serializable()]
    public class ParsedMTProtocolVersionDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed data <see cref="MTProtocolPacket" />
        /// </summary>
        private MTProtocolPacket m_Data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedMTProtocolVersionDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedMTProtocolVersionDataEventArgs(MTProtocolPacket data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public MTProtocolPacket Data
        {
            get { return m_Data; }
        }
    }

    /// <summary>
    /// Parsed Payload Data Event Args
    /// </summary>
    [Serializable()]
    public class ParsedPayloadDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed data <see cref="PayloadPacket" />
        /// </summary>
        private PayloadPacket m_Data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedPayloadDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedPayloadDataEventArgs(PayloadPacket data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public PayloadPacket Data
        {
            get { return m_Data; }
        }
    }

    /// <summary>
    /// Parsed Serial Data Event Args
    /// </summary>
    [Serializable()]
    public class ParsedSerialDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed data <see cref="SerialInfoPacket" />
        /// </summary>
        private SerialInfoPacket m_Data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedSerialDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedSerialDataEventArgs(SerialInfoPacket data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public SerialInfoPacket Data
        {
            get { return m_Data; }
        }
    }

    /// <summary>
    /// Parsed Upload Block Data Event Args
    /// </summary>
    [Serializable()]
    public class ParsedUploadBlockDataEventArgs : EventArgs
    {
        /// <summary>
        /// Internal variable to store the parsed data <see cref="UploadBlockPacket" />
        /// </summary>
        private UploadBlockPacket m_Data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsedUploadBlockDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">Parsed Data.</param>
        public ParsedUploadBlockDataEventArgs(UploadBlockPacket data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Gets the parsed Data.
        /// </summary>
        public UploadBlockPacket Data
        {
            get { return m_Data; }
        }
    }
}
