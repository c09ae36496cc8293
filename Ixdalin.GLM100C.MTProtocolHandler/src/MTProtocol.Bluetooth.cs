/*
 * Builds MT protocol request frames that ask the device for its settings or for one saved
 * measurement, and decodes the Bluetooth replies into packets that are handed out through events.
 * Each request builder puts a mode byte, a command byte, a length and a payload into an array and
 * passes it, with those parts, to CreateLongRequestPacket. The 0x55 builders also set the static
 * flags IsCommand85 and glmCamTimestamp. ParseBTMeasureData then routes each reply by its length,
 * its first byte and those flags, so a request must be built before its reply is parsed, and the
 * most recent build decides how the reply is read. The settings path returns the device's last
 * used list index, which is kept in a static field shared by every instance.
 */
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
    public partial class MTProtocol
    {
        #region Member Data

        private List<byte> dataList = new List<byte>();

        #endregion

        #region Events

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

        /// <summary>
        /// Backing store of lastSavedMeasurementIndex; being static, one value is shared by every
        /// MTProtocol instance, so a settings reply parsed by one instance changes what all of them
        /// read.
        /// </summary>
        public static int m_lastSavedMeasurementIndex = 0;

        /// <summary>
        /// Set by ParseGetDeviceSettingsResponseData from the settings payload each time a settings
        /// reply with data is parsed; unlike the saved index, it belongs to this instance only.
        /// </summary>
        public int lastMeasurementIndex = 0;

        /// <summary>
        /// Instance view of the static index; ParseBTMeasureData writes it when a 14-byte reply
        /// arrives.
        /// </summary>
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

        /// <summary>
        /// Static, so shared by all instances; it is set when the 0x53 settings request is built.
        /// </summary>
        private static bool IsCommand83 = false;
        /// <summary>
        /// Passed by ParseBTMeasureData to ParseBTExchangeContainerPacketDataFor50C: false after
        /// CreateLongCommandGetSavedMeasurement50C, true after the 120C builder, and it decides
        /// whether bytes 6 to 9 are also decoded as a timestamp. Being static, the last request
        /// built by any instance wins.
        /// </summary>
        private static bool glmCamTimestamp = false;

        /// <summary>
        ///     Returns command byte array for long command request packet: GetDeviceSettings
        /// </summary>
        public byte[] CreateLongCommandGetDeviceSettings()
        {
            // Start and end entries are written only when EnableAppLogger is on and an AppLogger
            // is set.
            if (EnableAppLogger)
            {
                if (AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(
                        (MethodBase.GetCurrentMethod().DeclaringType.FullName),
                        MethodBase.GetCurrentMethod().Name, AppEventType.Start, String.Empty, String.Empty));
                }
            }
            // Marks the settings request in the shared static flag before the frame is built.
            IsCommand83 = true;
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte reqMode = 0x40;
            byte ack = 0x80;

            // Mode byte: 0x00 | 0x40 | 0x80 gives 0xC0, which is 192, the value ParseBTMeasureData
            // compares the first reply byte against.
            modecbyte |= reqMode;
            modecbyte |= ack;

            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x53;

            //calulate command byte array
            byte[] commandByteArray = new byte[3];
            // Frame before packing is {0xC0, 0x53, 0x00}; the third byte is the payload length,
            // zero because this request carries no data.
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            commandByteArray[2] = 0;

            //calulate checksum data byte array as per MT Protocol specification
            byte[] dataByte = null;
            // The null data array handed to CreateLongRequestPacket matches the zero length byte.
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
        /// Builds the 0x55 request for the saved measurement at index, without the extra flag bits
        /// of the 120C builder. Example: index 3 yields {0xC0, 0x55, 0x02, 0xE9, 0x03}, where 0xE9
        /// is 0x01 | 0x08 | 0x20 | 0x40 | 0x80.
        /// </summary>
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
            // Both flags are static: IsCommand85 makes ParseBTMeasureData take the whole reply as
            // one container, and clearing glmCamTimestamp keeps the exchange reply from being
            // decoded with a timestamp.
            IsCommand85 = true;
            glmCamTimestamp = false;
            //calulate mode byte of command byte array
            byte modecbyte = 0x00;
            byte isack = 0x01;
            byte ismulti = 0x08;
            byte iscntrl = 0x20;
            byte reqMode = 0x40;
            byte ack = 0x80;
            // The mode byte uses only the request and ack bits, giving 0xC0; isack, ismulti and
            // iscntrl are used only in the first payload byte.
            modecbyte |= reqMode;
            modecbyte |= ack;
            //calulate command byte as per MT Protocol specification
            byte commandByte = 0x55;
            byte[] dataByte = new byte[2];
            // The five OR steps build the first payload byte, 0xE9.
            dataByte[0] = (byte)(dataByte[0] | isack);
            dataByte[0] = (byte)(dataByte[0] | ismulti);
            dataByte[0] = (byte)(dataByte[0] | iscntrl);
            dataByte[0] = (byte)(dataByte[0] | reqMode);
            dataByte[0] = (byte)(dataByte[0] | ack);
            // Convert.ToByte throws OverflowException when index is below 0 or above 255, so only
            // that range produces a frame.
            dataByte[1] = Convert.ToByte(index);
            //calulate command byte array
            byte[] commandByteArray = new byte[5];
            commandByteArray[0] = modecbyte;
            commandByteArray[1] = commandByte;
            // The length byte is 2, the payload size, and the two payload bytes follow it.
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
        /// Same 0x55 request as the 50C builder, but the second payload byte also carries bits 0x40
        /// and 0x80 next to the index, and the reply is later decoded with a timestamp.
        /// </summary>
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
            byte commandByte = 0x55;
            byte[] dataByte = new byte[2];
            dataByte[0] = (byte)(dataByte[0] | isack);
            dataByte[0] = (byte)(dataByte[0] | ismulti);
            dataByte[0] = (byte)(dataByte[0] | iscntrl);
            dataByte[0] = (byte)(dataByte[0] | reqMode);
            dataByte[0] = (byte)(dataByte[0] | ack);
            // Bits 0x40 and 0x80 are set first and the index is then ORed into the same byte.
            // Example: index 5 gives 0xC0 | 0x05 = 0xC5, so the frame is {0xC0, 0x55, 0x02, 0xE9,
            // 0xC5}.
            dataByte[1] = (byte)(reqMode | ack);    /*has additional info | get timestamps*/
            dataByte[1] = (byte)(dataByte[1] | Convert.ToByte(index));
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
            // Replies are routed by total length: 14 bytes is a settings reply and 38 bytes a
            // measurement reply. Any other length is treated as a sync or exchange container,
            // chosen by the static IsCommand85 and IsCommand80a flags and by the first byte.
            try
            {
                if (data.Length == 14)
                {
                    // The returned last used index is stored in the static field, so every
                    // instance sees it; errors in the settings reply propagate through the catch
                    // below.
                    lastSavedMeasurementIndex = ParseGetDeviceSettingsResponseData(data);
                }
                else if (data.Length == 38)
                {
                    ParseMeasurementResponseData(data);
                }
                else
                {

                    byte[] tempdata;
                    // Without a pending 0x55 request, the length must be whole containers plus 4
                    // or 8 extra bytes, otherwise ImproperDataException is thrown.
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

                        // One frame is SYNCCONTAINERSIZE plus 4 bytes. When exactly two frames
                        // arrived, the second is kept; for any other accepted length the first
                        // frame is copied.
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
                        // With a 0x55 request pending, the whole reply is used as it stands,
                        // without the length check above.
                        tempdata = data;
                    }

                    // Outside the 0x80a state the first byte picks the container kind: 192 (0xC0)
                    // for a sync container and 0 for an exchange container; any other value is
                    // ignored without an event.
                    if (!IsCommand80a)
                    {
                        if (tempdata[0] == 192)
                        {
                            byte tempdata1 = tempdata[2];
                            // For 0x55 replies the size is the fixed SYNCCONTAINERSIZE_50C and the
                            // container starts at byte 0; otherwise byte 2 gives the size and the
                            // container starts at byte 3.
                            int datasize = IsCommand85 ? SYNCCONTAINERSIZE_50C : Convert.ToInt32(tempdata1);

                            if (datasize > 0)
                            {
                                SyncContainerPacket syncdatalist = new SyncContainerPacket();

                                if (IsCommand85)
                                {
                                    // A byte of 0xF0 to 0xF3 at offset 3 makes the method return
                                    // at once, raising no event and skipping the end log entry.
                                    if (tempdata[3].Equals((byte)0xF0) || tempdata[3].Equals((byte)0xF1) ||
                                        tempdata[3].Equals((byte)0xF2) || tempdata[3].Equals((byte)0xF3))
                                    {
                                        return;
                                    }
                                    syncdatalist = ParseBTSyncContainerPacketDataFor50C(CreateSubArray(tempdata, 0, datasize));
                                }
                                else
                                {
                                    syncdatalist = ParseBTSyncContainerPacketData(CreateSubArray(tempdata, 3, datasize));
                                }

                                // Only usability codes "0" and "1" publish the packet through
                                // ParsedBluetoothDataReceived; any other code throws a plain
                                // Exception, which the catch logs and rethrows.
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
                        else if (tempdata[0] == 0)
                        {
                            byte tempdata1 = tempdata[2];
                            int datasize = IsCommand85 ? SYNCCONTAINERSIZE_50C : Convert.ToInt32(tempdata1);
                            // The header size is overwritten, so the whole reply is handed on; the
                            // 50C exchange parser then uses only its first 19 bytes.
                            datasize = tempdata.Length;
                            if (datasize > 0)
                            {
                                ExchangeDataContainerPacket syncdatalist = new ExchangeDataContainerPacket();

                                // When IsCommand85 is false nothing is parsed, and subscribers
                                // receive the newly constructed packet unchanged.
                                if (IsCommand85)
                                {
                                    if (tempdata[3].Equals((byte)0xF0) || tempdata[3].Equals((byte)0xF1) ||
                                        tempdata[3].Equals((byte)0xF2) || tempdata[3].Equals((byte)0xF3))
                                    {
                                        return;
                                    }
                                    syncdatalist = ParseBTExchangeContainerPacketDataFor50C(
                                        CreateSubArray(tempdata, 0, datasize), glmCamTimestamp);
                                }

                                if (ParsedSavedDataReceived != null)
                                {
                                    ParsedSavedDataReceived(this, new ParsedBTDataExchangeEventArgs(syncdatalist));
                                }
                            }
                        }
                    }
                    else if (IsCommand85 && tempdata[0] == 0)
                    {
                        // Reached while IsCommand80a is set: a 0x55 exchange reply whose first
                        // byte is 0 is still parsed and published as above, and IsCommand80a stays
                        // set.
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
                                    CreateSubArray(tempdata, 0, datasize), glmCamTimestamp);
                            }

                            if (ParsedSavedDataReceived != null)
                            {
                                ParsedSavedDataReceived(this, new ParsedBTDataExchangeEventArgs(syncdatalist));
                            }
                        }
                    }
                    else
                    {
                        // Any other reply in the 0x80a state clears the flag, so the next reply is
                        // routed by its first byte again, and raises Receive80aCmd with empty
                        // arguments.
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
                // Every failure, including the exceptions thrown above, is logged with its message
                // and stack trace and then passed on to the caller.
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
            // Checks run in this order: length pattern, status byte, checksum, then payload
            // length. Each failure is logged and thrown, and the catch logs it again before
            // rethrowing with the original stack.
            try
            {
                // The length must leave exactly RESPONSEPACKET_RESTBYTESSIZE bytes over after
                // whole DEVICEUNITCONTAINERSIZE blocks, matching the framing bytes read here:
                // status at 0, length at 1 and checksum at the end.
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
                // Byte 0 is the device status; anything but NoError becomes a StatusException that
                // carries the status name.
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
                // The last byte must equal CalculateChecksum computed over every byte before it.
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

                // Byte 1 is the payload length, and the payload starts at byte 2. Example: a
                // 14-byte reply with length 11 has its payload in bytes 2 to 12 and its checksum
                // at byte 13, and the index comes from payload byte 8, which is reply byte 10.
                int datasize = Convert.ToInt32(data[1]);
                if (datasize > 0)
                {
                    DeviceSettingsPacket devSettingPacket =
                        ParseDeviceLastIndexSettingsPacket(CreateSubArray(data, 2, datasize));
                    // Subscribers get the settings packet before the index is stored and returned.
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
                    // A zero length byte throws a plain Exception instead of returning an index.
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
            // Only payload byte 8 is read, as the last used list index, so the payload needs at
            // least 9 bytes; a shorter array throws IndexOutOfRangeException, which is logged and
            // rethrown.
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
            // Decodes a container of at least 18 bytes: byte 0 as the mode reference, byte 2 as
            // the unit type, byte 4 as the id, and 4-byte floats at offsets 6, 10 and 14.
            // BitConverter reads these floats in the machine's byte order.
            try
            {
                ExchangeDataContainerPacket syncdata = new ExchangeDataContainerPacket();
                syncdata.MeasurementType = GetMeasurementUnitType(data[2]);
                // The config type is fixed from 0x02 and is not read from the data.
                syncdata.DeviceConfigType = GetDeviceConfigType(0x02);
                syncdata.DevModeRef = Convert.ToString(data[0]);
                syncdata.UniqueId = Convert.ToString(data[4]);
                syncdata.Result = BitConverter.ToSingle(CreateSubArray(data, 6, 4), 0);

                // For camera requests, bytes 6 to 9 are also read as an unsigned count of seconds
                // after the 1970 UTC start. Example: bytes 3C 00 00 00 on a little-endian machine
                // give 60 seconds, one minute after that start.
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
        /// Hands the first 19 bytes of the reply, with the timestamp flag passed in from the static
        /// glmCamTimestamp, to CreateExchangeContainerResponsePacketFor50C and returns its packet.
        /// </summary>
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
                ExchangeDataContainerPacket syncdata = CreateExchangeContainerResponsePacketFor50C(CreateSubArray(data, 0, 19), IsGLMCamDevice);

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
                // Decoder failures are logged here as well, then rethrown with their original
                // stack.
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

        #endregion Check Sum
    }
}
