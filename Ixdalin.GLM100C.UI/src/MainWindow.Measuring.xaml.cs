/*
 * Drives the main measuring window: the search button discovers Bluetooth devices on a background
 * worker and lists them, then connects the picked device while the UI thread waits on a connected
 * or closing event. Once connected, each nonzero reading is formatted, numbered and put at the top
 * of the grid, typed into the foreground window with a Down key, and written with its unit into a
 * workbook opened on the first measure command. Cell placement depends on the checked layout menu
 * and on the last written row and column, which are kept in fields between calls. The home button
 * cancels work, disconnects and returns to the menu window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Ixdalin.GLM100C.CommunicationHandler;
using System.Management;
using Ixdalin.GLM100C.Logger;
using Windows.Devices.Enumeration;
using Windows.ApplicationModel;
using Windows.UI.Core;
using Windows.Foundation;
using System.Diagnostics;
using Ixdalin.GLM100C.MTProtocolHandler;
using Ixdalin.GLM100C.BTCommunicationHandler;
using System.Net.Sockets;
using System.Windows.Threading;

using System.ComponentModel.Design;
using System.IO;
using System.IO.Compression;

using InTheHand.Net.Bluetooth;

using System.Xml.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// All handling runs on the UI thread because it touches the grid, the window and the
        /// spreadsheet; an END event is logged after every reading, including zero and failed ones.
        /// </summary>
        private void OnSingleMeasurementDataReceived(object sender, BTMeasurementDataEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (this.showAboutWindow.IsVisible)
                    {
                        this.showAboutWindow.Visibility = Visibility.Hidden;
                    }

                    // A reading of exactly zero is ignored: nothing is listed, typed or written.
                    if (e.MeasurementData.FloatMeasurement != 0)
                    {
                        IntPtr foregroundWindow;
                        StringBuilder Buff;
                        String ch;
                        String value = String.Empty;

                        m_TempMeasurementData = new MeasurementData();
                        m_TempMeasurementData = GetMeasurementData(e.MeasurementData);

                        // Numbering is newest-first: the new entry always gets 1 and every
                        // existing entry moves up by one, so entries 1 and 2 become 2 and 3; on an
                        // empty list Count + 1 also gives 1.
                        if (MeasurementDataList.Count < 1)
                        {
                            m_TempMeasurementData.SerialNumIndex = MeasurementDataList.Count + 1;
                        }
                        else
                        {
                            for (int i = 0; i < MeasurementDataList.Count; i++)
                            {
                                MeasurementDataList[i].SerialNumIndex = MeasurementDataList[i].SerialNumIndex + 1;
                            }
                            m_TempMeasurementData.SerialNumIndex = 1;
                        }
                        // Date and time both take the local clock at the moment this handler runs.
                        m_TempMeasurementData.ColDate = DateTime.Now;
                        m_TempMeasurementData.ColTime = DateTime.Now;

                        // For most units the display helper converts the meter's own value and returns number
                        // and unit separated by a space, split here into the two grid columns; the feet-inch and
                        // sixteenth-inch formats keep the converted columns and are typed joined
                        // with no space.
                        if (e.MeasurementData.MeasurementType != MeasurementUnitType.FEET_INCH_SIXTH && e.MeasurementData.MeasurementType != MeasurementUnitType.INCH_16TH)
                        {
                            value = MeasurementDispSett(e.MeasurementData.FloatMeasurement, e.MeasurementData.MeasurementType);
                            var useVal = value.Split(' ');
                            m_TempMeasurementData.ColMeasurementData = useVal[0];
                            m_TempMeasurementData.ColMeasurementUnitType = useVal[1];
                        }
                        else
                        {
                            value = m_TempMeasurementData.ColMeasurementData + m_TempMeasurementData.ColMeasurementUnitType;
                        }

                        MeasurementDataList.Insert(0, m_TempMeasurementData);

                        // The foreground window's title, up to 256 characters, is read for the
                        // typing check below; ch stays null when no title is returned.
                        foregroundWindow = GetForegroundWindow();
                        Buff = new StringBuilder(256);
                        ch = null;
                        if (GetWindowText(foregroundWindow, Buff, 256) > 0)
                        {
                            ch = Buff.ToString();
                        }
                        // Keys are sent when there is no spreadsheet instance, or when there is
                        // one but neither its main window nor a window titled with the WindowTitle
                        // resource is in front, so the spreadsheet does not also receive the value
                        // as keystrokes.
                        if (((m_XlApp != null) && (m_XlApp.Hwnd != (int)foregroundWindow) && (!string.Equals(ch, App.ResourceManager.GetString("WindowTitle")))) || (m_XlApp == null))
                        {
                            // SendWait waits for the keys to be processed; the typed text is the
                            // whole value string followed by a Down key press.
                            System.Windows.Forms.SendKeys.SendWait(value + "{DOWN}");
                        }

                        // Adding rows to data grid
                        Dtgrid.ItemsSource = MeasurementDataList;
                        // Refresh is needed because the same list is changed in place and
                        // reassigned; selecting entry 0 and scrolling to it after UpdateLayout
                        // keeps the newest reading visible.
                        Dtgrid.Items.Refresh();
                        Dtgrid.SelectedValue = MeasurementDataList[0];
                        Dtgrid.UpdateLayout();
                        Dtgrid.ScrollIntoView(Dtgrid.SelectedValue);

                        UpdateActionStatus(string.Empty, false);

                        // Populate measurement value in Excel sheet
                        PopulateExcel(m_TempMeasurementData.ColMeasurementData, m_TempMeasurementData.ColMeasurementUnitType);
                    }
                    
                }
                catch (Exception exception)
                {
                    // Any failure, including one from the spreadsheet write, is only logged and
                    // the cursor reset to the arrow; nothing is shown to the user.
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, exception.Message, exception.StackTrace));
                    }
                    this.Dispatcher.Invoke(() =>
                     {
                         this.Cursor = Cursors.Arrow;
                     });
                }
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.END, string.Empty, string.Empty));
                }
            }); //dispatcher invoke end
        }

        /// <summary>
        /// This method is called from MTHandler when measurement button is pressed in handheld device
        /// </summary>
        private void OnCommand80aReceived(object sender, EventArgs e)
        {
            // OpenExcelSheet runs on the calling thread before the switch to the UI thread, and
            // creates a workbook only once after each connect, so repeated presses reuse it.
            try
            {   //See if any exception occured while opening Excel sheet
                OpenExcelSheet();
                this.Dispatcher.Invoke(() =>
                {
                    if (m_IsConnected)
                    {

                        // The view switch happens only while connected and while the grid is still
                        // hidden, so presses after the measuring view is shown change nothing
                        // here.
                        if (Dtgrid.Visibility == Visibility.Hidden)
                        {

                            this.BG_Buttons.Visibility = (SelectedDevice != null) ? Visibility.Visible : Visibility.Hidden;

                            BluetoothMeasureStart();

                            this.txtBtnSearch.Text = SEARCHTXT;
                        }
                    }
                });
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure while starting the spreadsheet is reported in the status line and
                // a modal error box; any other failure is reported as the device not being
                // connected.
                UpdateActionStatus(ACTION_OPEN_EXCEL_FAILED, true);

                this.Dispatcher.Invoke(() =>
                {
                    var msgboxCustom = new MessageBoxCustom();
                    msgboxCustom.Show(this, ErrorMsg().ToString(), MSGBOX_ERR, MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
            catch(Exception exception)
            {
                UpdateActionStatus(MSG_DEVICE_NOTCONNECTED, true);
            }
        }
        /// <summary>
        /// This method is called of BT communication is failed
        /// </summary>
        private void OnBTErrorDataReceived(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                UpdateActionStatus(MSG_BT_ERROR, true);
            });
        }

        //homebutton click check connection status state and navigate users to the welcomescreen
        private void OnHomeClick(object sender, RoutedEventArgs e)
        {
            // Teardown order: reset the search counter, stop a running search worker, disconnect,
            // stop the device watchers, then open the menu window and close this one.
            BTCommunication.searchCount = 0;
            if (m_BluetoothWorker != null)
            {
                if (m_BluetoothWorker.IsBusy)
                {
                    m_BluetoothWorkerStopped = true;
                    m_BluetoothWorker.CancelAsync();
                    // Handlers are removed before disposal so the cancelled worker's completion no
                    // longer reaches this closing window.
                    m_BluetoothWorker.RunWorkerCompleted -= OnBluetoothWorkerRunWorkerCompleted;
                    m_BluetoothWorker.DoWork -= OnBluetoothWorkerDoWork;
                    m_BluetoothWorker.Dispose();
                    // The newer Windows path stops the device watcher; other systems dispose the
                    // classic connector instead.
                    if (IsWindows10())
                    {
                        StopWatcher();
                    }
                    else
                    {
                        if (BTCommunication.m_oBTConnector != null)
                        {
                            BTCommunication.m_oBTConnector.Dispose();
                        }
                    }
                    m_BluetoothWorker = null;
                }
            }

            if (m_IsConnected)
            {
                BTCommunicationBridge.Instance.DisconnectDevice();
            }

            if (m_InsertionWatcher != null)
            {
                m_Watcher.EventArrived -= OnDeviceRemovalEventArrived;
                m_InsertionWatcher.EventArrived -= OnInsertionWatcherEventArrived;
                m_InsertionWatcher.Stop();
            }

            // StopWatcher may already have opened the menu and closed this window.
            if (!m_IsHomeclicked)
            {
                Menu welcomeScreen = new Menu();
                welcomeScreen.Show();

                m_IsHomeclicked = true;
                Close();
            }
        }

        /// <summary>
        /// If the watcher's type cannot be loaded, the catch performs the home teardown itself:
        /// cancel the search worker, disconnect, open the menu and close this window.
        /// </summary>
        private void StopWatcher()
        {
            try {
                BTCommunication.deviceWatcher.Stop();
            }
            catch (TypeLoadException)
            {
                if (m_BluetoothWorker != null)
                {
                    if (m_BluetoothWorker.IsBusy)
                    {
                        m_BluetoothWorkerStopped = true;
                        m_BluetoothWorker.CancelAsync();
                        m_BluetoothWorker.RunWorkerCompleted -= OnBluetoothWorkerRunWorkerCompleted;
                        m_BluetoothWorker.DoWork -= OnBluetoothWorkerDoWork;
                        m_BluetoothWorker.Dispose();
                        m_BluetoothWorker = null;
                    }
                }

                if (m_IsConnected)
                {
                    BTCommunicationBridge.Instance.DisconnectDevice();
                }
                Menu welcomeScreen = new Menu();
                welcomeScreen.Show();

                m_IsHomeclicked = true;
                Close();
            }

        }

        /// <summary>
        /// search method gets invoked on search and connect button click
        /// </summary>
        private void OnDeviceSearchClick(object sender, RoutedEventArgs e)
        {
            // The button caption doubles as the mode: the search caption starts a search, any
            // other caption connects the selected device.
            if (txtBtnSearch.Text.Equals(SEARCHTXT))
            {
                m_BluetoothWorkerStopped = false;
                // A fresh worker is built for every search since teardown disposes and nulls the
                // old one; cancellation support lets CancelAsync stop it.
                m_BluetoothWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                m_BluetoothWorker.DoWork += OnBluetoothWorkerDoWork;
                m_BluetoothWorker.RunWorkerCompleted += OnBluetoothWorkerRunWorkerCompleted;
                this.Cursor = Cursors.Wait;
                // Called on the UI thread, this Invoke runs its body at once; the search starts on
                // a background MTA thread that does not keep the process alive.
                Application.Current.Dispatcher.Invoke(() =>
                    {
                        AvailableDevices.Clear();
                        UpdateActionStatus(MSG_SEARCHING_DEVICE, false);
                        Thread deviceSearch_Thread = new Thread(BTDeviceSearch);
                        deviceSearch_Thread.SetApartmentState(ApartmentState.MTA);
                        deviceSearch_Thread.IsBackground = true;
                        deviceSearch_Thread.Start();
                    }
                );
            }
            else
            {

                // Connecting resets the spreadsheet flags, so the next measure command opens a new
                // workbook and its first reading lands at the active cell.
                IsExcelAlreadyOpen = false;
                IsFirstMeasure = 0;
                Application.Current.Dispatcher.Invoke(() =>
                    {
                        Thread BTconnection_Thread = new Thread(BTDeviceConnection);
                        BTconnection_Thread.SetApartmentState(ApartmentState.MTA);
                        BTconnection_Thread.IsBackground = true;
                        BTconnection_Thread.Start();
                    }
                );
                SetBusyState();
            }
        }

        public static void SetBusyState()
        {
            SetBusyState(true);
        }
        /// <summary>
        /// Acts only when the state changes; turning busy on sets the wait cursor and builds a
        /// zero-interval timer at ApplicationIdle priority, and since that constructor starts the
        /// timer, its tick fires once queued work is done and clears the busy state.
        /// </summary>
        private static void SetBusyState(bool busy)
        {
            if (busy != IsBusy)
            {
                IsBusy = busy;
                Mouse.OverrideCursor = busy ? Cursors.Wait : null;

                if (IsBusy)
                {
                    new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
                }
            }
        }

        /// <summary>
        /// The timer is stopped after clearing the busy state so it fires only once.
        /// </summary>
        private static void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            var dispatcherTimer = sender as System.Windows.Threading.DispatcherTimer;
            if (dispatcherTimer != null)
            {
                SetBusyState(false);
                dispatcherTimer.Stop();
            }
        }

        /// <summary>
        /// Although started on its own thread, the body runs on the UI thread through Invoke, so
        /// the wait below blocks the UI until a signal arrives.
        /// </summary>
        private void BTDeviceConnection()
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Index 0 is the connected event and index 1 the closing event; both are reset
                    // before the worker starts so a leftover signal cannot end the wait early.
                    WaitHandle[] waitEvents = { m_WaitForDeviceConnected, m_IsClosing };
                    m_IsClosing.Reset();
                    m_WaitForDeviceConnected.Reset();
                    btnSearch.IsEnabled = false;

                    m_connectBluetoothWorker.RunWorkerAsync(CONNECTTXT);

                    // ConnectBTDevice sets the connected event after communication starts; if the
                    // closing event wins, a ThreadInterruptedException leaves the method and is
                    // only logged.
                    if (WaitHandle.WaitAny(waitEvents) == 1)
                    {
                        throw new ThreadInterruptedException();
                    }
                    m_WaitForDeviceConnected.Reset();
                    m_IsClosing.Reset();
                    // The connection counts only when the bridge reports a BLE or classic link and
                    // the communication layer reports the device connected; otherwise the caption
                    // returns to connect for a retry.
                    if (BTCommunicationBridge.bleConnected || BTCommunicationBridge.classicConnected)
                    {
                        if (SelectedDevice != null & BTCommunication.IsDevConnected == true)
                        {
                            m_IsConnected = true;
                            if (m_IsConnected)
                            {
                                // GLM100 devices hide the whole button bar; other devices keep the
                                // bar but hide its delete, copy, open-spreadsheet and save-as
                                // buttons.
                                if (SelectedDevice != null && SelectedDevice.Contains("GLM100"))
                                {
                                    this.BG_Buttons.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    this.BG_Buttons.Visibility = Visibility.Visible;
                                    btnDelete.Visibility = Visibility.Hidden;
                                    btnCopy.Visibility = Visibility.Hidden;
                                    btnOpenExcel.Visibility = Visibility.Hidden;
                                    btnSaveAs.Visibility = Visibility.Hidden;
                                }
                                BluetoothMeasureStart();
                                this.txtBtnSearch.Text = SEARCHTXT;
                            }
                        }
                        else
                        {
                            this.txtBtnSearch.Text = CONNECTTXT;
                        }
                    }
                    else
                    {
                        this.txtBtnSearch.Text = CONNECTTXT;
                    }
                    btnSearch.IsEnabled = true;
                }
                catch (ThreadInterruptedException threadExc)
                {
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, threadExc.Message, threadExc.StackTrace));
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);
                    UpdateActionStatus(MSG_ERROR, true);
                    btnSearch.IsEnabled = true;
                }
            });


        }

        //Method to Search device and fill combobox list
        private void BTDeviceSearch()
        {
            // Runs on the UI thread through Invoke and only disables the button and starts the
            // worker, so the calling thread ends at once.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    btnSearch.IsEnabled = false;
                    m_BluetoothWorker.RunWorkerAsync(SEARCHTXT);
                }

                catch (ThreadInterruptedException threadExc)
                {
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, threadExc.Message, threadExc.StackTrace));
                    }
                }
                catch (Exception exception)
                {
                    UpdateActionStatus(MSG_ERROR, true);
                    btnSearch.IsEnabled = true;
                }
            });
        }
        /// <summary>
        /// This function invoked on connect button click
        /// </summary>
        private void BluetoothMeasureStart()
        {
            try
            {
                string SerialNo = string.Empty;
                // Names shorter than 18 characters skip parsing: SerialNo stays empty, DeviceType
                // keeps its old value and the status shows the success text alone.
                if (SelectedDevice.Length >= 18)
                {
                    // Each model has a fixed-length prefix that is removed; GLM400CL is tested
                    // before plain GLM400 because a GLM400CL name also contains GLM400, and a name
                    // matching none is treated as a 120 or 150 model with a 15-character prefix.
                    if (SelectedDevice.Contains(GLM50TXT))
                    {
                        SerialNo = SelectedDevice.Remove(0, 12);
                        DeviceType = GLM50TXT + "C_";
                    }
                    else if (SelectedDevice.Contains("GLM100"))
                    {
                        SerialNo = SelectedDevice.Remove(0, 13);
                        DeviceType = "GLM100" + "C_";
                    }
                    else if (SelectedDevice.Contains("GLM400CL"))
                    {
                        SerialNo = SelectedDevice.Remove(0, 14);
                        DeviceType = "GLM400" + "CL_";
                    }
                    else if (SelectedDevice.Contains("GLM400"))
                    {
                        SerialNo = SelectedDevice.Remove(0, 13);
                        DeviceType = "GLM400" + "C_";
                    }
                    else
                    {
                        SerialNo = SelectedDevice.Remove(0, 15);
                        DeviceType = SelectedDevice.Contains("GLM 120") ? "GLM120" + "C_" : "GLM150" + "C_";
                    }
                    // strSerialNo is the text between the first and second 'x' of the remainder; a
                    // remainder with no 'x' makes index 1 throw, and that goes to the caller.
                    strSerialNo = SerialNo.Split('x')[1];
                }
                UpdateConnectionStatus(CONN_SUCCESS + SerialNo, false);
                UpdateActionStatus(string.Empty, false);

                // Hides the list, search area and search and cancel buttons and shows the grid;
                // OnCommand80aReceived uses the grid's visibility to tell that this switch already
                // happened.
                this.txtMode.Text = App.ResourceManager.GetString("SheetName");
                Dtgrid.Visibility = Visibility.Visible;
                rbtnDeviceLst.Visibility = Visibility.Hidden;
                Layer_1.Visibility = Visibility.Hidden;
                btnSearch.Visibility = Visibility.Hidden;
                btnCancel.Visibility = Visibility.Hidden;
                ConfigMenu.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// device discovery
        /// </summary>
        private void DeviceSearch()
        {
            try
            {
                // register event for receiving all peripherals devices
                BTCommunicationBridge.Instance.BluetoothDeviceFound += OnDeviceFound;
                // The stopwatch restarts right before discovery, so the later check measures the
                // discovery call plus the one-second pause.
                startDeviceDiscovery.Reset();
                startDeviceDiscovery.Start();

                // device discovery for bluetooth connection    
                BTCommunicationBridge.Instance.DiscoverBTDevices();
                Thread.Sleep(1000);

                // The follow-up checks run only past 20 seconds and when the search was not
                // cancelled: a 19.5-second discovery plus the pause gives 20.5 and enters, a
                // 5-second one does not.
                if (startDeviceDiscovery.ElapsedMilliseconds > 20000 && !m_BluetoothWorkerStopped)
                {
                    m_IsReady.Set();
                    startDeviceDiscovery.Stop();

                    if (IsWindows10())
                    {
                        // On the newer Windows path, a discovery without any callback, or an
                        // adapter flagged as not responding, is reported in a modal box; the flag
                        // is cleared first so one failure is reported once.
                        if (!BTCommunication.anyCallbackReceived)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                MessageBoxCustom alert = new MessageBoxCustom();
                                if (alert.Show(this, App.ResourceManager.GetString("BluetoothErrorIssue"), "Callback Error", MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
                                {
                                    // Returning on OK leaves the lambda, so the caption and button
                                    // reset below run only for another result.
                                    return;
                                }
                                txtBtnSearch.Text = SEARCHTXT;
                                btnSearch.IsEnabled = true;
                            });
                        }
                        else if (BTCommunication.adapterNotResponding == true)
                        {
                            BTCommunication.adapterNotResponding = false;

                            this.Dispatcher.Invoke(() =>
                            {
                                MessageBoxCustom alert = new MessageBoxCustom();
                                if (alert.Show(this, App.ResourceManager.GetString("BluetoothErrorIssue"), "Bluetooth adapter error", MessageBoxButton.OK, MessageBoxImage.Error)==MessageBoxResult.OK)
                                {
                                    return;
                                }
                                txtBtnSearch.Text = SEARCHTXT;
                                btnSearch.IsEnabled = true;
                            });
                        }
                    }
                    // With nothing found, search stays disabled while cancel and the search area
                    // are shown instead of the list.
                    if (AvailableDevices.Count == 0 && !m_BluetoothWorkerStopped)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            txtBtnSearch.Text = SEARCHTXT;
                            btnSearch.IsEnabled = false;
                            btnCancel.IsEnabled = true;
                            rbtnDeviceLst.Visibility = Visibility.Hidden;
                            if (Layer_1.Visibility == Visibility.Hidden)
                                Layer_1.Visibility = Visibility.Visible;
                        });
                    }
                }
            }
            catch (Exception discoverEx)
            {
                // Only the adapter error, matched by message text together with the flag, is
                // handled here; for any result other than OK the search is also cancelled. Other
                // errors go to the caller.
                if (discoverEx.Message.Contains("Bluetooth adapter did not respond. Please update your drivers.") && BTCommunication.adapterNotResponding == true)
                {
                    BTCommunication.adapterNotResponding = false;
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBoxCustom alert = new MessageBoxCustom();
                        if (alert.Show(this, App.ResourceManager.GetString("BluetoothErrorIssue"), "Bluetooth adapter error", MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
                        { 
                            return;
                        }
                        txtBtnSearch.Text = SEARCHTXT;
                        btnSearch.IsEnabled = true;
                        m_BluetoothWorkerStopped = true;
                        OnBTCancelClick(null,null);
                    });
                }
                else
                {
                    throw discoverEx;
                }
            }
        }

        /// <summary>
        /// Checking Windows Version
        /// </summary>
        /// <returns></returns>
        public bool IsWindows10()
        {
            // Both tests read the registry: the product name must start with Windows 10 and the
            // build be at least 15063, so Windows 10 Pro with build 19045 gives true and with
            // build 14393 gives false.
            using RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            string productName = (string)regKey.GetValue("ProductName");
            object currentBuildNumber = regKey.GetValue("CurrentBuildNumber");

            if (productName.StartsWith("Windows 10") && Convert.ToInt32(currentBuildNumber) >= 15063)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// creating the device list from exsisting list of all available paired and connected classic bluetooth devices 
        /// </summary>
        private void DeviceListWindow()
        {
            try
            {
                // With at least one device the list is shown at a fixed height and the caption
                // becomes connect; otherwise the empty-list message appears and the caption stays
                // on search.
                rbtnDeviceLst.ItemsSource = AvailableDevices;
                if (rbtnDeviceLst.Items.Count > 0)
                {
                    UpdateActionStatus(MSG_SELECTION, false);
                    rbtnDeviceLst.Height = 190;
                    rbtnDeviceLst.Visibility = Visibility.Visible;
                    Layer_1.Visibility = Visibility.Hidden;
                    txtBtnSearch.Text = CONNECTTXT;
                    btnSearch.IsEnabled = true;
                }
                else
                {
                    UpdateActionStatus(MSG_EMPTY_LIST, false);
                    txtBtnSearch.Text = SEARCHTXT;
                    btnSearch.IsEnabled = true;
                    rbtnDeviceLst.Visibility = Visibility.Hidden;
                }
                // Both the stored name and the selection are cleared so a connect needs a fresh
                // pick; the selection handler skips the null item, leaving SelectedDevice null.
                SelectedDevice = null;
                rbtnDeviceLst.SelectedItem = null;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// connect to device
        /// </summary>
        /// <returns>received device detail</returns>
        private bool ConnectBTDevice()
        {
            try
            {
                // The connected event and flag are set only after StartCommunication returns,
                // which releases the wait in BTDeviceConnection; with no selection it throws with
                // the selection prompt as message.
                if (SelectedDevice != null)
                {
                    BTCommunicationBridge.Instance.StartCommunication(SelectedDevice, downloadData, false);
                    m_WaitForDeviceConnected.Set();
                    m_IsConnected = true;
                    return true;
                }
                else
                {
                    throw new Exception(MSG_SELECTION);
                }
            }
            catch (SocketException SocketExObj)
            {
                // Every failure clears m_IsConnected before being rethrown to the caller.
                m_IsConnected = false;
                throw SocketExObj;
            }
            catch (FormatException FormatExObj)
            {
                m_IsConnected = false;
                throw FormatExObj;
            }
            catch (PlatformNotSupportedException PlatformNSPObj)
            {
                m_IsConnected = false;
                throw PlatformNSPObj;
            }
            catch (Exception Obj)
            {
                m_IsConnected = false;
                throw Obj;
            }
        }
        /// <summary>
        /// device selection change
        /// </summary>
        private void OnDeviceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item's text is stored; BluetoothMeasureStart later parses it for model and
            // serial number.
            if (rbtnDeviceLst.SelectedItem != null)
            {
                SelectedDevice = rbtnDeviceLst.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// minimize, maximize, restore and close buttons click events .
        /// </summary>
        private void OnWinMinimize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void OnWinMaximize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        private void OnWinRestore(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        private void OnWinClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnWinStateChanged(object sender, EventArgs e)
        {

            // Maximize and restore swap so only the useful one shows; minimized and normal windows
            // both show maximize.
            switch (WindowState)
            {
                case WindowState.Maximized:
                    btnMaximize.Visibility = Visibility.Collapsed;
                    btnRestore.Visibility = Visibility.Visible;
                    break;
                case WindowState.Minimized:
                    btnRestore.Visibility = Visibility.Collapsed;
                    btnMaximize.Visibility = Visibility.Visible;
                    break;
                default:
                    btnMaximize.Visibility = Visibility.Visible;
                    btnRestore.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void OnWinSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SizeToContent = SizeToContent.Width;
        }


        /// <summary>
        /// This function opens the Excel sheet
        /// </summary>
        private void OpenExcelSheet()
        {
            try
            {
                // The flag is set before anything is created, so a failed attempt is not retried
                // until a connect click clears it.
                if (!IsExcelAlreadyOpen)
                {
                    IsExcelAlreadyOpen = true;
                    // The ProgID lookup only checks that the spreadsheet application is
                    // registered; if not, a status message is shown and m_XlApp is left unchanged.
                    Type officeType = Type.GetTypeFromProgID("Excel.Application");
                    if (officeType == null)
                    {
                        UpdateActionStatus(ACTION_OPEN_EXCEL_NOT_INSTALLED, true);
                    }
                    else
                    {
                        // The instance comes from a fixed class ID; a workbook with one worksheet
                        // is added, the sheet renamed from the SheetName resource and the
                        // application made visible.
                        m_XlApp = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                        m_WorkBook = m_XlApp.Workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
                        m_WorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)m_WorkBook.Worksheets.get_Item(1);
                        m_WorkSheet.Name = App.ResourceManager.GetString("SheetName");
                        m_XlApp.Visible = true;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This method populates the measuzrement value in the excel sheet
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        private void PopulateExcel(string value,string unit)
        {
            try
            {
                // Writes value and unit into adjacent cells chosen from the active cell and the
                // last written position; Next gives the cell to the right, and the Select calls
                // move the active cell onto the written cells for the next call.
                if (m_XlApp.ActiveCell != null)
                {
                    m_Range = m_XlApp.ActiveCell;
                    row = m_Range.Row;
                    col = m_Range.Column;
                    // The first reading after a connect goes into the active cell with its unit to
                    // the right, and the unit cell is selected, as after every later reading.
                    if (IsFirstMeasure.Equals(0))
                    {
                        m_Range.Value = value;
                        m_Range = m_XlApp.ActiveCell.Next;
                        row = m_Range.Row;
                        col = m_Range.Column;
                        m_Range.Value = unit; 
                        m_Range.Select();
                        IsFirstMeasure++;
                    }
                    else
                    {
                        // Next-line layout: after a first pair in A1 and B1, LastUpdatedRow is 1
                        // and LastUpdatedCol 2, so the next pair goes to A2 and B2 and the one
                        // after to A3 and B3.
                        if (MnuNextLine.IsChecked) // enter down + new line
                        {
                            // The post-increment compares the old last row with the active row,
                            // then moves the target row down by one either way.
                            if (LastUpdatedRow++ == m_Range.Row)
                            {
                                row++;
                            }
                            for (int i = LastUpdatedRow; i <= LastUpdatedRow; i++)
                            {
                                m_Range = m_XlApp.Cells[i, (LastUpdatedCol - 1)];//first enry to previous col
                                m_Range.Select();
                                m_Range.Value = value;
                                m_Range = m_XlApp.Cells[i, LastUpdatedCol];//second enry to current col
                                m_Range.Select();
                                m_Range.Value = unit; 
                            }
                        }
                        else if (MnuLtoR.IsChecked) //Enter hit right + new line || enter right + down
                        {
                            // Left-to-right layout: when the active cell sits in the last written
                            // column the target column moves right, so with the unit just written
                            // and selected in column 4, the pair goes to columns 5 and 6.
                            if (LastUpdatedCol++ == m_Range.Column)
                            {
                                col++;
                            }
                            m_Range = m_XlApp.Cells[row, col];//first enry
                            m_Range.Select();
                            m_Range.Value = value;
                            m_Range = m_XlApp.ActiveCell.Next;
                            m_Range.Select();
                            m_Range.Value = unit;
                        }
                        else //Enter hit left (Reverse) + new line || enter  reverse , left
                        {
                            // Reverse layout: the same comparison moves the target column from the
                            // unit just written to two cells left of its value, and value and unit
                            // go there and into the next cell.
                            if (LastUpdatedCol++ == m_Range.Column)
                            {
                                col -= 3;
                            }
                            m_Range = m_XlApp.Cells[row, col];
                            m_Range.Select();
                            m_Range.Value = value;
                            m_Range = m_XlApp.ActiveCell.Next; //first enry
                            m_Range.Select();
                            m_Range.Value = unit; //second enry //
                        }
                    }
                    // The unit cell's position becomes the last written row and column that the
                    // next call compares against.
                    LastUpdatedRow = m_Range.Row;
                    LastUpdatedCol = m_Range.Column;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the whole file and removes the platform line-break sequence, so the text comes
        /// back on one line; lone line-feed characters stay.
        /// </summary>
        String ReadJsonFile(string path)
        {
            StreamReader r = new StreamReader(path);
            var dt = r.ReadToEnd().Replace(Environment.NewLine, "");
            r.Close();
            return dt;
        }

        /// <summary>
        /// Adds an inch mark and, outside inch-only mode, pads values under 10 with a zero: 5 gives
        /// 05" and 12 gives 12", while inch-only 5 gives 5".
        /// </summary>
        private string GetWholeNumberString(bool isOnlyInch, int whole)
        {
            string str = whole.ToString();
            
            if(!isOnlyInch && whole<10)
            {
                str = "0" + str;
            }

            return str+"\"";
        }
    }
}
