/*
 * Runs the background-worker and window handlers of the main window: a firmware upload loop, a
 * Bluetooth device search, a Bluetooth connect, window closing and closed, and bad device data.
 * The upload worker sends queued blocks one at a time. Between blocks it waits on m_IsReady and
 * m_IsClosing, and its completion handler turns the outcome into either m_IsClosing or
 * m_IsUploadingBlocksDone. The search and connect workers catch failures and store a message
 * constant in e.Result, which their completion handlers show. While no device is listed, the
 * search restarts itself, and connecting tears down any running search first. m_IsClosing is
 * shared: bad device data, upload failure or cancel, and window close all set it to end a pending
 * upload wait.
 */
namespace Ixdalin.GLM100C.UI
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Ixdalin.GLM100C.BTCommunicationHandler;
    using Ixdalin.GLM100C.CommunicationHandler;
    using Ixdalin.GLM100C.Logger;
    using Ixdalin.GLM100C.MTProtocolHandler;
    using InTheHand.Net.Bluetooth;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region "Update-Background Worker Threading Related Methods"

        /// <summary>
        /// Handles the DoWork event of the m_UpdateWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void OnUpdateWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionStart, string.Empty, string.Empty));
            }

            // Order matters: WaitAny returns 0 for m_IsReady and 1 for m_IsClosing, and the loop
            // below treats 1 as an abort.
            WaitHandle[] waitHandles = new WaitHandle[] { m_IsReady, m_IsClosing };
            // Dispatcher.Invoke runs this setup on the UI thread and blocks the worker until it
            // finishes, so the labels show the 1-based part number out of Manifest.parts.Count
            // before any block is sent. A failure here only shows the error status; the upload
            // still goes on.
            this.Dispatcher.Invoke(new Action(delegate
            {
                try
                {
                    this.m_UploadProgress.btnExit.IsEnabled = true;
                    this.m_UploadProgress.UploadProgressLabel = string.Format(MSG_UPLOAD_PART, m_PartNumber.ToString(), Manifest.parts.Count.ToString());
                    this.m_UploadProgress.FlashProgressLabel = MSG_FLASHING;
                }
                catch
                {
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, string.Empty, string.Empty));
                    }

                    UpdateActionStatus(MSG_ERROR, true);
                }
            }));

            try
            {
                // Block counts the blocks finished in this run and, with the remaining queue
                // length, gives the upload percentage.
                int Block = 0;
                Boolean bUpdateCanceled = false;
                // Runs until the bridge's send queue is empty; each pass sends at most one block
                // and then waits for a signal.
                while (CommunicationBridge.Instance.SendQueueCount != 0)
                {
                    // With a cancel pending, no block is sent, but the pass still reaches the wait
                    // below.
                    if (m_UpdateWorker.CancellationPending == true)
                    {
                        bUpdateCanceled = true;
                        e.Cancel = true;
                    }
                    else
                    {
                        // Both events are reset before the send so that a signal left over from an
                        // earlier block or part cannot satisfy the wait for this one.
                        m_IsClosing.Reset();
                        m_IsReady.Reset();
                        CommunicationBridge.Instance.UploadFirmwareBlockdata();
                    }

                    // Blocks until another handler sets m_IsReady or m_IsClosing;
                    // OnBadDataReceived, the completion handler and window close set m_IsClosing.
                    int waitResult = WaitHandle.WaitAny(waitHandles);
                    if (waitResult == 1)
                    {
                        // Thrown on purpose to jump to the ThreadInterruptedException handler
                        // below, which decides between cancelled and failed.
                        throw new ThreadInterruptedException();
                    }

                    if (m_UpdateWorker.CancellationPending == true)
                    {
                        bUpdateCanceled = true;
                        e.Cancel = true;
                    }
                    else
                    {
                        Block++;

                        // Integer percentage of done blocks over done plus remaining. Block is at
                        // least 1 here, so the divisor is never zero. Example: 3 blocks sent with
                        // 7 still queued gives 300 / 10 = 30.
                        int percent = ((Block * 100) / (Block + CommunicationBridge.Instance.SendQueueCount));
                        // Shows Progress Status
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            m_UploadProgress.UploadProgressPercent = percent;
                            this.m_UploadProgress.Refresh();
                        }));
                    }
                }

                // Exit is disabled once the block loop ends, so the progress window cannot be left
                // during the flash wait.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    m_UploadProgress.btnExit.IsEnabled = false;
                }));

                if (bUpdateCanceled == false)
                {
                    // m_PartNumber is 1-based, hence the index minus one; waitTime is used as a
                    // count of one-second sleeps.
                    int flashWaitTime = Manifest.parts[m_PartNumber - 1].waitTime;
                    for (int i = 1; i <= flashWaitTime; i++)
                    {
                        // Wait for Progress
                        System.Threading.Thread.Sleep(1000);
                        // Example: a waitTime of 4 gives 25, 50, 75 and 100. A waitTime of zero or
                        // less skips the loop, so nothing divides by zero.
                        int timePercent = i * 100 / flashWaitTime;

                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            m_UploadProgress.FlashProgressPercent = timePercent;
                            this.m_UploadProgress.Refresh();
                        }));
                    }

                    // Each part except the last gets its bars cleared and Exit re-enabled, so the
                    // next part starts from zero; the last part keeps its full bars.
                    if (m_PartNumber != Manifest.parts.Count)
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            m_UploadProgress.UploadProgressPercent = 0;
                            m_UploadProgress.FlashProgressPercent = 0;
                            m_UploadProgress.btnExit.IsEnabled = true;
                        }));
                    }
                }
            }
            catch (ThreadInterruptedException taskInterruptedException)
            {
                // A closing signal without a cancel request, such as after bad device data, fails
                // the upload; a cancel ends it as cancelled.
                if (m_UpdateWorker.CancellationPending == true)
                {
                    // Cancelled runs leave Result null, so the completion handler takes its
                    // cancelled branch rather than the error branch.
                    e.Cancel = true;
                }
                else
                {
                    e.Result = "Failed";
                }

                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.Exception, taskInterruptedException.Message, taskInterruptedException.StackTrace));
                }
            }
            catch
            {
                // Any other exception also sets a non-null Result, which the completion handler
                // treats as an error.
                e.Result = "Failed";

                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, string.Empty, string.Empty));
                }
            }

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionEnd, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the m_UpdateWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs" /> instance containing the event data.</param>
        private void OnUpdateWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionStart, string.Empty, string.Empty));
            }

            try
            {
                // Three outcomes: cancelled and failed runs both set m_IsClosing, and only a run
                // that is neither cancelled nor given a Result sets m_IsUploadingBlocksDone.
                if (e.Cancelled == true) //Task Cancelled
                {
                    m_IsClosing.Set();
                }
                else if (e.Result != null) // Error because of incorrect data
                {
                    // On failure all three bars are cleared and Exit is re-enabled, so the user
                    // can leave the progress window after the error is shown.
                    m_IsClosing.Set();
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        m_UploadProgress.btnExit.IsEnabled = true;
                        m_UploadProgress.FlashProgressPercent = 0;
                        m_UploadProgress.UploadProgressPercent = 0;
                        m_UploadProgress.DownloadProgressPercent = 0;
                        UpdateActionStatus(MSG_ERROR, true);
                    }));
                }
                else
                {
                    // Success signals m_IsUploadingBlocksDone for any thread waiting on it.
                    m_IsUploadingBlocksDone.Set();
                }
            }
            catch(System.Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.Exception, ex.Message, ex.StackTrace));
                }

                this.Dispatcher.Invoke(new Action(delegate
                {
                    UpdateActionStatus(MSG_ERROR, true);
                }));
            }

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionEnd, string.Empty, string.Empty));
            }
        }
        #endregion "Update-Background Worker Events"

        #region "Bluetooth-Background Worker Events"

        /// <summary>
        /// This method will search for avaliable bluetooth devices
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void OnBluetoothWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // sender is the worker running this handler; a cancel requested before the search
                // starts skips DeviceSearch and marks the run cancelled.
                if ((sender as BackgroundWorker).CancellationPending == true)
                {
                    // Exit the task, if already cancellation is triggered
                    e.Cancel = true;
                    return;
                }
                DeviceSearch();
                // startDeviceDiscovery is a stopwatch. After 20000 ms, which is 20 seconds, with
                // AvailableDevices still empty, the user is asked to switch the device on.
                // m_BluetoothWorkerStopped is set by the connect worker, so the prompt is skipped
                // once connecting has begun.
                if (!m_BluetoothWorkerStopped && startDeviceDiscovery.ElapsedMilliseconds > 20000 && AvailableDevices.Count == 0)
                {
                    // No device found yet, ask to turn on the device
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        UpdateActionStatus(MSG_BT_OFF_DEVICE, false);
                    }));
                    // Wait for device to be switched ON
                    Thread.Sleep(2000);
                }
            }
            catch (ThreadInterruptedException taskInterruptedException)
            {
                // An interruption is only logged. Result stays null, so the completion handler
                // shows no message and may start a new search.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, taskInterruptedException.Message, taskInterruptedException.StackTrace));
                }
            }
            catch (SocketException)
            {
                // When The device BT is switched off
                e.Result = MSG_BT_OFF_DEVICE;
                // Each failure path below stores a message constant in Result for
                // OnBluetoothWorkerRunWorkerCompleted and sets m_IsReady, releasing any thread
                // waiting on it.
                m_IsReady.Set();
            }
            catch (FormatException)
            {
                // When The device BT is switched off
                e.Result = MSG_BT_OFF_DEVICE;
                m_IsReady.Set();
            }
            catch (PlatformNotSupportedException)
            {
                // When the windows bluetooth is OFF in PC

                e.Result = MSG_BT_NOT_PC;
                m_IsReady.Set();
                // When the PC radio is off, the search button is re-enabled so a new search can be
                // started later.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    if (!btnSearch.IsEnabled)
                    {
                        btnSearch.IsEnabled = true;
                    }
                }));
            }
            catch (Exception exception)
            {
                // Other errors are sorted by message text: a message containing MSG_SELECTION, an
                // exact device-off literal, and anything else, which is reported as the PC lacking
                // support.
                if (exception.Message.Contains(MSG_SELECTION))
                {
                    e.Result = MSG_SELECTION;
                }
                else if (exception.Message.Equals("Please check if Bluetooth is ON in device")) 
                {
                    e.Result = MSG_BT_OFF_DEVICE;
                }
                else
                {
                   
                    // PC does not support Bluetooth LE
                    e.Result = MSG_BT_NOT_PC;
                }
                m_IsReady.Set();
            }
        }
        /// <summary>
        /// This method will connect to the selected bluetooth device
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void OnConnectBluetoothWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Stopping and resetting the stopwatch keeps the 20-second no-device prompt in the
                // search worker from firing while connecting.
                if (startDeviceDiscovery.IsRunning)
                {
                    startDeviceDiscovery.Stop();
                    startDeviceDiscovery.Reset();
                }

                // A running search is cancelled, unhooked and disposed before connecting. Removing
                // its completion handler keeps OnBluetoothWorkerRunWorkerCompleted from starting a
                // new search when no device was listed. The stopped flag covers a search handler
                // that is still running.
                if (m_BluetoothWorker != null && m_BluetoothWorker.IsBusy)
                {
                    m_BluetoothWorkerStopped = true;
                    m_BluetoothWorker.CancelAsync();
                    m_BluetoothWorker.RunWorkerCompleted -= OnBluetoothWorkerRunWorkerCompleted;
                    m_BluetoothWorker.DoWork -= OnBluetoothWorkerDoWork;
                    m_BluetoothWorker.Dispose();

                    // On Windows 10 the watcher is stopped; on other systems the BTCommunication
                    // connector is disposed instead, if one exists.
                    if (IsWindows10())
                    {
                        this.StopWatcher();
                    }
                    else if (BTCommunication.m_oBTConnector != null)
                    {
                        BTCommunication.m_oBTConnector.Dispose();
                    }
                    // With the field null, OnMainWinClosed skips unhooking a worker that is
                    // already released.
                    m_BluetoothWorker = null;
                }

                // After a device is chosen, no further found devices reach OnDeviceFound.
                CommunicationHandler.BTCommunicationBridge.Instance.BluetoothDeviceFound -= OnDeviceFound;

                Boolean bblnReturn = ConnectBTDevice();

                // The returned flag only goes to the console; failures reach the UI through the
                // exceptions caught below and Result.
                Console.WriteLine("Connected to selected device :" + bblnReturn.ToString());
            }
            catch (ThreadInterruptedException taskInterruptedException)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, taskInterruptedException.Message, taskInterruptedException.StackTrace));
                }
            }
            catch(SocketException)
            {
                // When The device BT is switched off
                e.Result = MSG_BT_OFF_DEVICE;
                // Each failure path stores a message constant in Result and sets
                // m_WaitForDeviceConnected, so a thread waiting for the connection is released
                // even without a completion.
                m_WaitForDeviceConnected.Set();
            }
            catch (FormatException)
            {
                // When The device BT is switched off
                e.Result = MSG_BT_OFF_DEVICE;
                m_WaitForDeviceConnected.Set();
            }
            catch (PlatformNotSupportedException)
            {
                // When the windows bluetooth is OFF in PC

                e.Result = MSG_BT_NOT_PC;
                m_WaitForDeviceConnected.Set();
            }
            catch (System.Exception ex)
            {
                if (ex.Message.Contains(MSG_SELECTION))
                {
                    e.Result = MSG_SELECTION;
                }
                else if (ex.Message.Equals("Please check if Bluetooth is ON in device"))
                {
                    e.Result = MSG_BT_OFF_DEVICE;
                }
                else if(ex.Message.Equals("Connection Closed with remote device") || ex.Message.Contains("The object has been closed."))
                {
                    //When GLM is switched OFF while conecting through BLE
                    e.Result = MSG_BT_OFF_DEVICE;
                }
                else
                {
                    // PC does not support Bluetooth LE
                    e.Result = MSG_BT_NOT_PC;
                }
                m_WaitForDeviceConnected.Set();
            }
        }
        /// <summary>
        /// This will triggered when bluetooth search completes
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs" /> instance containing the event data.</param>
        private void OnBluetoothWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Result is non-null only when the search handler caught an exception. The checks
                // run in order: MSG_BT_NOT_PC, MSG_SELECTION, device off, and any other text is
                // shown as it is. The wait cursor is restored in every branch except the selection
                // message.
                if (e.Result != null) // Error because of cancellation
                {
                    if (e.Result.ToString().Contains(MSG_BT_NOT_PC)) //Error
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UpdateActionStatus(MSG_BT_NOT_PC, true);
                            if (this.Cursor == System.Windows.Input.Cursors.Wait)
                            {
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                            }
                        }));
                    }
                    else if (e.Result.ToString().Contains(MSG_SELECTION))
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UpdateActionStatus(MSG_SELECTION, true);
                        }));
                    }
                    else if (e.Result.ToString().Contains(MSG_BT_OFF_DEVICE))
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UpdateActionStatus(MSG_BT_OFF_DEVICE, true);
                            if (this.Cursor == System.Windows.Input.Cursors.Wait)
                            {
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                            }
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UpdateActionStatus(e.Result.ToString(), true);
                            if (this.Cursor == System.Windows.Input.Cursors.Wait)
                            {
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                            }
                        }));
                    }
                }

                // With no device listed and BluetoothRadio.Default finding a radio, a new search
                // starts by calling the search click handler directly. Searching therefore repeats
                // until a device appears or the connect worker unhooks this handler.
                if (AvailableDevices.Count < 1)
                {
                    if (BluetoothRadio.Default != null) 
                    {
                      OnDeviceSearchClick(null, null);
                    }
                }              
            }
            catch (System.Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, ex.Message, ex.StackTrace));
                }
            }
        }
        /// <summary>
        /// Triggered when Bluetooth connect completes
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs" /> instance containing the event data.</param>
        private void OnConnectRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The result checks match those of the search completion, except for the
                // device-off case and the cursor, which is not restored here.
                if (e.Result != null) // Error because of cancellation
                {
                    if (e.Result.ToString().Contains(MSG_BT_NOT_PC)) //Error
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UpdateActionStatus(MSG_BT_NOT_PC, true);
                        }));
                    }
                    else if (e.Result.ToString().Contains(MSG_SELECTION))
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UpdateActionStatus(MSG_SELECTION, true);
                        }));
                    }
                    else if (e.Result.ToString().Contains(MSG_BT_OFF_DEVICE))
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            // If the device list is hidden and the selected name contains
                            // "GLM100", the view switches back to the device list with the connect
                            // text on the search button and marks the connection as failed;
                            // otherwise only the status message changes.
                            if (!this.rbtnDeviceLst.IsVisible && SelectedDevice.Contains("GLM100"))
                            {
                                this.Dtgrid.Visibility = System.Windows.Visibility.Hidden;
                                this.rbtnDeviceLst.Visibility = System.Windows.Visibility.Visible;
                                this.btnSearch.Visibility = System.Windows.Visibility.Visible;
                                this.txtBtnSearch.Text = CONNECTTXT;
                                this.btnCancel.Visibility = System.Windows.Visibility.Visible;
                                this.ConfigMenu.Visibility = System.Windows.Visibility.Hidden;
                                UpdateConnectionStatus(CONN_FAILED, true);
                            }
                            UpdateActionStatus(MSG_BT_OFF_DEVICE, true);
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UpdateActionStatus(e.Result.ToString(), true);
                        }));
                    }
                }
                // Set on every completion, success or failure, so any thread waiting for the
                // connect attempt is released.
                m_WaitForDeviceConnected.Set();
            }
            catch (System.Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, ex.Message, ex.StackTrace));
                }
            }
        }

        #endregion "Bluetooth ackground Worker Events"

        #region "Events"

        /// <summary>
        /// Method to handle Main Window closing event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CancelEventArgs" /> instance containing the event data.</param>
        private void OnMainWinClosing(object sender, CancelEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionStart, string.Empty, string.Empty));
            }

            // When m_IsAppClosing is already true, the save prompt and shutdown are skipped and
            // only the clipboard step runs.
            if (m_IsAppClosing == false)
            {
                // The save prompt is shown only when the grid has rows that are not yet saved.
                if ((Dtgrid.HasItems == true) && (m_IsDataSaved == false))
                {
                    try
                    {
                        if (m_IsHomeclicked == false)
                        {
                            MessageBoxCustom msgBOXForCameraClick = new MessageBoxCustom();
                            // Yes saves then closes, No closes without saving, and Cancel keeps
                            // the window open.
                            MessageBoxResult selection = msgBOXForCameraClick.Show(this, MSG_SAVE_CLOSEAPP_WARNING,
                                App.ResourceManager.GetString("Save"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                            // Rechecked after the prompt returns; if the flag became true
                            // meanwhile, the choice is ignored and the close goes ahead.
                            if (m_IsAppClosing == false)
                            {
                                if (selection == MessageBoxResult.Yes)
                                {
                                    // RaiseEvent runs the Save As click handlers synchronously, so
                                    // m_FileName and m_IsDataSaved reflect that save when they are
                                    // checked below.
                                    this.btnSaveAs.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                    if (m_IsAppClosing == false)
                                    {
                                        // Shuts down only if a file name is set and the save
                                        // succeeded. Otherwise, for example when the save is
                                        // abandoned, the close is cancelled and the data stays on
                                        // screen.
                                        if (String.IsNullOrEmpty(m_FileName) == false && m_IsDataSaved)
                                        {
                                            Application.Current.Shutdown();
                                        }
                                        else
                                        {
                                            e.Cancel = true;
                                        }
                                    }
                                }
                                else if (selection == MessageBoxResult.No)
                                {
                                    Application.Current.Shutdown();
                                }
                                else if (selection == MessageBoxResult.Cancel)
                                {
                                    e.Cancel = true;
                                }
                            }
                        }
                        else
                        {
                            // After Home was clicked no prompt is shown, and Close is called
                            // directly.
                            Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (App.EnableAppLogger)
                        {
                            App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, ex.Message, ex.StackTrace));
                        }
                    }
                }
                else
                {
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionEnd, string.Empty, string.Empty));
                    }
                    // With nothing to save, the application shuts down unless Home was clicked.
                    if (m_IsHomeclicked == false)
                    {
                        Application.Current.Shutdown();
                    }
                }
            }

            // Workaround for clipboard access exception because of clipboard data being placed in
            // wrong apartment state on Windows 7. The clipboard text is placed back before closing.
            try
            {
                // Writing the same Unicode text back places it again from this thread; an empty
                // clipboard or one without text is left as it is.
                object clipboardDataObject = System.Windows.Clipboard.GetData(DataFormats.UnicodeText);
                if (clipboardDataObject != null)
                {
                    System.Windows.Clipboard.SetData(DataFormats.UnicodeText, clipboardDataObject);
                }
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, ex.Message, ex.StackTrace));
                }
            }
            
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionEnd, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Handles the Closed event of the main window.
        /// This method will close the application.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnMainWinClosed(object sender, EventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionStart, string.Empty, string.Empty));
            }

            try
            {
                // m_IsClosing is set first so that an upload worker blocked in WaitAny wakes with
                // index 1 and stops before communication is closed.
                m_IsClosing.Set();
                m_Watcher.Stop();
                m_Watcher.Dispose();
                // Communication is closed through the dispatcher, on the UI thread.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    CommunicationBridge.Instance.CloseCommunication();
                }));
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, ex.Message, ex.StackTrace));
                }
            }

            //Bluetooth-Events
            BTCommunicationBridge.Instance.On80CmdDataReceived -= OnCommand80aReceived;
            // The bridges are reached through static Instance properties, so their events keep
            // references to this window's handlers. Removing them stops callbacks into a closed
            // window.
            BTCommunicationBridge.Instance.OnErrorDataReceived -= OnBTErrorDataReceived;
            BTCommunicationBridge.Instance.MeasurementDataReceived -= OnSingleMeasurementDataReceived;
            BTCommunicationBridge.Instance.SavedMeasurementDataReceived -= OnSavedMeasurementDataReceived;
            BTCommunicationBridge.Instance.MeasurementListReceived -= OnMeasurementListReceived;
            BTCommunicationBridge.Instance.OnBTDisConnect -= OnBluetoothDisconnect;

            // Unsubscribing from CommunicationBridge events
            CommunicationBridge.Instance.MeasurementListReceived -= OnMeasurementListReceived;
            CommunicationBridge.Instance.SerialInformationReceived -= OnSerialInformationReceived;
            CommunicationBridge.Instance.BadDataReceived -= OnBadDataReceived;
            CommunicationBridge.Instance.SignalHourGlassEvent -= OnSignalHourGlassEvent;
            CommunicationBridge.Instance.NoResponseReceivedEvent -= OnNoResponseReceivedEvent;
            CommunicationBridge.Instance.DeleteResponseReceivedEvent -= OnDeleteResponseReceivedEvent;
            CommunicationBridge.Instance.InvalidMTProtocolVersionReceived -= OnInvalidMTProtocolVersionInformationReceived;
            CommunicationBridge.Instance.DeviceUnitSettingsReceived -= OnDeviceUnitSettingsInformationReceived;
            CommunicationBridge.Instance.DeviceInfoResponseReceivedEvent -= OnDeviceInfoStringReceived;
            CommunicationBridge.Instance.UploadBlocksofPartReceivedEvent -= OnUploadBlocksReceivedEvent;
            CommunicationBridge.Instance.DownloadProgressEvent -= OnDownloadPercentReceivedEvent;

            // UpdateCheck and the progress window events are unhooked in the same way.
            UpdateCheck.OnUpdateActionStatusEvent -= OnUpdateActionStatus;
            m_UploadProgress.OnExitEvent -= OnProgressWindowExitEvent;

            // The upload worker is unhooked so that a late completion does not run the completion
            // handler against a closed window.
            m_UpdateWorker.DoWork -= OnUpdateWorkerDoWork;
            m_UpdateWorker.RunWorkerCompleted -= OnUpdateWorkerRunWorkerCompleted;
            // m_BluetoothWorker is null once the connect worker has released it, hence the check.
            if (null != m_BluetoothWorker)
            {
                m_BluetoothWorker.DoWork -= OnBluetoothWorkerDoWork;
                m_BluetoothWorker.RunWorkerCompleted -= OnBluetoothWorkerRunWorkerCompleted;
            }
            m_connectBluetoothWorker.DoWork -= OnConnectBluetoothWorkerDoWork;
            m_connectBluetoothWorker.RunWorkerCompleted -= OnConnectRunWorkerCompleted;
            m_UploadProgress.OnDoneEvent -= OnUploadProgressDoneEvent;

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionEnd, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Ons the bad data received.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BadDataEventArgs" /> instance containing the event data.</param>
        private void OnBadDataReceived(object sender, BadDataEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionStart, string.Empty, string.Empty));
            }
            // Set before any UI work so that an upload waiting in OnUpdateWorkerDoWork stops;
            // without a pending cancel, that upload ends as "Failed".
            m_IsClosing.Set();
            this.Dispatcher.Invoke(new Action(delegate
            {
                try
                {
                    // Runs on the UI thread: stops the bridge's request timer and restores the
                    // arrow cursor.
                    CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                    this.Cursor = Cursors.Arrow;
                    // A hidden progress window means no upload is on screen; only then are Get
                    // Data and the data controls re-enabled.
                    if (m_UploadProgress.Visibility == System.Windows.Visibility.Hidden)
                    {
                        btnGetData.IsEnabled = true;
                        EnableControls(Dtgrid.HasItems, false);
                    }
                    if (e.IsGenericError == true)
                    {
                        string actionStatus = string.Empty;
                        // Exact type comparisons, so subclasses do not match. For example,
                        // FileNotFoundException, a subclass of IOException, falls through to
                        // MSG_ERROR. Access denied and a missing port also mark the connection
                        // failed, while unavailable data only sets the status.
                        if (e.ExceptionInstance.GetType() == typeof(UnauthorizedAccessException))
                        {
                            actionStatus = ACTION_COMPORT_ACCESS_DENIED;
                            UpdateConnectionStatus(CONN_FAILED, true);
                        }
                        else if (e.ExceptionInstance.GetType() == typeof(System.IO.IOException))
                        {
                            actionStatus = ACTION_COMPORT_DOES_NOT_EXIST;
                            UpdateConnectionStatus(CONN_FAILED, true);
                        }
                        else if (e.ExceptionInstance.GetType() == typeof(DataNotAvailableException))
                        {
                            actionStatus = MSG_DATANOTAVAILABLE;
                        }
                        else
                        {
                            actionStatus = MSG_ERROR;
                        }

                        UpdateActionStatus(actionStatus, true);

                    }
                    else
                    {
                        // Errors that are not generic are reported as improper data.
                        string actionStatus = MSG_IMPROPER_DATA;
                        UpdateActionStatus(actionStatus, true);
                    }
                }
                catch(System.Exception ex)
                {
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.Exception, ex.Message, ex.StackTrace));
                    }

                    // The fallback repeats the cleanup without the progress-window check, so Get
                    // Data is re-enabled even during an upload.
                    CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                    this.Cursor = Cursors.Arrow;
                    btnGetData.IsEnabled = true;
                    EnableControls(Dtgrid.HasItems, false);
                    UpdateActionStatus(MSG_ERROR, true);
                }
            }));

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.FunctionEnd, string.Empty, string.Empty));
            }
        }
        #endregion "Events"
    }
}
