/*
 * Creates one SerialPort in InitializeComportSettings and keeps it in m_Comport, which every other
 * method and the receive handler then use, so InitializeComportSettings must run before
 * OpenSerialPort or SendData. OpenSerialPort reopens the port and attaches OnPortDataReceived.
 * That handler drains every byte waiting in the port into one array and raises SerialDataReceived
 * with it wrapped in SerialDataEventArgs. CloseSerialPort detaches the handler and, if the port is
 * open, closes and disposes it; InitializeComportSettings then builds a new port. When
 * EnableAppLogger is true and AppLogger is set, the methods log entry and, on their normal path,
 * exit; open, close and send also log exceptions and then rethrow them.
 */
using Ixdalin.GLM100C.Logger;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;

namespace Ixdalin.GLM100C.SerialCommunicationHandler
{
    /// <summary>
    /// EventHandler class for serial communication data event
    /// </summary>
    [Serializable]
    public class SerialDataEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// Constructor for serial data event arguments intializes
        /// with the serial data read from serial port
        /// </summary>
        /// <param name="data">Received data</param>
        public SerialDataEventArgs(byte[] data)
        {
            // The array is kept by reference, not copied, and the same args object goes to every
            // subscriber, so a handler that changes the bytes changes what later handlers see.
            this.Data = data;
        }

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the data read from serial port
        /// </summary>
        public byte[] Data { get; set; }

