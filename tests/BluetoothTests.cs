using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.GLM100C.BTCommunicationHandler;
using Ixdalin.GLM100C.CommunicationHandler;
using Ixdalin.GLM100C.MTProtocolHandler;
using Ixdalin.GLM100C.Stubs;
using Xunit;

namespace Ixdalin.GLM100C.Tests
{
    /// <summary>Runs only on Windows, where the bridge reads the Windows version from the registry.</summary>
    public sealed class WindowsFactAttribute : FactAttribute
    {
        public WindowsFactAttribute()
        {
            if (!OperatingSystem.IsWindows()) Skip = "needs the Windows registry";
        }
    }

    /// <summary>The Bluetooth jobs through BTCommunicationBridge, with the stand-in meter in place of the radio.</summary>
    [Collection("bridge")]
    public class BluetoothTests : IDisposable
    {
        private const string Address = "0013430A0B0C";
        private readonly BTCommunicationBridge bridge = BTCommunicationBridge.Instance;
        private BluetoothMeter meter;

        private void Use(string name, params float[] saved)
        {
            meter = new BluetoothMeter(name, Address, saved);
            typeof(BTCommunicationBridge).GetField("m_BTCommunicationObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bridge, meter);
        }

        private void Connect(string name, params float[] saved)
        {
            Use(name, saved);
            meter.DiscoverDevices(false); // the radio has found the meter
            var acknowledged = new ManualResetEventSlim();
            EventHandler<EventArgs> ack = (s, e) => acknowledged.Set();
            // A test goes on only once this event has come, so the link is up and the master
            // command has been answered before anything else is asked.
            bridge.On80CmdDataReceived += ack;
            bridge.StartCommunication(name, false, false);
            Assert.True(acknowledged.Wait(10000));
            bridge.On80CmdDataReceived -= ack;
        }

        public void Dispose()
        {
            bridge.DisconnectDevice();
            new MTProtocol().CreateLongCommandSetDeviceMaster(false); // back to the USB layout
        }

        [WindowsFact]
        public void DiscoveryListsTheMeter()
        {
            Use("GLM 100 C 0815");
            var found = new List<string>();
            EventHandler<BluetoothDeviceInformationEventArgs> handler = (s, e) => found.Add(e.BTDeviceInfo.Name);
            bridge.BluetoothDeviceFound += handler;
            bridge.DiscoverBTDevices();
            bridge.BluetoothDeviceFound -= handler;
            Assert.Equal(new[] { "GLM 100 C 0815" }, found);
        }

        [Fact]
        public void ConnectedMeterSendsItsReadings()
        {
            Connect("GLM 100 C 0815");
            Assert.Equal(new byte[] { 0x50 }, meter.Requests);
            var reading = new TaskCompletionSource<SyncContainerPacket>();
            EventHandler<BTMeasurementDataEventArgs> handler = (s, e) => reading.TrySetResult(e.MeasurementData);
            bridge.MeasurementDataReceived += handler;
            meter.TakeMeasurement(2.345f);
            Assert.True(reading.Task.Wait(10000));
            bridge.MeasurementDataReceived -= handler;
            Assert.Equal(2.345f, reading.Task.Result.FloatMeasurement);
            Assert.Equal(MeasurementUnitType.SingleDistance, reading.Task.Result.MeasurementType);
        }

        [Fact]
        public void DeviceSettingsGiveTheSavedMeasurements()
        {
            Connect("GLM50C 4711", 1.5f, 2.5f, 3.5f);
            Assert.Equal(new byte[] { 0x53, 0x55 }, meter.Requests);
            var saved = new List<float>();
            var all = new ManualResetEventSlim();
            EventHandler<BTSavedMeasurementDataEventArgs> handler = (s, e) => { saved.Add(e.MeasurementData.Result); if (saved.Count == 3) all.Set(); };
            bridge.SavedMeasurementDataReceived += handler;
            bridge.StartCommunication("GLM50C 4711", true, true);
            Assert.True(all.Wait(10000));
            bridge.SavedMeasurementDataReceived -= handler;
            Assert.Equal(new[] { 3.5f, 2.5f, 1.5f }, saved);
        }

        [Fact]
        public void LinkDroppedDuringTheSavedDownloadEndsIt()
        {
            Connect("GLM50C 4711", 1.5f, 2.5f, 3.5f);
            int saved = 0;
            EventHandler<BTSavedMeasurementDataEventArgs> handler = (s, e) => { if (Interlocked.Increment(ref saved) == 1) meter.DropLink(); };
            bridge.SavedMeasurementDataReceived += handler;
            bridge.StartCommunication("GLM50C 4711", true, true);
            // The next request fails on the download's thread, which must not bring the program down.
            Thread.Sleep(1500);
            bridge.SavedMeasurementDataReceived -= handler;
            Assert.Equal(1, saved);
        }

        [Fact]
        public void DisconnectEndsTheLink()
        {
            Connect("GLM 100 C 0815");
            Assert.True(bridge.DeviceConnStatus());
            Assert.True(bridge.DisconnectDevice());
            Assert.False(bridge.DeviceConnStatus());
        }

        [Fact]
        public void DroppedLinkIsReported()
        {
            Connect("GLM 100 C 0815");
            var dropped = new ManualResetEventSlim();
            EventHandler<EventArgs> handler = (s, e) => dropped.Set();
            bridge.OnBTDisConnect += handler;
            meter.DropLink();
            bridge.OnBTDisConnect -= handler;
            Assert.True(dropped.IsSet);
            Assert.Throws<System.Net.Sockets.SocketException>(() => bridge.StartCommunication("GLM 100 C 0815", false, true));
        }
    }
}
