/*
 * Holds a device name and address as settable strings, both null until assigned.
 */
namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    public class BluetoothInformationData
    {
        public string Name { get; set; }

        public string Address { get; set; }
    }
}