        #endregion
    }

    /// <summary>
    /// Serial Commmunication class for handling
    /// serial communication with the device
    /// </summary>
    public class SerialCommunication : ISerialCommunication
    {
        #region Data Member

        /// <summary>
        /// declaring serial port variable for serial communication
        /// </summary>
        SerialPort m_Comport;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for serial communication class
        /// </summary>
        public SerialCommunication()
        {
            
        }

        #endregion

        #region Data    

        /// <summary>
        /// Serial data event handler for serial event arguments
        /// using SerialDataEventArgs class
        /// </summary>
        public event EventHandler<SerialDataEventArgs> SerialDataReceived;

        #endregion

        #region Properties

        /// <summary>
        /// Gets comport initialized object
        /// </summary>
        public SerialPort ComPortInstance
        {
            // Null until InitializeComportSettings has run. The field is never cleared, so after
            // CloseSerialPort this returns the closed and disposed object until the next
            // InitializeComportSettings.
            get { return this.m_Comport; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method for initializing Serial port properties
        /// </summary>
        /// <param name="comPortName">string comPortName - Name of the serial port</param>
        /// <param name="baudRate">baudRate - rate at which the information is transferred in a communication channel</param>
        /// <param name="dataBits">dataBits - the number of bits transferred</param>
        /// <param name="stopBits">1 or 2 or none - to sign the end of the packet</param>
        /// <param name="parity">Indicates whether the parity bit is to be set on or off and checking for parity errors</param>
        public void InitializeComportSettings(string comPortName, int baudRate, int dataBits, StopBits stopBits, Parity parity)
        {
            // Logging needs both the flag and a logger; with either missing, every log block in
            // this class is skipped.
            if (EnableAppLogger == true && this.AppLogger != null)
            {
                // GetCurrentMethod supplies the declaring type's full name and this method's name.
                // Trace events pass empty message and stack text, while exception events pass the
                // exception's Message and StackTrace.
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceEntry, string.Empty, string.Empty));
            }

            // Settings are applied when no port is open. A second call while the port is open
            // leaves the first settings in place; after CloseSerialPort a new port is built with
            // the given settings.
            if (this.m_Comport == null || this.m_Comport.IsOpen == false)
            {
                this.m_Comport = new SerialPort();
                this.m_Comport.PortName = comPortName;
                this.m_Comport.BaudRate = baudRate;
                this.m_Comport.DataBits = dataBits;
                this.m_Comport.StopBits = stopBits;
                this.m_Comport.Parity = parity;
                // Both handshake lines are enabled for every port created here; no parameter
                // changes them.
                this.m_Comport.DtrEnable = true;
                this.m_Comport.RtsEnable = true;
            }

            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceExit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Method for opening serial port
        /// </summary>
        public void OpenSerialPort()
        {
            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceEntry, string.Empty, string.Empty));
            }

            //closing serial port incase it is already open
            if (this.m_Comport.IsOpen == true)
                this.m_Comport.Close();

            // m_Comport must already exist. Without InitializeComportSettings, the IsOpen check
            // above throws a NullReferenceException outside this try, so that exception is not
            // logged. Removing the handler before adding it keeps a single subscription when the
            // port is opened repeatedly; otherwise each batch would be raised once per extra
            // subscription.
            try
            {
                //Open the Serial Port for Serial Communication
                this.m_Comport.Open();

                //unregistering from the Dataevent Handler in case it is already registered
                this.m_Comport.DataReceived -= OnPortDataReceived;

                //registering for the Dataevent handler when the device triggers to send data
                this.m_Comport.DataReceived += OnPortDataReceived;
            }
            catch (Exception exception)
            {
                if (EnableAppLogger == true && this.AppLogger != null)
                {
                    this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                        MethodBase.GetCurrentMethod().Name, AppEventType.Exception, exception.Message, exception.StackTrace));
                }

                // A bare throw keeps the original stack trace for the caller. The exit trace is
                // not written on this path.
                throw;
            }

            // Reached only when Open and the handler registration both succeeded.
            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceExit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Method for closing serial port
        /// </summary>
        public void CloseSerialPort()
        {
            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceEntry, string.Empty, string.Empty));
            }

            // If the port was never created, the early return also skips the exit log below. A
            // port that exists but is not open is left undisposed.
            try
            {
                //if the port is not initialized return
                if (this.m_Comport == null)
                    return;

                //unregister the Data Event when it is closing
                this.m_Comport.DataReceived -= OnPortDataReceived;

                //close the Serial port if it is open
                if (this.m_Comport.IsOpen == true)
                {
                    // Close and then Dispose release the underlying port. m_Comport keeps this
                    // object until InitializeComportSettings builds a new one.
                    this.m_Comport.Close();
                    this.m_Comport.Dispose();
                }
            }
            catch (Exception exception)
            {
                if (EnableAppLogger == true && this.AppLogger != null)
                {
                    this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                        MethodBase.GetCurrentMethod().Name, AppEventType.Exception, exception.Message, exception.StackTrace));
                }

                // Rethrown after logging, so the caller still sees the failure from Close or
                // Dispose.
                throw;
            }

            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceExit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Method for sends data over serial port
        /// </summary>
        /// <param name="data">byte array to be sent over serial port</param>
        public void SendData(byte[] data)
        {
            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceEntry, string.Empty, string.Empty));
            }

            // A null data array makes data.Length throw a NullReferenceException inside this try,
            // as does a port that was never initialized. Either exception is logged and rethrown
            // like a failed write.
            try
            {
                //write onto the port
                this.m_Comport.Write(data, 0, data.Length);
            }
            catch (Exception exception)
            {
                if (EnableAppLogger == true && this.AppLogger != null)
                {
                    this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                        MethodBase.GetCurrentMethod().Name, AppEventType.Exception, exception.Message, exception.StackTrace));
                }

                throw;
            }

            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceExit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// DataReceived event handler raised when serial data is received
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event arguments passed to the data received event handler</param>
        private void OnPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a secondary thread, so this method and every
            // SerialDataReceived subscriber run there, not on the thread that opened the port.
            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceEntry, string.Empty, string.Empty));
            }

            //incase the serial port is not open return
            if (this.m_Comport.IsOpen == false)
                return;

            // buffer is reallocated on each pass at the size reported at that moment; readbuffer
            // accumulates all passes into one batch.
            byte[] buffer;
            List<byte> readbuffer = new List<byte>();
            int bytesToRead;

            // BytesToRead is checked again after each read, so bytes that arrive during a read
            // join the same batch. For example, 5 bytes waiting gives a 5-byte read; if 3 more
            // have come in by then, a second pass reads 3 and readbuffer holds 8.
            // Read may return fewer bytes than asked for; only the bytes it returns are kept. A
            // close from another thread during the loop ends the handler without raising the event.
            try
            {
                while (this.m_Comport.BytesToRead > 0)
                {
                    bytesToRead = this.m_Comport.BytesToRead;
                    buffer = new byte[bytesToRead];

                    //read from the serial port
                    int bytesRead = this.m_Comport.Read(buffer, 0, bytesToRead);

                    readbuffer.AddRange(new ArraySegment<byte>(buffer, 0, bytesRead));
                }
            }
            catch (Exception) when (this.m_Comport.IsOpen == false)
            {
                return;
            }

            // If nothing was waiting when the handler ran, this array is empty and the event below
            // still fires with zero-length data.
            byte[] receiveddata = readbuffer.ToArray();

            //Raise the serial port data event handler if data is received
            if (this.SerialDataReceived != null)
            {
                // Batch boundaries follow when bytes arrived, not any message framing, so one
                // batch may carry part of a device reply or more than one reply.
                this.SerialDataReceived(this, new SerialDataEventArgs(receiveddata));
            }

            // Not reached when the port was closed at entry, because of the early return above.
            if (EnableAppLogger == true && this.AppLogger != null)
            {
                this.AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                    MethodBase.GetCurrentMethod().Name, AppEventType.TraceExit, string.Empty, string.Empty));
            }
        }

        #endregion

        #region Implementation for Logger
        /// <summary>
        /// AppLogger object of Application Logger class
        /// </summary>
        public ApplicationLogger AppLogger { get; set; }

        /// <summary>
        /// Flag to Enable/disable Logger
        /// </summary>
        public bool EnableAppLogger { get; set; }
        #endregion
    
    }
}
