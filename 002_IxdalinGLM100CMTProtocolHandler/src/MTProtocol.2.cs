#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Text;
using Ixdalin.GLM100C.Logger;

#endregion

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    ///     MTProtocol class
    ///     This class is a public class and exposes methods
    ///     to Create Command Packets and a Public method to
    ///     Parse the responses for these Command Packets as per MT protocol
    /// </summary>
    public class MTProtocol : IMTProtocol
    {
        #region Constants

        /// <summary>
        ///     SYNC, Local and System container size
        /// </summary>
        private const int SYNCCONTAINERSIZE = 33;
        private const int SYNCCONTAINERSIZE_50C = 20;

        /// <summary>
        ///     Serial container size
        /// </summary>
        private const int SERIALCONTAINERSIZE = 29;

        /// <summary>
        ///     Payload container size
        /// </summary>
        private const int PAYLOADCONTAINERSIZE = 8;

        /// <summary>
        ///     MTProtocol container size
        /// </summary>
        private const int MTPROTOCOLCONTAINERSIZE = 6;

        /// <summary>
        ///     Device Unit container size
        /// </summary>
        private const int DEVICEUNITCONTAINERSIZE = 11;

        /// <summary>
        ///     Device real time clock container size
        /// </summary>
        private const int DEVICEREALTIMECLOCKCONTAINERSIZE = 4;

        /// <summary>
        ///     Update Block Container
        /// </summary>
        private const int UPDATEBLOCK_CONTAINERSIZE = 1;

        /// <summary>
        ///     Response Packet - Rest of Bytes Size
        /// </summary>
        private const int RESPONSEPACKET_RESTBYTESSIZE = 3;

        /// <summary>
        ///     Response Packet - Device Info Packet - rest Bytes Size
        /// </summary>
        private const int RESPONSEPACKET_DEVICEINFO_RESTBYTESSIZE = 2;

        /// <summary>
        ///     Sync Container Response Packet - Rest of Bytes Size
        /// </summary>
        private const int SYNCCONTAINER_RESPONSEPACKET_RESTBYTESSIZE = 5;

        #endregion

        #region Member Data

        /// <summary>
        ///     Application logger
        /// </summary>
        public static ApplicationLogger AppLogger;

        /// <summary>
        ///     static variables : generator Polynomial
        /// </summary>
        private static int GENERATORPOLYNOMIAL = 166;
        public static bool EnableAppLogger = false;

        /// <summary>
        ///     private data for Device real time clock
        /// </summary>
        private static uint m_DeviceRealTimeClockSeconds = 0;

        /// <summary>
        ///     StopWatch instance
        /// </summary>
        private static Stopwatch m_StopWatch = new Stopwatch();

        private List<byte> dataList = new List<byte>();

        #endregion

        #region Constructor

        /// <summary>
        ///     Constructor
        /// </summary>
        public MTProtocol()
        {
            m_DeviceRealTimeClockSeconds = 0;
        }

        #endregion

        #region Events

        /// <summary>
        ///     Parsed measurement data event
        /// </summary>
        public event EventHandler<ParsedDataEventArgs> ParsedMeasurementDataReceived;

        /// <summary>
        ///     Parsed serial number data event
        /// </summary>
        public event EventHandler<ParsedSerialDataEventArgs> ParsedSerialInfoDataReceived;

        /// <summary>
        ///     Parsed delete response status
        /// </summary>
        public event EventHandler<EventArgs> ParsedDeleteResponseStatusReceived;

        /// <summary>
        ///     Parsed payload data event
        /// </summary>
        public event EventHandler<ParsedPayloadDataEventArgs> ParsedPayloadInfoDataReceived;

        /// <summary>
        ///     Parsed MTProtocol data event
        /// </summary>
        public event EventHandler<ParsedMTProtocolVersionDataEventArgs> ParsedMTProtocolVersionDataReceived;

        /// <summary>
        ///     Parsed device unit data event
        /// </summary>
        public event EventHandler<ParsedDeviceUnitSettingsDataEventArgs> ParsedDeviceUnitSettingsDataReceived;

        /// <summary>
        ///     Parsed device real time clock response status
        /// </summary>
        public event EventHandler<EventArgs> ParsedRealTimeClockResponseStatusReceived;

        /// <summary>
        ///     Parsed device info string data event
        /// </summary>
        public event EventHandler<ParsedDeviceInfoStringDataEventArgs> ParsedDeviceInfoStringDataReceived;

        /// <summary>
        ///     Parsed upload block data event
        /// </summary>
        public event EventHandler<ParsedUploadBlockDataEventArgs> ParsedUploadBlockResponseReceived;

        /// <summary>
        ///     Parsed device BT info string data event
        /// </summary>
        public event EventHandler<ParsedBTDataEventArgs> ParsedBluetoothDataReceived;

        /// <summary>
        ///     event to get cmd80a
        /// </summary>
        public event EventHandler<EventArgs> Receive80aCmd;

        /// <summary>
        ///     Parsed GLM measure response 
        /// </summary>
        public event EventHandler<ParsedDeviceSettingsDataEventArgs> ParsedDeviceSettingsDataReceived;
        /// <summary>
        ///    Parsed Exchange Data Received Data Response 
        /// </summary>
        public event EventHandler<ParsedBTDataExchangeEventArgs> ParsedSavedDataReceived;

        #endregion

        #region Public Methods

        public System.Diagnostics.Stopwatch StopWatchInstance
        {
            get { return m_StopWatch; }
        }

        public static int m_lastSavedMeasurementIndex = 0;

        public int lastMeasurementIndex = 0;

        public int lastSavedMeasurementIndex
        {
            get
            {
                return m_lastSavedMeasurementIndex;
            }
            set
            {
                m_lastSavedMeasurementIndex = value;
            }
        }

        private static bool IsCommand85 = false;
        private static bool IsCommand83 = false;
        private bool IsCommand80a = false;
        private static bool glmCamTimestamp = false;

        /// <summary>
        ///     Returns command byte array for long command request packet: GetMeasurementList
        /// </summary>
        /// <param name="fromIndex">Index from which measurement list has to be retrieved</param>
        /// <param name="toIndex">Index upto which measurement list has to be retrieved</param>
        public byte[] CreateLongCommandGetMeasurementList(int fromIndex, int toIndex)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;
            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x51;
            //calulate data byte of command byte array
            byte[] dataByte = new byte[2]; //measurement list index is from 0-49
            dataByte[0] = (byte)fromIndex; //make byte
            dataByte[1] = (byte)toIndex; //make byte

            //calulate checksum data byte array as per MT Protocol specification
            byte[] checksumData = new byte[5];
            checksumData[0] = modecbyte;
            checksumData[1] = commandByte;
            checksumData[2] = (byte)(dataByte.Length);
            checksumData[3] = dataByte[0];
            checksumData[4] = dataByte[1];
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, checksumData);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: GetMTProtocolVersion
        /// </summary>
        public byte[] CreateLongCommandGetMTProtocolVersion()
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x04;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: GetPayloadSize
        /// </summary>
        public byte[] CreateLongCommandGetPayloadSize()
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x00;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: GetDeviceRealTimeClock
        /// </summary>
        public byte[] CreateLongCommandGetDeviceRealTimeClock()
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x0F;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: GetSerial
        /// </summary>
        public byte[] CreateLongCommandGetSerialNumber()
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x06;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: GetDeviceUnitSettings
        /// </summary>
        public byte[] CreateLongCommandGetDeviceUnitSettings()
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x53;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: GetDeviceSettings
        /// </summary>
        public byte[] CreateLongCommandGetDeviceSettings()
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            IsCommand83 = true;
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x53;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }


        /// <summary>
        ///     Returns command byte array for long command request packet: ClearMeasurementList
        /// </summary>
        /// <param name="fromIndex">Index from which measurement list has to be cleared</param>
        /// <param name="toIndex">Index upto which measurement list has to be cleared</param>
        public byte[] CreateLongCommandClearMeasurementList(int fromIndex, int toIndex)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;
            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x52;

            //calulate data byte of command byte array
            byte[] dataByte = new byte[2];  //measurement list index is from 0-49
            dataByte[0] = (byte)fromIndex; //make byte
            dataByte[1] = (byte)toIndex;   //make byte

            //calulate checksum data byte array as per MT Protocol specification
            byte[] checksumData = new byte[5];
            checksumData[0] = modecbyte;
            checksumData[1] = commandByte;
            checksumData[2] = (byte)(dataByte.Length);
            checksumData[3] = dataByte[0];
            checksumData[4] = dataByte[1];
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, checksumData);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: GetDeviceInfoSetring
        /// </summary>
        public byte[] CreateLongCommandGetDeviceInfoString()
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x3A;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: GetUploadBlock
        /// </summary>
        /// <param name="blockNumber">blockNumber 0-15 allowed</param>
        /// <param name="blockType">blockType</param>
        /// <param name="chunkData">chunkData byte array</param>
        public byte[] CreateLongCommandGetUploadBlock(int blockNumber, BlockType blockType, byte[] chunkData)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x3B;

            blockNumber = blockNumber % 16;   //maximum block number is 16 i.e. 0-15
            byte shiftedbyte = (byte)(((byte)blockNumber) << 4);
            //calulate chunk size
            byte chunkByte = 0x00;
            chunkByte |= shiftedbyte;
            chunkByte |= (byte)blockType;
            //calulate data byte array for command byte array as per MT Protocol specification
            byte[] dataByteArray = new byte[2 + chunkData.Length];
            dataByteArray[0] = chunkByte;
            dataByteArray[1] = (byte)(chunkData.Length);
            if (chunkData.Length != 0)
            {
                Array.Copy(chunkData, 0, dataByteArray, 2, chunkData.Length);
            }

            //calulate command byte array
            byte[] commandByteArray = new byte[3 + dataByteArray.Length];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = (byte)(dataByteArray.Length);
            Array.Copy(dataByteArray, 0, commandByteArray, 3, dataByteArray.Length);

            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByteArray, commandByteArray);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: SetDeviceAsMaster
        /// </summary>
        public byte[] CreateLongCommandSetDeviceMaster(bool is85cmd)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            IsCommand80a = true;
            IsCommand85 = is85cmd;

            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = is85cmd ? (byte)0x55 : (byte)0x50;

            //calulate data byte array as per MT Protocol specification
            byte protocolByte = 0x20;
            byte[] dataByte = new byte[2];
            dataByte[0] = (byte)(dataByte[0] | protocolByte);
            dataByte[0] = (byte)(dataByte[0] | reqMode);
            dataByte[0] = is85cmd ? (byte)0x01 : dataByte[0];

            //calulate command byte array
            byte[] commandByteArray = new byte[5];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = (byte)(dataByte.Length);
            commandByteArray[3] = is85cmd ? Convert.ToByte(1) : dataByte[0];
            commandByteArray[4] = dataByte[1];

            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        /// <summary>
        ///     Returns command byte array for long command request packet: SendDeviceAsMaster50c
        /// </summary>
        public byte[] CreateLongCommandSetDeviceAsMaster50C()
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            IsCommand85 = true;
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            modecbyte |= reqMode;
            modecbyte |= ack;
            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x55;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        public byte[] CreateLongCommandGetSavedMeasurement50C(int index)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            IsCommand85 = true;
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte isack = 0x01;
            byte ismulti = 0x08;
            byte iscntrl = 0x20;
            byte reqMode = 0x40;
            byte ack = 0x80;
            modecbyte |= reqMode;
            modecbyte |= ack;
            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x55;
            byte[] dataByte = new byte[2];
            dataByte[0] = (byte)(dataByte[0] | isack);
            dataByte[0] = (byte)(dataByte[0] | ismulti);
            dataByte[0] = (byte)(dataByte[0] | iscntrl);
            dataByte[0] = (byte)(dataByte[0] | reqMode);
            dataByte[0] = (byte)(dataByte[0] | ack);
            dataByte[1] = Convert.ToByte(index);
            //calulate command byte array
            byte[] commandByteArray = new byte[5];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = (byte)(dataByte.Length);
            commandByteArray[3] = dataByte[0];
            commandByteArray[4] = dataByte[1];

            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        public byte[] CreateLongCommandGetSavedMeasurementAdditionalInfo120C(int index, bool timestampRequest)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            IsCommand85 = true;
            glmCamTimestamp = true; // To indicate it is an GLM cam device, Its a global variable
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte isack = 0x01;
            byte ismulti = 0x08;
            byte iscntrl = 0x20;
            byte reqMode = 0x40;
            byte ack = 0x80;
            modecbyte |= reqMode;
            modecbyte |= ack;
            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x00;
            commandByte = 0x55;
            byte[] dataByte = new byte[2];
            dataByte[0] = (byte)(dataByte[0] | isack);
            dataByte[0] = (byte)(dataByte[0] | ismulti);
            dataByte[0] = (byte)(dataByte[0] | iscntrl);
            dataByte[0] = (byte)(dataByte[0] | reqMode);
            dataByte[0] = (byte)(dataByte[0] | ack);
            dataByte[1] = (byte)(reqMode | ack);    /*has additional info | get timestamps*/
            byte index1 = Convert.ToByte(index);
            dataByte[1] = (byte)(dataByte[1] | index1);
            //calulate command byte array
            byte[] commandByteArray = new byte[5];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = (byte)(dataByte.Length);
            commandByteArray[3] = dataByte[0];
            commandByteArray[4] = dataByte[1];

            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            // Create Long Command Packet
            return CreateLongRequestPacket(modecbyte, commandByte, dataByte, commandByteArray);
        }

        /// <summary>
        ///     Parse long command response packet: GetPayloadSize
        /// </summary>
        public void ParsePayloadResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length % PAYLOADCONTAINERSIZE != RESPONSEPACKET_RESTBYTESSIZE)//3
                {
                    throw new ImproperDataException(String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];
                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));//CalculateChecksum
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    PayloadPacket plPacket = ParsePayloadInfoPacket(CreateSubArray(data, 2, datasize));
                    if (ParsedPayloadInfoDataReceived != null)
                    {
                        ParsedPayloadInfoDataReceived(this, new ParsedPayloadDataEventArgs(plPacket));
                    }
                }
                else
                {

                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetMTProtocolVersion
        /// </summary>
        public void ParseMTProtocolVersionResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length % MTPROTOCOLCONTAINERSIZE != RESPONSEPACKET_RESTBYTESSIZE)//3
                {
                    throw new ImproperDataException(String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];
                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    throw new ChecksumMismatchException((String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")));
                }

                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    MTProtocolPacket mtprotocolInfo = ParseMTProtocolPacket(CreateSubArray(data, 2, datasize));
                    if (ParsedMTProtocolVersionDataReceived != null)
                    {
                        ParsedMTProtocolVersionDataReceived(this,
                                                            new ParsedMTProtocolVersionDataEventArgs(mtprotocolInfo));
                    }
                }
                else
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "No data in response")), (String.Format(CultureInfo.CurrentCulture, "No data in response"))));
                        }
                    }
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetDeviceUnitSettings
        /// </summary>
        public void ParseDeviceUnitSettingsResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length % DEVICEUNITCONTAINERSIZE != RESPONSEPACKET_RESTBYTESSIZE)//3
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Improper data received")), (String.Format(CultureInfo.CurrentCulture, "Improper data received"))));
                        }
                    }
                    throw new ImproperDataException(String.Format(CultureInfo.CurrentCulture, "Improper data received"));

                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString())), (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()))));
                        }
                    }
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];
                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")), (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"))));
                        }
                    }
                    throw new ChecksumMismatchException((String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")));
                }

                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    DeviceUnitSettingsPacket devUnitSettingPacket =
                        ParseDeviceUnitSettingsPacket(CreateSubArray(data, 2, datasize));
                    if (ParsedDeviceUnitSettingsDataReceived != null)
                    {
                        ParsedDeviceUnitSettingsDataReceived(this,
                                                             new ParsedDeviceUnitSettingsDataEventArgs(
                                                                 devUnitSettingPacket));
                    }
                }
                else
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "No data in response")), (String.Format(CultureInfo.CurrentCulture, "No data in response"))));
                        }
                    }
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetDeviceRealTimeClock
        /// </summary>
        public void ParseDeviceRealTimeClockResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length % DEVICEREALTIMECLOCKCONTAINERSIZE != RESPONSEPACKET_RESTBYTESSIZE)//3
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Improper data received")), (String.Format(CultureInfo.CurrentCulture, "Improper data received"))));
                        }
                    }
                    throw new ImproperDataException((String.Format(CultureInfo.CurrentCulture, "Improper data received")));
                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString())), (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()))));
                        }
                    }
                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];
                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")), (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"))));
                        }
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    ParseRealTimeClockInfoPacket(CreateSubArray(data, 2, datasize));
                    if (ParsedRealTimeClockResponseStatusReceived != null)
                    {
                        ParsedRealTimeClockResponseStatusReceived(this, new EventArgs());
                    }
                }
                else
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "No data in response")), (String.Format(CultureInfo.CurrentCulture, "No data in response"))));
                        }
                    }
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetSerial
        /// </summary>
        /// <param name="data">Response Packet Data</param>
        public void ParseSerialInformationResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length % SERIALCONTAINERSIZE != RESPONSEPACKET_RESTBYTESSIZE)//3
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Improper data received")), (String.Format(CultureInfo.CurrentCulture, "Improper data received"))));
                        }
                    }
                    throw new ImproperDataException((String.Format(CultureInfo.CurrentCulture, "Improper data received")));
                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString())), (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()))));
                        }
                    }
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];
                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")), (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"))));
                        }
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    SerialInfoPacket serialInfo = ParseSerialInfoPacket(CreateSubArray(data, 2, datasize));
                    if (ParsedSerialInfoDataReceived != null)
                    {
                        ParsedSerialInfoDataReceived(this, new ParsedSerialDataEventArgs(serialInfo));
                    }
                }
                else
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "No data in response")), (String.Format(CultureInfo.CurrentCulture, "No data in response"))));
                        }
                    }
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: DeleteResponse
        /// </summary>
        public void ParseDeleteResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length != 3)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Improper data received")), (String.Format(CultureInfo.CurrentCulture, "Improper data received"))));
                        }
                    }
                    throw new ImproperDataException(String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString())), (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()))));
                        }
                    }
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];

                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")), (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"))));
                        }
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                if (ParsedDeleteResponseStatusReceived != null)
                {
                    ParsedDeleteResponseStatusReceived(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetMeasurementList
        /// </summary>
        public void ParseMeasurementResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length % SYNCCONTAINERSIZE != SYNCCONTAINER_RESPONSEPACKET_RESTBYTESSIZE) //5
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Improper data received")), (String.Format(CultureInfo.CurrentCulture, "Improper data received"))));
                        }
                    }
                    throw new ImproperDataException((String.Format(CultureInfo.CurrentCulture, "Improper data received")));
                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString())), (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()))));
                        }
                    }
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];

                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")), (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"))));
                        }
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    List<SyncContainerPacket> syncdatalist = new List<SyncContainerPacket>();
                    syncdatalist = ParseSyncContainerResponsePacket(CreateSubArray(data, 2, datasize));
                    if (ParsedMeasurementDataReceived != null)
                    {
                        ParsedMeasurementDataReceived(this,
                                                      new ParsedDataEventArgs(
                                                          new ReadOnlyCollection<SyncContainerPacket>(syncdatalist)));
                    }
                }
                else
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "No data in response")), (String.Format(CultureInfo.CurrentCulture, "No data in response"))));
                        }
                    }
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: UploadBlockResponse
        /// </summary>
        public void ParseUploadBlockResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length - RESPONSEPACKET_RESTBYTESSIZE != UPDATEBLOCK_CONTAINERSIZE) //3 as rest bytes, 1 as data byte
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Improper data received")), (String.Format(CultureInfo.CurrentCulture, "Improper data received"))));
                        }
                    }
                    throw new ImproperDataException((String.Format(CultureInfo.CurrentCulture, "Improper data received")));
                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString())), (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()))));
                        }
                    }
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];

                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")), (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"))));
                        }
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    UploadBlockPacket uploadBlockResponsePacket = ParseUploadBlockPacket(data[2]);
                    if (ParsedUploadBlockResponseReceived != null)
                    {
                        ParsedUploadBlockResponseReceived(this,
                                                          new ParsedUploadBlockDataEventArgs(uploadBlockResponsePacket));
                    }
                }
                else
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "No data in response")), (String.Format(CultureInfo.CurrentCulture, "No data in response"))));
                        }
                    }
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: DeviceInfoString
        /// </summary>
        public void ParseDeviceInfoStringResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length <= 2)
                {
                    throw new ImproperDataException(String.Format(CultureInfo.CurrentCulture, "Improper data received"));
                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    throw new StatusException(
                        String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];

                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    throw new ChecksumMismatchException((String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")));
                }
                if (data.Length > 2) // as checksum takes 1 byte and whats left is device info string
                {
                    byte[] devStringbyteArr = CreateSubArray(data, 2, data.Length - 3);
                    string devInfoString = Encoding.ASCII.GetString(devStringbyteArr, 0, devStringbyteArr.Length);
                    if (ParsedDeviceInfoStringDataReceived != null)
                    {
                        ParsedDeviceInfoStringDataReceived(this,
                                                           new ParsedDeviceInfoStringDataEventArgs(devInfoString));
                    }
                }
                else
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "No data in response")), (String.Format(CultureInfo.CurrentCulture, "No data in response"))));
                        }
                    }
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }

            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }
     

        /// <summary>
        ///     Parse long command response packet: GetMeasurementListBT
        /// </summary>
        public void ParseBTMeasureData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length == 14)
                {
                    lastSavedMeasurementIndex = ParseGetDeviceSettingsResponseData(data);
                }
                else if (data.Length == 38)
                {
                    ParseMeasurementResponseData(data);
                }
                else
                {

                    byte[] tempdata;
                    if (!IsCommand85)
                    {
                        if (data.Length % SYNCCONTAINERSIZE != 4 && data.Length % SYNCCONTAINERSIZE != 8)
                        {
                            if (EnableAppLogger)
                            {
                                if (AppLogger != null)
                                {
                                    AppLogger.LogAppData(
                                        new ApplicationLogger.ApplicationEvent(
                                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                            MethodBase.GetCurrentMethod().Name, AppEventType.Error,
                                            (String.Format(CultureInfo.CurrentCulture, "Improper data received")),
                                            (String.Format(CultureInfo.CurrentCulture, "Improper data received"))));
                                }
                            }
                            throw new ImproperDataException(String.Format(CultureInfo.CurrentCulture,
                                                                           "Improper data received"));
                        }

                        tempdata = new byte[SYNCCONTAINERSIZE + 4];
                        if (data.Length == ((SYNCCONTAINERSIZE + 4) * 2))
                        {
                            Array.Copy(data, (SYNCCONTAINERSIZE + 4), tempdata, 0, tempdata.Length);
                        }
                        else
                        {
                            Array.Copy(data, tempdata, tempdata.Length);
                        }
                    }
                    else
                    {
                        tempdata = new byte[SYNCCONTAINERSIZE_50C];
                        tempdata = data;
                    }

                    if (!IsCommand80a)
                    {
                        if (tempdata[0] == byte.Parse("192"))
                        {
                            byte tempdata1 = tempdata[2];
                            int datasize = IsCommand85 ? SYNCCONTAINERSIZE_50C : Convert.ToInt32(tempdata1);

                            if (datasize > 0)
                            {
                                SyncContainerPacket syncdatalist = new SyncContainerPacket();

                                if (IsCommand85)
                                {
                                    if (tempdata[3].Equals((byte)0xF0) || tempdata[3].Equals((byte)0xF1) ||
                                        tempdata[3].Equals((byte)0xF2) || tempdata[3].Equals((byte)0xF3))
                                    {
                                        return;
                                    }
                                    syncdatalist = ParseBTSyncContainerPacketDataFor50C(CreateSubArray(tempdata, 0 * datasize, datasize));
                                }
                                else
                                {
                                    syncdatalist = ParseBTSyncContainerPacketData(CreateSubArray(tempdata, 3, datasize));
                                }

                                if (syncdatalist.UsabilityErrors.Equals("0") || syncdatalist.UsabilityErrors.Equals("1"))
                                {
                                    if (ParsedBluetoothDataReceived != null)
                                    {
                                        ParsedBluetoothDataReceived(this, new ParsedBTDataEventArgs(syncdatalist));
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }

                            }
                        }
                        else if (tempdata[0] == byte.Parse("0"))
                        {
                            byte tempdata1 = tempdata[2];
                            int datasize = IsCommand85 ? SYNCCONTAINERSIZE_50C : Convert.ToInt32(tempdata1);
                            datasize = tempdata.Length;
                            if (datasize > 0)
                            {
                                ExchangeDataContainerPacket syncdatalist = new ExchangeDataContainerPacket();

                                if (IsCommand85)
                                {
                                    if (tempdata[3].Equals((byte)0xF0) || tempdata[3].Equals((byte)0xF1) ||
                                        tempdata[3].Equals((byte)0xF2) || tempdata[3].Equals((byte)0xF3))
                                    {
                                        return;
                                    }
                                    syncdatalist = ParseBTExchangeContainerPacketDataFor50C(
                                        CreateSubArray(tempdata, 0*datasize, datasize), glmCamTimestamp);
                                }

                                if (ParsedSavedDataReceived != null)
                                {
                                    ParsedSavedDataReceived(this, new ParsedBTDataExchangeEventArgs(syncdatalist));
                                }
                            }
                        }
                    }
                    else if (IsCommand85 && tempdata[0] == byte.Parse("0"))
                    {
                        byte tempdata1 = tempdata[2];
                        int datasize = IsCommand85 ? SYNCCONTAINERSIZE_50C : Convert.ToInt32(tempdata1);
                        datasize = tempdata.Length;
                        if (datasize > 0)
                        {
                            ExchangeDataContainerPacket syncdatalist = new ExchangeDataContainerPacket();

                            if (IsCommand85)
                            {
                                if (tempdata[3].Equals((byte)0xF0) || tempdata[3].Equals((byte)0xF1) ||
                                    tempdata[3].Equals((byte)0xF2) || tempdata[3].Equals((byte)0xF3))
                                {
                                    return;
                                }
                                syncdatalist = ParseBTExchangeContainerPacketDataFor50C(
                                    CreateSubArray(tempdata, 0 * datasize, datasize), glmCamTimestamp);
                            }

                            if (ParsedSavedDataReceived != null)
                            {
                                ParsedSavedDataReceived(this, new ParsedBTDataExchangeEventArgs(syncdatalist));
                            }
                        }
                    }
                    else
                    {
                        IsCommand80a = false;//reset Cmd80a, when it is unneccessary
                        if (Receive80aCmd != null)
                        {
                            Receive80aCmd(this, new EventArgs());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw ex;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetDeviceSettings
        /// </summary>
        public int ParseGetDeviceSettingsResponseData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                if (data.Length % DEVICEUNITCONTAINERSIZE != RESPONSEPACKET_RESTBYTESSIZE)//3
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Improper data received")), (String.Format(CultureInfo.CurrentCulture, "Improper data received"))));
                        }
                    }
                    throw new ImproperDataException(String.Format(CultureInfo.CurrentCulture, "Improper data received"));

                }
                Status status = GetStatus(data[0]);
                if (status != Status.NoError)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString())), (String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()))));
                        }
                    }
                    throw new StatusException(String.Format(CultureInfo.CurrentCulture, "{0}", status.ToString()));
                }
                byte tmpChecksumbyte = data[data.Length - 1];
                byte checksumbyte = CalculateChecksum(CreateSubArray(data, 0, data.Length - 1));
                if (checksumbyte.CompareTo(tmpChecksumbyte) != 0)
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch")), (String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"))));
                        }
                    }
                    throw new ChecksumMismatchException(String.Format(CultureInfo.CurrentCulture, "Checksum Mismatch"));
                }

                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    DeviceSettingsPacket devSettingPacket =
                        ParseDeviceLastIndexSettingsPacket(CreateSubArray(data, 2, datasize));
                    if (ParsedDeviceSettingsDataReceived != null)
                    {
                        ParsedDeviceSettingsDataReceived(this,
                                                         new ParsedDeviceSettingsDataEventArgs(devSettingPacket));
                    }
                    lastMeasurementIndex = devSettingPacket.MeasListLastUsedIndex;
                    return lastMeasurementIndex;

                }
                else
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "No data in response")), (String.Format(CultureInfo.CurrentCulture, "No data in response"))));
                        }
                    }
                    throw new Exception(String.Format(CultureInfo.CurrentCulture, "No data in response"));
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Returns request packet byte array for long command request packet
        /// </summary>
        /// <param name="mode">Mode Byte of Request Packet</param>
        /// <param name="command">Command Byte of Request Packet</param>
        /// <param name="data">Data Byte array of Request Packet</param>
        /// <param name="checksumData">Checksum Data Byte Array</param>
        /// <returns></returns>
        private static byte[] CreateLongRequestPacket(byte mode, byte command, byte[] data, byte[] checksumData)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            RequestPacket reqPacket = null;
            try
            {
                reqPacket = new LongRequestPacket(mode, command, data, CalculateChecksum(checksumData));
            }
            catch (Exception ex)
            {

                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            return reqPacket.RequestPacketByteArray;
        }

        /// <summary>
        ///     Parse long command response packet: GetPayloadSize
        /// </summary>
        private static PayloadPacket ParsePayloadInfoPacket(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                PayloadPacket plInfo = new PayloadPacket();
                plInfo.RXPayloadSize = BitConverter.ToUInt16(CreateSubArray(data, 4, 2), 0);
                plInfo.TXPayloadSize = BitConverter.ToUInt16(CreateSubArray(data, 6, 2), 0);
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return plInfo;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetDeviceUnitSettings
        /// </summary>
        /// <param name="data">Input Byte Array</param>
        /// <returns>DeviceUnitSettingsPacket</returns>
        private static DeviceUnitSettingsPacket ParseDeviceUnitSettingsPacket(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                DeviceUnitSettingsPacket devUnitSetting = new DeviceUnitSettingsPacket();
                devUnitSetting.AngleUnit = GetAngleUnitType(data[5]);
                devUnitSetting.MetricUnit = GetMetricUnitType(data[6]);
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return devUnitSetting;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }

        }

        /// <summary>
        ///     Parse long command response packet: GetDeviceSettings
        /// </summary>
        /// <param name="data">Input Byte Array</param>
        /// <returns>DeviceSettingsPacket</returns>
        private static DeviceSettingsPacket ParseDeviceLastIndexSettingsPacket(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                DeviceSettingsPacket devUnitSetting = new DeviceSettingsPacket();
                devUnitSetting.MeasListLastUsedIndex = data[8];
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return devUnitSetting;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetDeviceRealTimeClock
        /// </summary>
        /// <param name="data">Input Byte Array</param>
        private static void ParseRealTimeClockInfoPacket(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                m_DeviceRealTimeClockSeconds = 0;
                m_StopWatch.Stop();
                m_StopWatch.Reset();
                m_DeviceRealTimeClockSeconds = BitConverter.ToUInt32(CreateSubArray(data, 0, 4), 0);
                m_StopWatch.Start();

                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetSerial
        /// </summary>
        /// <param name="data">Input Byte Array</param>
        /// <returns>SerialInfoPacket</returns>
        private static SerialInfoPacket ParseSerialInfoPacket(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                SerialInfoPacket serInfo = new SerialInfoPacket();
                serInfo.SerialNumber = BitConverter.ToUInt32(CreateSubArray(data, 4, 4), 0);
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return serInfo;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetMTProtocolVersion
        /// </summary>
        /// <param name="data">Input Byte Array</param>
        /// <returns>MTProtocolPacket</returns>
        private static MTProtocolPacket ParseMTProtocolPacket(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }

            try
            {
                MTProtocolPacket MTInfo = new MTProtocolPacket();
                MTInfo.Main = Convert.ToInt32(data[0], CultureInfo.CurrentCulture);
                MTInfo.Sub = Convert.ToInt32(data[1], CultureInfo.CurrentCulture);
                MTInfo.Bug = Convert.ToInt32(data[2], CultureInfo.CurrentCulture);
                MTInfo.ProjMain = Convert.ToInt32(data[3], CultureInfo.CurrentCulture);
                MTInfo.ProjSub = Convert.ToInt32(data[4], CultureInfo.CurrentCulture);
                MTInfo.ProjBug = Convert.ToInt32(data[5], CultureInfo.CurrentCulture);
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return MTInfo;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Parse long command response packet: GetMeasurementList
        /// </summary>
        /// <param name="data">Input Byte Array</param>
        /// <returns>List of SyncContainerPacket</returns>
        private static List<SyncContainerPacket> ParseSyncContainerResponsePacket(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                List<SyncContainerPacket> syncdatalist = new List<SyncContainerPacket>();
                byte tmpmode = data[0];
                int counter = data[1];
                for (int i = 2; i < data.Length; i = i + SYNCCONTAINERSIZE)
                {
                    if (i % SYNCCONTAINERSIZE == 2)
                    {
                        
                        byte[] respdata = CreateSubArray(data, i,SYNCCONTAINERSIZE);
                        if (Convert.ToInt32(respdata[SERIALCONTAINERSIZE], CultureInfo.CurrentCulture) == 0 && BitConverter.ToSingle(CreateSubArray(data, 16, 4), 0) == 0)
                        {
                            SyncContainerPacket respList = new SyncContainerPacket();
                            respList.MeasurementListIndex = 0;
                            respList.FloatMeasurement = 0;
                            syncdatalist.Add(respList);
                        }
                        
                        else { syncdatalist.Add(CreateSyncContainerResponsePacket(respdata));
                        }
                    }
                }
                for (int i = 0; i < syncdatalist.Count; i++)
                {
                    syncdatalist[i].MaxIndex = counter;
                }
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return syncdatalist;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Get Angle Unit Type
        /// </summary>
        /// <param name="b">Input Byte Array</param>
        /// <returns>AngleUnitType</returns>
        private static AngleUnitType GetAngleUnitType(byte b)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                AngleUnitType angleUnitType = (AngleUnitType)Enum.Parse(typeof(AngleUnitType),
                                                                        b.ToString(CultureInfo.CurrentCulture), false);
                if (!Enum.IsDefined(typeof(AngleUnitType), angleUnitType))
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.End, (String.Format(CultureInfo.CurrentCulture, "Invalid Angle Unit Type")), (String.Format(CultureInfo.CurrentCulture, "Invalid Angle Unit Type"))));
                        }
                    }
                    throw new InvalidAngleUnitTypeException(String.Format(CultureInfo.CurrentCulture, "Invalid Angle Unit Type"));
                }

                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return angleUnitType;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Get Metric Unit Type
        /// </summary>
        /// <param name="b">Input Byte Array</param>
        /// <returns>MetricUnitType</returns>
        private static MetricUnitType GetMetricUnitType(byte b)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                MetricUnitType metricUnitType = (MetricUnitType)Enum.Parse(typeof(MetricUnitType),
                                                                           b.ToString(CultureInfo.CurrentCulture), false);
                if (!Enum.IsDefined(typeof(MetricUnitType), metricUnitType))
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Invalid Metric Unit Type")), (String.Format(CultureInfo.CurrentCulture, "Invalid Metric Unit Type"))));
                        }
                    }
                    
                    throw new InvalidMetricUnitTypeException(String.Format(CultureInfo.CurrentCulture, "Invalid Metric Unit Type"));
                }
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return metricUnitType;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Get Measurement Unit Type
        /// </summary>
        /// <param name="b">Input Byte</param>
        /// <returns>MeasurementUnitType</returns>
        private static MeasurementUnitType GetMeasurementUnitType(byte b)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                MeasurementUnitType measurementUnitType;

                if (!IsCommand85)
                {
                    byte senddatavalue = (byte)(b & 0x1F);
                    measurementUnitType = (MeasurementUnitType) Enum.Parse(
                            typeof (MeasurementUnitType), senddatavalue.ToString(CultureInfo.CurrentCulture), false);
                }
                else
                {
                    switch (b)
                    {
                        case 6:
                        case 7:
                            byte value1 = (byte)1;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value1.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 10:
                        case 11:
                            byte value2 = (byte)6;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value2.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 18:
                        case 19:
                            byte value3 = (byte)2;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value3.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 30:
                        case 31:
                            byte value4 = (byte)3;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value4.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 32:
                        case 33:
                        case 34:
                            byte value5 = (byte)4;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value5.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 42:
                        case 43:
                            byte value6 = (byte)7;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value6.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 46:
                        case 47:
                            byte value7 = (byte)8;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value7.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 54:
                        case 55:
                            byte value8 = (byte)9;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value8.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 62:
                        case 63:
                            byte value9 = (byte)10;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value9.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 88:
                        case 89:
                            byte value10 = (byte)12;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value10.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        case 254:
                        case 255:
                            byte value11 = (byte)0;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value11.ToString(CultureInfo.CurrentCulture), false);
                            break;
                        default:
                            byte value12 = (byte)1;
                            measurementUnitType = (MeasurementUnitType)Enum.Parse(
                                typeof(MeasurementUnitType), value12.ToString(CultureInfo.CurrentCulture), false);
                            break;
                    }
                }
                if (!Enum.IsDefined(typeof(MeasurementUnitType), measurementUnitType))
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Invalid Measurement Unit Type")), (String.Format(CultureInfo.CurrentCulture, "Invalid Measurement Unit Type"))));
                        }
                    }
                    throw new InvalidMeasurementUnitTypeException(String.Format(CultureInfo.CurrentCulture, "Invalid Measurement Unit Type"));
                }

                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return measurementUnitType;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Parse environment condition
        /// </summary>
        /// <param name="b">Input Byte</param>
        /// <returns>DeviceConfigType</returns>
        private static DeviceConfigType GetDeviceConfigType(byte b)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                byte value = (byte)((b >> 6) & 1);
                DeviceConfigType deviceConfigType = (DeviceConfigType)Enum.Parse(typeof(DeviceConfigType),
                                                                                 value.ToString(CultureInfo.CurrentCulture),
                                                                                 false);
                if (!Enum.IsDefined(typeof(DeviceConfigType), deviceConfigType))
                {
                    if (EnableAppLogger)
                    {
                        if (AppLogger != null)
                        {
                            AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                                (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                                MethodBase.GetCurrentMethod().Name, AppEventType.Error, (String.Format(CultureInfo.CurrentCulture, "Invalid Device config Type")), (String.Format(CultureInfo.CurrentCulture, "Invalid Device config Type"))));
                        }
                    }
                    throw new InvalidDeviceConfigTypeException(String.Format(CultureInfo.CurrentCulture, "Invalid Device config Type"));
                }
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return deviceConfigType;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Create Sync Container Response Packet
        /// </summary>
        /// <param name="data">Input Byte Array</param>
        /// <returns>SyncContainerPacket</returns>
        private static SyncContainerPacket CreateSyncContainerResponsePacket(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                SyncContainerPacket syncdata = new SyncContainerPacket
                {
                    ModeHeader2 = Convert.ToString(data[0], CultureInfo.CurrentCulture),
                    MeasurementType = GetMeasurementUnitType(data[0]),
                    DeviceConfigType = GetDeviceConfigType(data[1]),
                    References = Convert.ToString(data[1], CultureInfo.CurrentCulture),
                    StateOfCharge = Convert.ToString(data[2], CultureInfo.CurrentCulture),
                    Temperature = Convert.ToInt32(data[3], CultureInfo.CurrentCulture),
                    FloatMeasurement = BitConverter.ToSingle(CreateSubArray(data, 16, 4), 0),
                    FloatCurrentAngle = BitConverter.ToSingle(CreateSubArray(data, 20, 4), 0)
                };
                UInt32 receiveClockSeconds = BitConverter.ToUInt32(CreateSubArray(data, 24, 4), 0);
                uint difference = m_DeviceRealTimeClockSeconds - receiveClockSeconds;
                uint totalElapsedMillis = Convert.ToUInt32(m_StopWatch.ElapsedMilliseconds);
                difference = difference + (totalElapsedMillis / 1000);
                syncdata.MeasurementDateTime = (DateTime.Now).AddSeconds(0 - difference);
                syncdata.UsabilityErrors = Convert.ToString(data[28], CultureInfo.CurrentCulture);
                syncdata.MeasurementListIndex = Convert.ToInt32(data[SERIALCONTAINERSIZE], CultureInfo.CurrentCulture);
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return syncdata;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Create Sync Container Response Packet for 50C
        /// </summary>
        private static SyncContainerPacket CreateSyncContainerResponsePacketFor50C(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                SyncContainerPacket syncdata = new SyncContainerPacket();
                syncdata.ModeHeader2 = Convert.ToString((byte)0x01, CultureInfo.CurrentCulture);
                syncdata.MeasurementType = GetMeasurementUnitType(data[3]);
                syncdata.DeviceConfigType = GetDeviceConfigType(0x02);
                syncdata.References = Convert.ToString((byte)0x02, CultureInfo.CurrentCulture);
                syncdata.StateOfCharge = Convert.ToString((byte)0x32, CultureInfo.CurrentCulture);
                syncdata.Temperature = Convert.ToInt32((byte)0x1E, CultureInfo.CurrentCulture);

                if (syncdata.MeasurementType == MeasurementUnitType.Levelling)
                {
                    syncdata.FloatMeasurement = 0f;
                }
                else
                {
                    syncdata.FloatMeasurement = BitConverter.ToSingle(CreateSubArray(data, 7, 4), 0);
                }
                syncdata.FloatCurrentAngle = BitConverter.ToSingle(CreateSubArray(data, DEVICEUNITCONTAINERSIZE, 4), 0);

                UInt32 receiveClockSeconds = BitConverter.ToUInt32(CreateSubArray(data, 15, 4), 0);
                uint difference = m_DeviceRealTimeClockSeconds - receiveClockSeconds;
                uint totalElapsedMillis = Convert.ToUInt32(m_StopWatch.ElapsedMilliseconds);
                difference = difference + (totalElapsedMillis / 1000);
                syncdata.MeasurementDateTime = (DateTime.Now).AddSeconds(0 - difference);

                //correct garbage measurement unit type to show 0 value.
                if (data[10] == byte.Parse("63") && !Enum.IsDefined(typeof(MeasurementUnitType), syncdata.MeasurementType))
                {
                    syncdata.UsabilityErrors = Convert.ToString(BitConverter.ToSingle(CreateSubArray(data, 7, 3), 0), CultureInfo.CurrentCulture);
                }
                else
                {
                    syncdata.UsabilityErrors = Convert.ToString((byte)0x00, CultureInfo.CurrentCulture);
                }
                syncdata.MeasurementListIndex = Convert.ToInt32((byte)0x32, CultureInfo.CurrentCulture);
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return syncdata;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        /// <summary>
        ///     Create Exchange Container Response Packet for 50C
        /// </summary>
        private static ExchangeDataContainerPacket CreateExchangeContainerResponsePacketFor50C(byte[] data, bool isGLMCamDevice)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                ExchangeDataContainerPacket syncdata = new ExchangeDataContainerPacket();
                syncdata.MeasurementType = GetMeasurementUnitType(data[2]);
                syncdata.DeviceConfigType = GetDeviceConfigType(0x02);
                syncdata.DevModeRef = Convert.ToString(data[0]);
                syncdata.UniqueId = Convert.ToString(data[4]);
                syncdata.Result = BitConverter.ToSingle(CreateSubArray(data, 6, 4), 0);

                if (isGLMCamDevice)
                {
                    UInt32 secondsElapsed = BitConverter.ToUInt32(CreateSubArray(data, 6, 4), 0);//seconds elapsed in 32 bit time
                    DateTime timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);//32 bit time calculation starts at 1970
                    syncdata.MeasurementDateTime = timestamp.AddSeconds(secondsElapsed);//added to 1970
                }
            
                syncdata.Component1 = BitConverter.ToSingle(CreateSubArray(data, 10, 4), 0);
                syncdata.Component2 = BitConverter.ToSingle(CreateSubArray(data, 14, 4), 0);

                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return syncdata;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }



        /// <summary>
        ///     Create Sub Byte Array
        /// </summary>
        /// <param name="data">Input Byte Array</param>
        /// <param name="index">Intex of Byte Array</param>
        /// <param name="length">Length to be Picked from input byte array</param>
        /// <returns>Splitted Byte Array</returns>
        private static byte[] CreateSubArray(byte[] data, int index, int length)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            byte[] byteArray = new byte[length];
            Array.Copy(data, index, byteArray, 0, length);
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            return byteArray;
        }

        /// <summary>
        ///     Get Status
        /// </summary>
        /// <param name="b">Input Byte</param>
        /// <returns>Status</returns>
        private Status GetStatus(byte b)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            b &= 0x3F;
            Status status = (Status)Enum.Parse(typeof(Status), b.ToString(CultureInfo.CurrentCulture), false);
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            return status;
        }

        /// <summary>
        ///     Parse Upload Block Packet
        /// </summary>
        /// <param name="data">Input Byte</param>
        /// <returns>Upload Block Packet</returns>
        private static UploadBlockPacket ParseUploadBlockPacket(byte data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                UploadBlockPacket uploadblockresppacket = new UploadBlockPacket();
                byte errflag = 0x0F; //0000 1111 mask 0-3bits is error flag

                byte value = (byte)(data & errflag);
                uploadblockresppacket.ErrorCode =
                    (UploadErrorCode)
                    Enum.Parse(typeof(UploadErrorCode), value.ToString(CultureInfo.CurrentCulture), false);

                byte blocknum = (byte)((byte)(data >> 4) & errflag); //4-7bit is block number
                uploadblockresppacket.BlockNumber = blocknum;
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return uploadblockresppacket;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        private static SyncContainerPacket ParseBTSyncContainerPacketData(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                SyncContainerPacket syncdata = new SyncContainerPacket();
                syncdata = CreateSyncContainerResponsePacket(CreateSubArray(data, 0, 33));
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return syncdata;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        private static SyncContainerPacket ParseBTSyncContainerPacketDataFor50C(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                SyncContainerPacket syncdata = new SyncContainerPacket();
                syncdata = CreateSyncContainerResponsePacketFor50C(CreateSubArray(data, 0, SYNCCONTAINERSIZE_50C));
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return syncdata;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        private static ExchangeDataContainerPacket ParseBTExchangeContainerPacketDataFor50C(byte[] data, bool IsGLMCamDevice)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            try
            {
                ExchangeDataContainerPacket syncdata = new ExchangeDataContainerPacket();

                syncdata = CreateExchangeContainerResponsePacketFor50C(CreateSubArray(data, 0, 19), IsGLMCamDevice);

                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                    }
                }
                return syncdata;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger)
                {
                    if (AppLogger != null)
                    {
                        AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                            (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                            MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                    }
                }
                throw;
            }
        }

        

        #endregion Private Methods

        #region Check Sum

        /// <summary>
        ///     Calculate checksum of data supplied of any length
        /// </summary>
        /// <param name="data">Byte Array of data whose checksum has to be calculated</param>
        /// <returns>Calculated Checksum byte</returns>
        private static byte CalculateChecksum(byte[] data)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            int i = 0;
            char c;
            int ui8_data = 0;
            int ui8_checksum = 170;
            string s = ByteArrayToHexString(data);
            char[] charArray = new char[51];
            charArray = s.ToCharArray();
            do
            {
                c = charArray[i];
                i = i + 1;

                if ((c >= '0') & (c <= '9'))
                {
                    ui8_data = Convert.ToChar(c - '0');
                }
                else if ((c >= 'A') & (c <= 'F'))
                {
                    ui8_data = Convert.ToChar(c - 'A' + 10);
                }
                else if ((c >= 'a') & (c <= 'f'))
                {
                    ui8_data = Convert.ToChar(c - 'a' + 10);
                }
                else
                {
                    i = -1;
                }
                if (i > 0)
                {
                    ui8_data <<= 4;
                    c = charArray[i];
                    i = i + 1;
                    if ((c >= '0') & (c <= '9'))
                    {
                        ui8_data |= Convert.ToChar(c - '0');
                    }
                    else if ((c >= 'A') & (c <= 'F'))
                    {
                        ui8_data |= Convert.ToChar(c - 'A' + 10);
                    }
                    else if ((c >= 'a') & (c <= 'f'))
                    {
                        ui8_data |= Convert.ToChar(c - 'a' + 10);
                    }
                }
                if (i > 0)
                {
                    ComputeByteCRC8(ui8_data, ref ui8_checksum);
                }
            } while (i <= (charArray.Length - 1));

            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            return (byte)ui8_checksum;
        }

        /// <summary>
        ///     Compute Checksum
        /// </summary>
        /// <param name="ui8_data">input byte whose checksum has to be calculated</param>
        /// <param name="checksum">Calculated Checksum byte</param>
        private static void ComputeByteCRC8(int ui8_data, ref int checksum)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            int bit;
            int data_bit = 0;
            for (bit = 0; bit < 8; bit++)
            {
                int checksummask = (0x80);
                int chks = checksum & checksummask;
                if (chks > 0)
                {
                    chks = true ? 1 : 0;
                }
                else
                    chks = false ? 1 : 0;

                data_bit = (ui8_data >> (7 - bit)) & 1;

                if (Convert.ToBoolean(chks != data_bit))
                {
                    checksum = (((checksum << 1) & 0xfe) ^ GENERATORPOLYNOMIAL);
                }
                else
                {
                    checksum = (checksum << 1) & 0xfe;
                }
                checksum = checksum & 0xff;
            }
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
        }

        /// <summary>
        ///     Convert Byte Array to Hex String
        /// </summary>
        /// <param name="byteArray">Input Byte Array</param>
        /// <returns>String</returns>
        private static string ByteArrayToHexString(byte[] byteArray)
        {
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            StringBuilder hex = new StringBuilder(byteArray.Length * 2);
            foreach (byte b in byteArray)
                hex.AppendFormat("{0:x2}", b);
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.End, String.Empty, String.Empty));
                }
            }
            return hex.ToString();
        }

        #endregion Check Sum
    }
}
