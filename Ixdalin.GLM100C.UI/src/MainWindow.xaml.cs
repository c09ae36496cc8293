/*
 * Code-behind for the main window that connects to a GLM100C over USB serial or Bluetooth and
 * shows its measurements in a DataGrid. The constructor starts WMI watchers for USB plug and
 * unplug, passes the App's logging settings to the serial and Bluetooth bridges, subscribes
 * handlers to bridge, update and progress-window events, and then builds one of two layouts.
 * Measure mode shows the Bluetooth search controls. List mode looks for a COM port and, if one is
 * found, opens it and asks for the protocol version. The insertion handler repeats the list-mode
 * setup when the window is idle and not connected, and OnDeviceFound collects Bluetooth device
 * names into AvailableDevices and switches the search button to connect.
 */
using Ixdalin.GLM100C.CustomWindow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixdalin.GLM100C.BTCommunicationHandler;
using Ixdalin.GLM100C.CommunicationHandler;
using Ixdalin.GLM100C.MTProtocolHandler;
using Excel = Microsoft.Office.Interop.Excel;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// The application's main window.
    /// </summary>

    public partial class MainWindow : Window
    {

        #region Properties
        /// <summary>
        /// Holds manifest information for Updates
        /// </summary>
        public ManifestResult Manifest { get; set; }

        /// <summary>
        /// Returns the list of measurements currently displayed on the DataGrid.
        /// </summary>
        public List<MeasurementData> GetDataGridItemSourceList
        {
            // Builds a new List on every call by casting each ItemsSource item to MeasurementData,
            // so editing the returned list never changes the grid; Cast throws
            // InvalidCastException if any item is of another type.
            get
            {
                // A null ItemsSource gives an empty list rather than null, so callers can
                // enumerate the result without checking.
                if (Dtgrid.ItemsSource != null)
                    return Dtgrid.ItemsSource.Cast<MeasurementData>().ToList();
                return new List<MeasurementData>();
            }
        }

        /// <summary>
        /// Created empty in the constructor; the insertion handler clears it and binds it to Dtgrid
        /// again for each new USB connection.
        /// </summary>
        public ObservableCollection<MeasurementData> MeasurementDataList { get; set; }

        public string SelectedDevice { get; set; }

        private static string DeviceType;

        public ObservableCollection<MeasurementData> TempmeasurementDataList120 = new ObservableCollection<MeasurementData>();

        private DataManager m_ObjDataManager = new DataManager();

        /// <summary>
        /// Converts integral values to common fraction
        /// </summary>
        private IntToStringConverter m_ObjIntToString = new IntToStringConverter();

        /// <summary>
        /// Holds the file name of measurement data that is downloaded.
        /// </summary>
        private string m_FileName = string.Empty;

        /// <summary>
        /// Variable to detect if the application is Busy with some work or not. 
        /// This is to ensure that while say downloading or deleting some data, other worker threads do not interfere and spoil the process.
        /// </summary>
        private static bool IsBusy = false;

        /// <summary>
        /// Display unit for meter values.
        /// </summary>
        private const string DISPLAYUNIT_METER = "m";
        /// <summary>
        /// Constant to convert meter values to milimeter values.
        /// </summary>
        private const string DISPLAYUNIT_MILLIMETER = "mm";
        /// <summary>
        /// Constant to convert meter values to centimeter values.
        /// </summary>
        private const string DISPLAYUNIT_CENTIMETER = "cm";
        /// <summary>
        /// Constant to convert meter values to inch values.
        /// </summary>
        private const string DISPLAYUNIT_INCH = "in";
        /// <summary>
        /// Constant to convert meter values to yard values.
        /// </summary>
        private const string DISPLAYUNIT_YARD = "yd";
        /// <summary>
        /// Constant to convert meter values to feet values.
        /// </summary>
        private const string DISPLAYUNIT_FEET = "ft";
        /// <summary>
        /// Constant to convert meter values to Taiwan feet values.
        /// </summary>
        private const string DISPLAYUNIT_TAIFOOT = "Taiwan ft";
        /// <summary>
        /// Constant to convert meter values to feet values in terms of TaiSymbol.
        /// </summary>
        private const string DISPLAYUNIT_TAIFOOTSYMBOL = "尺";
        /// <summary>
        /// Constant to convert meter values to inch fraction values.
        /// </summary>
        private const string DISPLAYUNIT_INCHFRACTION = "in-frac";
        /// <summary>
        /// Constant to convert meter values to ft-in fraction values.
        /// </summary>
        private const string DISPLAYUNIT_FEETINCHFRACTION = "ft-in-frac";

        /// <summary>
        /// Constant to convert meter values to Angle(%) values.
        /// </summary>
        private const string DISPLAYUNIT_ANGLE_PERCENT = "%";
        /// <summary>
        /// Constant to convert meter values to Angle(in/ft) values.
        /// </summary>
        private const string DISPLAYUNIT_ANGLE_INCHFEET = "in/ft";
        ///<summary>
        ///Constant to convert meter values to Angle(mm/m) values.
        ///</summary>
        private const string DISPLAYUNIT_ANGLE_MILLIMETER_METER = "mm/m";

        // Metric Conversion Values
        private const float CONVERSIONFACTOR_METER = 1;
        /// <summary>
        /// Each factor is the number of that unit in one meter, so a meter reading times the factor
        /// gives the unit, e.g. 2.5 m × 100 = 250 cm.
        /// </summary>
        private const float CONVERSIONFACTOR_CENTIMETER = 100;
        private const float CONVERSIONFACTOR_MILLIMETER = 1000;
        /// <summary>
        /// For example 2.5 m × 39.3701 ≈ 98.43 in, and for feet below 2.5 m × 3.28084 ≈ 8.20 ft.
        /// </summary>
        private const float CONVERSIONFACTOR_INCH = 39.3701f;
        private const float CONVERSIONFACTOR_YARD = 1.09361f;
        private const float CONVERSIONFACTOR_FEET = 3.28084f;
        /// <summary>
        /// Because 1 / 3.30033 ≈ 0.303, this treats one Taiwan foot as about 0.303 m.
        /// </summary>
        private const float CONVERSIONFACTOR_TAIFEET = 3.30033f;

        /// <summary>
        /// Constant value for 10000.
        /// </summary>
        private const int TEN_THOUSAND = 10000;

        /// <summary>
        /// Constant value for 5000.
        /// </summary>
        private const int PROGRESS_DELAY = 5000;

        /// <summary>
        /// Manifest file name
        /// </summary>
        private const string MANIFESTFILE = @"\manifest.json";

        private const string WINDOW_BTMEASURE = "btmeasure";

        #endregion

        #region LocalVariables

        /// <summary>
        /// Set back to 0 whenever a USB device is inserted and a fresh list download begins.
        /// </summary>
        private int m_SerialIndex = 0;
        /// <summary>
        /// Replaced with a new, empty MeasurementData on each USB insertion before the device is
        /// queried again.
        /// </summary>
        private MeasurementData m_TempMeasurementData = null;
        private bool m_IsDataSaved = false;
        /// <summary>
        /// Static, so every MainWindow instance shares this field; each constructor call overwrites
        /// it with a new removal watcher and starts it.
        /// </summary>
        public static ManagementEventWatcher m_Watcher;
        private bool m_IsPercent = false;
        private bool m_IsAppClosing = false;
        private int m_PartNumber = 0;

        // To detect is the switch to metric or imperial is with Seletion from any measurement of the GLM100C
        private bool userFlag = false;

        private int row = 0;
        private int col = 0;
        // Update Variables
        private ProgressWindow m_UploadProgress = new ProgressWindow();
        /// <summary>
        /// The constructor wires DoWork and RunWorkerCompleted; progress reporting and cancellation
        /// are both turned on.
        /// </summary>
        private BackgroundWorker m_UpdateWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private bool m_IsUpdateClicked = false;
        /// <summary>
        /// Starts unsignalled. OnDeviceFound sets it on the watcher's thread and resets it at the
        /// end of the dispatcher callback; a ManualResetEvent stays signalled until Reset is
        /// called.
        /// </summary>
        private ManualResetEvent m_IsReady = new ManualResetEvent(false);
        /// <summary>
        /// These three events also start unsignalled, and a waiter blocks until another thread
        /// calls Set.
        /// </summary>
        private ManualResetEvent m_IsUploadingBlocksDone = new ManualResetEvent(false);
        private ManualResetEvent m_IsClosing = new ManualResetEvent(false);
        private ManualResetEvent m_IsDownloadDone = new ManualResetEvent(false);
        /// <summary>
        /// Excel interop objects for the open application, workbook, sheet and range.
        /// </summary>
        private Excel.Application m_XlApp;
        private Excel.Workbook m_WorkBook;
        private Excel.Worksheet m_WorkSheet;
        private Excel.Range m_Range;

        #endregion
        /// <summary>
        /// Height applied to the Bluetooth device list once at least one device name has been
        /// collected.
        /// </summary>
        private const int WINDOW_BTWINDOWSIZE = 190;

        private BackgroundWorker m_BluetoothWorker = null;
        /// <summary>
        /// Supports cancellation and progress reports; the constructor wires
        /// OnConnectBluetoothWorkerDoWork and OnConnectRunWorkerCompleted.
        /// </summary>
        private BackgroundWorker m_connectBluetoothWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
        private ManualResetEvent m_WaitForDeviceConnected = new ManualResetEvent(false);
        private Stopwatch startDeviceDiscovery = new Stopwatch();
        /// <summary>
        /// The insertion handler only reconnects over USB while this is false.
        /// </summary>
        private bool m_IsConnected;
        private bool m_IsHomeclicked = false;
        /// <summary>
        /// Unlike the constants above, these status and message strings are instance fields and can
        /// be reassigned at runtime, for example after Localize runs in the constructor.
        /// </summary>
        private string CONN_SUCCESS = "Connected:";
        private string CONN_FAILED = "Disconnected";
        private string ACTION_CONNECTING = "Connecting";
        private string ACTION_GET_MEASUREMENT_SUCCESS = "Measurements received successfully";
        private string ACTION_GET_MEASUREMENT_FAILED = "Unable to receive measurements";
        private string ACTION_OPEN_EXCEL_SUCCESS = "Measurements are opened in excel";
        private string ACTION_OPEN_EXCEL_FAILED = "Unable to open measurements in excel";
        private string ACTION_OPEN_EXCEL_NOT_INSTALLED = "Microsoft Office Excel is not installed";
        private string ACTION_LANGUAGEPACK_NOT_INSTALLED = "Microsoft Office Multilingual User Interface Pack is not installed";
        private string ACTION_EXCEL_NOT_SUPPPORTED = "Installed version of Microsoft Office Excel is not supported by the application";
        private string ACTION_COPY_SUCCESS = "Measurements are copied to clipboard";
        private string ACTION_COPY_FAILED = "Unable to copy measurements";
        private string ACTION_SAVE_SUCCESS = "Measurements are saved successfully";
        private string ACTION_SAVE_FAILED = "Unable to save Measurements";
        private string ACTION_DELETE_SUCCESS = "Erase command sent successfully";
        private string ACTION_COMPORT_ACCESS_DENIED = "Access to COM port for device is denied";
        private string ACTION_COMPORT_DOES_NOT_EXIST = "COM port for device does not exist";
        private string ACTION_DELETE_FAILED = "Erase Operation failed";
        private string ACTION_MEASUREMENT_LIST_FETCH = "Fetching Measurement List";
        private string MSG_SAVE_CLOSEAPP_WARNING = "Do you want to save before closing the application?";
        private string MSG_NO_RESPONSE_FROMDEVICE = "No response from device";
        private string MSG_ERROR = "Error occured";
        private string MSG_DELETE_WARNING = "Do you want to erase all the measurement data in GLM100C device?";
        private string MSG_INCOMPATIBLE_MTPROTOCOL = "Incompatible MT protocol version";
        private string MSG_IMPROPER_DATA = "Improper data received";
        private string MSG_DEVICE_NOTCONNECTED = "The device is not connected";
        private string MSG_UPDATE_SUCCESS = "Firmware Update Successful";
        private string MSG_UPDATE_UNPLUGDEVICE = "Unplug device and click OK";
        private string MSG_UPDATE_PLUGDEVICE = "Plug in device and click OK";
        /// <summary>
        /// Format string with two placeholders: string.Format(MSG_UPLOAD_PART, 2, 5) gives
        /// "Uploading Part 2 of 5".
        /// </summary>
        private string MSG_UPLOAD_PART = "Uploading Part {0} of {1}";
        private string MSG_FLASHING = "Flashing Device...";
        private string MSG_DOWNLOAD = "Downloading Update File...";
        private string MSG_UPDATE_FIRMWARE = "Updating Firmware: ";
        private string MSG_DEVICE_NOT_UPDATED = "Device not updated";
        private string MSG_DEVICE_CONNECTED = "A device is already connected";
        private string MSG_BT_ERROR = "Error Received";
        private string MSG_SEARCHING_DEVICE = "Searching for the devices...";
        private string MSG_SELECTION = "Select your GLM 100C device";
        private string MSG_EMPTY_LIST = "There is no GLM found";
        private string MSG_BT_OFF_DEVICE = "Please check if Bluetooth is ON in device";
        private string MSG_BT_NOT_PC = "Bluetooth device not found on the PC";
        private string MSG_CONNECT_GLM = "Connect your GLM 100C";
        private string MSG_DEVICE_DISCONNECTED = "Device disconnected";
        private string MSG_STATUS_ERASE_PROGRESS = "Erase in progress";
        private string MSG_POSSIBILITY_ERROR = "Possibilities of error: ";
        private string MSGBOX_ERR = "Error";
        private string MSGBOX_DEVICEREMOVAL = "GLM100C application\u00A0is closing\u00A0as\u00A0device\u00A0is\u00A0removed";
        private string MSG_DATANOTAVAILABLE = "No data in GLM100C device";
        /// <summary>
        /// A GLM100C folder under the user's temp directory, computed once when the window instance
        /// is created.
        /// </summary>
        private string TEMPDOWNLOADBUNDLEPATH = System.IO.Path.GetTempPath() + @"\GLM100C\";
        private string CANCELTXT = "Cancel";
        private string EXITTXT = "Exit";
        private string BTTXT = "Measure";
        private string LISTTXT = "Measurement List";
        private string FIRMWARETXT = "Firmware Update";
        private string SEARCHTXT = "Search";
        private string CONNECTTXT = "Connect";
        private string GLM50TXT = "GLM50";

        private string MENU_ITEM_MANUAL = "Manual";
        private string MENU_ITEM_LTOR = "Left to Right";
        private string MENU_ITEM_1D = "1 digit";
        private string MENU_ITEM_2D = "2 digits";
        private string MENU_ITEM_NEW_CONN = "New Connection";
        private bool m_BluetoothWorkerStopped = false;
        /// <summary>
        /// Set to true again in list mode whenever a COM port is found during construction.
        /// </summary>
        private bool m_firstTimeEntryInUSB = true;

        private BackgroundWorker checkForComportConnectivity;
        /// <summary>
        /// Initial angle unit before any unit settings arrive from the device.
        /// </summary>
        AngleUnitType m_AngleUnit = AngleUnitType.PercentOrMillimetersPerMeter;
        public bool downloadData = false;
        /// <summary>
        /// Initial length unit before any unit settings arrive from the device.
        /// </summary>
        MetricUnitType m_MetricUnit = MetricUnitType.Meter;
        private bool IsExcelAlreadyOpen;
        private int IsFirstMeasure;
        private int LastUpdatedRow;
        /// <summary>
        /// Starts at 1 because Excel interop cell indices are 1-based.
        /// </summary>
        private int LastUpdatedCol = 1;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MainWindow class
        /// </summary>
        public MainWindow(bool isList)
        {
            // Registered as the application's main window before InitializeComponent, so
            // Application.Current.MainWindow already points here while the rest of construction
            // runs.
            Application.Current.MainWindow = this;
            this.InitializeComponent();
            // MaximizedPrimaryScreenHeight excludes the taskbar, so a maximized window stops above
            // it.
            MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            MeasurementDataList = new ObservableCollection<MeasurementData>();

            // Local WMI scope on root\cimv2 with privileges enabled; the removal and insertion
            // queries below both use it.
            ManagementScope scopeRemoval = new ManagementScope(@"\\localhost\root\cimv2")
            {
                Options = {
                         EnablePrivileges = true
                     }
            };

            // create a new WqlEventQuery to query the event DeviceRemovalEvent
            WqlEventQuery removalEvent = new WqlEventQuery();
            // Fires when an instance is deleted. WithinInterval of one second makes WMI poll for
            // changes every second, so removal is noticed up to about a second late.
            removalEvent.EventClassName = "__InstanceDeletionEvent";
            removalEvent.WithinInterval = new TimeSpan(0, 0, 1);
            // Win32_USBControllerDevice links a USB controller to any attached device, so
            // unplugging any USB device raises this event, not just a GLM100C.
            removalEvent.Condition = "TargetInstance ISA 'Win32_USBControllerdevice'";

            // create ManagementEventWatcher object to receive an event when DeviceRemovalEvent has occurred
            m_Watcher = new ManagementEventWatcher(scopeRemoval, removalEvent);
            // The handler runs on a WMI thread, not the UI thread.
            m_Watcher.EventArrived += new EventArrivedEventHandler(OnDeviceRemovalEventArrived);
            // Watching starts here, before the rest of the window is set up, so events can arrive
            // during construction.
            m_Watcher.Start();

            // create a new WqlEventQuery to query the device insertion event
            WqlEventQuery insertionEvent = new WqlEventQuery();
            // Same query shape as the removal query, but for instance creation, so plugging in any
            // USB device raises it.
            insertionEvent.EventClassName = "__InstanceCreationEvent";
            insertionEvent.WithinInterval = new TimeSpan(0, 0, 1);
            insertionEvent.Condition = "TargetInstance ISA 'Win32_USBControllerdevice'";

            // create ManagementEventWatcher object to receive an event when a device has been inserted
            m_InsertionWatcher = new ManagementEventWatcher(scopeRemoval, insertionEvent);
            // OnInsertionWatcherEventArrived marshals its UI work through the Dispatcher because
            // it is called off the UI thread.
            m_InsertionWatcher.EventArrived += new EventArrivedEventHandler(OnInsertionWatcherEventArrived);
            m_InsertionWatcher.Start();


            // The app logger is only passed on when it is enabled and has a path, and both bridges
            // get the same logger object.
            if (App.EnableAppLogger && !string.IsNullOrEmpty(App.AppLoggerPath))
            {
                CommunicationBridge.EnableAppLogger = App.EnableAppLogger;
                CommunicationBridge.AppLogger = App.appLogger;
                BTCommunicationBridge.EnableAppLogger = App.EnableAppLogger;
                BTCommunicationBridge.AppLogger = App.appLogger;
            }
            // Communication logging is configured only on the serial bridge instance, not on the
            // Bluetooth bridge.
            if (App.EnableCommLogger && !string.IsNullOrEmpty(App.CommLoggerPath))
            {
                CommunicationBridge.Instance.EnableCommLogger = App.EnableCommLogger;
                CommunicationBridge.Instance.LoggerPath = App.CommLoggerPath;
            }

            // Localize runs before the search and cancel button captions and the status messages
            // below are assigned.
            Localize();
            // Bluetooth bridge events: measurements, saved data, lists, errors and disconnects are
            // all routed to this window.
            BTCommunicationBridge.Instance.On80CmdDataReceived += OnCommand80aReceived;
            BTCommunicationBridge.Instance.OnErrorDataReceived += OnBTErrorDataReceived;
            BTCommunicationBridge.Instance.MeasurementDataReceived += OnSingleMeasurementDataReceived;
            BTCommunicationBridge.Instance.SavedMeasurementDataReceived += OnSavedMeasurementDataReceived;
            BTCommunicationBridge.Instance.MeasurementListReceived += OnMeasurementListReceived;
            BTCommunicationBridge.Instance.OnBTDisConnect += OnBluetoothDisconnect;
            CommunicationBridge.Instance.MeasurementListReceived += OnMeasurementListReceived;
            CommunicationBridge.Instance.DeviceInfoResponseReceivedEvent += OnDeviceInfoStringReceived;
            // For Update


            CommunicationBridge.Instance.UploadBlocksofPartReceivedEvent += OnUploadBlocksReceivedEvent;
            // Firmware-update events: download percent, upload blocks and update status drive
            // m_UploadProgress and m_UpdateWorker.
            CommunicationBridge.Instance.DownloadProgressEvent += OnDownloadPercentReceivedEvent;
            UpdateCheck.OnUpdateActionStatusEvent += OnUpdateActionStatus;
            m_UpdateWorker.DoWork += OnUpdateWorkerDoWork;
            m_UpdateWorker.RunWorkerCompleted += OnUpdateWorkerRunWorkerCompleted;
            m_UploadProgress.OnExitEvent += OnProgressWindowExitEvent;
            // These serial bridge handlers must be attached before the list-mode branch below
            // calls RequestMTProtocolVersion, or early replies would have no handler.
            CommunicationBridge.Instance.SerialInformationReceived += OnSerialInformationReceived;
            CommunicationBridge.Instance.BadDataReceived += OnBadDataReceived;
            CommunicationBridge.Instance.SignalHourGlassEvent += OnSignalHourGlassEvent;
            CommunicationBridge.Instance.NoResponseReceivedEvent += OnNoResponseReceivedEvent;
            CommunicationBridge.Instance.DeleteResponseReceivedEvent += OnDeleteResponseReceivedEvent;
            CommunicationBridge.Instance.InvalidMTProtocolVersionReceived += new EventHandler<MTProtocolVersionDataEventArgs>(OnInvalidMTProtocolVersionInformationReceived);
            CommunicationBridge.Instance.DeviceUnitSettingsReceived += OnDeviceUnitSettingsInformationReceived;
            m_connectBluetoothWorker.DoWork += OnConnectBluetoothWorkerDoWork;
            m_connectBluetoothWorker.RunWorkerCompleted += OnConnectRunWorkerCompleted;
            m_UploadProgress.OnDoneEvent += OnUploadProgressDoneEvent;
            m_IsHomeclicked = false;
            EnableControls(false, false);
            // Custom sorting for the measurement grid.
            Dtgrid.Sorting += OnDataGridSorting;
            Focus();

            txtBtnSearch.Text = SEARCHTXT;
            txtBtnCancel.Text = CANCELTXT;

            // Bluetooth settings are applied in both modes, before the layout is chosen.
            SetBlueToothSettings();

            // isList false means Bluetooth measure mode: the grid and list buttons are hidden, and
            // the search/cancel controls and Layer_1 are shown with a disconnected status.
            if (!isList)
            {
                BG_Buttons.Visibility = Visibility.Hidden;
                Dtgrid.Visibility = Visibility.Hidden;
                txtMode.Text = BTTXT;
                btnSearch.Visibility = Visibility.Visible;
                btnCancel.Visibility = Visibility.Visible;
                Layer_1.Visibility = Visibility.Visible;
                UpdateActionStatus(MSG_CONNECT_GLM, false);
                UpdateConnectionStatus(CONN_FAILED, true);
                MnuLSkip.Visibility = Visibility.Visible;
                MnuHelp.Visibility = Visibility.Visible;
                ConfigMenu.Visibility = Visibility.Hidden;
            }
            else
            {
                // List mode over USB: the grid and buttons are shown and the Bluetooth search
                // controls are hidden.
                BG_Buttons.Visibility = Visibility.Visible;
                Dtgrid.Visibility = Visibility.Visible;
                txtMode.Text = LISTTXT;
                btnSearch.Visibility = Visibility.Hidden;
                btnCancel.Visibility = Visibility.Hidden;
                Layer_1.Visibility = Visibility.Hidden;
                try
                {
                    // A device counts as present only if m_ComPortName is non-empty after this
                    // call.
                    CommunicationBridge.Instance.CheckIfDevicePresent();
                    if (!string.IsNullOrEmpty(CommunicationBridge.Instance.m_ComPortName))
                    {
                        m_firstTimeEntryInUSB = true;
                        UpdateConnectionStatus(CONN_SUCCESS, false);
                        UpdateActionStatus(" ", false);
                        // Order matters: the port is initialised, communication starts, and only
                        // then is the protocol version requested, which begins the exchange with
                        // the device.
                        CommunicationBridge.Instance.InitializeSerialPort();
                        CommunicationBridge.Instance.StartCommunication();
                        CommunicationBridge.Instance.RequestMTProtocolVersion();
                    }
                    else
                    {
                        UpdateConnectionStatus(CONN_FAILED, true);
                    }
                }
                catch (Exception)
                {
                    UpdateConnectionStatus(CONN_FAILED, true);
                    BG_Buttons.Visibility = Visibility.Hidden;
                }
                // The configuration menu appears in list mode whether or not the connection
                // succeeded.
                ConfigMenu.Visibility = Visibility.Visible;
            }
            // The Bluetooth device list stays hidden in both modes until OnDeviceFound fills it.
            rbtnDeviceLst.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Replacing the collection raises a change notification and refreshes the device list
        /// control.
        /// </summary>
        public ObservableCollection<string> AvailableDevices
        {
            get { return m_AvailableDevices; }
            set
            {
                m_AvailableDevices = value;
                OnPropertyChanged("AvailableDevices");
                rbtnDeviceLst.Items.Refresh();
            }
        }
        /// <summary>
        /// Public backing field; code that adds to it directly, as OnDeviceFound does, bypasses the
        /// setter's notification.
        /// </summary>
        public ObservableCollection<string> m_AvailableDevices = new ObservableCollection<string>();

        /// <summary>
        /// Reconnects over USB when a device is plugged in while the window is idle. It runs on the
        /// WMI watcher thread, so every read or write of UI state goes through Dispatcher.Invoke.
        /// </summary>
        public void OnInsertionWatcherEventArrived(object sender, EventArrivedEventArgs e)
        {
            // Reads the UI synchronously on the UI thread. Idle means neither the Bluetooth search
            // layer nor the device list is showing, so an active Bluetooth search is not
            // interrupted.
            bool isIdle = this.Dispatcher.Invoke(new Func<bool>(() =>
                Layer_1.Visibility != Visibility.Visible && rbtnDeviceLst.Visibility != Visibility.Visible));
            // An existing connection is kept; a new device is only probed when not connected.
            if (isIdle && !m_IsConnected)
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    Cursor = Cursors.Wait;
                    // Hides the About window so the list view is visible.
                    if (showAboutWindow.IsVisible)
                    {
                        showAboutWindow.Visibility = Visibility.Hidden;
                    }
                    // Re-enables the download and erase buttons at full opacity if an earlier
                    // state disabled them.
                    if (!btnGetData.IsEnabled)
                    {
                        btnGetData.IsEnabled = true;
                        btnGetData.Opacity = 1;
                    }
                    if (!btnDelete.IsEnabled)
                    {
                        btnDelete.IsEnabled = true;
                        btnDelete.Opacity = 1;
                    }
                    BG_Buttons.Visibility = Visibility.Visible;
                    Dtgrid.Visibility = Visibility.Visible;
                    txtMode.Text = LISTTXT;
                    btnSearch.Visibility = Visibility.Hidden;
                    btnCancel.Visibility = Visibility.Hidden;
                    Layer_1.Visibility = Visibility.Hidden;
                    try
                    {
                        // Same detection as in the constructor: the device counts as present only
                        // if a COM port name results.
                        CommunicationBridge.Instance.CheckIfDevicePresent();
                        if (!string.IsNullOrEmpty(CommunicationBridge.Instance.m_ComPortName))
                        {
                            UpdateConnectionStatus(CONN_SUCCESS, false);
                            UpdateActionStatus(" ", false);
                            // The grid is detached and the list cleared before the new download,
                            // so measurements from the old connection do not remain.
                            if (Dtgrid.ItemsSource != null)
                                Dtgrid.ItemsSource = null;
                            MeasurementDataList.Clear();
                            m_TempMeasurementData = new MeasurementData();
                            Cursor = Cursors.Wait;
                            // The index and temporary record are reset so the next download starts
                            // from the beginning.
                            m_SerialIndex = 0;
                            EnableControls(false, false);
                            // Same start-up order as in the constructor: initialise the port,
                            // start communication, then request the protocol version.
                            CommunicationBridge.Instance.InitializeSerialPort();
                            CommunicationBridge.Instance.StartCommunication();
                            CommunicationBridge.Instance.RequestMTProtocolVersion();
                            UpdateActionStatus(ACTION_CONNECTING, false);
                            // The grid is bound to the now-empty list again, so measurements added
                            // later appear in it.
                            Dtgrid.ItemsSource = MeasurementDataList;
                        }
                        else
                        {
                            UpdateConnectionStatus(CONN_FAILED, true);
                        }
                    }
                    catch (Exception)
                    {
                        // A failure shows a disconnected state and hides the list buttons, as in
                        // the constructor.
                        UpdateConnectionStatus(CONN_FAILED, true);
                        BG_Buttons.Visibility = Visibility.Hidden;
                    }
                    ConfigMenu.Visibility = Visibility.Visible;
                    // The wait cursor set at the start is cleared whether the connection succeeded
                    // or not.
                    Cursor = Cursors.Arrow;
                }));
            }
        }

        /// <summary>
        /// Function to get the currently active thread's culture in which the application is running
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            // Returns the culture of whichever thread reads the property, not a value fixed for
            // the application.
            get
            {
                return Thread.CurrentThread.CurrentCulture;
            }
        }

        /// <summary>
        /// Win32 import that copies a window's title into lpString, up to nMaxCount characters.
        /// </summary>
        [DllImport("USER32.DLL", EntryPoint = "GetWindowText")]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// Win32 import that returns the handle of the window currently in the foreground.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        static extern IntPtr GetForegroundWindow();


        /// <summary>
        /// Handles one discovered Bluetooth device. It signals m_IsReady, then updates the device
        /// list on the UI thread and switches the search button to Connect once the list has
        /// entries.
        /// </summary>
        private void OnDeviceFound(object sender, BluetoothDeviceInformationEventArgs e)
        {
            // Set before the synchronous Invoke and reset at its end, so the event is only
            // signalled while the UI update is pending or running.
            m_IsReady.Set();
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                Cursor = Cursors.Arrow;
                // Devices are deduplicated by display name, so two devices with the same name show
                // as one entry.
                if (!AvailableDevices.Contains(e.BTDeviceInfo.Name))
                {
                    AvailableDevices.Add(e.BTDeviceInfo.Name);
                }
                Console.WriteLine("added device" + e.BTDeviceInfo.Name);
                // The list is assigned and refreshed every time because AvailableDevices is
                // changed directly rather than through its setter.
                rbtnDeviceLst.ItemsSource = AvailableDevices;
                rbtnDeviceLst.Items.Refresh();
                // With entries present, the list takes the configured height, the search layer is
                // hidden and the button becomes Connect; otherwise the search layer is shown again
                // and the button is disabled.
                if (rbtnDeviceLst.Items.Count > 0)
                {
                    UpdateActionStatus(MSG_SELECTION, false);
                    rbtnDeviceLst.Height = WINDOW_BTWINDOWSIZE;
                    rbtnDeviceLst.Visibility = Visibility.Visible;
                    Layer_1.Visibility = Visibility.Hidden;
                    txtBtnSearch.Text = CONNECTTXT;
                    btnSearch.IsEnabled = true;
                }
                else
                {
                    txtBtnSearch.Text = SEARCHTXT;
                    btnSearch.IsEnabled = false;
                    rbtnDeviceLst.Visibility = Visibility.Hidden;
                    if (Layer_1.Visibility == Visibility.Hidden)
                        Layer_1.Visibility = Visibility.Visible;
                }
                Console.WriteLine("Device found count: " + rbtnDeviceLst.Items.Count);
                // Resets the event at the end of the dispatcher callback, so the next device
                // report starts unsignalled.
                m_IsReady.Reset();
            }));
        }
        /// <summary>
        /// Writes the manufacturer of each Win32_ComputerSystem instance to the console and returns
        /// nothing.
        /// </summary>
        public void getManufacturerName()
        {
            ManagementClass win32ComputerSystemClass = new ManagementClass("Win32_ComputerSystem");
            // GetInstances runs a WMI query, and it is called once for the count and again for the
            // loop, so two queries are made.
            if (win32ComputerSystemClass.GetInstances().Count != 0)
            {
                foreach (ManagementObject computerSystem in win32ComputerSystemClass.GetInstances())
                {
                    Console.WriteLine("\nMachine Make: {0}",
                                 computerSystem["Manufacturer"].ToString());
                }
            }
        }
        #endregion
    }
}
