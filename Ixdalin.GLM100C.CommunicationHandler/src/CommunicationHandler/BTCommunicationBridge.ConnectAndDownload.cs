/*
 * Connects the bridge to a chosen Bluetooth device and moves its measurement traffic through the
 * protocol handler. StartCommunication raises a connect notification and hands off to StartBTComm.
 * StartBTComm uses a BLE connect for names that match the model constants and a classic open for
 * other names. It then either switches the device into live measurement mode or starts a worker
 * thread that requests saved records one index at a time. Parsed data returns through
 * protocol-handler events and is passed on through the public events declared here. Discovery
 * fills the device lists and takes the BLE route when the registry reports a Windows 10 build at
 * or above the threshold in IsWindows10.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ixdalin.GLM100C.BTCommunicationHandler;
using Ixdalin.GLM100C.Logger;
using Ixdalin.GLM100C.MTProtocolHandler;
using System.Net.Sockets;
using Microsoft.Win32;


namespace Ixdalin.GLM100C.CommunicationHandler
{
    /// <summary>
    /// Class which acts as communication bridge for Bluetooth and MT Protocol Handlers.
    /// </summary>
    public partial class BTCommunicationBridge : IBTCommunicationBridge
    {
        #region Private Variables
        /// <summary>
        /// Static, so it is shared by every bridge instance. The connect step copies the device's
        /// last saved index into it, and SavedMeasurement later counts down from this value.
        /// </summary>
        private static int lastIndex;
        private const string m_sGLM120C = "GLM 120 C";
        private const string m_sGLM150C = "GLM 150 C";
        private const string m_sGLM400C = "GLM400C";
        private const string m_sGLM400CL = "GLM400CL";
        /// <summary>
        /// Picks the branch in OnMeasurementListReceived: while true, the next list is read for its
        /// MaxIndex; once cleared, lists are filtered and forwarded.
        /// </summary>
        private bool m_FirstRequest;
        /// <summary>
        /// Highest list index reported by the first measurement list.
        /// CreateSubsequentMeasurementRequests uses it as the upper bound of its request loop.
        /// </summary>
        private int m_MaxEntryIndex;
        /// <summary>
        /// Set on every StartBTComm call from the device name. SavedMeasurement reads it to decide
        /// whether to send the additional-info request for each index.
        /// </summary>
        private bool isGLM120 = false;
        /// <summary>
        /// Result of the classic Open call; it is assigned only on the non-BLE, not-yet-connected
        /// path.
        /// </summary>
        private bool isConnSuccess = false;
        #endregion
        #region Events
        public event EventHandler<MeasurementListDataEventArgs> MeasurementListReceived;
        public event EventHandler<BTSavedMeasurementDataEventArgs> SavedMeasurementDataReceived;
        public event EventHandler<BluetoothDeviceInformationEventArgs> BluetoothDeviceFound;
        #endregion

        /// <summary>
        /// Filled by the BLE discovery path in DiscoverBTDevices, which replaces the whole
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> BLEDevices = new Dictionary<string, string>();
         /// <summary>
         /// Device entry picked for a BLE connect. It stays null when no discovered device has the
         /// looked-up address.
         /// </summary>
         public DeviceInformationListItem selectedDeviceListItem { get; set; }

        /// <summary>
        /// Static flags set true by StartBTComm once a link is up; classicConnected is set on the
        /// BLE path as well.
        /// </summary>
        public static bool classicConnected=false;
        public static bool bleConnected = false;



        #region Public Functions

        /// <summary>
        /// Ixdalin.GLM100C.CommunicationHandler.BTCommunicationBridge function to start bluetooth communication
        /// </summary>
        /// <param name="deviceName">Name of the BT Device</param>
        /// <param name="downloadData">Boolean value to indicate if call is to download saved data components</param>
        public void StartBTComm(string deviceName, bool downloadData,bool connected)
        {
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodEntry, string.Empty, string.Empty));
            
            try
            {
                // Unregistering events which occur while communicating with the device through MT Protocol Handler.
                m_MTProtocolObj.Receive80aCmd -= On80aCommandReceived;
                m_BTCommunicationObj.BTDataReceived -= OnBluetoothDataReceived;
                m_MTProtocolObj.ParsedBluetoothDataReceived -= OnMeasureDataReceived;
                m_MTProtocolObj.ParsedSavedDataReceived -= OnSavedDataReceived;
                // Stays false unless the BLE connect below succeeds, so the check after the
                // connect step can tell which route opened the link.
                var isble = false;
                // True when the name contains any of the four model constants. This flag decides
                // both the connect route and the settings and download branches further down.
                isGLM120 = deviceName.Contains(m_sGLM120C) || deviceName.Contains(m_sGLM150C) || deviceName.Contains(m_sGLM400C) || deviceName.Contains(m_sGLM400CL);

                if (!connected)
                {
                    // Uses the same name test as isGLM120: these models are connected over BLE
                    // here, and every other name goes to the classic Open below.
                    if (deviceName.Contains(m_sGLM120C) || deviceName.Contains(m_sGLM150C) || deviceName.Contains(m_sGLM400C) || deviceName.Contains(m_sGLM400CL))
                    {
                        var bleAddress = string.Empty;
                        // Finds the BLE address by an exact match on the device name. If no key
                        // matches, bleAddress stays empty and the lookup after the loop finds
                        // nothing.
                        foreach (var dev in m_BTCommunicationObj.DeviceNames)
                        {
                            if (deviceName == dev.Key)
                                 {
                                bleAddress = dev.Value;
                                break;
                            }
                        }
                        // Matches the stored address against the string form of each discovered
                        // device's address; FirstOrDefault gives null when nothing matches.
                        selectedDeviceListItem = m_BTCommunicationObj.foundDevices.Where(x => x.BLEDevice.BluetoothAddress.ToString() == bleAddress).FirstOrDefault();

                        // Result blocks the calling thread until the asynchronous BLE connect
                        // finishes.
                        isble = m_BTCommunicationObj.BleConnect(selectedDeviceListItem).Result;
                        // A failed BLE connect marks the device as disconnected and throws. The
                        // general catch below logs the exception and rethrows it to the caller.
                        if (!isble)
                        {
                            BTCommunication.IsDevConnected = false;
                            throw new Exception("Please check if Bluetooth is ON in device");
                        }
                        bleConnected = true;
                        BTCommunication.IsDevConnected = true;
                    }
                }
                // The classic route runs only for names that did not take the BLE route. The
                // connected argument passed on here is always false in this branch.
                if (!connected && !isGLM120)
                {
                    isConnSuccess = m_BTCommunicationObj.Open(m_BTCommunicationObj.DeviceNames[deviceName], connected);
                }
                // Devices whose name contains this constant take the same settings and
                // saved-download paths as the BLE models.
                var issendall = deviceName.Contains(m_sGLM50C);
                // Any of the three sources of a live link lets setup go on: a classic open, a BLE
                // connect, or a caller that reports the link is already up.
                if ((isConnSuccess || isble || connected) )
                {
                    classicConnected = true;
                    if (issendall||isGLM120)
                    {
                        // Live mode only: ask the device for its settings, then wait five seconds
                        // before reading the last saved index. Without the wait the protocol
                        // handler may not have parsed the reply yet. That index becomes the start
                        // point of a later saved-data download.
                        if (downloadData == false)
                        {
                            byte[] longCommand = m_MTProtocolObj.CreateLongCommandGetDeviceSettings();
                            m_BTCommunicationObj.Send(longCommand, true);
                            // This is the only place these devices get the raw-data handler in
                            // live mode, because the subscription further down skips them.
                            m_BTCommunicationObj.BTDataReceived += OnBluetoothDataReceived;
                            Thread.Sleep(5000);
                            lastIndex = m_MTProtocolObj.lastSavedMeasurementIndex;
                        }
                    }
                    // Live mode: switch the device's master setting and attach the handlers that
                    // forward live measurements.
                    if (downloadData == false)
                    {
                        if (isGLM120 || issendall)
                        {
                            byte[] slaveCmdNew = m_MTProtocolObj.CreateLongCommandSetDeviceMaster(true);
                            m_BTCommunicationObj.Send(slaveCmdNew, false);
                        }
                        else
                        {
                            // In this branch issendall is always false, so the command is built
                            // with false, the opposite of the branch above.
                            byte[] slaveCmdNew = m_MTProtocolObj.CreateLongCommandSetDeviceMaster(issendall);
                            m_BTCommunicationObj.Send(slaveCmdNew, false);
                        }
                        // StartBTComm removes this handler and the three below it on entry, so
                        // repeated calls add them again here instead of stacking extra copies.
                        m_MTProtocolObj.Receive80aCmd += On80aCommandReceived;

                        // Skipped for the devices that already subscribed during the settings
                        // step, so that OnBluetoothDataReceived runs once per packet rather than
                        // twice.
                        if (!issendall && !isGLM120)                        
                            m_BTCommunicationObj.BTDataReceived += OnBluetoothDataReceived;

                        // Removing before adding leaves OnBTDisconnect attached once, however many
                        // times StartBTComm runs; removing a handler that was never added does
                        // nothing.
                        m_BTCommunicationObj.BTDisconnect -= OnBTDisconnect;
                        m_BTCommunicationObj.BTDisconnect += OnBTDisconnect;
                        m_MTProtocolObj.ParsedBluetoothDataReceived += OnMeasureDataReceived;
                    }
                    // Download mode for BLE-model and issendall devices attaches the live, raw and
                    // saved-data handlers, then runs the request loop on its own thread so this
                    // call returns at once. The early return skips the removal of the saved-data
                    // handler below.
                    if (downloadData == true)
                    {
                        if (issendall||isGLM120)
                        {
                            // Each download gets a fresh cancellation source in place of the one
                            // before.
                            _CancelThreadToken = new CancellationTokenSource();
                            m_MTProtocolObj.ParsedBluetoothDataReceived += OnMeasureDataReceived;
                            m_BTCommunicationObj.BTDataReceived += OnBluetoothDataReceived;
                            m_MTProtocolObj.ParsedSavedDataReceived += OnSavedDataReceived;
                            var svdmeasurement=new Thread(new ThreadStart(() => SavedMeasurement()));
                            svdmeasurement.Start();
                            downloadData = false;
                            return;
                        }
                    }
                    // Outside the saved-data download, saved records are not forwarded, so the
                    // handler is detached. For other devices in download mode, nothing is sent
                    // before this line is reached.
                    m_MTProtocolObj.ParsedSavedDataReceived -= OnSavedDataReceived;
                }
                
            }
            catch (SocketException sockex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, sockex.Message, sockex.StackTrace));
                throw sockex;
            }
            catch (FormatException fex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, fex.Message, fex.StackTrace));
                throw fex;
            }
            catch (PlatformNotSupportedException pex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, pex.Message, pex.StackTrace));
                throw pex;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, ex.Message, ex.StackTrace));
                throw ex;
            }
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodExit, string.Empty, string.Empty));
        }

        /// <summary>
        /// Handles parsed measurement lists in two phases. The first list only supplies MaxIndex
        /// and triggers the per-index requests. Each later list is filtered and raised to the UI.
        /// </summary>
        private void OnMeasurementListReceived(object sender, ParsedDataEventArgs e)
        {
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodEntry, string.Empty, string.Empty));
            try
            {
                if (!m_FirstRequest)
                {
                    List<SyncContainerPacket> syncContainerPacketList = new List<SyncContainerPacket>();
                    #region Remove empty indexes  if existing
                    foreach (SyncContainerPacket packet in e.Data)
                    {
                        // A packet is dropped only when both its index and its value are zero. For
                        // example, index 0 with value 2.5 is kept, index 4 with value 0 is kept,
                        // and index 0 with value 0 is removed.
                        if (!(packet.MeasurementListIndex == 0) || !(packet.FloatMeasurement == 0))
                            syncContainerPacketList.Add(packet);
                    }
                    #endregion

                    ReturnRecordstoUI(new ReadOnlyCollection<SyncContainerPacket>(syncContainerPacketList));

                    foreach (SyncContainerPacket packet in e.Data)
                    {
                        if (packet.MeasurementListIndex == m_MaxEntryIndex)
                        {
                            break;
                        }

                    }
                }
                else
                {
                    // The flag is cleared before the packets are read, so every following list
                    // takes the forwarding branch.
                    m_FirstRequest = false;
                    foreach (SyncContainerPacket packet in e.Data)
                    {
                        // Request further measurements only when there is atleast one valid measurement entry.
                        m_MaxEntryIndex = packet.MaxIndex;
                        // The check runs for each packet in the list, so every packet that passes
                        // it starts a full request sequence.
                        if (!((m_MaxEntryIndex == 0) && (packet.FloatMeasurement == 0)))
                            CreateSubsequentMeasurementRequests();
                    }
                }
            }
            catch (Exception ex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, ex.Message, ex.StackTrace));
            }
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodExit, string.Empty, string.Empty));
        }

        /// <summary>
        /// Requests the measurement list one entry at a time, then hands control back to the
        /// device. It runs on the thread that raised the list event and blocks that thread for the
        /// whole loop.
        /// </summary>
        private void CreateSubsequentMeasurementRequests()
        {
            // Marks the current thread as background so that it does not keep the process alive
            // while the loop sleeps.
            Thread.CurrentThread.IsBackground = true;            
            // Upper bound is inclusive and one past the maximum. With m_MaxEntryIndex = 3, the
            // loop requests indexes 1, 2, 3 and 4, which takes about 4 × 225 ms.
            for (int index = 1; index <= (m_MaxEntryIndex + 1); index++)
            {
                byte[] longCommand = m_MTProtocolObj.CreateLongCommandGetMeasurementList(index, index);
                m_BTCommunicationObj.Send(longCommand, true);

                Console.WriteLine("RequestPacket sent for index :" + index + "at" + DateTime.Now);

                // Spaces the requests 225 ms apart.
                Thread.Sleep(225);
            }
            // After the loop, the bridge listens for 80a commands again, stops handling
            // measurement lists, and sends the master command with false.
            m_MTProtocolObj.Receive80aCmd += On80aCommandReceived;

            m_MTProtocolObj.ParsedMeasurementDataReceived -= OnMeasurementListReceived;
            byte[] slaveCmd = m_MTProtocolObj.CreateLongCommandSetDeviceMaster(false);
            m_BTCommunicationObj.Send(slaveCmd, false);
        }

        /// <summary>
        /// Wraps the filtered packets as read-only before raising the event; with no subscribers,
        /// nothing is raised.
        /// </summary>
        private void ReturnRecordstoUI(ReadOnlyCollection< SyncContainerPacket>list)
        {
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodEntry, string.Empty, string.Empty));
            if (MeasurementListReceived != null)

                MeasurementListReceived(this, new MeasurementListDataEventArgs(list));
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodExit, string.Empty, string.Empty));
        }
        /// <summary>
        /// Replaced with a new source each time a saved-data download starts in StartBTComm.
        /// </summary>
        CancellationTokenSource _CancelThreadToken;
        /// <summary>
        /// Worker-thread loop that asks for each saved record, newest index first. Replies arrive
        /// asynchronously through OnSavedDataReceived rather than in this loop.
        /// </summary>
        private void SavedMeasurement()
        {
            try {
                // Counts down from the index read during connect. With lastIndex = 3 it requests
                // 3, 2 and 1; with 0 or less it sends nothing.
                for (int index = lastIndex; index >= 1; index--)
                {
                    byte[] longCommand = m_MTProtocolObj.CreateLongCommandGetSavedMeasurement50C(index);
                    m_BTCommunicationObj.Send(longCommand, false);
                    Console.WriteLine("RequestPacket sent for index :" + index + "at" + DateTime.Now);
                    Thread.Sleep(225);

                    // BLE models get a second request for additional information on each index,
                    // which doubles both the traffic and the delay per record.
                    if (isGLM120)
                    {
                        byte[] longCommand120 = m_MTProtocolObj.CreateLongCommandGetSavedMeasurementAdditionalInfo120C(index,true);
                        m_BTCommunicationObj.Send(longCommand120, false);
                        Console.WriteLine("RequestPacket sent for index :" + index + "at" + DateTime.Now);
                        Thread.Sleep(225);
                    }
                }
            }  
            catch (ThreadAbortException exception){
                // Logs whether the thread is still alive when it is aborted.
                Boolean val = Thread.CurrentThread.IsAlive; 
                Console.WriteLine("Current thread is aborted:" + val);              
            }
            catch(Exception ex){
                // A failed send, such as on a dropped link, ends the download on this worker
                // thread; the disconnect itself reaches the UI through OnBTDisconnect.
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, ex.Message, ex.StackTrace));
            }
        }


        /// <summary>
        /// Handler for parsed saved records; it passes each record straight to the UI event.
        /// </summary>
        private void OnSavedDataReceived(object sender, ParsedBTDataExchangeEventArgs e)
        {
            ReturnSavedMeasurementToUI(e.Data);
            Console.WriteLine("Saved data received" + DateTime.Now.ToShortTimeString());
        }
        private void ReturnSavedMeasurementToUI(ExchangeDataContainerPacket exchangeDataContainerPacket)
        {
            // Raises the event stored on Instance, not on this object, and passes this object as
            // the sender.
            if (Instance.SavedMeasurementDataReceived != null)
                Instance.SavedMeasurementDataReceived(this, new BTSavedMeasurementDataEventArgs(exchangeDataContainerPacket));
        }


        //To Discover bluetooth devices
        public void DiscoverBTDevices()
        {
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodEntry, string.Empty, string.Empty));
            try
            {
                // Removing before adding keeps one subscription while discovery runs. The removal
                // after discovery stops later found-device events from being forwarded.
                m_BTCommunicationObj.bluetoothDevicesFound -= new EventHandler<BluetoothDeviceInformationEventArgs>(OnBluetoothDeviceFound);
                m_BTCommunicationObj.bluetoothDevicesFound += new EventHandler<BluetoothDeviceInformationEventArgs>(OnBluetoothDeviceFound);
                // The device list is emptied first so that entries from an earlier scan do not
                // remain.
                Devices.Clear();
                // Older systems use classic discovery, which returns the new device list.
                // Otherwise BLE discovery fills BLEDevices and AvlDeviceList takes the
                // just-cleared Devices.
                if (!IsWindows10())
                {
                    Devices = m_BTCommunicationObj.DiscoverDevices(false);
                }
                else
                {
                    AvlDeviceList = Devices;
                    if (BLEDevices != null)
                    {
                        BLEDevices.Clear();
                    }
                    BLEDevices = m_BTCommunicationObj.DiscoverBLEDevices();
                    // Blocks the caller for 19 seconds so that found-device events can still reach
                    // OnBluetoothDeviceFound before the handler is removed below.
                    Thread.Sleep(19000);

                }
                m_BTCommunicationObj.bluetoothDevicesFound -= new EventHandler<BluetoothDeviceInformationEventArgs>(OnBluetoothDeviceFound);

            }
            catch
            {
                // A bare throw rethrows the exception and keeps its original stack trace.
                throw;
            }
        }

        //To send discovered devices to UI.
        private void OnBluetoothDeviceFound(object sender, BluetoothDeviceInformationEventArgs e)
        {
            
            // Forwards each discovered device through the event on Instance, with this object as
            // the sender.
            if (Instance.BluetoothDeviceFound != null)
                Instance.BluetoothDeviceFound(this, e);
        }   

        //To check if OS version is Windows10
        public bool IsWindows10()
        {
            using RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            // Reads the product name and build number from the Windows registry.
            string productName = (string)key.GetValue("ProductName");
            object build = key.GetValue("CurrentBuildNumber");
            // Both conditions must hold. For example, "Windows 10 Pro" with build "19045" gives
            // true, and build "14393" gives false. A missing build value converts to 0, which also
            // gives false.
            if (productName.StartsWith("Windows 10") && Convert.ToInt32(build) >= 15063)
            {
                return true;
            }
            return false;
        }
        #region Start Communication
        /// <summary>
        /// Starts classic bluetooth communication
        /// </summary>
        /// <param name="btDeviceName"></param>
        /// <param name="downloadData"></param>
        /// <param name="alreadyConnected"></param>
        public void StartCommunication(string btDeviceName, bool downloadData, bool alreadyConnected)
        {
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodEntry, string.Empty, string.Empty));
            try
            {
                // Raises the connect notification before the connection is attempted, so
                // subscribers run even if StartBTComm then fails.
                if (Instance.OnConnectClick != null)
                    Instance.OnConnectClick(this, new EventArgs());
                // Any exception from StartBTComm has already been logged there; it is logged again
                // here and rethrown to the caller.
                StartBTComm(btDeviceName, downloadData, alreadyConnected);               
            }
            catch (SocketException sex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, sex.Message, sex.StackTrace));
                throw sex;
            }
            catch (FormatException fex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, fex.Message, fex.StackTrace));
                throw fex;
            }
            catch (PlatformNotSupportedException pex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, pex.Message, pex.StackTrace));
                throw pex;
            }
            catch (Exception ex)
            {
                if (EnableAppLogger && AppLogger != null)
                    AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnExceptionError, ex.Message, ex.StackTrace));
                throw ex;
            }
            if (EnableAppLogger && AppLogger != null)
                AppLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.OnMethodExit, string.Empty, string.Empty));
        }
        #endregion
        #endregion
    }
}
