/*
 * Declares a protocol contract with two kinds of methods. The Create methods return request bytes,
 * and the Parse methods take response bytes and return void. As a result, the events and the two
 * read-only properties are the interface's only outputs. Pairs share names, such as
 * CreateLongCommandGetSerialNumber with ParseSerialInformationResponseData and
 * ParsedSerialInfoDataReceived.
 */
using System;
using System.Diagnostics;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public interface IMTProtocol
    {
        byte[]  CreateLongCommandGetMeasurementList(int fromIndex, int toIndex);
        byte[]  CreateLongCommandClearMeasurementList(int fromIndex, int toIndex);
        void    ParseMeasurementResponseData(byte[] data);
        void    ParseSerialInformationResponseData(byte[] data);
        void    ParseDeleteResponseData(byte[] data);
        void    ParsePayloadResponseData(byte[] data);
        void    ParseMTProtocolVersionResponseData(byte[] data);
        void    ParseDeviceUnitSettingsResponseData(byte[] data);
        void    ParseDeviceRealTimeClockResponseData(byte[] data);
        void    ParseDeviceInfoStringResponseData(byte[] data);
        void    ParseUploadBlockResponseData(byte[] data);
        void    ParseBTMeasureData(byte[] data);
        byte[]  CreateLongCommandGetDeviceUnitSettings();
        byte[]  CreateLongCommandGetSerialNumber();
        byte[]  CreateLongCommandGetPayloadSize();
        byte[]  CreateLongCommandGetMTProtocolVersion();
        byte[]  CreateLongCommandGetDeviceRealTimeClock();
        byte[]  CreateLongCommandGetDeviceInfoString();
        /// <summary>
        /// The BlockType value places the block as FirstBlock, MiddleBlock, LastBlock or Reset,
        /// which are 0 to 3.
        /// </summary>
        byte[]  CreateLongCommandGetUploadBlock(int blockNumber, BlockType blockType, byte[] data);
        byte[]  CreateLongCommandSetDeviceMaster(bool is85cmd);
        byte[]  CreateLongCommandGetDeviceSettings();
        byte[]  CreateLongCommandSetDeviceAsMaster50C();
        byte[]  CreateLongCommandGetSavedMeasurement50C(int index);
        byte[]  CreateLongCommandGetSavedMeasurementAdditionalInfo120C(int index, bool timestampRequest);

        event EventHandler<ParsedDataEventArgs> ParsedMeasurementDataReceived;
        event EventHandler<ParsedSerialDataEventArgs> ParsedSerialInfoDataReceived;
        /// <summary>
        /// Both this event and ParsedRealTimeClockResponseStatusReceived use plain EventArgs, so
        /// they signal that a response came but carry no parsed data.
        /// </summary>
        event EventHandler<EventArgs> ParsedDeleteResponseStatusReceived;
        event EventHandler<ParsedPayloadDataEventArgs> ParsedPayloadInfoDataReceived;
        event EventHandler<ParsedMTProtocolVersionDataEventArgs> ParsedMTProtocolVersionDataReceived;
        event EventHandler<ParsedDeviceUnitSettingsDataEventArgs> ParsedDeviceUnitSettingsDataReceived;
        event EventHandler<EventArgs> ParsedRealTimeClockResponseStatusReceived;
        event EventHandler<ParsedDeviceInfoStringDataEventArgs> ParsedDeviceInfoStringDataReceived;
        event EventHandler<ParsedUploadBlockDataEventArgs> ParsedUploadBlockResponseReceived;

        event EventHandler<ParsedBTDataEventArgs> ParsedBluetoothDataReceived;
        event EventHandler<EventArgs> Receive80aCmd;
        event EventHandler<ParsedBTDataExchangeEventArgs> ParsedSavedDataReceived;
        
        /// <summary>
        /// Only a getter is declared, so callers can read or control the Stopwatch but cannot
        /// replace it through this interface.
        /// </summary>
        Stopwatch StopWatchInstance { get; }
        /// <summary>
        /// Implementations must match this exact lowerCamel name, because interface members are
        /// bound by name.
        /// </summary>
        int lastSavedMeasurementIndex { get; }
    }
}
