using Ixdalin.GLM100C.Logger;
using System;
using System.IO.Ports;

namespace Ixdalin.GLM100C.SerialCommunicationHandler
{

    /// <summary>
    /// Interface for Serial Communication process
    /// handling serial line communication
    /// </summary>
    public interface ISerialCommunication
    {
        #region Methods

        /// <summary>
        /// Method for initializing Serial port properties
        /// </summary>
        /// <param name="comPortName">string comPortName - Name of the serial port</param>
        /// <param name="baudRate">baudRate - rate at which the information is transferred in a communication channel</param>
        /// <param name="dataBits">dataBits - the number of bits transferred</param>
        /// <param name="stopBits">1 or 2 or none - to sign the end of the packet</param>
        /// <param name="parity">Indicates whether the parity bit is to be set on or off and checking for parity errors</param>
        void InitializeComportSettings(string comPortName, int baudRate, int dataBits, StopBits stopBits, Parity parity);

        /// <summary>
        /// Method to open serial port
        /// </summary>
        void OpenSerialPort();

        /// <summary>
        /// Method to close serial port
        /// </summary>
        void CloseSerialPort();

        /// <summary>
        /// Method for sending data over serial port
        /// </summary>
        /// <param name="data">byte array to be sent over serial port</param>
        void SendData(byte[] data);

        #endregion

        #region ImplementationForAppLogger
        /// <summary>
        /// AppLogger object of Application Logger class
        /// </summary>
        ApplicationLogger AppLogger { get; set; }

        /// <summary>
        /// Flag to Enable/disable Logger
        /// </summary>
        bool EnableAppLogger { get; set; }
        #endregion

        #region Data
        /// <summary>
        /// Serial data event handler for serial event arguments
        /// using SerialDataEventArgs class
        /// </summary>
        event EventHandler<SerialDataEventArgs> SerialDataReceived;

        #endregion

        #region Properties
        /// <summary>
        /// Gets comport object
        /// </summary>
        SerialPort ComPortInstance { get; }
        #endregion
    }
}
