/*
 * Holds one GATT characteristic in a public field set by the constructor, ready for use as a list
 * entry.
 */
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    public class GattCharacteristicListItem
    {
        public GattCharacteristic Characteristic;

        public GattCharacteristicListItem(GattCharacteristic characteristic)
        {
            this.Characteristic = characteristic;
        }
    }
}
