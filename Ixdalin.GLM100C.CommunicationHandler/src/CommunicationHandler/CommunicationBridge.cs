/*
 * Drives a USB serial measuring device and fetches firmware updates over HTTP, all through one
 * lazily created instance. The COM port is found by a WMI query on vendor and product IDs, and
 * commands wait in m_SendQueue and go out one at a time. The caller's Request method sets a flag
 * that routes each incoming buffer to the matching protocol parser, whose events come back to
 * handlers here and are raised again as public events. Handlers chain requests: version to serial
 * number, and payload size to clock to maximum index to measurement chunks. A 60-second timer
 * resets all request state when the device stays silent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ixdalin.GLM100C.MTProtocolHandler;
using Ixdalin.GLM100C.SerialCommunicationHandler;
using System.IO.Ports;
using System.Management;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Threading;
using System.Timers;
using System.Configuration;
using Ixdalin.GLM100C.Logger;
using System.Net;
using System.Web.Script.Serialization;
using System.Text.RegularExpressions;
using System.IO;

namespace Ixdalin.GLM100C.CommunicationHandler
{
	/// <summary>
	/// Communication Bridge Class
	/// </summary>
    public class CommunicationBridge : ICommunicationBridge
    {
		/// <summary>
		/// The singleton object of type communicationbridge
		/// </summary>
        private static CommunicationBridge m_CommunicationBridgeObj = null;

		/// <summary>
		/// Device VID constant
		/// </summary>
        private const String DEVICE_VID = "108C";

		/// <summary>
		/// Device PID constant
		/// </summary>
        private const String DEVICE_PID = "0171";

		/// <summary>
		/// The sync container size constant
		/// </summary>
        private const int SYNCCONTAINERSIZE = 33;

		/// <summary>
		/// The serial communication object
		/// </summary>
        private ISerialCommunication m_SerialCommunicationObj;

		/// <summary>
		/// Meausurement protocol object
		/// </summary>
        private IMTProtocol m_MTProtocolObj;
        
        /// <summary>
        /// URL Constant
        /// </summary>
        private const String URL = "http://updates.example";

        /// <summary>
        /// The chunk size for the firmware update blocks
        /// </summary>
        private const int CHUNKSIZE = 50;

        /// <summary>
        /// The url key constant
        /// </summary>
        public const String URLKEY = "-url=";

        /// <summary>
        /// The backslash constant
        /// </summary>
        public const String BACKSLASH = "/";

        /// <summary>
        /// The zero constant
        /// </summary>
        private const int ZERO = 0;

        /// <summary>
        /// Variable to know whether serial number request is being in process.
        /// </summary>
        private bool m_SerialNumberRequested = false;

        /// <summary>
        /// Variable to know whether delete command is being sent.
        /// </summary>
        private bool m_DeleteCommandSent = false;        
        
        ///Log file related variables

		/// <summary>
		/// Enables communication log or not.
		/// </summary>
        private bool m_EnableCommLogger = false;

		/// <summary>
		/// The communication logger object
		/// </summary>
        private CommunicationLogger m_oCommLogger = null;

		/// <summary>
		/// Location where the log has to be stored.
		/// </summary>
        private string m_LoggerPath = String.Empty;
       
		/// <summary>
		/// Queue which holds all the commands to be sent.
		/// </summary>
        private Queue<byte[]> m_SendQueue = new Queue<byte[]>();

        /// <summary>
        /// Max entry index of the sender.
        /// </summary>
        private int m_MaxEntryIndex;

        /// <summary>
        /// Max payload size of the sender.
        /// </summary>
        private int m_MaxPayloadSize;

        /// <summary>
        /// Max number of sync container packets in a measurement list response.
        /// </summary>
        private int MAX_CONTAINERS_IN_RESPONSE = 7;

        /// <summary>
        /// The com port name of the connected device.
        /// </summary>
        public String m_ComPortName = String.Empty;

        /// <summary>
        /// Timer instance to track request commands
        /// </summary>
        public System.Timers.Timer m_RequestCommandTimer = new System.Timers.Timer();

        /// <summary>
        /// Variable to know whether first request on connect command (max entry index) is being sent.
        /// </summary>
        private bool m_FirstRequest = false;

        /// <summary>
        /// Variable to know if device Unit Setting request is in process.
        /// </summary>
        private bool m_DeviceUnitRequested = false;

        /// <summary>
        /// Variable to know if payload size request is in process.
        /// </summary>
        private bool m_PayloadSizeRequested = false;

        /// <summary>
        /// Variable to know if MTProtocol version request is in process.
        /// </summary>
        private bool m_MTProtocolVersionRequested = false;

        /// <summary>
        /// Variable to know if device info string data request is in process.
        /// </summary>
        private bool m_DeviceInfoStringRequested = false;

        /// <summary>
        /// Variable to know if device real time clock request is in process.
        /// </summary>
        private bool m_RealTimeClockRequested = false;

        /// <summary>
        /// Variable to know if firmware download is in process.
        /// </summary>
        private bool m_UploadFirmwareBlocks = false;

		/// <summary>
		/// Enables application log or not.
		/// </summary>
        public static bool EnableAppLogger = false;

		/// <summary>
		/// The application logger object
		/// </summary>
        public static ApplicationLogger AppLogger = null;

        /// <summary>
        /// Defines the delegate type for Measurement List receive event.
        /// </summary>
        public event EventHandler<MeasurementListDataEventArgs> MeasurementListReceived;

        /// <summary>
        /// Defines the delegate type for Device info string response received event.
        /// </summary>
        public event EventHandler<DeviceInfoStringEventArgs> DeviceInfoResponseReceivedEvent;

        /// <summary>
        /// Defines the delegate type for Upload Block of file receive event
        /// </summary>
        public event EventHandler<EventArgs> UploadBlocksofPartReceivedEvent;

		#region Public Event Declarations

		/// <summary>
        /// Defines the delegate type for Download Progress event.
        /// </summary>
        public event EventHandler<DownloadProgressEventArgs> DownloadProgressEvent;              

        /// <summary>
        /// Defines the delegate type for Serial Information receive event.
        /// </summary>
        public event EventHandler<SerialInformationDataEventArgs> SerialInformationReceived;

        /// <summary>
        /// Defines the delegate type for Bad comm data receive event.
        /// </summary>
        public event EventHandler<BadDataEventArgs> BadDataReceived;

        /// <summary>
        /// Defines the delegate type for Meausurement packets receive event.
        /// </summary>
        public event EventHandler<EventArgs> SignalHourGlassEvent;

        /// <summary>
        /// Defines the delegate type for No response receive event.
        /// </summary>
        public event EventHandler<EventArgs> NoResponseReceivedEvent;

        /// <summary>
        /// Defines the delegate type for Delete response receive event.
        /// </summary>
        public event EventHandler<EventArgs> DeleteResponseReceivedEvent;

        /// <summary>
        /// Defines the delegate type for Invalid MTProtocol version receive event.
        /// </summary>
        public event EventHandler<MTProtocolVersionDataEventArgs> InvalidMTProtocolVersionReceived;

        /// <summary>
        /// Defines the delegate type for Device Unit Settings receive event.
        /// </summary>
        public event EventHandler<DeviceUnitSettingsDataEventArgs> DeviceUnitSettingsReceived;
        #endregion

        #region Private operations

		/// <summary>
		/// Prevents a default instance of the <see cref="CommunicationBridge" /> class from being created.
		/// </summary>
        private CommunicationBridge()
        {
            // Only the Instance getter calls this private constructor, so the class creates a
            // single bridge. The static logger settings are copied into the serial object here,
            // once. Set EnableAppLogger and AppLogger before the first access to Instance, because
            // later changes to the static fields do not reach the serial object.
            m_SerialCommunicationObj = new SerialCommunication();
            m_SerialCommunicationObj.AppLogger = AppLogger;
            m_SerialCommunicationObj.EnableAppLogger = EnableAppLogger;
            // The protocol parser is created once and kept for the bridge's lifetime. Its events
            // are attached only by StartCommunication, so until then no parsed answer reaches a
            // handler here.
            m_MTProtocolObj = new MTProtocol();
            // 60000 ms gives each request a 60-second window. Every Request method starts the
            // timer just before sending, and OnSerialDataReceived stops it as soon as any bytes
            // arrive. If nothing arrives in time, OnTimerElapsed abandons the exchange. The
            // Elapsed handler is attached only here, so starting and stopping the timer later
            // never adds handlers.
            m_RequestCommandTimer.Interval = 60000;
            m_RequestCommandTimer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
        }

		/// <summary>
		/// Called when timer elapsed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ElapsedEventArgs" /> instance containing the event data.</param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Most methods in this class log the same way: an Info_Verbose entry on the way in, an
            // Info entry on normal exit, and an Error entry with message and stack trace in their
            // catch blocks. Each entry is guarded by the static EnableAppLogger flag and a
            // non-null AppLogger. This handler runs when no data has arrived within the interval
            // since the last send.
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            // Every request flag is dropped so that late data from the device is not handed to the
            // parser of a request the bridge has given up on. With all flags false,
            // OnSerialDataReceived passes any such data to the measurement parser.
            m_FirstRequest = false;
            m_SerialNumberRequested = false;
            m_DeleteCommandSent = false;
            m_PayloadSizeRequested = false;
            m_MTProtocolVersionRequested = false;
            m_DeviceUnitRequested = false;
            m_RealTimeClockRequested = false;
            m_DeviceInfoStringRequested = false;
            m_UploadFirmwareBlocks = false;
            // AutoReset is left at its default of true, so the timer would fire again every minute
            // unless stopped here. Clearing the queue discards the unsent measurement chunks or
            // firmware blocks of the abandoned sequence.
            m_RequestCommandTimer.Stop();
            m_SendQueue.Clear();
            // Subscribers learn of the timeout only through this event; no exception is raised. No
            // SynchronizingObject is set on the timer here, so this runs on a thread-pool thread
            // rather than the caller's thread.
            if (NoResponseReceivedEvent != null)
            {
                NoResponseReceivedEvent(this, new EventArgs());
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when serial data received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="SerialDataEventArgs" /> instance containing the event data.</param>
        private void OnSerialDataReceived(object sender, SerialDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            // Any arriving buffer counts as an answer, so the timer is stopped before anything is
            // parsed; whichever code sends the next packet starts it again. An empty buffer is
            // ignored after this point but still leaves the timer stopped.
            m_RequestCommandTimer.Stop();
            try
            {
                // The raw bytes are written to the communication log before parsing, so a buffer
                // that makes a parser throw is still recorded.
                if (m_EnableCommLogger && m_oCommLogger != null)
                {
                    m_oCommLogger.LogCommand(CommunicationOperations.READ, e.Data);
                }
                if (e.Data.Length > 0)
                {
                    // Exactly one routing flag is expected to be set, because each Request method
                    // clears the others before setting its own. The checks run in a fixed order,
                    // starting with payload size. Each one-shot flag is reset before its parser
                    // runs, so a parser exception cannot leave it set and misroute the next
                    // buffer.
                    if (m_PayloadSizeRequested)
                    {
                        m_PayloadSizeRequested = false;
                        m_MTProtocolObj.ParsePayloadResponseData(e.Data);
                    }
                    else if (m_RealTimeClockRequested)
                    {
                        m_RealTimeClockRequested = false;
                        m_MTProtocolObj.ParseDeviceRealTimeClockResponseData(e.Data);
                    }
                    else if (m_MTProtocolVersionRequested)
                    {
                        m_MTProtocolVersionRequested = false;
                        m_MTProtocolObj.ParseMTProtocolVersionResponseData(e.Data);
                    }
                    else if (m_DeviceUnitRequested)
                    {
                        m_DeviceUnitRequested = false;
                        m_MTProtocolObj.ParseDeviceUnitSettingsResponseData(e.Data);
                    }
                    else if (m_SerialNumberRequested)
                    {
                        m_SerialNumberRequested = false;
                        m_MTProtocolObj.ParseSerialInformationResponseData(e.Data);
                    }
                    else if (m_DeleteCommandSent)
                    {
                        m_DeleteCommandSent = false;
                        m_MTProtocolObj.ParseDeleteResponseData(e.Data);
                    }
                    else if (m_DeviceInfoStringRequested)
                    {
                        m_DeviceInfoStringRequested = false;
                        m_MTProtocolObj.ParseDeviceInfoStringResponseData(e.Data);
                    }
                    else if(m_UploadFirmwareBlocks)
                    {
                        // Unlike the one-shot flags, m_UploadFirmwareBlocks stays set here,
                        // because every firmware block gets its own answer. It is cleared by an
                        // upload error, the timeout, the end of UploadFirmwareBlockdata or the
                        // next Request method.
                        m_MTProtocolObj.ParseUploadBlockResponseData(e.Data);
                    }
                    else
                    {
                        // No routing flag is set both for the maximum-index probe and for the
                        // chunk requests queued after it. RequestMaxMeasurementIndex sets only
                        // m_FirstRequest, which is not checked in this chain, and
                        // OnMeasurementListReceived uses that flag to tell the two apart.
                        m_MTProtocolObj.ParseMeasurementResponseData(e.Data);
                    }
                }
            }
            catch (ImproperDataException err)
            {
                // Every catch below follows the same steps. It logs the error, then clears
                // m_SendQueue so that no further queued packet of a multi-packet sequence goes out
                // after a bad answer. It then ends any firmware upload and raises BadDataReceived.
                // These protocol-specific exceptions pass false as the second BadDataEventArgs
                // argument.
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, false));
                }
            }
            catch (StatusException err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, false));
                }
            }
            catch (ChecksumMismatchException err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, false));
                }
            }
            catch (InvalidMeasurementUnitTypeException err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, false));
                }
            }
            catch (InvalidDeviceConfigTypeException err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, false));
                }
            }
            catch (InvalidAngleUnitTypeException err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, false));
                }
            }
            catch (InvalidMetricUnitTypeException err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, false));
                }
            }
            catch (DataNotAvailableException err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    // DataNotAvailableException passes true here, as the catch-all below does,
                    // unlike the protocol exceptions above that pass false.
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            catch (System.Exception err)
            {
                // This catch-all must stay after the specific ones, because C# rejects a catch
                // clause placed after one that already catches its base type.
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Sends the command.
		/// </summary>
        private void SendCommand()
        {
            // Sends at most one packet: the head of m_SendQueue is removed and written to the
            // port. The rest waits until a response handler or UploadFirmwareBlockdata calls this
            // again. Callers start m_RequestCommandTimer before calling, so the timer covers the
            // reply to this packet.
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // An empty queue is not an error; the call then sends nothing and returns
                // normally.
                if (m_SendQueue.Count > 0)
                {
                    byte[] sendBytes = m_SendQueue.Dequeue();
                    if (m_EnableCommLogger && m_oCommLogger != null)
                    {
                        // The packet is logged before it is written, so a write that throws still
                        // appears in the communication log.
                        m_oCommLogger.LogCommand(CommunicationOperations.WRITE, sendBytes);
                    }
                    m_SerialCommunicationObj.SendData(sendBytes);
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                // On a write failure the rest of the sequence is dropped and the exception goes
                // back to the caller, which resets its own request flag. The timer the caller
                // started is not stopped here.
                m_SendQueue.Clear();
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when device unit settings information received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ParsedDeviceUnitSettingsDataEventArgs" /> instance containing the event data.</param>
        private void OnDeviceUnitSettingsInformationReceived(object sender, ParsedDeviceUnitSettingsDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // Exceptions thrown by DeviceUnitSettingsReceived subscribers land in the catch
                // below. They are reported as BadDataReceived with true after the queue is
                // cleared, so a subscriber fault never propagates back into the parser.
                ReturnDeviceUnitSettingstoUI(e);
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when MTProtocol  version information received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ParsedMTProtocolVersionDataEventArgs" /> instance containing the event data.</param>
        private void OnMTProtocolVersionInformationReceived(object sender, ParsedMTProtocolVersionDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The device's version decides whether the connect chain goes on. A compatible
                // version leads straight to the serial number request. Otherwise
                // InvalidMTProtocolVersionReceived is raised with the parsed data and no further
                // request is sent. For example, Main 2 with ProjMain 1 continues, while Main 1
                // with ProjMain 0 stops.
                Int32 main = e.Data.Main;
                Int32 projMain = e.Data.ProjMain;
                if (IsMTProtocolCompatible(main, projMain))
                {
                    RequestSerialNumber();
                }
                else
                {
                    if (InvalidMTProtocolVersionReceived != null)
                    {
                        InvalidMTProtocolVersionReceived(this, new MTProtocolVersionDataEventArgs(e.Data));
                    }
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when payload information received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ParsedPayloadDataEventArgs" /> instance containing the event data.</param>
        private void OnPayloadInformationReceived(object sender, ParsedPayloadDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The device's transmit payload size is kept for
                // CreateSubsequentMeasurementRequests, which turns it into the number of
                // containers per chunk request. It must be known before the maximum-index probe.
                // This holds because the clock is requested only now, and the clock handler then
                // sends the probe.
                m_MaxPayloadSize = e.Data.TXPayloadSize;
                RequestDeviceRealTimeClock();
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when serial information received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ParsedSerialDataEventArgs" /> instance containing the event data.</param>
        private void OnSerialInformationReceived(object sender, ParsedSerialDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // Serial information is passed on unchanged. When this answer was requested by
                // OnMTProtocolVersionInformationReceived, it ends that chain, and no further
                // request follows.
                ReturnSerialInformationtoUI(e);
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when device realtime clock response received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnDeviceRealTimeClockResponseReceived(object sender, EventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The clock answer carries nothing used here; it only moves the chain on to the
                // maximum-index probe. By now m_MaxPayloadSize has been set by
                // OnPayloadInformationReceived.
                RequestMaxMeasurementIndex();
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when delete response received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnDeleteResponseReceived(object sender, EventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The delete answer to ClearMeasurementList is raised again with empty arguments.
                // No measurement data is refreshed or requested here.
                if (DeleteResponseReceivedEvent != null)
                {
                    DeleteResponseReceivedEvent(this, new EventArgs());
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when measurement list received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ParsedDataEventArgs" /> instance containing the event data.</param>
        private void OnMeasurementListReceived(object sender, ParsedDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // m_FirstRequest separates the two kinds of list answer. False means the answer to
                // a chunk queued by CreateSubsequentMeasurementRequests. True means the answer to
                // the probe sent by RequestMaxMeasurementIndex.
                if (false == m_FirstRequest)
                {
                    // A new list is built for each answer, so batches already handed to
                    // subscribers are never changed afterwards.
                    List<SyncContainerPacket> lstGoodSyncContainer = new List<SyncContainerPacket>();
                    foreach (SyncContainerPacket packet in e.Data)
                    {
                        // Slots with both index 0 and value 0.0 are treated as empty and dropped.
                        // An entry at index 0 with a nonzero value is kept, and so is any entry at
                        // a nonzero index, even with value 0.0.
                        if ((0 != packet.MeasurementListIndex) || (0.0f != packet.FloatMeasurement))
                        {
                            lstGoodSyncContainer.Add(packet);
                        }
                    }
                    // Subscribers get the filtered batch even when it is empty, and before the
                    // end-of-list check below runs.
                    ReturnRecordstoUI(new ReadOnlyCollection<SyncContainerPacket>(lstGoodSyncContainer));
                    // The end is detected on the unfiltered packets. When any packet carries the
                    // index stored as m_MaxEntryIndex, the final chunk has arrived and
                    // SignalHourGlassEvent is raised. The break keeps it from being raised twice
                    // for one answer.
                    foreach (SyncContainerPacket packet in e.Data)
                    {
                        if (packet.MeasurementListIndex == m_MaxEntryIndex)
                        {
                            if (SignalHourGlassEvent != null)
                            {
                                SignalHourGlassEvent(this, new EventArgs());
                            }
                            break;
                        }
                    }
                    // The remaining chunks go out one per answer, each under a fresh 60-second
                    // window. Once the queue is empty, no further request is made and the timer
                    // stays stopped.
                    if (m_SendQueue.Count > 0)
                    {
                        m_RequestCommandTimer.Start();
                        SendCommand();
                    }
                }
                else
                {
                    // Cleared first so that the answers to the chunk requests queued below take
                    // the other branch of this method.
                    m_FirstRequest = false;
                    foreach (SyncContainerPacket packet in e.Data)
                    {
                        // Every packet of the probe answer overwrites m_MaxEntryIndex, and each
                        // one that is not empty rebuilds the queue and sends its first request.
                        // With a single packet in the answer, this happens once.
                        m_MaxEntryIndex = packet.MaxIndex;
                        // MaxIndex 0 with value 0.0 means the device reports nothing stored, so
                        // the hourglass is ended without any chunk request. MaxIndex 0 with a
                        // nonzero value means a single entry at index 0, which leads to one
                        // request for 0 to 0.
                        if (0 == m_MaxEntryIndex && 0.0f == packet.FloatMeasurement)
                        {
                            if (SignalHourGlassEvent != null)
                            {
                                SignalHourGlassEvent(this, new EventArgs());
                            }
                        }
                        else
                        {
                            // CreateSubsequentMeasurementRequests replaces the whole queue. Only
                            // the first chunk is sent now; each later one is sent from the chunk
                            // branch above when the previous answer arrives.
                            CreateSubsequentMeasurementRequests();
                            if (m_SendQueue.Count > 0)
                            {
                                m_RequestCommandTimer.Start();
                                SendCommand();
                            }
                            else
                            {
                                // This branch runs only when the queue came back empty. That
                                // happens when m_MaxEntryIndex is negative, so the building loop
                                // never runs.
                                if (SignalHourGlassEvent != null)
                                {
                                    SignalHourGlassEvent(this, new EventArgs());
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Creates the subsequent measurement requests.
		/// </summary>
        private void CreateSubsequentMeasurementRequests()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            // Any packet still queued is discarded first, so the queue holds only the chunk
            // requests for this list, in ascending index order.
            m_SendQueue.Clear();
            // The per-request container count comes from the payload size the device reported.
            // Five bytes are subtracted and the rest is divided by the 33-byte SYNCCONTAINERSIZE,
            // so a payload of 236 gives 231 / 33 = 7. This field is overwritten despite its
            // constant-style name. At least 38 bytes are needed for one container to fit, so
            // RequestPayloadSize must have completed first.
            MAX_CONTAINERS_IN_RESPONSE = (m_MaxPayloadSize - 5) / SYNCCONTAINERSIZE;
            Int32 startIndex = 0;
            Int32 endIndex = 0;
            // Ranges are inclusive and run from 0 to m_MaxEntryIndex in steps of
            // MAX_CONTAINERS_IN_RESPONSE, with the last range cut at the maximum. With 7 per
            // request and a maximum index of 15, the requests are 0 to 6, 7 to 13, then 14 to 15:
            // three in all.
            while (startIndex <= m_MaxEntryIndex)
            {
                if ((startIndex + (MAX_CONTAINERS_IN_RESPONSE - 1)) <= m_MaxEntryIndex)
                {
                    endIndex = startIndex + (MAX_CONTAINERS_IN_RESPONSE - 1);
                }
                else
                {
                    endIndex = m_MaxEntryIndex;
                }
                m_SendQueue.Enqueue(m_MTProtocolObj.CreateLongCommandGetMeasurementList(startIndex, endIndex));
                // Each range starts right after the previous one ends, so no index is requested
                // twice or skipped.
                startIndex = endIndex + 1;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Returns the records to UI.
		/// </summary>
		/// <param name="lst">The list.</param>
        private void ReturnRecordstoUI(ReadOnlyCollection<SyncContainerPacket> lst)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            // The batch arrives as a ReadOnlyCollection, so subscribers cannot change the list the
            // bridge built. Nothing is raised when no one is subscribed.
            if (MeasurementListReceived != null)
            {
                MeasurementListReceived(this, new MeasurementListDataEventArgs(lst));
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Returns the device unit settingsto UI.
		/// </summary>
		/// <param name="e">The <see cref="ParsedDeviceUnitSettingsDataEventArgs" /> instance containing the event data.</param>
        private void ReturnDeviceUnitSettingstoUI(ParsedDeviceUnitSettingsDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            if (DeviceUnitSettingsReceived != null)
            {
                DeviceUnitSettingsReceived(this, new DeviceUnitSettingsDataEventArgs(e.Data));
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Returns the serial informationto UI.
		/// </summary>
		/// <param name="e">The <see cref="ParsedSerialDataEventArgs" /> instance containing the event data.</param>
        private void ReturnSerialInformationtoUI(ParsedSerialDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            if (SerialInformationReceived != null)
            {
                SerialInformationReceived(this, new SerialInformationDataEventArgs(e.Data));
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when device info string data received.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ParsedDeviceInfoStringDataEventArgs" /> instance containing the event data.</param>
        private void OnDeviceInfoStringDataReceived(object sender, ParsedDeviceInfoStringDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The info string is stored on the shared instance, which is this same object,
                // before the event is raised. Code run by subscribers therefore already sees the
                // new value. ParseUpdateResult, ParseLatestUpdateFile and
                // ParseManifestResultPattern match their regular expressions against it.
                Instance.DeviceInfoString = e.Data;
                if (DeviceInfoResponseReceivedEvent != null)
                {
                    DeviceInfoResponseReceivedEvent(this, new DeviceInfoStringEventArgs(e.Data));
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Called when upload block response received
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="ParsedUploadBlockDataEventArgs"/> instance containing the event data. </param>
        private void OnUploadBlockResponseReceived(object sender, ParsedUploadBlockDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // Any error code other than NoError ends the upload. The remaining blocks are
                // dropped and m_UploadFirmwareBlocks is cleared. BadDataReceived then gets an
                // exception whose message is the error code's name, with false as the second
                // argument.
                if (e.Data.ErrorCode != UploadErrorCode.NoError)
                {
                    m_SendQueue.Clear();
                    m_UploadFirmwareBlocks = false;
                    if (BadDataReceived != null)
                    {
                        BadDataReceived(this, new BadDataEventArgs(new System.Exception(e.Data.ErrorCode.ToString()), false));
                    }
                }
                else
                {
                    // A good block answer only raises UploadBlocksofPartReceivedEvent. Nothing
                    // here sends the next block; it goes out when UploadFirmwareBlockdata is
                    // called again.
                    if (UploadBlocksofPartReceivedEvent != null)
                    {
                        UploadBlocksofPartReceivedEvent(this, new EventArgs());
                    }
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                m_UploadFirmwareBlocks = false;
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Initializes the serial communication.
		/// </summary>
        private void InitializeSerialCommunication()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            // Fixed line settings: 9600 baud, 8 data bits, one stop bit and no parity. The port
            // name is read from m_ComPortName, so CheckIfDevicePresent must have found the device
            // before this runs.
            m_SerialCommunicationObj.InitializeComportSettings(m_ComPortName, 9600, 8, StopBits.One, Parity.None);
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Opens the serial port.
		/// </summary>
        private void OpenSerialPort()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The port is opened before the handler is attached, so a failed open leaves no
                // handler registered. Removing before adding keeps exactly one subscription across
                // repeated StartCommunication calls. Removing a handler that is not attached does
                // nothing, and delegates made from the same method on the same object compare
                // equal.
                m_SerialCommunicationObj.OpenSerialPort();
				m_SerialCommunicationObj.SerialDataReceived -= new EventHandler<SerialDataEventArgs>(OnSerialDataReceived);
                m_SerialCommunicationObj.SerialDataReceived += new EventHandler<SerialDataEventArgs>(OnSerialDataReceived);
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Closes the serial communication.
		/// </summary>
        private void CloseSerialCommunication()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The handler is detached only after the port closes. If CloseSerialPort throws,
                // the handler stays attached and the exception goes to the caller.
                m_SerialCommunicationObj.CloseSerialPort();
                m_SerialCommunicationObj.SerialDataReceived -= new EventHandler<SerialDataEventArgs>(OnSerialDataReceived);
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }
        
		/// <summary>
		/// Registers the MTProtocol event.
		/// </summary>
        private void RegisterMTProtocolEvent()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
			// Each of the nine parser events is detached and reattached in the same way as the
			// serial handler. This way, repeated StartCommunication calls never make one handler
			// run twice for a single answer.
			m_MTProtocolObj.ParsedMeasurementDataReceived -= new EventHandler<ParsedDataEventArgs>(OnMeasurementListReceived);
			m_MTProtocolObj.ParsedMeasurementDataReceived += new EventHandler<ParsedDataEventArgs>(OnMeasurementListReceived);
			m_MTProtocolObj.ParsedSerialInfoDataReceived -= new EventHandler<ParsedSerialDataEventArgs>(OnSerialInformationReceived);
			m_MTProtocolObj.ParsedSerialInfoDataReceived += new EventHandler<ParsedSerialDataEventArgs>(OnSerialInformationReceived);
			m_MTProtocolObj.ParsedDeleteResponseStatusReceived -= new EventHandler<EventArgs>(OnDeleteResponseReceived);
			m_MTProtocolObj.ParsedDeleteResponseStatusReceived += new EventHandler<EventArgs>(OnDeleteResponseReceived);
			m_MTProtocolObj.ParsedPayloadInfoDataReceived -= new EventHandler<ParsedPayloadDataEventArgs>(OnPayloadInformationReceived);
			m_MTProtocolObj.ParsedPayloadInfoDataReceived += new EventHandler<ParsedPayloadDataEventArgs>(OnPayloadInformationReceived);
			m_MTProtocolObj.ParsedMTProtocolVersionDataReceived -= new EventHandler<ParsedMTProtocolVersionDataEventArgs>(OnMTProtocolVersionInformationReceived);
			m_MTProtocolObj.ParsedMTProtocolVersionDataReceived += new EventHandler<ParsedMTProtocolVersionDataEventArgs>(OnMTProtocolVersionInformationReceived);
			m_MTProtocolObj.ParsedDeviceUnitSettingsDataReceived -= new EventHandler<ParsedDeviceUnitSettingsDataEventArgs>(OnDeviceUnitSettingsInformationReceived);
			m_MTProtocolObj.ParsedDeviceUnitSettingsDataReceived += new EventHandler<ParsedDeviceUnitSettingsDataEventArgs>(OnDeviceUnitSettingsInformationReceived);
			m_MTProtocolObj.ParsedRealTimeClockResponseStatusReceived -= new EventHandler<EventArgs>(OnDeviceRealTimeClockResponseReceived);
			m_MTProtocolObj.ParsedRealTimeClockResponseStatusReceived += new EventHandler<EventArgs>(OnDeviceRealTimeClockResponseReceived);
			m_MTProtocolObj.ParsedDeviceInfoStringDataReceived -= new EventHandler<ParsedDeviceInfoStringDataEventArgs>(OnDeviceInfoStringDataReceived);
			m_MTProtocolObj.ParsedDeviceInfoStringDataReceived += new EventHandler<ParsedDeviceInfoStringDataEventArgs>(OnDeviceInfoStringDataReceived);
            m_MTProtocolObj.ParsedUploadBlockResponseReceived -=new EventHandler<ParsedUploadBlockDataEventArgs>(OnUploadBlockResponseReceived);
			m_MTProtocolObj.ParsedUploadBlockResponseReceived += new EventHandler<ParsedUploadBlockDataEventArgs>(OnUploadBlockResponseReceived);
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Unregisters the MTProtocol event.
		/// </summary>
        private void UnregisterMTProtocolEvent()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            // Mirrors RegisterMTProtocolEvent. After this, parsed answers no longer reach any
            // handler of the bridge, even if data still arrives.
            m_MTProtocolObj.ParsedMeasurementDataReceived -= new EventHandler<ParsedDataEventArgs>(OnMeasurementListReceived);
            m_MTProtocolObj.ParsedSerialInfoDataReceived -= new EventHandler<ParsedSerialDataEventArgs>(OnSerialInformationReceived);
            m_MTProtocolObj.ParsedDeleteResponseStatusReceived -= new EventHandler<EventArgs>(OnDeleteResponseReceived);
            m_MTProtocolObj.ParsedPayloadInfoDataReceived -= new EventHandler<ParsedPayloadDataEventArgs>(OnPayloadInformationReceived);
            m_MTProtocolObj.ParsedMTProtocolVersionDataReceived -= new EventHandler<ParsedMTProtocolVersionDataEventArgs>(OnMTProtocolVersionInformationReceived);
            m_MTProtocolObj.ParsedDeviceUnitSettingsDataReceived -= new EventHandler<ParsedDeviceUnitSettingsDataEventArgs>(OnDeviceUnitSettingsInformationReceived);
            m_MTProtocolObj.ParsedRealTimeClockResponseStatusReceived -= new EventHandler<EventArgs>(OnDeviceRealTimeClockResponseReceived);
            m_MTProtocolObj.ParsedDeviceInfoStringDataReceived -= new EventHandler<ParsedDeviceInfoStringDataEventArgs>(OnDeviceInfoStringDataReceived);
            m_MTProtocolObj.ParsedUploadBlockResponseReceived -= new EventHandler<ParsedUploadBlockDataEventArgs>(OnUploadBlockResponseReceived);
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Gets the connected device com port name.
		/// </summary>
		/// <exception cref="Ixdalin.GLM100C.CommunicationHandler.DeviceNotConnectedException">The device is not connected</exception>
        private void GetConnectedDeviceComPortName()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            // The stored name is cleared before searching, so m_ComPortName is left empty when no
            // matching port is found. The old name is kept only to detect that a known device has
            // gone or moved.
            String oldComPortName = m_ComPortName;
            m_ComPortName = String.Empty;
            try
            {
                // Ports are listed through WMI's Win32_SerialPort class in the local root\cimv2
                // namespace. Each entry's PNPDeviceID identifies the USB device behind the port.
                ManagementScope connectionScope = new ManagementScope();
                connectionScope.Path = new ManagementPath(@"\\localhost\root\cimv2");
                ObjectQuery objectQuery = new ObjectQuery("Select * from Win32_SerialPort");
                using ManagementObjectSearcher comPortSearcher =
                                        new ManagementObjectSearcher(connectionScope, objectQuery);
                using ManagementObjectCollection comPorts = comPortSearcher.Get();
                // The using declaration inside the loop disposes each ManagementObject at the end
                // of its iteration, including the one left by break.
                foreach (ManagementObject obj in comPorts)
                {
                    using ManagementObject comPort = obj;
                    // Ports without a PNPDeviceID, or whose ID has no VID part, are skipped
                    // without further checks.
                    if (obj["PNPDeviceID"] != null && obj["PNPDeviceID"].ToString().Contains("VID"))
                    {
                        String pnpID = obj["PNPDeviceID"].ToString();
                        // This first match is case-insensitive, on the joined vendor and product
                        // part of the ID.
                        if (!String.IsNullOrEmpty(pnpID) && pnpID.ToUpper().Contains("VID_108C&PID_0171"))
                        {
                            // The substring's length is counted from the start of the ID, not from
                            // the VID position. For an ID such as USB\VID_108C&PID_0171\X, VID is
                            // at 4 and PID at 13, so 17 characters are taken from 4, giving
                            // VID_108C&PID_0171. tempVID is then 108C, and tempPID, the four
                            // characters after PID_, is 0171.
                            String str = pnpID.Substring(pnpID.IndexOf("VID"), pnpID.IndexOf("PID") + 4);
                            String tempVID = str.Substring(4, 4);
                            String tempPID = str.Substring(str.IndexOf("PID") + 4, 4);
                            if (DEVICE_VID.Equals(tempVID) && DEVICE_PID.Equals(tempPID))
                            {
                                // DeviceID is the port name, such as COM3, later handed to
                                // InitializeComportSettings. The break keeps the first matching
                                // port when more than one matches.
                                m_ComPortName = obj["DeviceID"].ToString();
                                break;
                            }
                        }
                    }
                }
                // If a device was found in an earlier call but is now missing or on another port,
                // the timer is stopped and DeviceNotConnectedException is thrown. On the first
                // search the old name is empty, so nothing is thrown here; CheckIfDevicePresent
                // reports an empty result itself.
                if (!String.IsNullOrEmpty(oldComPortName) && m_ComPortName != oldComPortName)
                {
                    m_RequestCommandTimer.Stop();
                    throw new DeviceNotConnectedException("The device is not connected");
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                // throw; rethrows with the original stack trace, so WMI errors and
                // DeviceNotConnectedException reach the caller as they were raised.
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Determines whether mt protocol is compatible.
		/// </summary>
		/// <param name="main">The main.</param>
		/// <param name="projMain">The proj main.</param>
		/// <returns>true if both versions are at least 1.</returns>
        private bool IsMTProtocolCompatible(int main, int projMain)
        {
            // For example, Main 1 with ProjMain 3 passes, while a 0 in either part fails. A
            // failure makes OnMTProtocolVersionInformationReceived raise
            // InvalidMTProtocolVersionReceived instead of requesting the serial number.
            if (main >= 1 && projMain >= 1)
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Creates the sub array.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="index">The index.</param>
		/// <param name="length">The length.</param>
		/// <returns>The copied part of the data.</returns>
        private static byte[] CreateSubArray(byte[] data, Int32 index, Int32 length)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            // The length is cut to the bytes left after index. For 120 bytes with length 50, index
            // 100 copies 20 bytes, while index 50 copies the full 50.
            length = (((index + length) > data.Length) ? (data.Length - index) : length);
            byte[] result = new byte[length];
            Array.Copy(data, index, result, 0, length);
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
            return result;
        }

		/// <summary>
		/// Creates the upload firmware block requests.
		/// </summary>
		/// <param name="data">The data.</param>
        private void CreateUploadFirmwareBlockRequests(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // Builds the whole upload as queued packets without sending any;
                // UploadFirmwareBlockdata sends them one per call. The queue is cleared first so
                // no earlier packet gets mixed into the upload.
                m_SendQueue.Clear();
                bool isFinished = false;
                int currentIndex = 0;
                int packetIndex = 0;

                // The data is cut into CHUNKSIZE pieces. The first is marked HEAD, the one
                // reaching the end TAIL and the rest COMMAND, each with a packet index counting
                // from 0. For 120 bytes: HEAD 0 to 49, COMMAND 50 to 99, TAIL 100 to 119 (20
                // bytes). For 100 bytes: HEAD 0 to 49, then TAIL 50 to 99.
                while (!isFinished)
                {
                    BlockType currentBlock = BlockType.COMMAND;
                    if (currentIndex == 0)
                    {
                        currentBlock = BlockType.HEAD;
                    }
                    else if (currentIndex + CHUNKSIZE >= data.Length)
                    {
                        currentBlock = BlockType.TAIL;
                        isFinished = true;
                    }
                    byte[] subArray = CreateSubArray(data, currentIndex, CHUNKSIZE);
                    m_SendQueue.Enqueue(m_MTProtocolObj.CreateLongCommandGetUploadBlock(packetIndex, currentBlock, subArray));
                    // The packet index and the byte offset advance together, so packet n always
                    // carries the bytes starting at n times CHUNKSIZE.
                    packetIndex++;
                    currentIndex = currentIndex + CHUNKSIZE;
                }

                /// Create a packet to indicate the completion of data transmition
                m_SendQueue.Enqueue(m_MTProtocolObj.CreateLongCommandGetUploadBlock(packetIndex, BlockType.EMPTY, new byte[] { }));
            }           
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Called when [download file completed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.AsyncCompletedEventArgs" /> instance containing the event data.</param>
        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {

            // Reports 100 when the asynchronous download started by DownloadBundleFile ends; the
            // event arguments are not read. The earlier progress handler holds back 100, so
            // subscribers see that value only from here.
            try
            {
                if (DownloadProgressEvent != null)
                {
                    DownloadProgressEvent(this, new DownloadProgressEventArgs(100));
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                // A subscriber exception here also clears the device command queue and is reported
                // as BadDataReceived with true, the same recovery the device handlers use.
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
        }

		/// <summary>
		/// Called when [download progress changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Net.DownloadProgressChangedEventArgs" /> instance containing the event data.</param>
        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

            // Percentages below 100 are passed on as WebClient reports them. Subscriber exceptions
            // are handled in the same way as in OnDownloadFileCompleted.
            try
            {
                // 100 is reported by OnDownloadFileCompleted, once the file is written and closed.
                if (DownloadProgressEvent != null && e.ProgressPercentage < 100)
                {
                    DownloadProgressEvent(this, new DownloadProgressEventArgs(e.ProgressPercentage));
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SendQueue.Clear();
                if (BadDataReceived != null)
                {
                    BadDataReceived(this, new BadDataEventArgs(err, true));
                }
            }
        }
		#endregion
		#region Properties

		/// <summary>
		/// Gets the com port instance.
		/// </summary>
		/// <value>
		/// The com port instance.
		/// </value>
        public SerialPort ComPortInstance { get { return m_SerialCommunicationObj.ComPortInstance; } }

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		/// <value>
		/// Instance.
		/// </value>
        public static CommunicationBridge Instance { get { if (m_CommunicationBridgeObj == null) { m_CommunicationBridgeObj = new CommunicationBridge(); } return m_CommunicationBridgeObj; } }

		/// <summary>
		/// Gets the number of packets in the send queue.
		/// </summary>
		/// <value>
		/// Packets to send.
		/// </value>
        public int SendQueueCount { get { return m_SendQueue.Count; } }

		/// <summary>
		/// Sets the communication logger path.
		/// </summary>
		/// <value>
		/// The logger path.
		/// </value>
        public String LoggerPath { set { m_LoggerPath = value; } }

		/// <summary>
		/// Sets the enable comm logger.
		/// </summary>
		/// <value>
		///   <c>true</c> if [enable comm logger]; otherwise, <c>false</c>.
		/// </value>
        public bool EnableCommLogger { set { m_EnableCommLogger = value; } }

		/// <summary>
		/// Gets or sets the device info string.
		/// </summary>
		/// <value>
		/// The device information string.
		/// </value>
        public string DeviceInfoString { get; set; }

		/// <summary>
		/// Gets or sets the test web URL.
		/// </summary>
		/// <value>
		/// The test URL.
		/// </value>
        public string TestURL { get; set; } = String.Empty;
		#endregion
		#region Public operations

		/// <summary>
		/// Check If the device is present
		/// </summary>
        public void CheckIfDevicePresent()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // On return, m_ComPortName holds the device's port; otherwise an exception has
                // been thrown. GetConnectedDeviceComPortName throws when a known device changed or
                // vanished, and the check below throws when none was ever found.
                GetConnectedDeviceComPortName();
                if (String.IsNullOrEmpty(m_ComPortName))
                {
                    // Stopping the timer keeps a request sent before the device disappeared from
                    // raising NoResponseReceivedEvent later.
                    m_RequestCommandTimer.Stop();
                    throw new DeviceNotConnectedException("The device is not connected");
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                // throw err rethrows the same exception object, and its stack trace then starts at
                // this line rather than where it was first thrown.
                throw err;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Initializes the serial port. Configures settigns required to establish communication.
		/// </summary>
        public void InitializeSerialPort()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // Only configures the port object; the port is opened later by StartCommunication.
                // CheckIfDevicePresent must run first so that m_ComPortName is set.
                InitializeSerialCommunication();
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Starts the communication. Opens Serial port, registers MTProtocol events.
		/// </summary>
        public void StartCommunication()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The communication logger is created only if EnableCommLogger was set before this
                // call. It is created at the path given through LoggerPath, so set that first as
                // well.
                if (m_EnableCommLogger)
                {
                    m_oCommLogger = CommunicationLogger.GetInstance(this.m_LoggerPath);
                    m_oCommLogger.LogMessage("----------*Start Session*----------");
                }
                // The port is opened before the parser events are registered, so a failed open
                // throws before any parser handler is attached.
                OpenSerialPort();
                RegisterMTProtocolEvent();
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Closes the communication. Clears all registered events, closes serial port and clears the communication log.
		/// </summary>
        public void CloseCommunication()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // Steps run in this order: close the port and detach the serial handler, detach
                // the parser events, stop the protocol object's stopwatch, then write the session
                // end. The finally block disposes the communication logger whether or not these
                // steps succeed.
                CloseSerialCommunication();
                UnregisterMTProtocolEvent();
                m_MTProtocolObj.StopWatchInstance.Stop();
                if (m_EnableCommLogger && m_oCommLogger != null)
                {
                    m_oCommLogger.LogMessage("----------*End Session*----------");
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                throw;
            }
            finally
            {
                if (m_EnableCommLogger && m_oCommLogger != null)
                {
                    // m_oCommLogger keeps its reference after Dispose. The next StartCommunication
                    // with logging enabled replaces it through GetInstance.
                    m_oCommLogger.Dispose();
                }
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Requests the device unit settings.
		/// </summary>
        public void RequestDeviceUnitSettings()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // Every other routing flag and m_FirstRequest are cleared so that
                // OnSerialDataReceived sends the next buffer to the unit settings parser. One
                // packet is then queued, the timer started and the head of the queue written by
                // SendCommand.
                m_SerialNumberRequested = false;
                m_DeleteCommandSent = false;
                m_FirstRequest = false;
                m_PayloadSizeRequested = false;
                m_MTProtocolVersionRequested = false;
                m_RealTimeClockRequested = false;
                m_DeviceInfoStringRequested = false;
                m_UploadFirmwareBlocks = false;
                m_DeviceUnitRequested = true;
                // The command bytes are built by the protocol object; the bridge only queues and
                // sends them.
                byte[] sendData = m_MTProtocolObj.CreateLongCommandGetDeviceUnitSettings();
                m_SendQueue.Enqueue(sendData);
                // The count is above zero right after Enqueue, so the timer is started and a
                // packet is sent on every call.
                if(m_SendQueue.Count > 0)
                {
                    m_RequestCommandTimer.Start();
                    SendCommand();
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                // On failure only this method's flag is reset before rethrowing; the other flags
                // were already cleared above.
                m_DeviceUnitRequested = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Requests the device RTC.
		/// </summary>
        public void RequestDeviceRealTimeClock()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                m_SerialNumberRequested = false;
                m_DeleteCommandSent = false;
                m_FirstRequest = false;
                m_PayloadSizeRequested = false;
                m_MTProtocolVersionRequested = false;
                m_DeviceInfoStringRequested = false;
                m_UploadFirmwareBlocks = false;
                m_DeviceUnitRequested = false;
                m_RealTimeClockRequested = true;
                // Clearing the queue makes the clock request the packet SendCommand sends,
                // replacing any unsent chunk or firmware block.
                m_SendQueue.Clear();
                byte[] sendData = m_MTProtocolObj.CreateLongCommandGetDeviceRealTimeClock();
                m_SendQueue.Enqueue(sendData);
                if (m_SendQueue.Count > 0)
                {
                    m_RequestCommandTimer.Start();
                    SendCommand();
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_RealTimeClockRequested = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }
        
		/// <summary>
		/// Requests the serial number.
		/// </summary>
        public void RequestSerialNumber()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // When called from OnMTProtocolVersionInformationReceived, this continues the
                // version chain. The answer reaches OnSerialInformationReceived and then
                // SerialInformationReceived subscribers.
                m_SerialNumberRequested = true;
                m_DeleteCommandSent = false;
                m_FirstRequest = false;
                m_PayloadSizeRequested = false;
                m_MTProtocolVersionRequested = false;
                m_DeviceInfoStringRequested = false;
                m_UploadFirmwareBlocks = false;
                m_DeviceUnitRequested = false;
                m_RealTimeClockRequested = false;
                m_SendQueue.Clear();
                byte[] sendData = m_MTProtocolObj.CreateLongCommandGetSerialNumber();
                m_SendQueue.Enqueue(sendData);
                if (m_SendQueue.Count > 0)
                {
                    m_RequestCommandTimer.Start();
                    SendCommand();
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_SerialNumberRequested = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }
        
		/// <summary>
		/// Requests the payload size.
		/// </summary>
        public void RequestPayloadSize()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                m_FirstRequest = false;
                m_DeleteCommandSent = false;
                m_SerialNumberRequested = false;
                // The answer goes to OnPayloadInformationReceived, which stores m_MaxPayloadSize
                // and then calls RequestDeviceRealTimeClock. One call here therefore runs the
                // clock, maximum-index and measurement requests in turn.
                m_PayloadSizeRequested = true;
                m_MTProtocolVersionRequested = false;
                m_DeviceInfoStringRequested = false;
                m_UploadFirmwareBlocks = false;
                m_DeviceUnitRequested = false;
                m_RealTimeClockRequested = false;
                m_SendQueue.Clear();
                byte[] sendData = m_MTProtocolObj.CreateLongCommandGetPayloadSize();
                m_SendQueue.Enqueue(sendData);
                if (m_SendQueue.Count > 0)
                {
                    m_RequestCommandTimer.Start();
                    SendCommand();
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_PayloadSizeRequested = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Requests the MTProtocol version.
		/// </summary>
        public void RequestMTProtocolVersion()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The answer goes to OnMTProtocolVersionInformationReceived, which requests the
                // serial number only if IsMTProtocolCompatible accepts both version parts.
                m_MTProtocolVersionRequested = true;
                m_FirstRequest = false;
                m_DeleteCommandSent = false;
                m_SerialNumberRequested = false;
                m_PayloadSizeRequested = false;
                m_DeviceUnitRequested = false;
                m_DeviceInfoStringRequested = false;
                m_UploadFirmwareBlocks = false;
                m_RealTimeClockRequested = false;
                m_SendQueue.Clear();
                byte[] sendData = m_MTProtocolObj.CreateLongCommandGetMTProtocolVersion();
                m_SendQueue.Enqueue(sendData);
                if (m_SendQueue.Count > 0)
                {
                    m_RequestCommandTimer.Start();
                    SendCommand();
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_MTProtocolVersionRequested = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Requests the max measurement index.
		/// </summary>
        public void RequestMaxMeasurementIndex()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // m_FirstRequest is the only flag set, so OnSerialDataReceived sends the answer to
                // the measurement parser. OnMeasurementListReceived then reads it as the probe
                // because of this flag.
                m_FirstRequest = true;
                m_DeleteCommandSent = false;
                m_SerialNumberRequested = false;
                m_PayloadSizeRequested = false;
                m_MTProtocolVersionRequested = false;
                m_DeviceInfoStringRequested = false;
                m_UploadFirmwareBlocks = false;
                m_DeviceUnitRequested = false;
                m_RealTimeClockRequested = false;
                // Reset so that an empty probe answer does not leave the previous list's maximum
                // in place.
                m_MaxEntryIndex = 0;
                m_SendQueue.Clear();
                // The probe asks for range 255 to 255. From its answer, the bridge reads only each
                // packet's MaxIndex and measurement value.
                byte[] sendData = m_MTProtocolObj.CreateLongCommandGetMeasurementList(255, 255);
                m_SendQueue.Enqueue(sendData);
                if (m_SendQueue.Count > 0)
                {
                    m_RequestCommandTimer.Start();
                    SendCommand();
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_FirstRequest = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Clears the measurement list.
		/// </summary>
		/// <param name="fromIndex">From index.</param>
		/// <param name="toIndex">To index.</param>
        public void ClearMeasurementList(Int32 fromIndex, Int32 toIndex)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // The answer goes to OnDeleteResponseReceived, which raises
                // DeleteResponseReceivedEvent. fromIndex and toIndex are passed to the protocol
                // object without any check here.
                m_DeleteCommandSent = true;
                m_SerialNumberRequested = false;
                m_FirstRequest = false;
                m_PayloadSizeRequested = false;
                m_MTProtocolVersionRequested = false;
                m_DeviceInfoStringRequested = false;
                m_UploadFirmwareBlocks = false;
                m_DeviceUnitRequested = false;
                m_RealTimeClockRequested = false;
                m_SendQueue.Clear();
                byte[] sendData = m_MTProtocolObj.CreateLongCommandClearMeasurementList(fromIndex, toIndex);
                m_SendQueue.Enqueue(sendData);
                // The timer is started before the count check here, but the count is positive
                // right after Enqueue, so the order has no effect.
                m_RequestCommandTimer.Start();
                if (m_SendQueue.Count > 0)
                {
                    SendCommand();
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_DeleteCommandSent = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Requests the info string from the device.
		/// </summary>
        public void RequestDeviceInfoString()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                m_MTProtocolVersionRequested = false;
                m_FirstRequest = false;
                m_DeleteCommandSent = false;
                m_SerialNumberRequested = false;
                m_PayloadSizeRequested = false;
                m_DeviceUnitRequested = false;
                m_RealTimeClockRequested = false;
                m_UploadFirmwareBlocks = false;
                // The answer reaches OnDeviceInfoStringDataReceived, which stores it in
                // DeviceInfoString for the update parsing methods.
                m_DeviceInfoStringRequested = true;
                m_SendQueue.Clear();
                byte[] sendData = m_MTProtocolObj.CreateLongCommandGetDeviceInfoString();
                m_SendQueue.Enqueue(sendData);
                if (m_SendQueue.Count > 0)
                {
                    m_RequestCommandTimer.Start();
                    SendCommand();
                }
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_DeviceInfoStringRequested = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Upload Firmware blocks
        /// </summary>
        public void UploadFirmwareBlockdata()
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                // Each call sends the next queued block under a fresh timer window. If the queue
                // is empty after that, the upload is treated as finished. That happens when the
                // final EMPTY packet has just gone out, or when nothing was queued.
                if (m_SendQueue.Count > 0)
                {
                    m_RequestCommandTimer.Start();
                    SendCommand();
                }
                if (m_SendQueue.Count == 0)
                {
                    // Finishing closes the SerialPort directly through ComPortInstance rather than
                    // through CloseCommunication, so the parser events stay registered and the
                    // communication logger stays open. No answer to the final packet is awaited,
                    // because the timer is stopped right after.
                    ComPortInstance.Close();
                    m_RequestCommandTimer.Stop();
                    if (UploadBlocksofPartReceivedEvent != null)
                    {
                        // UploadBlocksofPartReceivedEvent is raised here once more at the end,
                        // besides the raise in OnUploadBlockResponseReceived for each acknowledged
                        // block. SendQueueCount is 0 at this raise, while during block
                        // acknowledgements at least the EMPTY packet is still queued.
                        UploadBlocksofPartReceivedEvent(this, new EventArgs());
                    }
                    m_UploadFirmwareBlocks = false;
                }
            }
            catch
            {
                // A send failure ends upload mode before rethrowing; SendCommand has already
                // cleared the queue.
                m_UploadFirmwareBlocks = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Creates the firmware requests.
		/// </summary>
		/// <param name="data">The data.</param>
        public void CreateFirmwareRequests(byte[] data)
        {
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info_Verbose, string.Empty, string.Empty));
            }
            try
            {
                m_MTProtocolVersionRequested = false;
                m_FirstRequest = false;
                m_DeleteCommandSent = false;
                m_SerialNumberRequested = false;
                m_PayloadSizeRequested = false;
                m_DeviceUnitRequested = false;
                m_RealTimeClockRequested = false;
                m_DeviceInfoStringRequested = false;
                // The flag is set before the blocks are built, so every incoming buffer from now
                // on goes to the upload block parser. Nothing is sent until
                // UploadFirmwareBlockdata is called.
                m_UploadFirmwareBlocks = true;
                CreateUploadFirmwareBlockRequests(data);
            }
            catch (System.Exception err)
            {
                if (EnableAppLogger && AppLogger != null)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Error, err.Message, err.StackTrace));
                }
                m_UploadFirmwareBlocks = false;
                throw;
            }
            if (EnableAppLogger && AppLogger != null)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Info, string.Empty, string.Empty));
            }
        }

		/// <summary>
		/// Gets the real date time.
		/// </summary>
		/// <param name="time">The time.</param>
		/// <returns>The UTC date time for the given seconds since 1970.</returns>
        private DateTime GetRealDateTime(double time)
        {
            // AddSeconds keeps fractional seconds. A time of 0 gives the epoch itself, and
            // negative values give times before it.
            return new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(time);
            
        }

		/// <summary>
		/// Parses the update result.
		/// </summary>
		/// <param name="json">The json.</param>
		/// <returns>The files whose precondition matches the device info string.</returns>
        public List<FileInformation> ParseUpdateResult(string json)
        { 
            try
            {
                List<FileInformation> lstFileInformation = new List<FileInformation>();
                JsonParser jsonParser = new JsonParser();
                UpdateResult reader = jsonParser.ParseData<UpdateResult>(json);
                // Records are walked in JSON order, and each one whose pattern matches is added in
                // that order. IsMatch searches anywhere in the string unless the pattern itself is
                // anchored. A null DeviceInfoString makes IsMatch throw, so
                // RequestDeviceInfoString must have been answered first.
                foreach (Files record in reader.files)
                {
                    // A new Regex is built from each record's pattern, so one invalid pattern from
                    // the server throws an ArgumentException and fails the whole call.
                    Regex precondition = new Regex(record.precondition);   
                    if (precondition.IsMatch(Instance.DeviceInfoString))
                    {
                        FileInformation fileInfo = new FileInformation();
                        fileInfo.DisplayName = record.displayname;
                        fileInfo.FileName = record.filename;
                        // createtime is read as seconds since the Unix epoch; see GetRealDateTime.
                        fileInfo.CreateTime = GetRealDateTime(record.createtime);
                        lstFileInformation.Add(fileInfo);
                    }
                    
                }
                return lstFileInformation;
            }
            catch
            {
                // The bare catch rethrows unchanged, so JSON and regular-expression errors reach
                // the caller as they were raised.
                throw;
            } 
        }
		/// <summary>
		/// Parses the latest update file.
		/// </summary>
		/// <param name="json">The json.</param>
		/// <returns>The latest update file information.</returns>
        public FileInformation ParseLatestUpdateFile(string json)
        {

            try
            {
                FileInformation fileInfo = new FileInformation();
                JsonParser jsonParser = new JsonParser();
                UpdateResult reader = jsonParser.ParseData<UpdateResult>(json);
                // Records are walked in order. The first one whose precondition matches, that is
                // marked latest and whose postcondition does not match is returned at once. With
                // records A (applies, latest, postcondition matches) and B (applies, latest,
                // postcondition fails), B is returned; with A alone, the result is only named
                // "latest".
                foreach (Files record in reader.files)
                {
                    Regex precondition = new Regex(record.precondition);
                    if (precondition.IsMatch(Instance.DeviceInfoString) && record.latest)
                    {
                        Regex postcondition = new Regex(record.postcondition);
                        // A matching postcondition passes the record over, leaving the name
                        // "latest" and no FileName.
                        if (postcondition.IsMatch(Instance.DeviceInfoString))
                        {
                            fileInfo.DisplayName = "latest";
                        }
                        else
                        {
                            fileInfo.DisplayName = record.displayname;
                            fileInfo.FileName = record.filename;
                            return fileInfo;
                        }

                    }
                    else
                    {
                        // A record that does not apply, or is not marked latest, also leaves the
                        // result named "latest", so later records can still replace it by
                        // returning.
                        fileInfo.DisplayName = "latest";
                    }
                }
                // Reached when no record was returned. DisplayName is then "latest" and FileName
                // is unset; for an empty files list, neither is set by this method.
                return fileInfo;
            }
            catch
            {
                throw;
            }
        }

		/// <summary>
		/// Downloads the string.
		/// </summary>
		/// <param name="updateFile">The update file.</param>
		/// <returns>The downloaded content.</returns>
        public string DownloadString(string updateFile)
        {
            try
            {
                using WebClient webClient = new WebClient();
                // CreateTestURL normalises TestURL first. An empty TestURL selects the URL
                // constant, to which updateFile is appended with no separator added. A non-empty
                // TestURL already ends in a slash at this point.
                CreateTestURL();
                string downloadedString = string.IsNullOrEmpty(TestURL) ? webClient.DownloadString(URL + updateFile) : webClient.DownloadString(TestURL + updateFile);
                // When the text starts with this three-character sequence, those characters are
                // removed before the text is returned; otherwise it is returned unchanged.
                if(downloadedString.StartsWith("ï»¿"))
                {
                    downloadedString= downloadedString.Remove(0, 3);
                }
                return downloadedString;
            }
            catch
            {
                throw;
            }
             
        }
		/// <summary>
		/// Creates the test URL.
		/// </summary>
        private void CreateTestURL()
        {
            // Step one makes a non-empty TestURL end in "/": a value whose trimmed end is already
            // "/" is kept as it is, and an empty value stays empty. Step two runs if "-url="
            // occurs in any case; it lowercases the whole value and removes every "-url=". The
            // pattern has no regex metacharacters, so it is removed literally. For "-url=ABC",
            // step one gives "-url=ABC/" and step two gives "abc/"; calling again leaves that
            // unchanged.
            TestURL = TestURL.TrimEnd().EndsWith(BACKSLASH) ? TestURL : !string.IsNullOrEmpty(TestURL) ? TestURL + BACKSLASH : string.Empty;
            TestURL = (TestURL.ToLower().Contains(URLKEY)) ? Regex.Replace(TestURL.ToLower(), URLKEY, "") : TestURL;
        }

		/// <summary>
		/// Parses the manifest result.
		/// </summary>
		/// <param name="json">The json.</param>
		/// <returns>The parsed manifest.</returns>
        public ManifestResult ParseManifestResult(string json)
        {
            try
            {
                JsonParser jsonParser = new JsonParser();
                // Returns the deserialized manifest without any checks; ParseManifestResultPattern
                // adds the validation.
                return jsonParser.ParseData<ManifestResult>(json);
            }
            catch
            {
                throw;
            }
        }

		/// <summary>
		/// Parses the manifest result pattern.
		/// </summary>
		/// <param name="json">The json.</param>
		/// <returns>The file information of the first part.</returns>
		/// <exception cref="System.Exception">Pattern doesn't match the Device info string</exception>
		/// <exception cref="System.Exception">FileName missing</exception>
		/// <exception cref="System.Exception">Precondition missing</exception>
		/// <exception cref="System.Exception">Postcondition missing</exception>
		/// <exception cref="System.Exception">Waittime missing</exception>
		/// <exception cref="System.Exception">Timeout missing</exception>
        public List<FileInformation> ParseManifestResultPattern(string json)
        {

            try
            {
                List<FileInformation> lstFileInformation = new List<FileInformation>();

                JsonParser jsonParser = new JsonParser();
                ManifestResult reader = jsonParser.ParseData<ManifestResult>(json);

                // Every part is checked before any is used, and the first failing part stops the
                // check. Within a part, the order is file, precondition, postcondition, waitTime,
                // then timeoutInSec. A waitTime or timeoutInSec of 0 counts as missing.
                foreach (Parts part in reader.parts)
                {
                    if(String.IsNullOrEmpty(part.file))
                    {
                        throw new System.Exception("FileName missing");
                    }
                    if(String.IsNullOrEmpty(part.precondition))
                    {
                        throw new System.Exception("Precondition missing");
                    }
                    if(String.IsNullOrEmpty(part.postcondition))
                    {
                        throw new System.Exception("Postcondition missing");
                    }
                    if(0 == part.waitTime)
                    {
                        throw new System.Exception("Waittime missing");
                    }
                    if(0 == part.timeoutInSec)
                    {
                        throw new System.Exception("Timeout missing");
                    }
                }
                // Only the first part's precondition decides the result, tested against
                // DeviceInfoString. The returned list therefore holds at most one entry, built
                // from the manifest's display name and creation time and the first part's file. An
                // empty parts collection passes the check above and then throws when the first
                // part is read.
                Regex precondition = new Regex(reader.parts[0].precondition);   
                if (precondition.IsMatch(Instance.DeviceInfoString))
                {
                    FileInformation fileInfo = new FileInformation();
                    fileInfo.DisplayName = reader.displayname;
                    fileInfo.FileName = reader.parts[0].file;
                    fileInfo.CreateTime = GetRealDateTime(reader.createtime);
                    lstFileInformation.Add(fileInfo);
                }
                else
                {
                    // No match is reported as an exception, not as an empty list.
                    throw new System.Exception("Pattern doesn't match the Device info string");
                }
                return lstFileInformation;
            }
            catch
            {
                throw;
            }
        }

		/// <summary>
		/// Unzips the bundle.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>true if the bundle was unzipped.</returns>
        public bool UnzipBundle(string filePath)
        {
            try
            {
                // A null or empty path returns false without calling UnzipManager. Otherwise the
                // result of UnzipManager.UnZip is returned, and its exceptions pass through
                // unchanged.
                if (String.IsNullOrEmpty(filePath))
                {
                    return false;
                }
                if (UnzipManager.UnZip(filePath))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
           
        }

		/// <summary>
		/// Downloads the bundle file.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <returns>The target file path.</returns>
        public string DownloadBundleFile(string file)
        {
            try
            {
                // Empty input returns String.Empty and starts no download.
                if(String.IsNullOrEmpty(file))
                {
                    return String.Empty;
                }
                // A new WebClient is created for each call, and its handlers are attached before
                // the download starts so that progress from the start is reported.
                WebClient webClient = new WebClient();
                webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(OnDownloadProgressChanged);
                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(OnDownloadFileCompleted);
                CreateTestURL();
                // Only the file-name part of file is used for the remote name, while file itself
                // is the local target. For a\b.bin, the request goes to the base plus b.bin, and
                // the data is written to a\b.bin. The base is TestURL when set, otherwise the URL
                // constant with no separator added.
                if (!string.IsNullOrEmpty(TestURL))
                {
                    webClient.DownloadFileAsync(new Uri(TestURL + Path.GetFileName(file)), file);
                }
                else
                {
                    webClient.DownloadFileAsync(new Uri(URL + Path.GetFileName(file)), file);
                }
                // DownloadFileAsync returns before the transfer is done, so the returned path may
                // not yet hold the file. Completion arrives as a DownloadProgressEvent of 100 from
                // OnDownloadFileCompleted.
                return file;
            }
            catch
            {
                throw;
            }
            
        }

        public void TestParsedData()
        {
        }

		#endregion

	}
}
