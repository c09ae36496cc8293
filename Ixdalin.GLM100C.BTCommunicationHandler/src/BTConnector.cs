/*
 * Classic Bluetooth discovery and connection to the meter's serial port service, through
 * InTheHand.Net.Bluetooth. Disposing it closes the client and so stops a running search or link.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    public class BTConnector : IDisposable
    {
        public BTConnector()
        {
            Client = new BluetoothClient();
        }

        public BluetoothClient Client { get; private set; }

        /// <summary>
        /// Searches for classic devices: name to address, all of them or, with pairingData, only paired ones.
        /// </summary>
        public Dictionary<string, string> Discover(bool pairingData, Action<BluetoothInformationData> deviceFound)
        {
            Dictionary<string, string> devices = new Dictionary<string, string>();
            foreach (BluetoothDeviceInfo device in Client.DiscoverDevices())
            {
                if (pairingData && !device.Authenticated)
                {
                    continue;
                }
                devices[device.DeviceName] = device.DeviceAddress.ToString();
                deviceFound(new BluetoothInformationData { Name = device.DeviceName, Address = devices[device.DeviceName] });
            }
            return devices;
        }

        /// <summary>
        /// Connects the serial port service of the device at the address and returns its stream.
        /// </summary>
        public NetworkStream Connect(string address)
        {
            Client.Connect(BluetoothAddress.Parse(address), BluetoothService.SerialPort);
            return Client.GetStream();
        }

        public void Dispose()
        {
            Client.Dispose();
        }
    }
}
