/*
 * Part of the main window that holds static connection state shared by every window instance and
 * copies localized texts from App.ResourceManager into the window's string fields through
 * UpdateConstantStrings. The same namespace adds ActionStatusEventArgs, which carries a status
 * string with an action event, and CustomMeasurementDataComparer, which orders MeasurementData
 * objects by ColFloatMeasurementData in either direction. Because the fields here are static, a
 * value set by one window is seen by all windows and by any code in the process that reads them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Management;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Variable Definition

        /// <summary>
        /// Starts as "0000" and, being static, keeps whatever value is last assigned for the life
        /// of the process rather than per window.
        /// </summary>
        private static string strSerialNo = "0000";

        //BTDevice
        public static bool isBTSearchClick = false;
        /// <summary>
        /// Starts true, so code reading it assumes the Bluetooth stack is available until something
        /// sets it false.
        /// </summary>
        public static bool m_IsBTStackAvl = true;
        public static bool m_IsBTSearchAgainClk = false;
        //BTDevice

        public static Dictionary<string, string> DeviceNames = new Dictionary<string, string>();

        /// <summary>
        /// Null until a watcher is assigned; any reader has to test for null before starting or
        /// stopping it. The static field allows only one shared insertion watcher at a time.
        /// </summary>
        public static ManagementEventWatcher m_InsertionWatcher = null;

        /// <summary>
        /// Takes no arguments and returns nothing, so any parameterless void method can be wrapped
        /// by it.
        /// </summary>
        public delegate void MesssageUpdate(); //BTDevice
        #endregion Variable Definition

        #region Local API

        /// <summary>
        /// Assigns each string field from a resource key, so calling it again reloads every text
        /// the window shows. Each key is an exact resource name, and some differ in spelling from
        /// their field, for example ACTION_SAVE_SUCCESS reads "MesaurementSaveSuccess". Renaming a
        /// resource key therefore requires the same exact spelling here.
        /// </summary>
        private void UpdateConstantStrings()
        {
            // The connection status pair maps success to "ConnectionSuccess" and failure to the
            // "Disconnected" text, not to a separate failure key.
            CONN_SUCCESS = App.ResourceManager.GetString("ConnectionSuccess");
            CONN_FAILED = App.ResourceManager.GetString("Disconnected");
            ACTION_GET_MEASUREMENT_SUCCESS = App.ResourceManager.GetString("GetMeasurementSuccess");
            ACTION_GET_MEASUREMENT_FAILED = App.ResourceManager.GetString("GetMeasurementFailed");
            ACTION_OPEN_EXCEL_SUCCESS = App.ResourceManager.GetString("OpenExcelSuccess");
            ACTION_OPEN_EXCEL_FAILED = App.ResourceManager.GetString("OpenExcelFailed");
            ACTION_OPEN_EXCEL_NOT_INSTALLED = App.ResourceManager.GetString("ExcelNotInstalled");
            ACTION_LANGUAGEPACK_NOT_INSTALLED = App.ResourceManager.GetString("LanguagePackNotInstalled");
            ACTION_EXCEL_NOT_SUPPPORTED = App.ResourceManager.GetString("ExcelNotSupported");
            ACTION_COPY_SUCCESS = App.ResourceManager.GetString("CopySuccess");
            ACTION_COPY_FAILED = App.ResourceManager.GetString("CopyFailed");
            ACTION_SAVE_SUCCESS = App.ResourceManager.GetString("MesaurementSaveSuccess");
            ACTION_SAVE_FAILED = App.ResourceManager.GetString("MesaurementSaveFailed");
            ACTION_DELETE_SUCCESS = App.ResourceManager.GetString("DeleteSuccess");
            ACTION_COMPORT_ACCESS_DENIED = App.ResourceManager.GetString("ComportAccessDenied");
            ACTION_COMPORT_DOES_NOT_EXIST = App.ResourceManager.GetString("ComportNotExist");
            ACTION_DELETE_FAILED = App.ResourceManager.GetString("DeleteFailed");
            ACTION_MEASUREMENT_LIST_FETCH = App.ResourceManager.GetString("MeasurementListFetch");
            MSG_SAVE_CLOSEAPP_WARNING = App.ResourceManager.GetString("SaveCloseAppWarning");
            MSG_NO_RESPONSE_FROMDEVICE = App.ResourceManager.GetString("NoResponseFromDevice");
            MSG_ERROR = App.ResourceManager.GetString("ErrorMessage");
            MSG_DELETE_WARNING = App.ResourceManager.GetString("DeleteWarningMessage");
            MSG_INCOMPATIBLE_MTPROTOCOL = App.ResourceManager.GetString("IncompatibleMTProtocol");
            MSG_IMPROPER_DATA = App.ResourceManager.GetString("ImproperData");
            MSG_UPDATE_SUCCESS = App.ResourceManager.GetString("UpdateSuccess");
            MSG_UPDATE_UNPLUGDEVICE = App.ResourceManager.GetString("UnplugMessage");
            MSG_UPDATE_PLUGDEVICE = App.ResourceManager.GetString("PlugMessage");
            MSG_UPLOAD_PART = App.ResourceManager.GetString("UploadText");
            MSG_FLASHING = App.ResourceManager.GetString("FlashText");
            MSG_DOWNLOAD = App.ResourceManager.GetString("DownloadText");
            MSG_UPDATE_FIRMWARE = App.ResourceManager.GetString("ProgressTitle");
            MSG_DEVICE_NOT_UPDATED = App.ResourceManager.GetString("DeviceNotUpdated");
            CANCELTXT = App.ResourceManager.GetString("CancelText");
            EXITTXT = App.ResourceManager.GetString("ExitText");
            MSG_STATUS_ERASE_PROGRESS = App.ResourceManager.GetString("StatusEraseProgress");
            MSG_DEVICE_NOTCONNECTED = App.ResourceManager.GetString("DeviceNotConnected");
            MSG_POSSIBILITY_ERROR = App.ResourceManager.GetString("Possibility");
            MSGBOX_ERR = App.ResourceManager.GetString("ErrorText");
            MSGBOX_DEVICEREMOVAL = App.ResourceManager.GetString("DeviceRemovalText");
            ACTION_CONNECTING = App.ResourceManager.GetString("ConnectingAction");
            MSG_DATANOTAVAILABLE = App.ResourceManager.GetString("DeviceDataNotAvailable");

            // The lines marked BT load the texts used for Bluetooth search, device selection,
            // connection and disconnection messages.
            MSG_DEVICE_CONNECTED = App.ResourceManager.GetString("DeviceConnectedMessage");   // BT
            MSG_BT_ERROR = App.ResourceManager.GetString("BTErrorData");                       // BT
            MSG_SEARCHING_DEVICE = App.ResourceManager.GetString("SearchMessage");             // BT
            MSG_SELECTION = App.ResourceManager.GetString("SelectionMessage");                 // BT
            MSG_EMPTY_LIST = App.ResourceManager.GetString("NoGLMFound");                      // BT
            MSG_BT_OFF_DEVICE = App.ResourceManager.GetString("DeviceBTError");                // BT
            MSG_BT_NOT_PC = App.ResourceManager.GetString("DongleError");                      // BT
            MSG_CONNECT_GLM = App.ResourceManager.GetString("BTConnect");                      // BT
            MSG_DEVICE_DISCONNECTED = App.ResourceManager.GetString("DisconnectMessage");      // BT

            // Labels for tabs and buttons, loaded after the message texts.
            BTTXT = App.ResourceManager.GetString("BTTab");
            LISTTXT = App.ResourceManager.GetString("GLMTab");
            FIRMWARETXT = App.ResourceManager.GetString("UpdateTitle");
            SEARCHTXT = App.ResourceManager.GetString("SearchText");
            CONNECTTXT = App.ResourceManager.GetString("ConnectText");

            // Menu item captions, the last group of the method.
            MENU_ITEM_MANUAL = App.ResourceManager.GetString("ManualConfirm");
            MENU_ITEM_LTOR = App.ResourceManager.GetString("HorizontalSkip");
            MENU_ITEM_1D = App.ResourceManager.GetString("SingleDecimal");
            MENU_ITEM_2D = App.ResourceManager.GetString("DoubleDecimal");
            MENU_ITEM_NEW_CONN = App.ResourceManager.GetString("NewConnection");
        }
        #endregion Local API
    }

    /// <summary>
    /// EventArgs for returning the status for actions performed
    /// </summary>
    [Serializable]
    public class ActionStatusEventArgs : System.EventArgs
    {
        #region Variable Definition
        /// <summary>
        /// Holds the status exactly as it was passed to the constructor, with no check, so it can
        /// be null or any text.
        /// </summary>
        private string m_Status; // status value to be returned for an action event
        #endregion Variable Definition

        #region Constructor

        /// <summary>
        /// Constructor function called while initiating the object of ActionStatusEventArgs Class
        /// </summary>
        /// <param name="status">Indicates the value that should to associated with the event(eg: FAILED or SUCCESS)</param>
        public ActionStatusEventArgs(string status)
        {
            // The status is set only here, so it cannot change after the event arguments are
            // created.
            m_Status = status;
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Property added to the eventdata to get the status to be returned for an action event
        /// </summary>
        public string Status
        {
            // Read-only, with no setter, so handlers that receive the event can read the status
            // but not replace it.
            get
            {
                return m_Status;
            }
        }
        #endregion Properties
    }
    /// <summary>
    /// Works on plain object arguments and orders them by ColFloatMeasurementData. Both arguments
    /// must be MeasurementData instances; otherwise the as cast yields null and the member access
    /// throws.
    /// </summary>
    public sealed class CustomMeasurementDataComparer : System.Collections.IComparer
    {
        // Gets or sets the sort direction.
        public System.ComponentModel.ListSortDirection SortDirection { get; set; }

        // Constructs a custom comparer instance setting the sort direction.
        public CustomMeasurementDataComparer(System.ComponentModel.ListSortDirection sortDirection)
        {
            // The direction can also be changed later through the public setter, which affects
            // every comparison made after that.
            SortDirection = sortDirection;
        }

        // Method that need to be implemented for the IComparer interface.
        public int Compare(object x, object y)
        {
            // Uses as rather than a direct cast, so an argument of another type becomes null
            // instead of failing here.
            Ixdalin.GLM100C.UI.MeasurementData mdata1 = x as Ixdalin.GLM100C.UI.MeasurementData;
            Ixdalin.GLM100C.UI.MeasurementData mdata2 = y as Ixdalin.GLM100C.UI.MeasurementData;

            // Descending swaps the operands instead of negating the result. If x's value sorts
            // before y's, Ascending returns a negative number and Descending returns a positive
            // one, which puts y first.
            if (SortDirection == System.ComponentModel.ListSortDirection.Ascending)
            return ((mdata1.ColFloatMeasurementData.CompareTo(mdata2.ColFloatMeasurementData)));
            else
            return ((mdata2.ColFloatMeasurementData.CompareTo(mdata1.ColFloatMeasurementData)));

        }

    }
}
