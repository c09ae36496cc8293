/*
 * Wraps a BluetoothInformationData as event data, set once by the constructor and read back
 * through BTDeviceInfo, which has no setter.
 */
using System;

namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    public class BluetoothDeviceInformationEventArgs : EventArgs
    {
        private BluetoothInformationData m_BTInfo;

        public BluetoothDeviceInformationEventArgs(BluetoothInformationData data)
        {
            // The reference is kept as passed, and null is not rejected.
            m_BTInfo = data;
        }

        public BluetoothInformationData BTDeviceInfo
        {
            get
            {
                return m_BTInfo;
            }
        }
    }
}
