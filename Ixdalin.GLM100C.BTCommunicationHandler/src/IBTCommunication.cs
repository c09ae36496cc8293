/*
 * Declares the contract for a Bluetooth link handler that covers classic devices, through a
 * BluetoothClient, and BLE devices wrapped in DeviceInformationListItem. Callers discover devices
 * into string dictionaries, connect to or open a device, and send bytes. They learn of incoming
 * data, disconnection and found devices through three events. Logging is exposed as a logger
 * property plus an on/off flag.
 */
using InTheHand.Net.Sockets;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Ixdalin.GLM100C.Logger;
using System.Collections.Generic;

namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    public interface IBTCommunication
    {
        BluetoothClient BluetoothClientInstance { get; }

        ApplicationLogger AppLogger { get; set; }

        bool EnableAppLogger { get; set; }

        Dictionary<string, string> DiscoverDevices(bool pairingData);

        Dictionary<string, string> DiscoverBLEDevices();

        Dictionary<string, string> DeviceNames { get; set; }
        /*for ble*/
        Task<bool> BleConnect(DeviceInformationListItem device);

        ObservableCollection<DeviceInformationListItem> foundDevices { get; set; }

        ObservableCollection<BluetoothInformationData> bluetoothDevices { get; set; }

        bool Open(string sDeviceAddress, bool deviceAlreadyConnected);

        void Send(byte[] data, bool getDeviceSetting);

        event EventHandler<BTDataEventArgs> BTDataReceived;

        event EventHandler<EventArgs> BTDisconnect;

        event EventHandler<BluetoothDeviceInformationEventArgs> bluetoothDevicesFound;

        Boolean DisconnectDevice();

        bool DeviceConnStatus();

        /// <summary>
        /// Like BleConnect, this takes the wrapped BLE device and returns a Task&lt;bool&gt;, so
        /// callers await the outcome.
        /// </summary>
        Task<bool> Connect(DeviceInformationListItem device);
    }
}
