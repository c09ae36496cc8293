/*
 * Carries the bytes received from the Bluetooth device to BTDataReceived handlers.
 */
using System;

namespace Ixdalin.GLM100C.BTCommunicationHandler
{
    public class BTDataEventArgs : EventArgs
    {
        public BTDataEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
