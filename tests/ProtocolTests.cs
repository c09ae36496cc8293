/*
 * These tests cover how MTProtocol builds request frames and how it parses reply frames. Replies
 * are built with BluetoothMeter.Frame, and BluetoothMeter.Crc8 serves as the reference checksum.
 * The parsers report results through events and not through return values, so each test subscribes
 * before it calls a parse method. Bad length, bad checksum, bad status and unknown enum values are
 * each expected to raise their own exception type.
 */
using System;
using System.Linq;
using Ixdalin.GLM100C.MTProtocolHandler;
using Ixdalin.GLM100C.Stubs;
using Xunit;

namespace Ixdalin.GLM100C.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another, so these tests never run in
    /// parallel with the other "bridge" tests.
    /// </summary>
    [Collection("bridge")]
    public class ProtocolTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so event subscriptions never carry
        /// over from one test to the next.
        /// </summary>
        private readonly MTProtocol protocol = new MTProtocol();

        [Fact]
        public void RequestFramesCarryModeCommandLengthDataAndChecksum()
        {
            byte[] serial = protocol.CreateLongCommandGetSerialNumber();
            // The frame is mode 0xC0, command 0x06 and length 0, and the checksum at index 3
            // covers those three bytes.
            Assert.Equal(new byte[] { 0xC0, 0x06, 0x00 }, serial.Take(3));
            Assert.Equal(BluetoothMeter.Crc8(serial.Take(3)), serial[3]);

            byte[] list = protocol.CreateLongCommandGetMeasurementList(1, 5);
            // The arguments 1 and 5 become the two data bytes after length 2, and the checksum at
            // index 5 covers all five bytes before it.
            Assert.Equal(new byte[] { 0xC0, 0x51, 0x02, 0x01, 0x05 }, list.Take(5));
            Assert.Equal(BluetoothMeter.Crc8(list.Take(5)), list[5]);
        }

        [Fact]
        public void SerialNumberReplyIsParsed()
        {
            // A serial-number reply has a 29-byte payload, with the number at offset 4 in
            // BitConverter's byte order.
            byte[] payload = new byte[29];
            BitConverter.GetBytes(123456789u).CopyTo(payload, 4);
            uint serial = 0;
            protocol.ParsedSerialInfoDataReceived += (s, e) => serial = e.Data.SerialNumber;
            protocol.ParseSerialInformationResponseData(BluetoothMeter.Frame(0, payload));
            Assert.Equal(123456789u, serial);
        }

        [Fact]
        public void BadFramesAreRefused()
        {
            byte[] frame = BluetoothMeter.Frame(0, new byte[29]);
            // Flipping every bit of the last byte breaks the checksum while leaving the length and
            // status unchanged.
            frame[^1] ^= 0xFF;
            Assert.Throws<ChecksumMismatchException>(() => protocol.ParseSerialInformationResponseData(frame));
            // Only 5 payload bytes, when 29 are expected, gives ImproperDataException; a nonzero
            // status gives StatusException even when the length is correct.
            Assert.Throws<ImproperDataException>(() => protocol.ParseSerialInformationResponseData(BluetoothMeter.Frame(0, new byte[5])));
            Assert.Throws<StatusException>(() => protocol.ParseSerialInformationResponseData(BluetoothMeter.Frame((byte)Status.ChecksumError, new byte[29])));
        }

        [Fact]
        public void UnitSettingsAreParsedAndUnknownUnitsRefused()
        {
            // The unit-settings payload is 11 bytes, with the angle unit at offset 5 and the
            // metric unit at offset 6.
            byte[] payload = new byte[11];
            payload[5] = (byte)AngleUnitType.Percentage;
            payload[6] = (byte)MetricUnitType.Feet;
            DeviceUnitSettingsPacket units = null;
            protocol.ParsedDeviceUnitSettingsDataReceived += (s, e) => units = e.Data;
            protocol.ParseDeviceUnitSettingsResponseData(BluetoothMeter.Frame(0, payload));
            Assert.Equal(MetricUnitType.Feet, units.MetricUnit);
            Assert.Equal(AngleUnitType.Percentage, units.AngleUnit);

            // 99 is not a defined MetricUnitType value, so parsing has to refuse it.
            payload[6] = 99;
            Assert.Throws<InvalidMetricUnitTypeException>(() => protocol.ParseDeviceUnitSettingsResponseData(BluetoothMeter.Frame(0, payload)));
            // The metric byte is restored first, so that only the bad angle byte can cause the
            // second exception.
            payload[6] = (byte)MetricUnitType.Feet;
            payload[5] = 99;
            Assert.Throws<InvalidAngleUnitTypeException>(() => protocol.ParseDeviceUnitSettingsResponseData(BluetoothMeter.Frame(0, payload)));
        }

        [Fact]
        public void MeasurementListReplyGivesEveryMeasurement()
        {
            // The payload is 2 header bytes plus 33 bytes per measurement, and byte 1 holds the
            // count that comes back as MaxIndex. For i = 1 the entry starts at 35, its float 3.0
            // sits at 51 to 54, and its list index 2 is at 64.
            byte[] payload = new byte[2 + 2 * 33];
            payload[1] = 2;
            for (int i = 0; i < 2; i++)
            {
                int at = 2 + i * 33;
                payload[at] = (byte)MeasurementUnitType.SingleDistance;
                BitConverter.GetBytes(1.5f * (i + 1)).CopyTo(payload, at + 16);
                payload[at + 29] = (byte)(i + 1);
            }
            var received = new System.Collections.Generic.List<SyncContainerPacket>();
            protocol.ParsedMeasurementDataReceived += (s, e) => received.AddRange(e.Data);
            protocol.ParseMeasurementResponseData(BluetoothMeter.Frame(0, payload));
            Assert.Equal(new[] { 1.5f, 3.0f }, received.Select(p => p.FloatMeasurement));
            Assert.Equal(new[] { 1, 2 }, received.Select(p => p.MeasurementListIndex));
            Assert.All(received, p => Assert.Equal(2, p.MaxIndex));

            // Byte 2 is the first entry's unit type; 0x1F is not a valid unit, so the whole reply
            // is refused.
            payload[2] = 0x1F;
            Assert.Throws<InvalidMeasurementUnitTypeException>(() => protocol.ParseMeasurementResponseData(BluetoothMeter.Frame(0, payload)));
        }

        [Fact]
        public void DeviceInfoAndProtocolVersionRepliesAreParsed()
        {
            string info = null;
            MTProtocolPacket version = null;
            protocol.ParsedDeviceInfoStringDataReceived += (s, e) => info = e.Data;
            protocol.ParsedMTProtocolVersionDataReceived += (s, e) => version = e.Data;
            protocol.ParseDeviceInfoStringResponseData(BluetoothMeter.Frame(0, System.Text.Encoding.ASCII.GetBytes("GLM 100 C")));
            // The six version bytes map, in order, to Main, Sub, Bug, ProjMain, ProjSub and
            // ProjBug.
            protocol.ParseMTProtocolVersionResponseData(BluetoothMeter.Frame(0, new byte[] { 1, 2, 3, 4, 5, 6 }));
            Assert.Equal("GLM 100 C", info);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, new[] { version.Main, version.Sub, version.Bug, version.ProjMain, version.ProjSub, version.ProjBug });
        }
    }
}
