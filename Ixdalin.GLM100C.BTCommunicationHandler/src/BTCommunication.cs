/*
 * The Bluetooth transport of the meter. Classic devices are found and connected through BTConnector
 * (InTheHand.Net.Bluetooth, serial port service); Bluetooth LE devices through WinRT: a device watcher
 * lists them, and BleConnect subscribes to the first GATT characteristic that notifies or indicates and
 * writes to the first one that is writable. Bytes received either way are raised as BTDataReceived, and
 * a lost link as BTDisconnect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using InTheHand.Net.Sockets;
using Ixdalin.GLM100C.Logger;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;

namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    /// <summary>
    /// Send picks its path by field state: it writes to the GATT write characteristic whenever
    /// BleConnect has set one, and otherwise to the classic stream from Open. A link must therefore
    /// be opened through BleConnect, Connect or Open before Send. The fields marked static are
    /// shared by every instance of this class, so a second instance sees and replaces the same
    /// connector, watcher and received bytes.
    /// </summary>
    public class BTCommunication : IBTCommunication
    {
        /// <summary>
        /// Selects Bluetooth LE devices (association endpoints of the Bluetooth LE protocol).
        /// </summary>
        private const string BLE_SELECTOR = "System.Devices.Aep.ProtocolId:=\"{bb7bb05e-5972-42b5-94fc-76eaa7084d49}\"";

        /// <summary>
        /// Thrown by DiscoverBLEDevices when no default adapter is returned, right after
        /// adapterNotResponding is set.
        /// </summary>
        private const string ADAPTER_NOT_RESPONDING = "Bluetooth adapter did not respond. Please update your drivers.";

        /// <summary>
        /// The classic connector of the current search or link.
        /// </summary>
        public static BTConnector m_oBTConnector;

        /// <summary>
        /// The watcher that lists Bluetooth LE devices.
        /// </summary>
        public static DeviceWatcher deviceWatcher;

        /// <summary>
        /// The bytes received from the device since the last clear.
        /// </summary>
        public static List<byte> ReceivedBytes = new List<byte>();

        /// <summary>
        /// Incremented once per DiscoverBLEDevices call that gets past the adapter check; nothing
        /// in this class reads it.
        /// </summary>
        public static int searchCount;

        /// <summary>
        /// Set true by Open and BleConnect once the link is up, and false by DisconnectDevice or
        /// when either link reports a loss. Unlike DeviceConnStatus, it is not read back from the
        /// device.
        /// </summary>
        public static bool IsDevConnected;

        /// <summary>
        /// Whether the device watcher has reported anything since the search started.
        /// </summary>
        public static bool anyCallbackReceived;

        /// <summary>
        /// Set true when DiscoverBLEDevices finds no default adapter; this class never sets it back
        /// to false.
        /// </summary>
        public static bool adapterNotResponding;

        /// <summary>
        /// ReadStream compares the stream it reads against this field. DisconnectDevice nulls it
        /// and Open replaces it, so a link they end is not reported through BTDisconnect.
        /// </summary>
        private NetworkStream m_Stream;

        /// <summary>
        /// When set, DeviceConnStatus answers from this device instead of the classic client.
        /// </summary>
        private BluetoothLEDevice m_BleDevice;

        /// <summary>
        /// The first characteristic found that notifies or indicates; its ValueChanged feeds
        /// OnBytesReceived.
        /// </summary>
        private GattCharacteristic m_ReadCharacteristic;

        /// <summary>
        /// Send takes the LE path whenever this is not null. It can be the same characteristic as
        /// m_ReadCharacteristic.
        /// </summary>
        private GattCharacteristic m_WriteCharacteristic;

        public event EventHandler<BTDataEventArgs> BTDataReceived;

        public event EventHandler<EventArgs> BTDisconnect;

        /// <summary>
        /// Raised for each device from both searches: the classic Discover callback and the LE
        /// watcher's Added handler.
        /// </summary>
        public event EventHandler<BluetoothDeviceInformationEventArgs> bluetoothDevicesFound;

        /// <summary>
        /// The collections are created here so that DiscoverBLEDevices can clear them without null
        /// checks.
        /// </summary>
        public BTCommunication()
        {
            DeviceNames = new Dictionary<string, string>();
            foundDevices = new ObservableCollection<DeviceInformationListItem>();
            bluetoothDevices = new ObservableCollection<BluetoothInformationData>();
        }

        /// <summary>
        /// Null before any classic search or Open, and after DisconnectDevice.
        /// </summary>
        public BluetoothClient BluetoothClientInstance
        {
            get { return m_oBTConnector == null ? null : m_oBTConnector.Client; }
        }

        public ApplicationLogger AppLogger { get; set; }

        public bool EnableAppLogger { get; set; }

        public Dictionary<string, string> DeviceNames { get; set; }

        public ObservableCollection<DeviceInformationListItem> foundDevices { get; set; }

        public ObservableCollection<BluetoothInformationData> bluetoothDevices { get; set; }

        /// <summary>
        /// Disposing the previous connector closes its client, which ends any classic link opened
        /// through Open. The call blocks while Discover runs, and OnDeviceFound fires for each
        /// device found. DeviceNames is replaced by the new dictionary, and errors are logged, then
        /// rethrown.
        /// </summary>
        public Dictionary<string, string> DiscoverDevices(bool pairingData)
        {
            try
            {
                if (m_oBTConnector != null)
                {
                    m_oBTConnector.Dispose();
                }
                m_oBTConnector = new BTConnector();
                bluetoothDevices.Clear();
                DeviceNames = m_oBTConnector.Discover(pairingData, OnDeviceFound);
                return DeviceNames;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns at once with the DeviceNames dictionary itself, which OnWatcherAdded fills as
        /// devices arrive, so callers see it grow after the call. The adapter lookup blocks the
        /// calling thread through Result.
        /// </summary>
        public Dictionary<string, string> DiscoverBLEDevices()
        {
            try
            {
                if (BluetoothAdapter.GetDefaultAsync().AsTask().Result == null)
                {
                    adapterNotResponding = true;
                    throw new Exception(ADAPTER_NOT_RESPONDING);
                }
                searchCount++;
                // Reset so that callers can tell whether the new watcher has reported anything
                // since this start.
                anyCallbackReceived = false;
                DeviceNames.Clear();
                foundDevices.Clear();
                bluetoothDevices.Clear();
                // A watcher still running from an earlier search is stopped before a new one
                // replaces it.
                if (deviceWatcher != null && deviceWatcher.Status == DeviceWatcherStatus.Started)
                {
                    deviceWatcher.Stop();
                }
                deviceWatcher = DeviceInformation.CreateWatcher(BLE_SELECTOR, new string[] { "System.Devices.Aep.DeviceAddress" }, DeviceInformationKind.AssociationEndpoint);
                deviceWatcher.Added += OnWatcherAdded;
                // Updates only mark the watcher as active; they change no list.
                deviceWatcher.Updated += (sender, update) => anyCallbackReceived = true;
                deviceWatcher.Start();
                return DeviceNames;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Characteristics of every service are read uncached, from the device rather than the
        /// system cache. Services whose query fails are skipped. It returns false if the device is
        /// null, the service query fails, no read or write characteristic is found, or the
        /// subscription fails. Exceptions are logged, then rethrown.
        /// </summary>
        public async Task<bool> BleConnect(DeviceInformationListItem device)
        {
            try
            {
                if (device == null)
                {
                    return false;
                }
                m_BleDevice = device.BLEDevice;
                GattDeviceServicesResult services = await m_BleDevice.GetGattServicesAsync(BluetoothCacheMode.Uncached);
                if (services.Status != GattCommunicationStatus.Success)
                {
                    return false;
                }
                List<GattCharacteristicListItem> characteristics = new List<GattCharacteristicListItem>();
                foreach (GattDeviceServiceListItem service in services.Services.Select(s => new GattDeviceServiceListItem(s)))
                {
                    GattCharacteristicsResult result = await service.Service.GetCharacteristicsAsync(BluetoothCacheMode.Uncached);
                    if (result.Status == GattCommunicationStatus.Success)
                    {
                        characteristics.AddRange(result.Characteristics.Select(c => new GattCharacteristicListItem(c)));
                    }
                }
                m_ReadCharacteristic = characteristics.Select(c => c.Characteristic).FirstOrDefault(c =>
                    c.CharacteristicProperties.HasFlag(GattCharacteristicProperties.Indicate) || c.CharacteristicProperties.HasFlag(GattCharacteristicProperties.Notify));
                m_WriteCharacteristic = characteristics.Select(c => c.Characteristic).FirstOrDefault(c =>
                    c.CharacteristicProperties.HasFlag(GattCharacteristicProperties.Write) || c.CharacteristicProperties.HasFlag(GattCharacteristicProperties.WriteWithoutResponse));
                if (m_ReadCharacteristic == null || m_WriteCharacteristic == null)
                {
                    return false;
                }
                // Indicate is preferred when both flags are present. For example, a characteristic
                // with Notify and Indicate is subscribed for Indicate.
                GattClientCharacteristicConfigurationDescriptorValue configuration = m_ReadCharacteristic.CharacteristicProperties.HasFlag(GattCharacteristicProperties.Indicate)
                    ? GattClientCharacteristicConfigurationDescriptorValue.Indicate : GattClientCharacteristicConfigurationDescriptorValue.Notify;
                if (await m_ReadCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(configuration) != GattCommunicationStatus.Success)
                {
                    return false;
                }
                // The handlers are attached only after the subscription succeeded, so a connect
                // that returns false leaves none attached.
                m_ReadCharacteristic.ValueChanged += OnCharacteristicValueChanged;
                m_BleDevice.ConnectionStatusChanged += OnBleConnectionStatusChanged;
                IsDevConnected = true;
                return true;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// The device must not be null here, because its pairing is read before BleConnect's null
        /// check. BleConnect runs whatever the outcome of PairAsync.
        /// </summary>
        public async Task<bool> Connect(DeviceInformationListItem device)
        {
            DeviceInformationPairing pairing = device.BLEDevice.DeviceInformation.Pairing;
            if (pairing.CanPair && !pairing.IsPaired)
            {
                await pairing.PairAsync();
            }
            return await BleConnect(device);
        }

        /// <summary>
        /// If deviceAlreadyConnected is set and the link is still live, it returns true without
        /// reconnecting. Otherwise the old connector is disposed and m_Stream is replaced, so an
        /// old reader thread ends without raising BTDisconnect. If the connect throws, the error is
        /// logged, rethrown, and IsDevConnected is left unchanged.
        /// </summary>
        public bool Open(string sDeviceAddress, bool deviceAlreadyConnected)
        {
            try
            {
                if (deviceAlreadyConnected && DeviceConnStatus())
                {
                    return true;
                }
                if (m_oBTConnector != null)
                {
                    m_oBTConnector.Dispose();
                }
                m_oBTConnector = new BTConnector();
                m_Stream = m_oBTConnector.Connect(sDeviceAddress);
                IsDevConnected = true;
                Thread reader = new Thread(ReadStream);
                // A background thread does not keep the process alive while it waits in Read.
                reader.IsBackground = true;
                reader.Start(m_Stream);
                return true;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Setting getDeviceSetting forces a write with response; otherwise write without response
        /// is used when the characteristic supports it. For example, a characteristic with Write
        /// and WriteWithoutResponse is written without response if getDeviceSetting is false, and
        /// with response if it is true. The LE write blocks until it completes.
        /// </summary>
        public void Send(byte[] data, bool getDeviceSetting)
        {
            try
            {
                if (m_WriteCharacteristic != null)
                {
                    GattWriteOption option = getDeviceSetting || !m_WriteCharacteristic.CharacteristicProperties.HasFlag(GattCharacteristicProperties.WriteWithoutResponse)
                        ? GattWriteOption.WriteWithResponse : GattWriteOption.WriteWithoutResponse;
                    DataWriter writer = new DataWriter();
                    writer.WriteBytes(data);
                    m_WriteCharacteristic.WriteValueWithResultAsync(writer.DetachBuffer(), option).AsTask().Wait();
                }
                else
                {
                    // This path needs the stream that Open set; m_Stream is null after
                    // DisconnectDevice.
                    m_Stream.Write(data, 0, data.Length);
                    m_Stream.Flush();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Handlers are removed before the objects are released, so no event follows from them.
        /// m_Stream is nulled before the connector is disposed, so the reader thread's exit does
        /// not raise BTDisconnect. It returns false only when a step throws; the later steps,
        /// including clearing IsDevConnected, are then skipped.
        /// </summary>
        public bool DisconnectDevice()
        {
            try
            {
                if (m_ReadCharacteristic != null)
                {
                    m_ReadCharacteristic.ValueChanged -= OnCharacteristicValueChanged;
                    m_ReadCharacteristic = null;
                    m_WriteCharacteristic = null;
                }
                if (m_BleDevice != null)
                {
                    m_BleDevice.ConnectionStatusChanged -= OnBleConnectionStatusChanged;
                    m_BleDevice.Dispose();
                    m_BleDevice = null;
                }
                if (m_oBTConnector != null)
                {
                    m_Stream = null;
                    m_oBTConnector.Dispose();
                    m_oBTConnector = null;
                }
                IsDevConnected = false;
                return true;
            }
            catch (Exception ex)
            {
                LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// An LE device takes precedence; otherwise the answer is the classic client's Connected
        /// flag.
        /// </summary>
        public bool DeviceConnStatus()
        {
            if (m_BleDevice != null)
            {
                return m_BleDevice.ConnectionStatus == BluetoothConnectionStatus.Connected;
            }
            return m_oBTConnector != null && m_oBTConnector.Client.Connected;
        }

        /// <summary>
        /// Reads the classic link until it closes, raising BTDataReceived for each read.
        /// </summary>
        private void ReadStream(object stream)
        {
            // The 1024-byte buffer is reused, and each read copies out only the bytes it got, so
            // every handler receives its own array. For example, a read of 6 bytes yields a 6-byte
            // array.
            byte[] buffer = new byte[1024];
            try
            {
                int count;
                // The loop ends when Read returns 0 or throws, as it does once the client is
                // disposed. Both cases fall through to the check below.
                while ((count = ((NetworkStream)stream).Read(buffer, 0, buffer.Length)) > 0)
                {
                    OnBytesReceived(buffer.Take(count).ToArray());
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            // A link closed by DisconnectDevice is not reported as lost.
            if (m_Stream == stream)
            {
                IsDevConnected = false;
                if (BTDisconnect != null)
                {
                    BTDisconnect(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// The lock is needed because the classic reader thread and GATT notifications both call
        /// this. The event is raised outside the lock, on the caller's thread. This class never
        /// clears ReceivedBytes.
        /// </summary>
        private void OnBytesReceived(byte[] data)
        {
            lock (ReceivedBytes)
            {
                ReceivedBytes.AddRange(data);
            }
            if (BTDataReceived != null)
            {
                BTDataReceived(this, new BTDataEventArgs(data));
            }
        }

        /// <summary>
        /// Copies the notification buffer into a byte array of its exact length.
        /// </summary>
        private void OnCharacteristicValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            byte[] data = new byte[args.CharacteristicValue.Length];
            DataReader.FromBuffer(args.CharacteristicValue).ReadBytes(data);
            OnBytesReceived(data);
        }

        /// <summary>
        /// Only a change to Disconnected is reported; other status changes are ignored.
        /// </summary>
        private void OnBleConnectionStatusChanged(BluetoothLEDevice sender, object args)
        {
            if (sender.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                IsDevConnected = false;
                if (BTDisconnect != null)
                {
                    BTDisconnect(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// As an async void handler, it catches its own exceptions, because they could not reach a
        /// caller. Devices with no name are skipped. DeviceNames is keyed by name, so two devices
        /// with the same name keep the address of the later one. The address is the 64-bit value
        /// written in decimal.
        /// </summary>
        private async void OnWatcherAdded(DeviceWatcher sender, DeviceInformation deviceInfo)
        {
            anyCallbackReceived = true;
            try
            {
                BluetoothLEDevice device = await BluetoothLEDevice.FromIdAsync(deviceInfo.Id);
                if (device == null || string.IsNullOrEmpty(device.Name))
                {
                    return;
                }
                // Added events can arrive concurrently, so both collections are updated under one
                // lock.
                lock (foundDevices)
                {
                    foundDevices.Add(new DeviceInformationListItem(device));
                    DeviceNames[device.Name] = device.BluetoothAddress.ToString();
                }
                OnDeviceFound(new BluetoothInformationData { Name = device.Name, Address = device.BluetoothAddress.ToString() });
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Appends to bluetoothDevices on the calling thread, which is the watcher's thread for LE
        /// devices, then raises bluetoothDevicesFound.
        /// </summary>
        private void OnDeviceFound(BluetoothInformationData data)
        {
            bluetoothDevices.Add(data);
            if (bluetoothDevicesFound != null)
            {
                bluetoothDevicesFound(this, new BluetoothDeviceInformationEventArgs(data));
            }
        }

        /// <summary>
        /// Writes a log entry only when logging is enabled and a logger is set. StackFrame(1) names
        /// the method that called LogError, for example Send.
        /// </summary>
        private void LogError(Exception ex)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, new System.Diagnostics.StackFrame(1).GetMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
            }
        }
    }
}
