/*
 * Turns requests for a laser distance meter into checksummed command frames, and turns the
 * device's reply frames back into typed packets that are handed out through events. Each request
 * builder assembles a frame of mode byte 0xC0, a command byte, a payload length and the payload.
 * It passes that frame to CreateLongRequestPacket, which attaches a CRC8 from CalculateChecksum
 * computed over the whole frame. Each reply parser except ParseBTMeasureData checks the frame
 * length, the status in byte 0 and a trailing CRC8 over all earlier bytes, then slices the payload
 * from byte 2 and raises one event. Calls share state: a static device clock value and stopwatch,
 * set when a clock reply is parsed and later used to date measurements, and two flags set by the
 * master-mode requests that decide how live Bluetooth frames are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection; 
using System.Globalization; 
using Ixdalin.GLM100C.Logger;


namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// The MTProtocol class is as a wrapper defining high level driver logic
    /// for establishing commands & handover response event
    /// </summary>
    public partial class MTProtocol : IMTProtocol
    {

        #region Local Variables

        /// <summary>
        /// Byte length of one measurement container in a list reply or in a non-85 Bluetooth frame.
        /// CreateSyncContainerResponsePacket reads offsets 0 to 29 of a container, and
        /// ParseSyncContainerResponsePacket walks list replies in strides of this size.
        /// </summary>
        private const int SYNCCONTAINERSIZE = 33;
        /// <summary>
        /// Length of the measurement block taken from a Bluetooth frame while IsCommand85 is set.
        /// ParseBTMeasureData slices exactly this many bytes starting at byte 0, so the three
        /// header bytes are inside it, and CreateSyncContainerResponsePacketFor50C reads offsets 3
        /// to 18.
        /// </summary>
        private const int SYNCCONTAINERSIZE_50C = 20;
        /// <summary>
        /// This size and the next two are used as moduli. A reply passes the length test only when
        /// its length modulo the size equals the rest-byte count. For example, a serial reply of 29
        /// payload bytes plus 3 is 32 bytes long, and 32 % 29 == 3.
        /// </summary>
        private const int SERIALCONTAINERSIZE = 29;
        private const int PAYLOADCONTAINERSIZE = 8;
        private const int MTPROTOCOLCONTAINERSIZE = 6;

        private const int DEVICEUNITCONTAINERSIZE = 11;
        private const int DEVICEREALTIMECLOCKCONTAINERSIZE = 4;
     
        /// <summary>
        /// Compared with the frame length minus the three rest bytes, so an upload block reply must
        /// be exactly four bytes long: status, length, one result byte and the checksum.
        /// </summary>
        private const int UPDATEBLOCK_CONTAINERSIZE = 1;

        /// <summary>
        /// The bytes around every payload in a reply: byte 0 is the status, byte 1 the payload
        /// length, and the final byte the CRC8. A reply with n payload bytes is therefore n + 3
        /// bytes long.
        /// </summary>
        private const int RESPONSEPACKET_RESTBYTESSIZE = 3;
        /// <summary>
        /// Minimum surplus for the device info reply. ParseDeviceInfoStringResponseData rejects any
        /// frame of this many bytes or fewer, so the shortest accepted frame is three bytes.
        /// </summary>
        private const int RESPONSEPACKET_DEVICEINFO_RESTBYTESSIZE = 2;
        /// <summary>
        /// Measurement list replies carry two header bytes before the containers, in addition to
        /// the three rest bytes. One container therefore gives a 33 + 5 = 38 byte frame, and 38 %
        /// 33 == 5.
        /// </summary>
        private const int SYNCCONTAINER_RESPONSEPACKET_RESTBYTESSIZE = 5;

        /// <summary>
        /// ComputeByteCRC8 XORs this value into the CRC register whenever the register's top bit
        /// differs from the current data bit. Every request checksum and every reply check depends
        /// on it, so a different value makes every reply fail with ChecksumMismatchException.
        /// </summary>
        private static int GENERATORPOLYNOMIAL = 0xA6;


        /// <summary>
        /// Device clock seconds from the last parsed clock reply. The field is static, so all
        /// instances share it, and every constructor call resets it to zero. Both container parsers
        /// subtract each measurement's timestamp from it.
        /// </summary>
        private static uint m_DeviceRealTimeClockSeconds = 0;
        /// <summary>
        /// Restarted from zero whenever a clock reply is parsed, so its elapsed time says how long
        /// ago the shared clock value arrived. Like the clock value, it is shared by all instances.
        /// </summary>
        private static Stopwatch m_StopWatch = new Stopwatch();

        /// <summary>
        /// Shared logger for the ENTRY, EXIT and ERROR events of every method. Nothing is logged
        /// unless EnableAppLogger is true and this field is non-null, so both must be set for any
        /// output.
        /// </summary>
        public static ApplicationLogger AppLogger;
        public static bool EnableAppLogger = false;

        #endregion Local Variables

        #region Properties

        /// <summary>
        /// Exposes the static stopwatch itself. Callers therefore see the same object that the
        /// clock parser stops, resets and restarts, and any change they make to it shifts the dates
        /// of later measurements.
        /// </summary>
        public Stopwatch StopWatchInstance
        {
            get
            {
                return m_StopWatch;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The event triggered when a data received for the parsed measurement
        /// </summary>
        public event EventHandler<ParsedDataEventArgs> ParsedMeasurementDataReceived;

        /// <summary>
        /// The event triggered on receiving the serial number of the device
        /// </summary>
        public event EventHandler<ParsedSerialDataEventArgs> ParsedSerialInfoDataReceived;

        /// <summary>
        /// The event triggered when a status ack has received for delete measurement list data response
        /// </summary>
        public event EventHandler<EventArgs> ParsedDeleteResponseStatusReceived;

        /// <summary>
        /// The event triggered when a payload data received
        /// </summary>
        public event EventHandler<ParsedPayloadDataEventArgs> ParsedPayloadInfoDataReceived;

        /// <summary>
        /// The event triggered when mt protocol version data received
        /// </summary>
        public event EventHandler<ParsedMTProtocolVersionDataEventArgs> ParsedMTProtocolVersionDataReceived;

        /// <summary>
        /// The event triggered when the angle unit & measurement unit settings data received
        /// </summary>
        public event EventHandler<ParsedDeviceUnitSettingsDataEventArgs> ParsedDeviceUnitSettingsDataReceived;

        /// <summary>
        /// The event triggered when a status ack has received for realtime clock response
        /// </summary>
        public event EventHandler<EventArgs> ParsedRealTimeClockResponseStatusReceived;

        /// <summary>
        /// The event triggered when a device info string has received
        /// </summary>
        public event EventHandler<ParsedDeviceInfoStringDataEventArgs> ParsedDeviceInfoStringDataReceived;

        /// <summary>
        /// The event triggered when upload block has received
        /// </summary>
        public event EventHandler<ParsedUploadBlockDataEventArgs> ParsedUploadBlockResponseReceived;
        /// <summary>
        /// The event triggered when a BT measurement data is received
        /// </summary>
        public event EventHandler<ParsedBTDataEventArgs> ParsedBluetoothDataReceived; 

        /// <summary>
        /// Raised, instead of a measurement event, for the first Bluetooth frame that
        /// ParseBTMeasureData receives after CreateLongCommandSetDeviceMaster has set IsCommand80a.
        /// It carries no data from the frame.
        /// </summary>
        public event EventHandler<EventArgs> Receive80aCmd;
        #endregion

        #region Local Variables

        /// <summary>
        /// Per-instance flag. CreateLongCommandSetDeviceMaster sets it, and ParseBTMeasureData
        /// clears it when it takes the next frame as the reply to that command.
        /// </summary>
        private bool IsCommand80a = false;
        /// <summary>
        /// Static, so one call on any instance switches every instance between the 20-byte and
        /// 37-byte frame layouts in ParseBTMeasureData and between the two code mappings in
        /// GetMeasurementUnitType. Within this class only CreateLongCommandSetDeviceMaster(false)
        /// sets it back to false.
        /// </summary>
        private static bool IsCommand85 = false;

        #endregion

        #region Constructor


        /// <summary>
        /// MTProtocol constructor
        /// </summary>
        public MTProtocol()
        {
            // Resets the shared clock value but leaves the shared stopwatch untouched. Until the
            // next clock reply is parsed, a new instance dates measurements against a clock of
            // zero.
            m_DeviceRealTimeClockSeconds = 0;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// This method creates a long command request packet for the mode: GET_MEASUREMENT_LIST commmand: 81
        /// </summary>
        /// <param name="fromIndex">from-index</param>
        /// <param name="toIndex">to-index</param>
        /// <returns>returns w/ byte array</returns>
        public byte[] CreateLongCommandGetMeasurementList(int fromIndex, int toIndex)
        {
            // Every method repeats this pattern: log only when the switch is on and a logger is
            // assigned, at entry, at exit and in catch blocks. The MethodBase reflection calls run
            // only when logging is active.
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            // The mode byte of every request is 0x40 | 0x80 = 0xC0. ParseBTMeasureData later looks
            // for the same value, 192, in byte 0 of Bluetooth frames.
            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            byte command = 0x51;
            byte[] data = new byte[2];
            // The (byte) casts keep only the low eight bits, so indexes must lie between 0 and
            // 255. For example, 300 is sent as 44, which silently selects a different range.
            data[0] = (byte)fromIndex;
            data[1] = (byte)toIndex;
            // Frame that goes into the CRC: mode, command, payload length and payload. With
            // fromIndex 1 and toIndex 10 it reads C0 51 02 01 0A, and CalculateChecksum runs over
            // all five bytes.
            byte[] checksumData = new byte[5];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = Convert.ToByte(data.Length);
            checksumData[3] = data[0];
            checksumData[4] = data[1];

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            
            // Argument order matters here. The two index bytes go in as the packet payload, and
            // the five-byte frame goes in as the CRC input, because CreateLongRequestPacket's
            // third parameter is the payload and its fourth is what gets checksummed.
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: GET_COMPONENT_VERSIONS commmand: 04
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandGetMTProtocolVersion()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            byte command = 0x04;
            // With no payload, the frame is just mode, command and a zero length byte, C0 04 00,
            // and the CRC is taken over those three bytes.
            byte[] checksumData = new byte[3];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = 0; // payload length

            // null stands for "no payload" and reaches LongRequestPacket as its data argument. The
            // CRC still comes from the three-byte frame built above.
            byte[] data = null;

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: GET_MEASUREMENT_LIST_SIZE commmand: 00
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandGetPayloadSize()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            // Command 0x00 gives the frame C0 00 00. The CRC register starts at 0xAA, so the
            // checksum of these bytes is set by that start value and the polynomial, not by the
            // bytes alone.
            byte command = 0x00;
            byte[] checksumData = new byte[3];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = 0; // payload length
            byte[] data = null;

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: GET_REAL_TIME_CLOCK commmand: 15
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandGetDeviceRealTimeClock()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            // Frame C0 0F 00. The shared stopwatch used for measurement dates is started by
            // parsing the reply, not by building this request.
            byte command = 0x0F;
            byte[] checksumData = new byte[3];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = 0; // payload length
            byte[] data = null;

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: GET_SERIAL_NUM commmand: 06
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandGetSerialNumber()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            // Frame C0 06 00. Like the other requests without a payload, it differs from them only
            // in the command byte, and so in its CRC.
            byte command = 0x06;
            byte[] checksumData = new byte[3];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = 0; // payload length
            byte[] data = null;

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for reading the device unit settings, commmand: 0x53
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandGetDeviceUnitSettings()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            // Frame C0 53 00. The matching parser reads only payload bytes 5 and 6 of whatever
            // reply arrives.
            byte command = 0x53;
            byte[] checksumData = new byte[3];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = 0; // payload length
            byte[] data = null;

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: CLEAR_MEASUREMENT_LIST commmand: 52
        /// </summary>
        /// <param name="fromIndex">from-index</param>
        /// <param name="toIndex">to-index</param>
        /// <returns></returns>
        public byte[] CreateLongCommandClearMeasurementList(int fromIndex, int toIndex)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             
             

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            // Same layout as the list request but with command 0x52. Indexes 1 and 10 give the
            // frame C0 52 02 01 0A, and both indexes are cut to their low byte in the same way.
            byte command = 0x52;
            byte[] data = new byte[2];
            data[0] = (byte)fromIndex;
            data[1] = (byte)toIndex;
            byte[] checksumData = new byte[5];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = Convert.ToByte(data.Length);
            checksumData[3] = data[0];
            checksumData[4] = data[1];

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: GET_BLOCK_SIZE = 0x3A commmand: 58
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandGetDeviceInfoString()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            // Frame C0 3A 00, with no payload. As in every builder, the CRC covers the three frame
            // bytes.
            byte command = 0x3A;
            byte[] checksumData = new byte[3];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = 0; // payload length
            byte[] data = null;

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: UPLOAD_BLOCK = 0x3B commmand: 59
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandGetUploadBlock(int blockNumber, BlockType blockType, byte[] chunkData)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            byte command = 0x3B;

            // Only four bits carry the block number, so it wraps modulo 16: block 18 is sent as 2.
            // A negative blockNumber keeps its sign through %, and the unchecked casts that follow
            // reduce it to a nibble pattern.
            blockNumber = blockNumber % 16;
            // The high nibble holds the block number and the low nibble the block type. Block 2
            // with a type value of 1 gives 0x21. A type value above 15 would also set bits in the
            // block-number nibble.
            byte block_num_dt = (byte)((byte)blockNumber << 4);
            byte block_num_Type = 0;
            block_num_Type |= block_num_dt;
            block_num_Type |= (byte)blockType;

            // The payload is the block byte, the chunk length, then the chunk. chunkData must not
            // be null, and must be at most 253 bytes so that both the chunk length and the payload
            // length (chunk + 2) fit in one byte; the (byte) casts truncate longer lengths.
            byte[] data = new byte[2 + chunkData.Length];
            data[0] = block_num_Type;
            data[1] = (byte)chunkData.Length;
            // An empty chunk is accepted and gives a two-byte payload of block byte and a zero
            // length.
            if (chunkData.Length > 0)
            {
                Array.Copy(chunkData, 0, data, 2, chunkData.Length);
            }
            // Full frame for the CRC: mode, 0x3B, payload length, then the payload. A four-byte
            // chunk for block 2 with type 1 gives C0 3B 06 21 04 followed by the four chunk bytes.
            byte[] checksumData = new byte[3 + data.Length];
            checksumData[0] = mode;
            checksumData[1] = command;
            checksumData[2] = (byte)data.Length;
            Array.Copy(data, 0, checksumData, 3, data.Length);

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, checksumData);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: ACTIVATE_BM80_MASTER_SLAVE = 0x50
        /// commmand: 80 for 40 & 70 series devices: 85 for 50 series devices
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandSetDeviceMaster(bool is85cmd)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            // Arms the flag so that the next Bluetooth frame passed to ParseBTMeasureData on this
            // instance is taken as the reply to this command. That frame raises Receive80aCmd
            // rather than a measurement event.
            IsCommand80a = true;
            // Also selects the frame layout that ParseBTMeasureData and GetMeasurementUnitType use
            // from now on. Because the field is static, the choice applies to every instance.
            IsCommand85 = is85cmd;

            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            byte command = is85cmd ? (byte)0x55 : (byte)0x50;

            // Payload byte 0 starts as 0x20 | 0x40 = 0x60, and byte 1 stays 0. In the 85 case the
            // next step replaces the first byte with 0x01.
            const byte master_conf = 0x20;
            byte[] data = new byte[2];
            data[0] |= master_conf;
            data[0] |= is_long_cmd;

            data[0] = is85cmd ? (byte)0x01 : data[0];
            // Frame for the CRC: C0 50 02 60 00 in the non-85 case and C0 55 02 01 00 in the 85
            // case. rfb[3] repeats the 0x01 choice already made in data[0], so the payload and the
            // checksummed frame agree on both paths.
            byte[] rfb = new byte[5];
            rfb[0] = mode;
            rfb[1] = command;
            rfb[2] = (byte)data.Length;
            rfb[3] = is85cmd ? (byte)0x01 : data[0];
            rfb[4] = data[1];

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, rfb);
        }

        /// <summary>
        /// This method creates a long command request packet for the mode: ACTIVATE_BM80_MASTER_SLAVE = 0x50
        /// commmand: 85 for 50 series devices
        /// </summary>
        /// <returns></returns>
        public byte[] CreateLongCommandSetDeviceAsMaster50C()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            // Unlike CreateLongCommandSetDeviceMaster(true), this sets only the 85 layout flag and
            // leaves IsCommand80a untouched. The next Bluetooth frame is therefore parsed as a
            // measurement rather than taken as a reply. Its payload byte stays 0x60, so the frame
            // is C0 55 02 60 00.
            IsCommand85 = true;
            byte mode = 0x00;
            const byte is_long_cmd = 0x40;
            const byte command_num = 0x80;
            mode |= is_long_cmd;
            mode |= command_num;
            byte command = 0x55;

            const byte master_conf = 0x20;
            byte[] data = new byte[2];
            data[0] |= master_conf;
            data[0] |= is_long_cmd;

            byte[] rfb = new byte[5];
            rfb[0] = mode;
            rfb[1] = command;
            rfb[2] = (byte)data.Length;
            rfb[3] = data[0];
            rfb[4] = data[1];
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return CreateLongRequestPacket(mode, command, data, rfb);
        }

        #endregion Public Methods

        #region Response Parsing Methods

        /// <summary>
        /// This method create a payloado response object for the response data received w/ byte array
        /// </summary>
        /// <param name="data">payload data</param>
        public void ParsePayloadResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // The payload plus the three rest bytes must be a multiple of 8 plus 3, e.g. 11
                // bytes for an 8-byte payload. Byte 1 is not compared with the real frame length;
                // if it claims more bytes than remain, CreateSubArray throws ArgumentException
                // from Array.Copy.
                if ((data.Length % PAYLOADCONTAINERSIZE) != RESPONSEPACKET_RESTBYTESSIZE)
                {

                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }

                // Only the low six bits of byte 0 form the status. Status is checked before the
                // checksum, so a frame with both a bad status and a bad CRC is reported as a
                // StatusException.
                Status status = GetStatus(data[0]);
                if (status != Status.PacketOkNoError)
                {
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }


                // CRC8 over every byte except the last, status and length included, compared with
                // that last byte. CompareTo returns 0 only when the two bytes are equal.
                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    throw new ChecksumMismatchException
                            (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }


                // A zero length is rejected with a plain Exception rather than one of the typed
                // exceptions. A caller that catches only ImproperDataException, StatusException or
                // ChecksumMismatchException does not see it.
                byte dataLength = data[1];
                int length = Convert.ToInt32(dataLength);
                if (length > 0)
                {
                    byte[] responseData = CreateSubArray(data, 2, length);
                    // ParsePayloadInfoPacket reads payload bytes 4 to 7, so a payload shorter than
                    // 8 bytes throws from CreateSubArray there.
                    PayloadPacket payloadResponsePacket = ParsePayloadInfoPacket(responseData);
                    // The event is raised synchronously inside the try. An exception thrown by a
                    // handler therefore lands in the catch below and is logged and rethrown like a
                    // parsing failure.
                    if (ParsedPayloadInfoDataReceived != null)
                    {
                        ParsedPayloadInfoDataReceived(this, new ParsedPayloadDataEventArgs(payloadResponsePacket));
                    }
                }
                else
                {
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                // A bare throw rethrows the same exception object, so callers receive the typed
                // exception with its original stack trace after it has been logged.
                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// This method create a mtprotocol object for the response data received w/ byte array
        /// </summary>
        /// <param name="data">mtprotocol version data</param>
        public void ParseMTProtocolVersionResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // A six-byte version payload gives a nine-byte frame, and 9 % 6 == 3. A 15-byte
                // frame also passes, and its payload bytes past the sixth are never read.
                if ((data.Length % MTPROTOCOLCONTAINERSIZE) != RESPONSEPACKET_RESTBYTESSIZE)
                {

                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }


                // Same order as the other parsers: length, status, CRC, then payload length. Each
                // failure throws before any event is raised.
                Status status = GetStatus(data[0]);

                if (status != Status.PacketOkNoError)
                {
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }



                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    throw new ChecksumMismatchException
                            (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                byte dataLength = data[1];
                int length = Convert.ToInt32(dataLength);
                if (length > 0)
                {
                    byte[] responseData = CreateSubArray(data, 2, length);
                    // Payload bytes 0 to 5 become the six version numbers in order: Main, Sub,
                    // Bug, then the three Proj values.
                    MTProtocolPacket mtProtocolResponsePacket = ParseMTProtocolPacket(responseData);
                    if (ParsedMTProtocolVersionDataReceived != null)
                    {
                        ParsedMTProtocolVersionDataReceived(this, new ParsedMTProtocolVersionDataEventArgs(mtProtocolResponsePacket));
                    }
                }
                else
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "No data in response", "No data in response"));
                    }

                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// This method creates a device unit object for the response data received w/ byte array
        /// </summary>
        /// <param name="data">device unit data</param>
        public void ParseDeviceUnitSettingsResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // An 11-byte payload gives a 14-byte frame, and 14 % 11 == 3. The length is logged
                // here and again in the catch block when it is wrong.
                if ((data.Length % DEVICEUNITCONTAINERSIZE) != RESPONSEPACKET_RESTBYTESSIZE)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Improper data received", "Improper data received"));
                    }
                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }

                Status status = GetStatus(data[0]);

                if (status != Status.PacketOkNoError)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, status.ToString(), status.ToString()));
                    }

                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }

                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Checksum Mismatch", "Checksum Mismatch"));
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                byte dataLength = data[1];
                int length = Convert.ToInt32(dataLength);
                if (length > 0)
                {
                    byte[] responseData = CreateSubArray(data, 2, length);
                    // Only payload bytes 5 and 6 are read, for the angle unit and the metric unit.
                    // Either converter throws if its byte is not a defined enum value, and the
                    // event is then not raised.
                    DeviceUnitSettingsPacket deviceUnitPacket = ParseDeviceUnitSettingsPacket(responseData);
                    if (ParsedDeviceUnitSettingsDataReceived != null)
                    {
                        ParsedDeviceUnitSettingsDataReceived(this, new ParsedDeviceUnitSettingsDataEventArgs(deviceUnitPacket));
                    }
                }
                else
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "No data in response", "No data in response"));
                    }

                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// This method creates a realtime clock object for the response data received w/ byte array
        /// </summary>
        /// <param name="data">realtime clock data</param>
        public void ParseDeviceRealTimeClockResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // Four payload bytes give a seven-byte frame (7 % 4 == 3). A longer valid frame
                // such as 11 bytes also passes, and only the first four payload bytes are used.
                if ((data.Length % DEVICEREALTIMECLOCKCONTAINERSIZE) != RESPONSEPACKET_RESTBYTESSIZE)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Improper data received", "Improper data received"));
                    }
                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }

                Status status = GetStatus(data[0]);

                if (status != Status.PacketOkNoError)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, status.ToString(), status.ToString()));
                    }
                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }

                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Checksum Mismatch", "Checksum Mismatch"));
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                byte dataLength = data[1];
                int length = Convert.ToInt32(dataLength);
                // A zero-length reply throws before ParseRealTimeClockInfoPacket runs, so the
                // stored clock and stopwatch keep the state left by the previous reply.
                if (length > 0)
                {
                    byte[] responseData = CreateSubArray(data, 2, length);
                    // The parsed clock is not passed in the event. It is kept in the static field
                    // and the stopwatch, and the event carries an empty EventArgs.
                    ParseRealTimeClockInfoPacket(responseData);
                    if (ParsedRealTimeClockResponseStatusReceived != null)
                    {
                        ParsedRealTimeClockResponseStatusReceived(this, new EventArgs());
                    }
                }
                else
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "No data in response", "No data in response"));
                    }

                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }

                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// This method creates a serial info object for the response data received w/ byte array
        /// </summary>
        /// <param name="data">serial info data</param>
        public void ParseSerialInformationResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // A 29-byte payload gives a 32-byte frame. Only payload bytes 4 to 7 feed the
                // result, so the rest of the container is checked by the CRC but not parsed.
                if ((data.Length % SERIALCONTAINERSIZE) != RESPONSEPACKET_RESTBYTESSIZE)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Improper data received", "Improper data received"));
                    }
                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }

                Status status = GetStatus(data[0]);

                if (status != Status.PacketOkNoError)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, status.ToString(), status.ToString()));
                    }
                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }

                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Checksum Mismatch", "Checksum Mismatch"));
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                byte dataLength = data[1];
                int length = Convert.ToInt32(dataLength);
                if (length > 0)
                {
                    byte[] responseData = CreateSubArray(data, 2, length);
                    SerialInfoPacket serialResponsePacket = ParseSerialInfoPacket(responseData);
                    if (ParsedSerialInfoDataReceived != null)
                    {
                        ParsedSerialInfoDataReceived(this, new ParsedSerialDataEventArgs(serialResponsePacket));
                    }
                }
                else
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "No data in response", "No data in response"));
                    }

                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// This method checks the delete measurement list response & triggers the ParsedDeleteResponseStatusReceived event
        /// </summary>
        /// <param name="data">delete response data</param>
        public void ParseDeleteResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // A delete reply carries no payload, so it must be exactly three bytes: status,
                // length and CRC. Byte 1 is not examined.
                if ((data.Length) != RESPONSEPACKET_RESTBYTESSIZE)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Improper data received", "Improper data received"));
                    }
                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }

                Status status = GetStatus(data[0]);

                if (status != Status.PacketOkNoError)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, status.ToString(), status.ToString()));
                    }

                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }

                // The CRC here covers just the status and length bytes, since those are all the
                // frame holds before the checksum.
                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Checksum Mismatch", "Checksum Mismatch"));
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                // Success carries no data. The event only signals that the length, status and CRC
                // checks passed.
                if (ParsedDeleteResponseStatusReceived != null)
                {
                    ParsedDeleteResponseStatusReceived(this, new EventArgs());
                }
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// This method parse the measurement list response & triggers the MeasurementDataReceived event
        /// </summary>
        /// <param name="data">sync container data</param>
        public void ParseMeasurementResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // Accepted lengths are 5 + 33k, e.g. 38 for one container and 71 for two. For
                // whole containers to be sliced, byte 1 must be 2 + 33k, and since it cannot
                // exceed 255 a reply holds at most seven containers (2 + 33 × 7 = 233).
                if ((data.Length % SYNCCONTAINERSIZE) != SYNCCONTAINER_RESPONSEPACKET_RESTBYTESSIZE)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Improper data received", "Improper data received"));
                    }
                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }

                Status status = GetStatus(data[0]);

                if (status != Status.PacketOkNoError)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, status.ToString(), status.ToString()));
                    }
                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }

                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Checksum Mismatch", "Checksum Mismatch"));
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }


                byte dataLength = data[1];
                int length = Convert.ToInt32(dataLength);
                if (length > 0)
                {

                    List<SyncContainerPacket> syncpacketList = new List<SyncContainerPacket>();
                    // sync_data keeps the two header bytes ahead of the containers.
                    // ParseSyncContainerResponsePacket reads byte 1 of it as MaxIndex and starts
                    // the containers at offset 2.
                    byte[] sync_data = CreateSubArray(data, 2, length);
                    syncpacketList = ParseSyncContainerResponsePacket(sync_data);
                    //Fire event

                    if (ParsedMeasurementDataReceived != null)
                    {
                        // Handlers receive a read-only wrapper over the parsed list, in the order
                        // the containers appear in the frame, empty placeholders included.
                        ParsedMeasurementDataReceived(this, new ParsedDataEventArgs(new ReadOnlyCollection<SyncContainerPacket>(syncpacketList)));
                    }
                }
                else
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "No data in response", "No data in response"));
                    }

                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// This method create a upload block response object for the response data received w/ byte array
        /// </summary>
        /// <param name="data">upload response data</param>
        public void ParseUploadBlockResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // The frame must be exactly four bytes, so the single result byte always sits at
                // index 2.
                if ((data.Length - RESPONSEPACKET_RESTBYTESSIZE) != UPDATEBLOCK_CONTAINERSIZE)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Improper data received", "Improper data received"));
                    }
                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }

                Status status = GetStatus(data[0]);

                if (status != Status.PacketOkNoError)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, status.ToString(), status.ToString()));
                    }
                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }

                // The CRC covers the status byte, the length byte and the result byte.
                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Checksum Mismatch", "Checksum Mismatch"));
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                byte dataLength = data[1];
                int length = Convert.ToInt32(dataLength);
                // Byte 1 must be nonzero, although the result byte is always read from position 2
                // whatever length it states.
                if (length > 0)
                {
                    // data[2] is the single result byte. ParseUploadBlockPacket splits it into
                    // error code and block number, so no sub-array is needed.
                    UploadBlockPacket packet = ParseUploadBlockPacket(data[2]);
                    if (ParsedUploadBlockResponseReceived != null)
                    {
                        ParsedUploadBlockResponseReceived(this, new ParsedUploadBlockDataEventArgs(packet));
                    }
                }
                else
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "No data in response", "No data in response"));
                    }

                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }

                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// This method creates a device info string object for the response data received w/ byte array
        /// </summary>
        /// <param name="data">device info string data</param>
        public void ParseDeviceInfoStringResponseData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // Only a minimum length is enforced because the text has no fixed size. Byte 1 is
                // ignored, and the string runs from byte 2 up to the byte before the CRC.
                if ((data.Length) <= RESPONSEPACKET_DEVICEINFO_RESTBYTESSIZE)
                {
                    throw new ImproperDataException
                        (String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }

                Status status = GetStatus(data[0]);

                if (status != Status.PacketOkNoError)
                {
                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }

                // The CRC is checked over everything before the last byte even when the text part
                // is empty.
                byte csum_d = data[data.Length - 1];
                byte csum = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));

                if (csum.CompareTo(csum_d) != 0)
                {
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                if (data.Length > 2)
                {
                    // Length - 3 drops the status, length and CRC bytes. An 8-byte frame yields a
                    // 5-character string, and a 3-byte frame yields an empty string that is still
                    // passed to the event.
                    byte[] responseData = CreateSubArray(data, 2, data.Length - 3);
                    // ASCII decoding turns any byte above 0x7F into '?', so non-ASCII text from
                    // the device does not survive.
                    string deviceInfo = Encoding.ASCII.GetString(responseData, 0, responseData.Length);
                    if (ParsedDeviceInfoStringDataReceived != null)
                    {
                        ParsedDeviceInfoStringDataReceived(this, new ParsedDeviceInfoStringDataEventArgs(deviceInfo));
                    }
                }
                else
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "No data in response", "No data in response"));
                    }

                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The private method (static) creates long byte array command requst packets
        /// </summary>
        /// <param name="mode">mode</param>
        /// <param name="command">command</param>
        /// <param name="data">data byte array</param>
        /// <param name="checksumData">checksum data byte array</param>
        /// <returns></returns>
        private static byte[] CreateLongRequestPacket(byte mode, byte command, byte[] data,
            byte[] checksumData)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }

            RequestPacket cmd_rfb;
            try
            {
                // Builds the request from mode, command, payload (possibly null) and the CRC8 of
                // the caller's full frame. Any exception from the checksum or the constructor is
                // logged and rethrown.
                cmd_rfb = new LongRequestPacket(mode, command, data, CalculateChecksum(checksumData));
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }

            // The returned bytes are whatever layout LongRequestPacket produces from these parts.
            // The builders never return their own frame arrays, which serve only as CRC input.
            return cmd_rfb.RequestPacketByteArray;
        }

        /// <summary>
        /// The private method (static) parses payload packet
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>returns payload packet</returns>
        private static PayloadPacket ParsePayloadInfoPacket(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                PayloadPacket responsePacket = new PayloadPacket();
                // Payload bytes 0 to 3 are skipped. Bytes 4-5 and 6-7 are read as unsigned 16-bit
                // values in the machine's byte order, little-endian on usual .NET Framework hosts,
                // so the bytes 00 01 give 256.
                responsePacket.RXPayloadSize = BitConverter.ToUInt16(CreateSubArray(data, 4, 2), 0);
                responsePacket.TXPayloadSize = BitConverter.ToUInt16(CreateSubArray(data, 6, 2), 0);

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// The private method (static) parses device unit settings response packet
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>returns device unit settings</returns>
        private static DeviceUnitSettingsPacket ParseDeviceUnitSettingsPacket(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                DeviceUnitSettingsPacket responsePacket = new DeviceUnitSettingsPacket();
                // Needs at least seven payload bytes. Bytes 0 to 4, and any past byte 6, are not
                // read. Each byte is checked against its own enum, so one bad unit byte fails the
                // whole reply.
                responsePacket.AngleUnit = GetAngleUnitType(data[5]);
                responsePacket.MetricUnit = GetMetricUnitType(data[6]);


                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

        }

        /// <summary>
        /// The private method (static) parses realtime clock packet
        /// </summary>
        /// <param name="data">data</param>
        private static void ParseRealTimeClockInfoPacket(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // Order matters here. The stopwatch is stopped and zeroed before the clock value
                // is stored and is started right after, so its elapsed time measures how long ago
                // this reading arrived. If the slice throws, the stopwatch stays stopped and reset
                // and the clock value stays zero.
                m_DeviceRealTimeClockSeconds = 0;
                m_StopWatch.Stop();
                m_StopWatch.Reset();
                m_DeviceRealTimeClockSeconds = BitConverter.ToUInt32(CreateSubArray(data, 0, 4), 0);
                m_StopWatch.Start();

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }


            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

        }

        /// <summary>
        /// The private method (static) parses serial info packet
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>returns serial info packet</returns>
        private static SerialInfoPacket ParseSerialInfoPacket(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                SerialInfoPacket responsePacket = new SerialInfoPacket();
                // Payload bytes 4 to 7 are read as a UInt32 in the machine's byte order. On a
                // little-endian host, 40 E2 01 00 gives 123456.
                responsePacket.SerialNumber = BitConverter.ToUInt32(CreateSubArray(data, 4, 4), 0);
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }



        }

        /// <summary>
        /// The private method (static) parses mtprotocol packet
        /// </summary>
        /// <param name="data">mtprotocol packet</param>
        /// <returns>reutrns mt protocol packet</returns>
        private static MTProtocolPacket ParseMTProtocolPacket(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                MTProtocolPacket responsePacket = new MTProtocolPacket();
                // Each byte becomes an int from 0 to 255. The culture argument does not change a
                // byte-to-int conversion.
                responsePacket.Main = Convert.ToInt32(data[0], CultureInfo.CurrentCulture);
                responsePacket.Sub = Convert.ToInt32(data[1], CultureInfo.CurrentCulture);
                responsePacket.Bug = Convert.ToInt32(data[2], CultureInfo.CurrentCulture);
                responsePacket.ProjMain = Convert.ToInt32(data[3], CultureInfo.CurrentCulture);
                responsePacket.ProjSub = Convert.ToInt32(data[4], CultureInfo.CurrentCulture);
                responsePacket.ProjBug = Convert.ToInt32(data[5], CultureInfo.CurrentCulture);

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// This method (private static) parses sync container packet
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static List<SyncContainerPacket> ParseSyncContainerResponsePacket(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                List<SyncContainerPacket> sync_Containerpacket_list = new List<SyncContainerPacket>();
                // data here is the payload. Byte 0 is not read, byte 1 is copied into MaxIndex of
                // every packet, and the containers start at offset 2.
                int maxIndex = data[1];

                // The loop visits offsets 2, 35, 68 and so on, and each visit needs 33 bytes left.
                // A payload of 2 + 33k yields k packets, and a partial container at the end makes
                // CreateSubArray throw, so no event is raised for that reply.
                for (int count = 2; count < data.Length; count = count + SYNCCONTAINERSIZE)
                {
                    if (count % SYNCCONTAINERSIZE == 2)
                    {
                        byte[] packetData = CreateSubArray(data, count, SYNCCONTAINERSIZE);
                        // A container with list index 0 and a zero distance float at bytes 16-19
                        // counts as empty. A placeholder with index 0 and distance 0 is added
                        // instead, keeping one entry per container and skipping unit and date
                        // parsing, so such a container cannot fail the unit check.
                        if (Convert.ToInt32(packetData[29], CultureInfo.CurrentCulture) == 0 && BitConverter.ToSingle(CreateSubArray(packetData, 16, 4), 0) == 0)
                        {
                            SyncContainerPacket packet = new SyncContainerPacket();
                            packet.MeasurementListIndex = 0;
                            packet.FloatMeasurement = 0;
                            sync_Containerpacket_list.Add(packet);
                        }
                        else
                        {
                            sync_Containerpacket_list.Add(CreateSyncContainerResponsePacket(packetData));
                        }
                    }
                }

                // MaxIndex is set after all containers are parsed, so placeholders receive it too.
                for (int indexVal = 0; indexVal < sync_Containerpacket_list.Count; indexVal++)
                {
                    sync_Containerpacket_list[indexVal].MaxIndex = maxIndex;
                }

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return sync_Containerpacket_list;
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// The private method (static) parses the angle unit type
        /// </summary>
        /// <param name="b">byte</param>
        /// <returns>returns angle unit</returns>
        private static AngleUnitType GetAngleUnitType(byte b)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             
             
            try
            {
                // Enum.Parse on the decimal text of the byte accepts any number, defined or not.
                // The IsDefined check below is what rejects unknown codes, with
                // InvalidAngleUnitTypeException.
                AngleUnitType angleUnitType =
                                (AngleUnitType)Enum.Parse(typeof(AngleUnitType), b.ToString(CultureInfo.CurrentCulture));

                if (!Enum.IsDefined(typeof(AngleUnitType), angleUnitType))
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, "Invalid Angle Unit Type", "Invalid Angle Unit Type"));
                    }
                    throw new InvalidAngleUnitTypeException(String.Format(CultureInfo.CurrentCulture, "Invalid Angle Unit Type"));
                }

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }
                return angleUnitType;
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// The private method parses (static)  the metric unit type
        /// </summary>
        /// <param name="b">byte</param>
        /// <returns>returns metric unit</returns>
        private static MetricUnitType GetMetricUnitType(byte b)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             
             

            try
            {
                // As with the angle unit, any byte parses to an enum value, and only the IsDefined
                // check turns an unknown code into InvalidMetricUnitTypeException.
                MetricUnitType metricUnitType =
                        (MetricUnitType)Enum.Parse(typeof(MetricUnitType), b.ToString(CultureInfo.CurrentCulture));

                if (!Enum.IsDefined(typeof(MetricUnitType), metricUnitType))
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Invalid Metric Unit Type", "Invalid Metric Unit Type"));
                    }
                    throw new InvalidMetricUnitTypeException(String.Format(CultureInfo.CurrentCulture, "Invalid Metric Unit Type"));
                }

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }
                return metricUnitType;
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// The private method  parses (static) the measurement unit type
        /// </summary>
        /// <param name="b">byte</param>
        /// <returns>returns measurement unit</returns>
        private static MeasurementUnitType GetMeasurementUnitType(byte b)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                MeasurementUnitType measurementUnitType;

                // The flag is static and read at parse time, so the same byte maps differently
                // depending on the last master command sent by any instance.
                if (!IsCommand85)
                {
                    //5 least significant bits of the measurement code
                    byte measurementCode = (byte)(b & 31);
                    // For example, code byte 0x41 (65) keeps 65 & 31 = 1, and the upper three bits
                    // are discarded, so bytes differing only in those bits give the same unit.
                    measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                }
                else
                {
                    // In the 85 layout the whole byte is looked up in a fixed table rather than
                    // masked. Any byte not listed maps to 1, the same result as 6.
                    switch (b)
                    {
                        case (byte)6://d 0.000 000.0
                            {
                                byte measurementCode = 1;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)18://d  .000 0000.
                            {
                                byte measurementCode = 2;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)30://d 0.000 0000.
                            {
                                byte measurementCode = 3;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)10://h 0.000 000.0 
                            {
                                byte measurementCode = 6;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)42://h  .000 0000.
                            {
                                byte measurementCode = 7;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)46://h 0.000 0000.
                            {
                                byte measurementCode = 8;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)54://A 0.000 000.0
                            {
                                byte measurementCode = 9;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)62://A .000 000.0
                            {
                                byte measurementCode = 10;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)33://Levelling
                            {
                                byte measurementCode = 4;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }

                        case (byte)88://Auxilary meas
                            {
                                byte measurementCode = 12;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        case (byte)254://cm.mmm m.mmm
                            {
                                byte measurementCode = 0;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                        default://cm.mmm m.mmm
                            {
                                byte measurementCode = 1;
                                measurementUnitType = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measurementCode.ToString(CultureInfo.CurrentCulture));
                                break;
                            }
                    }

                }
                // Rejects codes that have no enum member. In the non-85 branch this can be any
                // value from 0 to 31 that the enum lacks, and the whole container parse then
                // fails.
                if (!Enum.IsDefined(typeof(MeasurementUnitType), measurementUnitType))
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Invalid Measurement Unit Type", "Invalid Measurement Unit Type"));
                    }
                    throw new InvalidMeasurementUnitTypeException(String.Format(CultureInfo.CurrentCulture, "Invalid Measurement Unit Type"));
                }

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return measurementUnitType;
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// The private method parses (static) the device config type
        /// </summary>
        /// <param name="b">byte</param>
        /// <returns>returns device config type</returns>
        private static DeviceConfigType GetDeviceConfigType(byte b)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             
             

            try
            {


                byte configType;
                // Takes bit 6 only, so the result is 0 or 1: 0x40 and 0xC5 give 1, and 0x3F gives
                // 0. Both values must be enum members, or the check below throws.
                configType = (byte)((b >> 6) & 1);

                DeviceConfigType deviceConfigType =
                        (DeviceConfigType)Enum.Parse(typeof(DeviceConfigType), configType.ToString(CultureInfo.CurrentCulture));

                if (!Enum.IsDefined(typeof(DeviceConfigType), deviceConfigType))
                {
                    if (EnableAppLogger && AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, "Invalid Device config Type", "Invalid Device config Type"));
                    }
                    throw new InvalidDeviceConfigTypeException(String.Format(CultureInfo.CurrentCulture, "Invalid Device config Type"));
                }

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }
                return deviceConfigType;
            }
            catch (Exception error)
            {
               

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// This method parses (static/private) sync container packet
        /// </summary>
        /// <param name="data">33 byte measurement data</param>
        /// <returns></returns>
        private static SyncContainerPacket CreateSyncContainerResponsePacket(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // Container layout read here: 0 mode/code byte, 1 references (bit 6 also gives the
                // config type), 2 state of charge, 3 temperature, 16-19 distance float, 20-23
                // angle float, 24-27 device time, 28 usability, 29 list index. Bytes 4-15 and
                // 30-32 are not read.
                SyncContainerPacket responsePacket = new SyncContainerPacket();
                responsePacket.ModeHeader2 = Convert.ToString(data[0], CultureInfo.CurrentCulture);

                // The unit lookup can throw InvalidMeasurementUnitTypeException, which aborts the
                // whole list reply or Bluetooth frame, not just this container.
                responsePacket.MeasurementType = GetMeasurementUnitType(data[0]);



                //The information indicates, which confiquration is set  
                //on the device and which information is present at the display register.
                responsePacket.DeviceConfigType = GetDeviceConfigType(data[1]);



                responsePacket.References = Convert.ToString(data[1], CultureInfo.CurrentCulture);
                responsePacket.StateOfCharge = Convert.ToString(data[2], CultureInfo.CurrentCulture);
                // Temperature is the raw unsigned byte, from 0 to 255, with no scaling and no
                // sign.
                responsePacket.Temperature = Convert.ToInt32(data[3], CultureInfo.CurrentCulture);

                // Both floats are decoded in the machine's byte order from four-byte slices of the
                // container.
                responsePacket.FloatMeasurement = BitConverter.ToSingle(CreateSubArray(data, 16, 4), 0);
                responsePacket.FloatCurrentAngle = BitConverter.ToSingle(CreateSubArray(data, 20, 4), 0);


                // The measurement's age is clock minus timestamp plus the whole seconds the
                // stopwatch has run since the clock reply. Clock 10000, timestamp 9400 and 125,400
                // ms elapsed give 600 + 125 = 725, dated 725 s before now. The uint arithmetic
                // wraps, so with the clock still 0 a timestamp of 9400 gives 4294957896 s, about
                // 136 years back.
                uint measurementtime = BitConverter.ToUInt32(CreateSubArray(data, 24, 4), 0);
                uint measurement_sec = m_DeviceRealTimeClockSeconds - measurementtime;
                uint current_elapsedtimeinms = Convert.ToUInt32(m_StopWatch.ElapsedMilliseconds);
                // Integer division drops the milliseconds, so the stopwatch contributes only whole
                // seconds.
                measurement_sec = measurement_sec + (current_elapsedtimeinms / 1000);

                // The date is based on the host's local time at the moment of parsing, so any
                // delay before parsing shifts it.
                responsePacket.MeasurementDateTime = DateTime.Now.AddSeconds(-measurement_sec);
                responsePacket.UsabilityErrors = Convert.ToString(data[28], CultureInfo.CurrentCulture);
                responsePacket.MeasurementListIndex = Convert.ToInt32(data[29], CultureInfo.CurrentCulture);

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }

                throw;
            }
        }

        /// <summary>
        /// This method parses (static/private) sync container packet
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static SyncContainerPacket CreateSyncContainerResponsePacketFor50C(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
            try
            {
                SyncContainerPacket responsePacket = new SyncContainerPacket();
                // The 20-byte frame carries fewer fields. Mode header, references, state of
                // charge, temperature and list index get the fixed values 1, 2, 50, 30 and 50
                // rather than values read from the data.
                responsePacket.ModeHeader2 = Convert.ToString(1, CultureInfo.CurrentCulture);

                responsePacket.MeasurementType = GetMeasurementUnitType(data[3]);
                //The information indicates, which confiquration is set  
                //on the device and which information is present at the display register.
                //If it is 50 series device dont make much difference as only BT paring is done and no other valid key is there on the client device
                responsePacket.DeviceConfigType = GetDeviceConfigType(2);

                responsePacket.References = Convert.ToString(2, CultureInfo.CurrentCulture);
                responsePacket.StateOfCharge = Convert.ToString(50, CultureInfo.CurrentCulture);
                responsePacket.Temperature = Convert.ToInt32((byte)30, CultureInfo.CurrentCulture);

                // Levelling readings get a distance of 0. Other types read the distance float from
                // bytes 7-10, and every type reads the angle float from bytes 11-14.
                if (responsePacket.MeasurementType == MeasurementUnitType.Levelling)
                {
                    responsePacket.FloatMeasurement = 0;
                }
                else
                { responsePacket.FloatMeasurement = BitConverter.ToSingle(CreateSubArray(data, 7, 4), 0); }
                responsePacket.FloatCurrentAngle = BitConverter.ToSingle(CreateSubArray(data, 11, 4), 0);


                // Device time sits at bytes 15-18 and is dated the same way as in the 33-byte
                // parser, against the shared clock value and stopwatch.
                uint measurementtime = BitConverter.ToUInt32(CreateSubArray(data, 15, 4), 0);
                uint measurement_sec = m_DeviceRealTimeClockSeconds - measurementtime;
                uint current_elapsedtimeinms = Convert.ToUInt32(m_StopWatch.ElapsedMilliseconds);
                measurement_sec = measurement_sec + (current_elapsedtimeinms / 1000);

                responsePacket.MeasurementDateTime = DateTime.Now.AddSeconds(-measurement_sec);
                if (data[10] == 63 && !Enum.IsDefined(typeof(MeasurementUnitType), responsePacket.MeasurementType))
                {
                    responsePacket.UsabilityErrors = Convert.ToString(BitConverter.ToSingle(CreateSubArray(data, 7, 3), 0), CultureInfo.CurrentCulture);
                }
                else
                {
                    // On this path the value is "0", one of the two values that ParseBTMeasureData
                    // passes on to subscribers.
                    responsePacket.UsabilityErrors = Convert.ToString(0, CultureInfo.CurrentCulture);
                }
                responsePacket.MeasurementListIndex = Convert.ToInt32((byte)50, CultureInfo.CurrentCulture);

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }

                throw;
            }
        }

        /// <summary>
        /// The private method (static) creates subarray
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="index">array position</param>
        /// <param name="length">array length</param>
        /// <returns>returns byte array</returns>
        private static byte[] CreateSubArray(byte[] data, int index, int length)
        {

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             
             

            //reading the datas
            byte[] readBufferRemoveHeader = new byte[length];
            // Always returns a fresh copy, so callers cannot alter the source frame through it. An
            // out-of-range index or length throws from Array.Copy, and a zero length gives an
            // empty array.
            Array.Copy(data, index, readBufferRemoveHeader, 0, length);

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }

            return readBufferRemoveHeader;
        }

        /// <summary>
        /// The private method parses the status of  the response packet header
        /// </summary>
        /// <param name="b">packet</param>
        /// <returns>return status</returns>
        private Status GetStatus(byte b)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            // The top two bits are dropped before the lookup, so 0x41 and 0x01 give the same
            // status. Enum.Parse also accepts undefined numbers, so an unknown code becomes a
            // Status value that simply differs from PacketOkNoError.
            byte status_byte = (byte)(b & 0x3F);
            Status status = (Status)Enum.Parse(typeof(Status), status_byte.ToString(CultureInfo.CurrentCulture));
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return status;
        }

        /// <summary>
        /// The private method parse upload block pakcet
        /// </summary>
        /// <param name="data">packet</param>
        /// <returns>returns upload block</returns>
        private static UploadBlockPacket ParseUploadBlockPacket(byte data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                UploadBlockPacket responsePacket = new UploadBlockPacket();
                byte mask = 0x0F;
                // Reply byte 0x35 gives error code 5 from the low nibble and block number 3 from
                // the high nibble. This is the same nibble layout that
                // CreateLongCommandGetUploadBlock uses to pack block number and type.
                byte err_code = (byte)(data & mask);
                responsePacket.ErrorCode = (UploadErrorCode)Enum.Parse(typeof(UploadErrorCode), err_code.ToString(CultureInfo.CurrentCulture));
                byte val = (byte)(data >> 4);
                byte block_num = (byte)(val & mask);
                responsePacket.BlockNumber = block_num;
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }
        }

        #region BT parsing methods

        /// <summary>
        /// This method parses (static/private) sync container packet
        /// </summary>
        /// <param name="data">byte array data</param>
        /// <returns>returns returns sync container packet</returns>
        private static SyncContainerPacket ParseBTSyncContainerPacketData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            try
            {
                // Copies the first 33 bytes, so bytes past the container are ignored and fewer
                // than 33 bytes throw.
                byte[] packetData = CreateSubArray(data, 0, SYNCCONTAINERSIZE);
                SyncContainerPacket responsePacket = CreateSyncContainerResponsePacket(packetData);

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

        }

        /// <summary>
        /// This method parses (static/private) sync container packet
        /// </summary>
        /// <param name="data">byte array data</param>
        /// <returns>returns returns sync container packet</returns>
        private static SyncContainerPacket ParseBTSyncContainerPacketDataFor50C(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
            try
            {
                // Copies the first 20 bytes. The frame header stays at offsets 0 to 2, so the 50C
                // field offsets start at 3.
                byte[] packetData = CreateSubArray(data, 0, SYNCCONTAINERSIZE_50C);
                SyncContainerPacket responsePacket = CreateSyncContainerResponsePacketFor50C(packetData);

                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
                }

                return responsePacket;
            }
            catch (Exception error)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, error.Message, error.StackTrace));
                }
                throw;
            }

        }

        #endregion BT parsing methods

        #region Checksum

        /// <summary>
        /// This method (static private) calculates the checksum for the byte array data 
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static byte CalculateChecksum(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            // The CRC register starts at 0xAA. Both request checksums and reply checks use this
            // start value together with the polynomial.
            int idx_ = 0;
            char cur_c_ = '0';
            int cur_u_ = 0;
            int ui8_ = 0xAA;

            // The bytes are written as lowercase hex text and parsed back two digits at a time, so
            // each original byte reaches ComputeByteCRC8 unchanged: 0xC0 becomes "c0", then 12 <<
            // 4 | 0 = 0xC0.
            string inputData = ByteArrayToHexString(data);

            char[] inputBchar = inputData.ToCharArray();

            // The do-while reads before it tests, so the input must hold at least one byte; an
            // empty array makes the first read throw IndexOutOfRangeException. Each pass consumes
            // two characters, and the loop ends once the index passes the last character.
            do
            {
                cur_c_ = inputBchar[idx_];
                idx_++;

                //hex digit to value
                if (cur_c_ >= '0' && cur_c_ <= '9') { cur_u_ = (char)(cur_c_ - '0'); }
                else if (cur_c_ >= 'A' && cur_c_ <= 'F') { cur_u_ = (char)(cur_c_ - 'A' + 0x0A); }
                else if (cur_c_ >= 'a' && cur_c_ <= 'f') { cur_u_ = (char)(cur_c_ - 'a' + 0x0A); }
                else { idx_ = -1; } // illegal char

                if (idx_ > 0)
                {
                    //combine upper & lower
                    cur_u_ <<= 4;
                    cur_c_ = inputBchar[idx_];
                    idx_++;

                    //hex digit to value
                    if (cur_c_ >= '0' && cur_c_ <= '9') { cur_u_ |= (char)(cur_c_ - '0'); }
                    else if (cur_c_ >= 'A' && cur_c_ <= 'F') { cur_u_ |= (char)(cur_c_ - 'A' + 0x0A); }
                    else if (cur_c_ >= 'a' && cur_c_ <= 'f') { cur_u_ |= (char)(cur_c_ - 'a' + 0x0A); }
                }

                //create checksum, if input ok
                if (idx_ > 0) { ComputeByteCRC8(cur_u_, ref ui8_); }
            } while (idx_ <= (inputBchar.Length - 1));  // until EOS

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }

            // Only the low eight bits matter, because ComputeByteCRC8 masks the register after
            // every bit.
            return (byte)ui8_;
        } // byte CalculateChecksum

        /// <summary>
        /// This method (static private) computes byet CRC8
        /// </summary>
        /// <param name="ui8Data"></param>
        /// <param name="checksum"></param>
        private static void ComputeByteCRC8(int ui8Data, ref int checksum)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            // Processes the byte most significant bit first. For each bit the register shifts
            // left, and the polynomial is XORed in when the register's top bit differs from the
            // data bit. From 0xAA with a data bit of 0, the top bit 1 differs, so the register
            // becomes (0x154 ^ 0xA6) & 0xFF = 0xF2.
            for (int i = 0; i < 8; i++) // evaluate bits from high bit down
            {
                int data_high_bit_ = checksum & 0x80; //consider highest bit as w/ hex it's LSB
                if (data_high_bit_ > 0) { data_high_bit_ = 1; }
                else { data_high_bit_ = 0; }

                //compare top most bits
                if (!(data_high_bit_ == ((ui8Data >> (7 - i)) & 0x01)))
                {
                    //different -> xor crc polynom, AFTER shift !!
                    checksum = ((checksum << 1) ^ GENERATORPOLYNOMIAL);
                }
                else { checksum = (checksum << 1); } //same -> simple shift
                // Masking after every bit keeps the int register within 0 to 255, because each
                // left shift can carry into bit 8.
                checksum = (checksum & 0xFF); //clear overflow
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
        } // void ComputeByteCRC8

        /// <summary>
        /// This method (private static) converts the byte array to hex string
        /// </summary>
        /// <param name="byteArray"></param>
        /// <returns></returns>
        private static string ByteArrayToHexString(byte[] byteArray)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.ENTRY, String.Empty, String.Empty));
            }
             

            // Writes two lowercase hex digits per byte with the leading zero kept, so {0x0A, 0xFF}
            // gives "0aff". CalculateChecksum relies on this even length to pair the digits back
            // into bytes.
            StringBuilder Result = new StringBuilder(byteArray.Length * 2);
            foreach (byte b in byteArray)
            {
                Result.AppendFormat("{0:x2}", b);
            }

            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, AppEventType.EXIT, String.Empty, String.Empty));
            }
            return Result.ToString();
        }

        #endregion Checksum

        #endregion Private Methods
    }
}
