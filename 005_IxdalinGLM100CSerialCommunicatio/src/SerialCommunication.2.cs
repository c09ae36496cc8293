using System;
using System.Collections.Generic;
using System.IO.Ports;
using Ixdalin.GLM100C.Logger;

namespace Ixdalin.GLM100C.SerialCommunicationHandler
{
    public class SerialCommunication : ISerialCommunication
    {
        #region Private Members

        private SerialPort m_Comport;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Application logger
        /// </summary>
        public ApplicationLogger AppLogger { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable application logger].
        /// </summary>
        /// <value><c>true</c> if [enable application logger]; otherwise, <c>false</c>.</value>
        public bool EnableAppLogger { get; set; }

        public SerialPort ComPortInstance
        {
            get { return m_Comport; }
        }

        #endregion

        #region Events Definition

        public event EventHandler<SerialDataEventArgs> SerialDataReceived;

        #endregion

        #region Constructor
        /// <summary>
        /// Serials the communication.
        /// </summary>
        public SerialCommunication()
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize COM port with defaults and user configured values
        /// </summary>
        /// <param name="comPortName">Name of the COM port.</param>
        /// <param name="baudRate">The baud rate.</param>
        /// <param name="dataBits">The data bits.</param>
        /// <param name="stopBits">The stop bits.</param>
        /// <param name="parity">The parity.</param>
        public void InitializeComportSettings(string comPortName, int baudRate, int dataBits,
            StopBits stopBits, Parity parity)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Description,string.Empty,string.Empty));
            }
          
            if (m_Comport == null)
            {
                m_Comport = new SerialPort();

                m_Comport.PortName = comPortName; //Sets the active COM port. Set it with possible ports sent
                m_Comport.BaudRate = baudRate;
                m_Comport.DataBits = dataBits;
                m_Comport.StopBits = stopBits;
                m_Comport.Parity = parity;
                m_Comport.DtrEnable = true;
                m_Comport.RtsEnable = true;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Exit,string.Empty,string.Empty));
            }
        }

        /// <summary>
        /// Opens the serial port.
        /// </summary>

        public void OpenSerialPort()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Description , string.Empty,string.Empty));
            }
            if (m_Comport.IsOpen)
            {
                m_Comport.Close();
            }

            try
            {
                m_Comport.Open();
                m_Comport.DataReceived -= OnPortDataReceived;
                m_Comport.DataReceived += OnPortDataReceived;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                }

                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,  System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Closes the serial port.
        /// </summary>
        public void CloseSerialPort()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,  System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Description, string.Empty, string.Empty));
            }
            try
            {
                if (m_Comport == null)
                {
                    return;
                }
                m_Comport.DataReceived -= OnPortDataReceived;

                if (m_Comport.IsOpen)
                {
                    m_Comport.Close();
                    m_Comport.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                }
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Sends the data.
        /// </summary>
        /// <param name="data">The data.</param>
        public void SendData(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Description , string.Empty, string.Empty));
            }
            try
            {
                m_Comport.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace));
                }
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when [port data received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SerialDataReceivedEventArgs"/> instance containing the event data.</param>
        private void OnPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Description , string.Empty, string.Empty));
            }
            if (!m_Comport.IsOpen)
            {
                return;
            }
            var receiveData = new List<byte>();
            byte[] readBytes;

            while (m_Comport.BytesToRead > 0)
            {
                int numberOfBytesToRead = m_Comport.BytesToRead;
                readBytes = new byte[numberOfBytesToRead];
                m_Comport.Read(readBytes, 0, numberOfBytesToRead);
                receiveData.AddRange(readBytes);
            }

            byte[] data = receiveData.ToArray();
            if (SerialDataReceived != null)
            {
                SerialDataReceived(this, new SerialDataEventArgs(data));
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        #endregion
    }
}
