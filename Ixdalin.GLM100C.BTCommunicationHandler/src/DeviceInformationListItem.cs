/*
 * Wraps a single BluetoothLEDevice so it can be kept as a list entry; the constructor only stores
 * the device.
 */
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;

namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    public class DeviceInformationListItem
    {
        public BluetoothLEDevice BLEDevice { get; set; }

        public DeviceInformationListItem(BluetoothLEDevice bleDevice)
        {
            this.BLEDevice = bleDevice;          
        }
    }
}
