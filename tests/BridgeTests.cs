/*
 * Runs CommunicationBridge.Instance over a serial port against the simulated Meter, whose
 * arguments choose its answers, and chains requests from event handlers as the main window does.
 * Next turns the first firing of an event into a task, On keeps a handler for the whole test, and
 * both record how to unsubscribe. Dispose can then strip every handler from the shared bridge
 * before it closes the port, resets the request timer and ends the meter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.GLM100C.CommunicationHandler;
using Ixdalin.GLM100C.MTProtocolHandler;
using Xunit;

namespace Ixdalin.GLM100C.Tests
{
    /// <summary>The USB jobs, through CommunicationBridge as the main window drives it, against the simulated meter.</summary>
    [Collection("bridge")]
    public class BridgeTests : IDisposable
    {
        private readonly CommunicationBridge bridge = CommunicationBridge.Instance;
        private readonly List<Action> unsubscribe = new List<Action>();
        private Meter meter;

        private void Connect(params string[] args)
        {
            meter = new Meter(args);
            Open();
        }

        private void Open()
        {
            bridge.m_ComPortName = Meter.Port;
            bridge.InitializeSerialPort();
            // A pseudo-terminal has no modem lines to raise.
            bridge.ComPortInstance.DtrEnable = bridge.ComPortInstance.RtsEnable = false;
            bridge.StartCommunication();
        }

        private Task<T> Next<T>(Action<EventHandler<T>> add, Action<EventHandler<T>> remove)
        {
            // Continuations run asynchronously, so whatever waits on the task is kept off the
            // bridge's thread that raised the event; TrySetResult lets only the first event count.
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<T> handler = (s, e) => done.TrySetResult(e);
            add(handler);
            unsubscribe.Add(() => remove(handler));
            return done.Task;
        }

        private void On<T>(Action<EventHandler<T>> add, Action<EventHandler<T>> remove, EventHandler<T> handler)
        {
            add(handler);
            unsubscribe.Add(() => remove(handler));
        }

        private static T Wait<T>(Task<T> task)
        {
            // A reply that never comes fails the test with "no event" after ten seconds instead of
            // hanging it.
            Assert.True(task.Wait(10000), "no event");
            return task.Result;
        }

        public void Dispose()
        {
            // Handlers go first: the bridge outlives the test, and a handler left on it would fire
            // during the next test.
            unsubscribe.ForEach(a => a());
            bridge.CloseCommunication();
            bridge.m_RequestCommandTimer.Stop();
            // NoAnswerIsReported cuts the interval to 300 ms; a long one put back keeps the timer
            // from reporting silence early in later tests.
            bridge.m_RequestCommandTimer.Interval = 60000;
            // meter stays null in NoAnswerIsReported, which links the port to a pseudo-terminal
            // with nothing behind it.
            meter?.Dispose();
        }

        [Fact]
        public void ConnectReadsProtocolVersionSerialNumberAndUnits()
        {
            Connect();
            // The main window asks for the unit settings once the serial number is in.
            On<SerialInformationDataEventArgs>(h => bridge.SerialInformationReceived += h, h => bridge.SerialInformationReceived -= h,
                (s, e) => bridge.RequestDeviceUnitSettings());
            var serial = Next<SerialInformationDataEventArgs>(h => bridge.SerialInformationReceived += h, h => bridge.SerialInformationReceived -= h);
            var units = Next<DeviceUnitSettingsDataEventArgs>(h => bridge.DeviceUnitSettingsReceived += h, h => bridge.DeviceUnitSettingsReceived -= h);
            // Only this first request is made here; the bridge asks for the serial number itself,
            // and the handler above adds the unit settings request, so both results prove that the
            // chain ran.
            bridge.RequestMTProtocolVersion();
            Assert.Equal(123456789u, Wait(serial).SerialInfoData.SerialNumber);
            Assert.Equal(MetricUnitType.Meter, Wait(units).Data.MetricUnit);
            Assert.Equal(AngleUnitType.Degree, Wait(units).Data.AngleUnit);
        }

        [Fact]
        public void DeviceInfoStringIsRead()
        {
            Connect("--info", "BootHex 9.9");
            var info = Next<DeviceInfoStringEventArgs>(h => bridge.DeviceInfoResponseReceivedEvent += h, h => bridge.DeviceInfoResponseReceivedEvent -= h);
            bridge.RequestDeviceInfoString();
            Assert.Equal("BootHex 9.9", Wait(info).Data);
            Assert.Equal("BootHex 9.9", bridge.DeviceInfoString);
        }

        [Fact]
        public void SyncListsEveryStoredMeasurement()
        {
            Connect();
            var received = new List<SyncContainerPacket>();
            On<MeasurementListDataEventArgs>(h => bridge.MeasurementListReceived += h, h => bridge.MeasurementListReceived -= h,
                (s, e) => { lock (received) received.AddRange(e.MeasurementListData); });
            // As the main window: unit settings, then payload size, clock and the list.
            On<DeviceUnitSettingsDataEventArgs>(h => bridge.DeviceUnitSettingsReceived += h, h => bridge.DeviceUnitSettingsReceived -= h,
                (s, e) => bridge.RequestPayloadSize());
            var done = Next<EventArgs>(h => bridge.SignalHourGlassEvent += h, h => bridge.SignalHourGlassEvent -= h);
            bridge.RequestDeviceUnitSettings();
            Wait(done);
            // With no arguments the meter holds entries 0 to 10, each giving 10 as the maximum
            // index; the list is complete here because SignalHourGlassEvent ends the download.
            Assert.Equal(Enumerable.Range(0, 11), received.Select(p => p.MeasurementListIndex));
            Assert.Equal(12.5f, received.Last().FloatMeasurement);
            Assert.All(received, p => Assert.Equal(10, p.MaxIndex));
            Assert.True(received[1].MeasurementDateTime < received[2].MeasurementDateTime);
        }

        [Fact]
        public void ClearingEmptiesTheDeviceList()
        {
            Connect("--count", "3");
            var deleted = Next<EventArgs>(h => bridge.DeleteResponseReceivedEvent += h, h => bridge.DeleteResponseReceivedEvent -= h);
            // With --count 3 the meter holds three entries; once the delete is acknowledged, a
            // fresh listing up to SignalHourGlassEvent must bring none.
            bridge.ClearMeasurementList(1, 3);
            Wait(deleted);
            var measurements = new List<SyncContainerPacket>();
            On<MeasurementListDataEventArgs>(h => bridge.MeasurementListReceived += h, h => bridge.MeasurementListReceived -= h,
                (s, e) => measurements.AddRange(e.MeasurementListData));
            var done = Next<EventArgs>(h => bridge.SignalHourGlassEvent += h, h => bridge.SignalHourGlassEvent -= h);
            bridge.RequestMaxMeasurementIndex();
            Wait(done);
            Assert.Empty(measurements);
        }

        [Fact]
        public void FirmwareIsUploadedBlockByBlock()
        {
            Connect();
            // An AutoResetEvent lets each acknowledgement release exactly one wait, pairing every
            // block sent with its own reply.
            var blockDone = new AutoResetEvent(false);
            On<EventArgs>(h => bridge.UploadBlocksofPartReceivedEvent += h, h => bridge.UploadBlocksofPartReceivedEvent -= h,
                (s, e) => blockDone.Set());
            bridge.CreateFirmwareRequests(Enumerable.Range(0, 120).Select(i => (byte)i).ToArray());
            int blocks = 0;
            while (bridge.SendQueueCount != 0)
            {
                bridge.UploadFirmwareBlockdata();
                Assert.True(blockDone.WaitOne(10000));
                blocks++;
            }
            // The 120 bytes take four rounds of sending and acknowledgement, and the meter reports
            // that all 120 arrived.
            Assert.Equal(4, blocks);
            Assert.Equal("firmware 120 bytes", meter.ReadLine());
        }

        [Fact]
        public void RefusedProtocolVersionIsReported()
        {
            Connect("--protocol", "0.9.0.1.0.0");
            var refused = Next<MTProtocolVersionDataEventArgs>(h => bridge.InvalidMTProtocolVersionReceived += h, h => bridge.InvalidMTProtocolVersionReceived -= h);
            bridge.RequestMTProtocolVersion();
            // --protocol 0.9.0.1.0.0 gives a main version of 0, which the bridge refuses and
            // reports along with the version it read.
            Assert.Equal(0, Wait(refused).Data.Main);
        }

        [Fact]
        public void BadDataIsReported()
        {
            Connect("--metric", "99");
            var bad = Next<BadDataEventArgs>(h => bridge.BadDataReceived += h, h => bridge.BadDataReceived -= h);
            bridge.RequestDeviceUnitSettings();
            // --metric 99 makes the meter send a metric unit code the bridge cannot map, and the
            // bridge reports it as this exception.
            Assert.IsType<InvalidMetricUnitTypeException>(Wait(bad).ExceptionInstance);
        }

        [Fact]
        public void NoAnswerIsReported()
        {
            // openpty returns 0 on success; the master end is never read or written, so the port
            // gets no answer.
            Assert.Equal(0, SerialTests.openpty(out int master, out int slave, null, IntPtr.Zero, IntPtr.Zero));
            Meter.LinkPort("/proc/self/fd/" + slave);
            Open();
            // A short request timeout makes the missing reply show up well within the ten-second
            // wait.
            bridge.m_RequestCommandTimer.Interval = 300;
            var silent = Next<EventArgs>(h => bridge.NoResponseReceivedEvent += h, h => bridge.NoResponseReceivedEvent -= h);
            bridge.RequestSerialNumber();
            Wait(silent);
        }
    }
}
