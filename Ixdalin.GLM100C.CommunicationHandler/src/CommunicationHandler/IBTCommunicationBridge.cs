/*
 * The Bluetooth meter jobs that BTCommunicationBridge offers to the user interface.
 */
namespace Ixdalin.GLM100C.CommunicationHandler
{
    public interface IBTCommunicationBridge
    {
        void DiscoverBTDevices();

        void StartCommunication(string btDeviceName, bool downloadData, bool alreadyConnected);

        void StartBTComm(string deviceName, bool downloadData, bool connected);

        bool DeviceConnStatus();

        bool DisconnectDevice();
    }
}
