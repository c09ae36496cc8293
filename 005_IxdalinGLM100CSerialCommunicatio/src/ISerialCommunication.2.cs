using System;
using System.IO.Ports;
using Ixdalin.GLM100C.Logger;

namespace Ixdalin.GLM100C.SerialCommunicationHandler
{
    public interface ISerialCommunication
    {
        void InitializeComportSettings(string comPortName, int baudRate, int dataBits, StopBits stopBits, Parity parity);

        void OpenSerialPort();

        void CloseSerialPort();

        void SendData(byte[] data);
        ApplicationLogger AppLogger { get; set; }

        bool EnableAppLogger { get; set; }

        event EventHandler<SerialDataEventArgs> SerialDataReceived;

        SerialPort ComPortInstance { get; }
    }
}
