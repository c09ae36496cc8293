/*
 * Holds one GATT device service in a public field that the constructor sets, for use as a list
 * entry.
 */
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    public class GattDeviceServiceListItem
    {
        public GattDeviceService Service;

        public GattDeviceServiceListItem(GattDeviceService service)
        {
            this.Service = service;
        }
    }
}
