/*
 * Stand-in for the Bluetooth radio and the meter behind it (hardware that is not on these machines):
 * an IBTCommunication that BTCommunicationBridge can be handed instead of BTCommunication. It is found
 * by discovery under its name and address, opens a classic link to that address, and answers each
 * request frame [mode, command, length, data..., crc8] as the meter does, a little later and on its
 * own thread: the set-master command with an acknowledge frame, the device settings request with its
 * settings (the last used list index at byte 8) and a saved measurement request with that measurement.
 * TakeMeasurement pushes a reading in the layout the master command chose; DropLink loses the link.
 * No Bluetooth LE: BleConnect and Connect answer false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using InTheHand.Net.Sockets;
using Ixdalin.GLM100C.BTCommunicationHandler;
using Ixdalin.GLM100C.Logger;

namespace Ixdalin.GLM100C.Stubs
{
    public class BluetoothMeter : IBTCommunication
    {
        private readonly string name;
        private readonly string address;
        private readonly List<float> saved;
        private readonly BlockingCollection<byte[]> outgoing = new BlockingCollection<byte[]>();
        private bool connected;
        private byte masterCommand;

        public BluetoothMeter(string name, string address, params float[] saved)
        {
            this.name = name;
            this.address = address;
            this.saved = saved.ToList();
            DeviceNames = new Dictionary<string, string>();
            foundDevices = new ObservableCollection<DeviceInformationListItem>();
            bluetoothDevices = new ObservableCollection<BluetoothInformationData>();
            Thread radio = new Thread(() =>
            {
                foreach (byte[] frame in outgoing.GetConsumingEnumerable())
                {
                    Thread.Sleep(50);
                    if (connected && BTDataReceived != null) BTDataReceived(this, new BTDataEventArgs(frame));
                }
            });
            radio.IsBackground = true;
            radio.Start();
        }

        public event EventHandler<BTDataEventArgs> BTDataReceived;
        public event EventHandler<EventArgs> BTDisconnect;
        public event EventHandler<BluetoothDeviceInformationEventArgs> bluetoothDevicesFound;

        public BluetoothClient BluetoothClientInstance => null;
        public ApplicationLogger AppLogger { get; set; }
        public bool EnableAppLogger { get; set; }
        public Dictionary<string, string> DeviceNames { get; set; }
        public ObservableCollection<DeviceInformationListItem> foundDevices { get; set; }
        public ObservableCollection<BluetoothInformationData> bluetoothDevices { get; set; }

        /// <summary>The requests the meter has received, as command bytes.</summary>
        public List<byte> Requests { get; } = new List<byte>();

        public Dictionary<string, string> DiscoverDevices(bool pairingData)
        {
            var found = new BluetoothInformationData { Name = name, Address = address };
            DeviceNames = new Dictionary<string, string> { { name, address } };
            bluetoothDevices.Add(found);
            bluetoothDevicesFound?.Invoke(this, new BluetoothDeviceInformationEventArgs(found));
            return DeviceNames;
        }

        public Dictionary<string, string> DiscoverBLEDevices() => DiscoverDevices(false);

        public Task<bool> BleConnect(DeviceInformationListItem device) => Task.FromResult(false);

        public Task<bool> Connect(DeviceInformationListItem device) => Task.FromResult(false);

        public bool Open(string sDeviceAddress, bool deviceAlreadyConnected)
        {
            if (sDeviceAddress != address) throw new SocketException((int)SocketError.HostNotFound);
            connected = true;
            return true;
        }

        public void Send(byte[] data, bool getDeviceSetting)
        {
            if (!connected) throw new SocketException((int)SocketError.NotConnected);
            if (data.Length < 4 || data.Length != 4 + data[2] || Crc8(data.Take(data.Length - 1)) != data[^1])
            {
                outgoing.Add(Frame(3));
                return;
            }
            byte command = data[1];
            lock (Requests) Requests.Add(command);
            if (command == 0x50 || (command == 0x55 && data[3] == 0x01))
            {
                masterCommand = command;
                outgoing.Add(Reading(0f, command));
            }
            else if (command == 0x53)
            {
                byte[] settings = new byte[11];
                settings[5] = 16;
                settings[6] = 2;
                settings[8] = (byte)saved.Count;
                outgoing.Add(Frame(0, settings));
            }
            else if (command == 0x55)
            {
                int index = data[4];
                byte[] record = new byte[17];
                record[0] = 1;
                record[2] = (byte)index;
                BitConverter.GetBytes(index >= 1 && index <= saved.Count ? saved[index - 1] : 0f).CopyTo(record, 4);
                outgoing.Add(Frame(0, record));
            }
            else
            {
                outgoing.Add(Frame(4));
            }
        }

        /// <summary>The user measures on the meter: the reading is pushed to the host.</summary>
        public void TakeMeasurement(float distance)
        {
            outgoing.Add(Reading(distance, 0x55));
        }

        /// <summary>The link is lost (meter switched off or out of range).</summary>
        public void DropLink()
        {
            connected = false;
            BTDisconnect?.Invoke(this, EventArgs.Empty);
        }

        public bool DisconnectDevice()
        {
            connected = false;
            return true;
        }

        public bool DeviceConnStatus() => connected;

        private byte[] Reading(float distance, byte command)
        {
            byte[] body;
            if (masterCommand == 0x55)
            {
                // 50 series layout: type at 3, distance at 7, angle at 11, time at 15.
                body = new byte[16];
                body[0] = 1;
                BitConverter.GetBytes(distance).CopyTo(body, 4);
            }
            else
            {
                // Sync container: type at 0, distance at 16, angle at 20, time at 24, usability 28, index 29.
                body = new byte[33];
                body[0] = 1;
                BitConverter.GetBytes(distance).CopyTo(body, 16);
            }
            var frame = new List<byte> { 0xC0, command, (byte)body.Length };
            frame.AddRange(body);
            frame.Add(Crc8(frame));
            return frame.ToArray();
        }

        /// <summary>A reply frame: status, length, payload, CRC8.</summary>
        public static byte[] Frame(byte status, byte[] payload = null)
        {
            var frame = new List<byte> { status, (byte)(payload?.Length ?? 0) };
            if (payload != null) frame.AddRange(payload);
            frame.Add(Crc8(frame));
            return frame.ToArray();
        }

        /// <summary>The protocol's CRC8: polynomial 0xA6, start value 0xAA, most significant bit first.</summary>
        public static byte Crc8(IEnumerable<byte> bytes)
        {
            int crc = 0xAA;
            foreach (byte b in bytes)
                for (int bit = 7; bit >= 0; bit--)
                {
                    bool differs = ((crc >> 7) & 1) != ((b >> bit) & 1);
                    crc = ((crc << 1) & 0xFF) ^ (differs ? 0xA6 : 0);
                }
            return (byte)crc;
        }
    }
}
