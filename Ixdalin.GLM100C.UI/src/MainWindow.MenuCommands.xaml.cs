/*
 * Handles the main window's menu and toolbar actions: exporting the grid's measurement rows to a
 * spreadsheet or a tab-delimited text file, copying them to the clipboard, erasing them from the
 * device, showing the About panel and starting a firmware update. It also handles events raised
 * during the update. Most click handlers hide the About panel, clear the action status, do their
 * work and then report the outcome through UpdateActionStatus. Their failures are caught and
 * turned into specific status messages rather than propagated. The delete and update handlers talk
 * to the device through the CommunicationBridge singleton. On serial failures they stop its
 * request timer and restore the controls. The update event handlers signal the shared m_IsReady
 * and m_IsClosing wait handles, and m_IsUpdateClicked records whether an update request went out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using SA = Ixdalin.GLM100C.CustomWindow;
using Ixdalin.GLM100C.CommunicationHandler;
using System.Windows.Controls;

namespace Ixdalin.GLM100C.UI
{
    ///<summary>
    /// This class handles the User Interface and user actions in the application
    /// Interacts with MTProtocol library
    ///</summary>
    public partial class MainWindow : Window
    {
        #region Event Handler Methods

        /// <summary>
        /// Opens the saved measurement data in Microsoft Excel
        /// Handles Open Excel click event of the MainWindow
        /// </summary>
        private void OnOpenExcelClick(object sender, RoutedEventArgs e)
        {
            // Entry, exit and error logging uses reflection on the running method to record its
            // declaring type and name. All of it is skipped when App.EnableAppLogger is false.
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            try
            {
                // OnAboutClick shows the About panel inside this window, so it is hidden again
                // before the export results are shown.
                if (showAboutWindow.IsVisible)
                {
                    showAboutWindow.Visibility = System.Windows.Visibility.Hidden;
                }

                // With no items source bound to the grid, the handler does nothing and shows no
                // status or message at all.
                if ((Dtgrid.ItemsSource) != null)
                {
                    UpdateActionStatus(string.Empty, false);

                    // Type.GetTypeFromProgID returns null when no COM class is registered under
                    // the Excel.Application ProgID. That lets a missing spreadsheet application be
                    // reported before any export is attempted.
                    if (Type.GetTypeFromProgID("Excel.Application") == null)
                    {
                        UpdateActionStatus(ACTION_OPEN_EXCEL_NOT_INSTALLED, true);
                    }
                    else
                    {
                        // Only visible columns contribute headers, in the grid's column order. For
                        // example, with three columns and the middle one collapsed, two headers
                        // are passed, while the grid itself supplies the row data.
                        List<string> headers = new List<string>();
                        foreach (System.Windows.Controls.DataGridColumn col in Dtgrid.Columns)
                        {
                            if (col.Visibility == Visibility.Visible)
                            {
                                headers.Add(col.Header.ToString());
                            }
                        }
                        // Unlike OnSaveAsClick, which passes true and the path the user chose,
                        // this call passes false and a fixed name. The data manager decides what
                        // that flag and name mean.
                        m_ObjDataManager.GenerateExcel(headers, Dtgrid, false, "GLM100C");
                        UpdateActionStatus(ACTION_OPEN_EXCEL_SUCCESS, false);
                        // Set only when GenerateExcel returns without throwing; any exception
                        // jumps to the catch and leaves the flag unchanged.
                        m_IsDataSaved = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the export path is logged and then reported twice: as an error
                // status and as a modal error box built from ErrorMsg().
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                UpdateActionStatus(ACTION_OPEN_EXCEL_FAILED, true);
                // Showing the error box is itself guarded, so a failure while displaying the
                // message cannot escape the event handler; that second failure is only logged.
                try
                {
                    MessageBoxCustom msgbox = new MessageBoxCustom();
                    msgbox.Show(this, ErrorMsg().ToString(), MSGBOX_ERR, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception exError)
                {
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, exError.Message, exError.StackTrace));
                    }
                }
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        /// <summary>
        /// Copies measurement data to clipboard
        /// Handles Copy clicked event of the MainWindow
        /// </summary>
        private void OnCopyClick(object sender, RoutedEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            try
            {
                if (showAboutWindow.IsVisible)
                {
                    showAboutWindow.Visibility = System.Windows.Visibility.Hidden;
                }
                // Clears any earlier result text before the copy starts, so a leftover success or
                // failure message is not shown alongside the new one.
                UpdateActionStatus(string.Empty, false);
                // Selecting every cell makes the copy cover all rows rather than only the user's
                // selection. The selection is left in place after the handler returns.
                Dtgrid.SelectAllCells();
                // IncludeHeader makes the copied text start with a header line. The mode stays set
                // on the grid for later copies, including ones the user makes with the keyboard.
                Dtgrid.ClipboardCopyMode = System.Windows.Controls.DataGridClipboardCopyMode.IncludeHeader;
                // Runs the built-in Copy command against the grid, so the DataGrid's own clipboard
                // formatting of the selected cells produces the text.
                System.Windows.Input.ApplicationCommands.Copy.Execute(null, Dtgrid);
                UpdateActionStatus(ACTION_COPY_SUCCESS, false);
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                UpdateActionStatus(ACTION_COPY_FAILED, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        /// <summary>
        /// Saves the measurement data in a selected location
        /// Supports saving as tab delimited file and in excel format
        /// Handles Save as clicked event of the MainWindow 
        /// </summary>
        private void OnSaveAsClick(object sender, RoutedEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            // Declared outside the try so the finally block can reach the writer if an exception
            // is thrown after it was opened.
            StreamWriter file = null;
            try
            {
                if (showAboutWindow.IsVisible)
                {
                    showAboutWindow.Visibility = System.Windows.Visibility.Hidden;
                }
                UpdateActionStatus(string.Empty, false);
                // m_FileName is a window field. It is cleared first, so if GetSaveFileName throws,
                // no earlier path stays in it.
                m_FileName = string.Empty;
                m_FileName = GetSaveFileName();

                // When no name comes back, nothing is written, m_IsDataSaved is left as it was,
                // and the status stays cleared.
                if (!string.IsNullOrEmpty(m_FileName))
                {
                    // The format is picked from the name alone. A name ending in txt is written as
                    // tab-delimited text, and any other name goes to the spreadsheet export. The
                    // check is case-sensitive, so a name ending in TXT takes the spreadsheet
                    // branch.
                    if (m_FileName.EndsWith("txt"))
                    {
                        // Each visible header is followed by a tab, so the line ends with a
                        // trailing tab. For example, headers No and Value give "No\tValue\t".
                        StringBuilder Headers = new StringBuilder();
                        foreach (System.Windows.Controls.DataGridColumn col in Dtgrid.Columns)
                        {
                            if (col.Visibility == Visibility.Visible)
                            {
                                Headers.Append(col.Header.ToString() + "\t");
                            }
                        }

                        StringBuilder columnValues = new StringBuilder();
                        // Each item is cast to MeasurementData, and every row writes the same five
                        // fields whatever the column visibility is. The header line lines up with
                        // the data only while exactly those five columns are the visible ones.
                        foreach (MeasurementData item in Dtgrid.Items)
                        {
                            // ColDate and ColTime are both DateTime values. Only the date part of
                            // the first and the time part of the second are written below.
                            DateTime date = item.ColDate, time = item.ColTime;

                            // The serial index goes through the m_ObjIntToString value converter,
                            // called directly with the current culture. Dates use the culture's
                            // short date pattern and times its long time pattern, so the same data
                            // produces different text under different regional settings.
                            columnValues.AppendLine(m_ObjIntToString.Convert(item.SerialNumIndex, typeof(int), null, System.Globalization.CultureInfo.CurrentCulture)+ "\t" +
                                item.ColMeasurementData + "\t" +
                                item.ColMeasurementUnitType + "\t" +
                                date.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern) + "\t" +
                                time.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern));
                        }

                        // The false argument overwrites any existing file instead of appending.
                        // Encoding.Unicode writes UTF-16 little-endian text, preceded by a byte
                        // order mark.
                        using (file = new StreamWriter(m_FileName, false, Encoding.Unicode))
                        {
                            file.WriteLine(Headers);
                            // Every row was added with AppendLine, and WriteLine adds one more
                            // line break, so the file ends with an empty line after the last
                            // measurement.
                            file.WriteLine(columnValues);
                            file.Close();
                        }
                    }
                    else
                    {
                        List<string> headers = new List<string>();

                        foreach (System.Windows.Controls.DataGridColumn col in Dtgrid.Columns)
                        {
                            if (col.Visibility == Visibility.Visible)
                            {
                                headers.Add(col.Header.ToString());
                            }
                        }

                        // Here the flag is true and the user's chosen path is passed, in contrast
                        // to the fixed name used by OnOpenExcelClick.
                        m_ObjDataManager.GenerateExcel(headers, Dtgrid, true, m_FileName);
                    }

                    // Reached for both formats only when writing completed without an exception.
                    // The catch below leaves m_IsDataSaved untouched.
                    UpdateActionStatus(ACTION_SAVE_SUCCESS, false);
                    m_IsDataSaved = true;
                }
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                UpdateActionStatus(ACTION_SAVE_FAILED, true);
                try
                {
                    MessageBoxCustom msgbox = new MessageBoxCustom();
                    msgbox.Show(this, ErrorMsg().ToString(), MSGBOX_ERR, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception exError)
                {
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, exError.Message, exError.StackTrace));
                    }
                }
            }
            finally
            {
                // The using block has already disposed the writer on the normal path. Closing an
                // already disposed StreamWriter has no further effect, so this only matters when
                // an exception left it open.
                if (file != null)
                {
                    file.Close();
                }
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Deletes the measurement data saved in the device memory
        /// Handles Delete button clicked event of the MainWindow
        /// </summary>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            try
            {
                if (showAboutWindow.IsVisible)
                {
                    showAboutWindow.Visibility = System.Windows.Visibility.Hidden;
                }
                UpdateActionStatus(string.Empty, false);
                // The erase needs an explicit Yes. Answering No returns at once, before any device
                // command and without the exit log entry.
                MessageBoxCustom msgbox = new MessageBoxCustom();
                // check for confirmation dialogbox result
                if (msgbox.Show(this, MSG_DELETE_WARNING, App.ResourceManager.GetString("Erase"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    //No , confirmation dialog is cancelled
                    return;
                }
                // Stays 0 when the grid is empty, so the clear request then covers the range 1 to
                // 0.
                int upperLimit = 0;
                //calculate the upper limit index
                if ((this.Dtgrid.Items.Count) > 0)
                {
                    // With rows present, the upper bound comes from GetMaxIndex, so the erase
                    // range runs from index 1 to that value.
                    upperLimit = this.GetMaxIndex();
                }
                // The wait cursor is set before talking to the device. Only the catch blocks below
                // restore the arrow cursor, so on success this method leaves the wait cursor in
                // place.
                this.Cursor = Cursors.Wait;
                // If this throws DeviceNotConnectedException, no clear command is sent, and the
                // first catch restores the cursor and the controls.
                CommunicationBridge.Instance.CheckIfDevicePresent();
                CommunicationBridge.Instance.ClearMeasurementList(1, upperLimit);
                // The status says the erase is in progress, not finished, because this handler
                // only sends the clear request.
                UpdateActionStatus(MSG_STATUS_ERASE_PROGRESS, false);
                // The button is disabled and dimmed to 0.4 opacity so the same erase cannot be
                // requested again while this one runs.
                this.btnDelete.IsEnabled = false;
                this.btnDelete.Opacity = 0.4;
            }
            catch (DeviceNotConnectedException ex)
            {
                // A missing device is the one failure here that does not stop the bridge's request
                // timer. The other three catches do stop it.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                this.Cursor = Cursors.Arrow;
                // Controls are re-enabled only if the grid still has rows. For example, with an
                // empty grid this passes false and the controls stay off.
                this.EnableControls((Dtgrid.HasItems), false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(MSG_DEVICE_NOTCONNECTED, true);
            }
            catch (UnauthorizedAccessException ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                // An access-denied error while the serial port is opened or used is reported as
                // the port being in use or locked, after the request timer is stopped.
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                this.Cursor = Cursors.Arrow;
                this.EnableControls((Dtgrid.HasItems), false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(ACTION_COMPORT_ACCESS_DENIED, true);
            }
            catch (IOException ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                // An IOException from the serial path is reported as the COM port not existing,
                // and the connection status is marked failed.
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                this.Cursor = Cursors.Arrow;
                this.EnableControls((Dtgrid.HasItems), false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(ACTION_COMPORT_DOES_NOT_EXIST, true);
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                // Any other failure leaves the connection status as it was and only reports that
                // the delete failed.
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                this.Cursor = Cursors.Arrow;
                this.EnableControls((Dtgrid.HasItems), false);
                UpdateActionStatus(ACTION_DELETE_FAILED, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        /// <summary>
        /// Displays the About screen
        /// Handles About button clicked event of the MainWindow
        /// </summary>
        private void OnAboutClick(object sender, RoutedEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so the panel is
            // visible by the time the exit is logged.
            this.Dispatcher.Invoke(new Action(() =>
            {
                UpdateActionStatus(string.Empty, false);
                showAboutWindow.Visibility = System.Windows.Visibility.Visible;
            }));

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Updates the device with the firmware
        /// Handles the UpdateFirmware button clicked event of the MainWindow
        /// </summary>
        private void OnUpdateFirmwareClick(object sender, RoutedEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            try
            {
                UpdateActionStatus(string.Empty, false);
                // Get Data and the other controls are switched off for the whole update. The catch
                // blocks below turn them back on, and so does OnProgressWindowExitEvent when the
                // progress window closes.
                btnGetData.IsEnabled = false;
                EnableControls(false, false);
                // The device check, port setup, start of communication and protocol version
                // request run in this order. The first call that throws ends the sequence, and the
                // matching catch undoes the UI changes.
                CommunicationBridge.Instance.CheckIfDevicePresent();
                CommunicationBridge.Instance.InitializeSerialPort();
                CommunicationBridge.Instance.StartCommunication();
                CommunicationBridge.Instance.RequestMTProtocolVersion();

                UpdateActionStatus(string.Empty, false);
                // The flag is set only after the version request was sent without an exception.
                // Every catch below sets it back to false.
                m_IsUpdateClicked = true;
            }
            catch (DeviceNotConnectedException ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                this.Cursor = Cursors.Arrow;
                // Unlike the other failures, a missing device leaves the request timer running and
                // only resets the UI and the connection status.
                m_IsUpdateClicked = false;
                btnGetData.IsEnabled = true;
                this.EnableControls((Dtgrid.HasItems), false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(MSG_DEVICE_NOTCONNECTED, true);
            }
            catch (UnauthorizedAccessException ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                // The request timer is stopped here because StartCommunication may already have
                // run before the failure.
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                m_IsUpdateClicked = false;
                this.Cursor = Cursors.Arrow;
                btnGetData.IsEnabled = true;
                this.EnableControls((Dtgrid.HasItems), false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(ACTION_COMPORT_ACCESS_DENIED, true);
            }
            catch (IOException ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                m_IsUpdateClicked = false;
                this.Cursor = Cursors.Arrow;
                btnGetData.IsEnabled = true;
                this.EnableControls((Dtgrid.HasItems), false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(ACTION_COMPORT_DOES_NOT_EXIST, true);
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                m_IsUpdateClicked = false;
                this.Cursor = Cursors.Arrow;
                btnGetData.IsEnabled = true;
                this.EnableControls((Dtgrid.HasItems), false);
                // The generic failure reports the get-measurement failure text and leaves the
                // connection status untouched.
                UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Handles event fired when DeviceGLMInfoString response is received
        /// </summary>
        void OnDeviceInfoStringReceived(object sender, DeviceInfoStringEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            // Signals m_IsReady to release code waiting for the device info response. The event
            // arguments are not read.
            m_IsReady.Set();
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Handles event fired when DeviceGLMUploadBlocks response is received
        /// </summary>
        void OnUploadBlocksReceivedEvent(object sender, EventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            try
            {
                // Setting the wait handle is guarded, so a failure here becomes an error status
                // instead of an exception raised back to the event source.
                m_IsReady.Set();
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Error, ex.Message, ex.StackTrace));
                }
                UpdateActionStatus(MSG_ERROR, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Handles event fired when progress window is exited
        /// </summary>
        void OnProgressWindowExitEvent(object sender, EventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            // m_IsClosing is set before the worker is cancelled, so code waiting on it sees the
            // window closing even if the worker has already finished.
            m_IsClosing.Set();
            // If it is running then Cancel the M_UpdateWorker.
            if (m_UpdateWorker.IsBusy)
            {
                // Cancel the asynchronous operation.
                m_UpdateWorker.CancelAsync();
            }
            // The update is marked as no longer requested, so later responses are not treated as
            // part of this update.
            m_IsUpdateClicked = false;
            this.Dispatcher.Invoke(new Action(() =>
            {
                btnGetData.IsEnabled = true;
                this.EnableControls((Dtgrid.HasItems), false);
                // The exit button's caption decides the message. If it still reads CANCELTXT, the
                // update was cut short and the device-not-updated error is shown.
                if (m_UploadProgress.btnExit.Content.ToString() == CANCELTXT)
                {
                    //Update the Status to MSG_DEVICE_NOT_UPDATED; 
                    UpdateActionStatus(MSG_DEVICE_NOT_UPDATED, true);
                }
                else
                {
                    // Any other caption clears the status text. The error flag is still passed as
                    // true here.
                    UpdateActionStatus(string.Empty, true);
                }
                // The progress view is hidden and the measurement grid is shown again, with the
                // mode label switched back to the list text.
                m_UploadProgress.Visibility = System.Windows.Visibility.Hidden;
                Dtgrid.Visibility = System.Windows.Visibility.Visible;
                txtMode.Text = LISTTXT;

            }));

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Handles event fired when update is done
        /// </summary>
        void OnUploadProgressDoneEvent(object sender, EventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Entry, string.Empty, string.Empty));
            }
            // Dispatcher.Invoke hides the OK button on the UI thread, because this event can be
            // raised from another thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                m_UploadProgress.btnOK.Visibility = System.Windows.Visibility.Hidden;
            }));
            // m_IsReady is signalled only after the button has been hidden, because
            // Dispatcher.Invoke waits for the delegate to finish.
            m_IsReady.Set();
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, Logger.AppEventType.Exit, string.Empty, string.Empty));
            }

        }

        /// <summary>
        /// Handles event fired during ActionStatus change
        /// </summary>
        void OnUpdateActionStatus(object sender, ActionStatusEventArgs e)
        {
            // Any status containing the MSGBOX_ERR text anywhere is shown as an error. The match
            // is an ordinal, case-sensitive substring check.
            if (e.Status.Contains(MSGBOX_ERR))
            {
                UpdateActionStatus(e.Status, true);
                return;
            }
            // Every other status from the event source is shown as a normal, non-error message.
            UpdateActionStatus(e.Status, false);
        }

        #endregion
    }
}
