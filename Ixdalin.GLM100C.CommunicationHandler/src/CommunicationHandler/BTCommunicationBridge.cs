/*
 * Joins the Bluetooth transport (IBTCommunication) and the measurement protocol parser
 * (IMTProtocol) into one shared object that the user interface talks to. DiscoverBTDevices fills a
 * name-keyed device list, and StartCommunication looks the chosen name up in that list, opens the
 * link and sends a set-master command. It then wires the transport's data and disconnect events
 * and the parser's events to private handlers. Incoming bytes flow from the transport to the
 * parser, and parsed packets come back to be re-raised as MeasurementDataReceived. Disconnecting,
 * whether reported by the transport or requested through DisconnectDevice, detaches those handlers
 * again. Each public event is raised on the shared Instance, and logging happens only when
 * EnableAppLogger is true and AppLogger is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.GLM100C.BTCommunicationHandler;
using Ixdalin.GLM100C.MTProtocolHandler;
using System.Web.Script.Serialization;
using Ixdalin.GLM100C.Logger;
using System.Reflection;
using System.Net.Sockets;

namespace Ixdalin.GLM100C.CommunicationHandler
{
    public partial class BTCommunicationBridge : IBTCommunicationBridge
    {

        /// <summary>
        /// Compared case-sensitively against the chosen device name to pick which variant of the
        /// set-master command is sent.
        /// </summary>
        private const string m_sGLM50C = "GLM50C";
        private IBTCommunication m_BTCommunicationObj = null;
        private IMTProtocol m_MTProtocolObj = null;
        /// <summary>
        /// Created lazily by Instance on first access, with no locking.
        /// </summary>
        private static BTCommunicationBridge m_BTCommBridgeObj = null;

        /// <summary>
        /// Read by the constructor and copied into the transport object, so it must be assigned
        /// before Instance is first used if the transport should log too.
        /// </summary>
        public static ApplicationLogger AppLogger;
        /// <summary>
        /// Static, and after discovery it points to the same dictionary object as Devices.
        /// StartBTComm indexes it by device name and passes the stored value to Open, so it is null
        /// until DiscoverBTDevices has run.
        /// </summary>
        public static Dictionary<string, string> AvlDeviceList;

        /// <summary>
        /// Occurs when [on measure data].
        /// </summary>
        public event EventHandler<BTMeasurementDataEventArgs> MeasurementDataReceived;
        /// <summary>
        /// Occurs when [on error data].
        /// </summary>
        public event EventHandler<EventArgs> OnErrorDataReceived;
        /// <summary>
        /// Occurs when [on80 CMD data].
        /// </summary>
        public event EventHandler<EventArgs> On80CmdDataReceived;
        /// <summary>
        /// Occurs when [on connect click].
        /// </summary>
        public event EventHandler<EventArgs> OnConnectClick;
        /// <summary>
        /// Occurs when [on BT disconnect].
        /// </summary>
        public event EventHandler<EventArgs> OnBTDisConnect;
        /// <summary>
        /// Gets the singleton instance of BTCOmmunicationBridge
        /// </summary>
        public static BTCommunicationBridge Instance
        {
            // Each handler in this class raises its event through this property rather than on
            // this, so only handlers attached to Instance receive them.
            get
            {
                if (null == m_BTCommBridgeObj)
                {
                    m_BTCommBridgeObj = new BTCommunicationBridge();
                }
                return m_BTCommBridgeObj;
            }
        }
        /// <summary>
        /// Read at construction time as well as on every log call, so setting it after Instance
        /// exists changes only this class's logging, not the transport's.
        /// </summary>
        public static bool EnableAppLogger = false;

        /// <summary>
        ///This variable holds the value of the byte stream received during "Receive" activity from underlying BT device.
        /// </summary>
        public byte[] ReceivedBTData { get; set; }
        /// <summary>
        /// Holds the dictionary of all the discovered devices
        /// </summary>
        public Dictionary<string, string> Devices = new Dictionary<string, string>();
        
        /// <summary>
        /// Default Constructor for class BTCommunicationBridge.
        /// Instantiates objects of BTCommunication and MTProtocol class
        /// </summary>
        public BTCommunicationBridge()
        {
            // The two logging statics are copied here once, which makes their values at the first
            // Instance access the ones the transport keeps.
            m_BTCommunicationObj = new BTCommunication();
            m_BTCommunicationObj.AppLogger = AppLogger;
            m_BTCommunicationObj.EnableAppLogger = EnableAppLogger;
            m_MTProtocolObj = new MTProtocol();

        }
        /// <summary>
        /// Event Handler for the BT Disconnect event
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Arguments</param>
        private void OnBTDisconnect(object sender, EventArgs e)
        {
            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Entry, string.Empty, string.Empty));
            }
            
            // A fresh delegate can remove the earlier subscription because delegates compare equal
            // when they share a target and a method. All five subscriptions are dropped, so no
            // more data reaches this bridge until StartBTComm runs again.
            m_MTProtocolObj.Receive80aCmd -= new EventHandler<EventArgs>(On80aCommandReceived);
            m_BTCommunicationObj.BTDataReceived -= new EventHandler<BTDataEventArgs>(OnBluetoothDataReceived);
            m_MTProtocolObj.ParsedBluetoothDataReceived -= new EventHandler<ParsedBTDataEventArgs>(OnMeasureDataReceived);
            m_MTProtocolObj.ParsedSavedDataReceived -= new EventHandler<ParsedBTDataExchangeEventArgs>(OnSavedDataReceived);
            m_BTCommunicationObj.BTDisconnect -= new EventHandler<EventArgs>(OnBTDisconnect);

            // The UI is told about the disconnect only after the handlers are detached. The event
            // carries empty EventArgs.
            if (null != Instance.OnBTDisConnect)
            {
                Instance.OnBTDisConnect(this, new EventArgs());
            }

            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Event Handler for MeasureDataReceived event from MTProtocol class
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Arguments</param>
        private void OnMeasureDataReceived(object sender, ParsedBTDataEventArgs e)
        {
            // Called from the parser's ParsedBluetoothDataReceived event and forwards the parsed
            // packet unchanged.
            ReturnMeasurementToUI(e.Data);
        }

        /// <summary>
        /// Returning measurement to UI layer
        /// </summary>
        /// <param name="syncContainerPacket">syncContainerPacket</param>
        private void ReturnMeasurementToUI(SyncContainerPacket syncContainerPacket)
        {
            // If nothing is subscribed on Instance, the packet is dropped silently.
            if (null != Instance.MeasurementDataReceived)
            {
                Instance.MeasurementDataReceived(this, new BTMeasurementDataEventArgs(syncContainerPacket));
            }
        }

        /// <summary>
        /// Event Handler for BluetoothDataReceived event from BTCommunication class
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Arguments</param>
        private void OnBluetoothDataReceived(object sender, BTDataEventArgs e)
        {
            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Entry, string.Empty, string.Empty));
            }

            try
            {
                // The raw bytes are stored before parsing, so ReceivedBTData holds the latest
                // chunk even when the parse throws.
                ReceivedBTData = e.Data;
                // Any exception from this call is not rethrown. It is logged and turned into
                // OnErrorDataReceived, so the transport's event never sees the failure.
                m_MTProtocolObj.ParseBTMeasureData(ReceivedBTData);
            }
            catch (Exception ex)
            {
                if (EnableAppLogger && null != AppLogger)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Exception, ex.Message, ex.StackTrace));
                }

                //Exposing OnErrorDataReceived event to handle the exception
                if (null != Instance.OnErrorDataReceived)
                {
                    // Subscribers receive only empty EventArgs; the exception details exist only
                    // in the log.
                    Instance.OnErrorDataReceived(this, new EventArgs());
                }

            }

            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Event Handler for 80aCommandReceived for MTProtocol class
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Arguments</param>
        private void On80aCommandReceived(object sender, EventArgs e)
        {
            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Entry, string.Empty, string.Empty));
            }

            try
            {
                // Raised whenever the parser signals its Receive80aCmd event.
                if (null != Instance.On80CmdDataReceived)
                {
                    Instance.On80CmdDataReceived(this, new EventArgs());
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace. An exception from a subscriber
                // therefore travels back into the parser and skips the Exit log.
                throw;
            }

            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        /// <summary>
        /// Interface for Device Communication status
        /// </summary>
        /// <returns>Device status</returns>
        public bool DeviceConnStatus()
        {
            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Entry, string.Empty, string.Empty));
            }
            // Returns the transport's own status without any caching here.
            return m_BTCommunicationObj.DeviceConnStatus();
        }
        /// <summary>
        /// Interface for Disconnecting Device
        /// </summary>
        /// <returns>Device status after disconnect operation</returns>
        public bool DisconnectDevice()
        {
            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Entry, string.Empty, string.Empty));
            }

            // Handlers are detached only when the transport reports a successful disconnect. On
            // false they stay attached and incoming data keeps being parsed.
            if (m_BTCommunicationObj.DisconnectDevice())
            {
                
                // Same removals as in OnBTDisconnect, but this path does not raise OnBTDisConnect
                // itself.
                m_MTProtocolObj.Receive80aCmd -= new EventHandler<EventArgs>(On80aCommandReceived);
                m_BTCommunicationObj.BTDataReceived -= new EventHandler<BTDataEventArgs>(OnBluetoothDataReceived);
                m_MTProtocolObj.ParsedBluetoothDataReceived -= new EventHandler<ParsedBTDataEventArgs>(OnMeasureDataReceived);
                m_MTProtocolObj.ParsedSavedDataReceived -= new EventHandler<ParsedBTDataExchangeEventArgs>(OnSavedDataReceived);
                m_BTCommunicationObj.BTDisconnect -= new EventHandler<EventArgs>(OnBTDisconnect);
                if (EnableAppLogger && null != AppLogger)
                {
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                               MethodBase.GetCurrentMethod().Name,
                                                                               AppEventType.Exit, string.Empty, string.Empty));
                }
                // True means the transport disconnected and the handlers are removed.
                return true;
            }

            if (EnableAppLogger && null != AppLogger)
            {
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                           MethodBase.GetCurrentMethod().Name,
                                                                           AppEventType.Exit, string.Empty, string.Empty));
            }

            // False means the transport reported that the disconnect did not succeed, and all
            // subscriptions remain in place.
            return false;
        }

    }


}
