/*
 * Wraps a received byte array as event arguments that subscribers read through Data.
 */
using System;

namespace Ixdalin.GLM100C.SerialCommunicationHandler
{
    [Serializable]
    public class SerialDataEventArgs : EventArgs
    {
        /// <summary>
        /// Keeps the caller's array reference itself, without copying or null checks.
        /// </summary>
        public SerialDataEventArgs(byte[] data) {
            Data = data;
        }
        public byte[] Data { get; set; }
    }
}
