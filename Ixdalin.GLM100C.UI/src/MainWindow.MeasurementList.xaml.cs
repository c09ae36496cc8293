/*
 * Handles the measurement list in the main window. It reacts to Bluetooth disconnects and Cancel
 * clicks, and turns saved and synced measurement packets from the device into MeasurementData rows
 * that are kept in MeasurementDataList and shown in Dtgrid. It also supports copying from the grid
 * and handles the menus for line skip, decimal digits and unit of measure. Device callbacks move
 * onto the UI thread with Dispatcher.Invoke before they touch the grid. The menu handlers write
 * Settings.Default flags and save them, and MeasurementDispSett reads those flags again for every
 * value it formats, so a menu change only affects rows built after it. Both receive handlers share
 * m_TempMeasurementData and MeasurementDataList.
 */
using Ixdalin.GLM100C.BTCommunicationHandler;
using Ixdalin.GLM100C.CommunicationHandler;
using Ixdalin.GLM100C.Logger;
using Ixdalin.GLM100C.MTProtocolHandler;
using Ixdalin.GLM100C.UI.Properties;
using InTheHand.Net.Bluetooth;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Forms = System.Windows.Forms;
using Task = System.Threading.Tasks.Task;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Occurs when the Bluetooth has disconneced.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnBluetoothDisconnect(object sender, EventArgs e)
        {
            // The disconnect event can arrive on a non-UI thread, so the whole reset runs
            // synchronously on the UI thread through the Dispatcher, because it changes grid,
            // label and button state.
            this.Dispatcher.Invoke(new Action(() =>
            {
                    // The grid is unbound and refreshed before the list is cleared, so it shows no
                    // stale rows. Emptying MeasurementDataList also makes the next saved
                    // measurement's serial number (Count + 1) start again at 1.
                    if (this.Dtgrid.ItemsSource != null)
                    {
                        this.Dtgrid.ItemsSource = null;
                    }

                    this.Dtgrid.Items.Refresh();
                    MeasurementDataList.Clear();
                    UpdateActionStatus(MSG_DEVICE_NOTCONNECTED, true);
                    this.BG_Buttons.Visibility = System.Windows.Visibility.Hidden;
                    UpdateConnectionStatus(CONN_FAILED, true);
                    // Bytes buffered from the dropped link are discarded, so a later connection
                    // does not begin by parsing leftovers from this one.
                    BTCommunication.ReceivedBytes.Clear();
            }));
        }

        /// <summary>
        /// Occurs when the Cancel button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnBTCancelClick(object sender, RoutedEventArgs e)
        {
                // The search counter and the discovery stopwatch are reset, and Stop plus Reset
                // zero the elapsed time, so the next search starts its timing from scratch.
                BTCommunication.searchCount = 0;
                if (startDeviceDiscovery.IsRunning)
                {
                    startDeviceDiscovery.Stop();
                    startDeviceDiscovery.Reset();
                }
                // Cancel has three outcomes. A running search worker is torn down. Otherwise, a
                // visible device list is hidden and the search screen comes back. Otherwise, the
                // window either returns to the Menu or shows Layer_1.
                if (this.m_BluetoothWorker != null && this.m_BluetoothWorker.IsBusy == true)
                {
                    // The UI is put back to match where the search stopped: from the device list
                    // it returns to the search layer, and from an in-progress search it re-enables
                    // the Search button and restores the normal cursor.
                    if (rbtnDeviceLst.Visibility == System.Windows.Visibility.Visible)
                    {
                        this.txtBtnSearch.Text = SEARCHTXT;
                        Layer_1.Visibility = System.Windows.Visibility.Visible;
                        rbtnDeviceLst.Visibility = System.Windows.Visibility.Hidden;
                        UpdateActionStatus(MSG_CONNECT_GLM, false);
                    }
                    else
                    {
                        this.btnSearch.IsEnabled = true;
                        this.Cursor = Cursors.Arrow;
                        UpdateActionStatus(MSG_CONNECT_GLM, false);
                    }
                    // The stop flag is set and cancellation is requested before the DoWork and
                    // RunWorkerCompleted handlers are detached and the worker is disposed, so the
                    // handlers no longer respond to this worker.
                    m_BluetoothWorkerStopped = true;
                    m_BluetoothWorker.CancelAsync();
                    m_BluetoothWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnBluetoothWorkerRunWorkerCompleted);
                    m_BluetoothWorker.DoWork -= new DoWorkEventHandler(OnBluetoothWorkerDoWork);
                    this.m_BluetoothWorker.Dispose();
                    // On Windows 10 discovery runs through a watcher that must be stopped. On
                    // other versions the BTCommunication connector is disposed instead, but only
                    // if it exists.
                    if (IsWindows10())
                        StopWatcher();
                    else if (BTCommunication.m_oBTConnector != null)
                        BTCommunication.m_oBTConnector.Dispose();
                    // Nulling the field makes the busy check fail on the next Cancel click. The
                    // early return keeps the navigation logic below from also running on this
                    // click.
                    m_BluetoothWorker = null;
                    return;
                }
                if (rbtnDeviceLst.Visibility == System.Windows.Visibility.Visible)
                {
                    this.txtBtnSearch.Text = SEARCHTXT;
                    Layer_1.Visibility = System.Windows.Visibility.Visible;
                    rbtnDeviceLst.Visibility = System.Windows.Visibility.Hidden;
                    UpdateActionStatus(MSG_CONNECT_GLM, false);
                }

                else
                {
                    // When Layer_1 is already visible, Cancel acts as Home. It resets
                    // IsExcelAlreadyOpen, sets m_IsHomeclicked, opens a new Menu window and closes
                    // this one. Otherwise it only brings Layer_1 back into view.
                    if (Layer_1.Visibility == Visibility.Visible)
                    {
                        IsExcelAlreadyOpen = false;
                        m_IsHomeclicked = true;
                        Menu menu = new Menu();
                        menu.Show();
                        this.Close();
                    }
                    else
                        Layer_1.Visibility = System.Windows.Visibility.Visible;

                }
        }

        /// <summary>
        /// Called when [saved measurement data received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="BTSavedMeasurementDataEventArgs"/> instance containing the event data.</param>
        private void OnSavedMeasurementDataReceived(object sender, BTSavedMeasurementDataEventArgs e)
        {
            // The device event may fire off the UI thread, so all parsing and grid updates run
            // inside Dispatcher.Invoke. Packets whose MeasurementType is NULL are ignored
            // completely, with no row and no button change.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (e.MeasurementData.MeasurementType != MeasurementUnitType.NULL)
                    {

                        var liveData = string.Empty;
                        // Each packet gets a new row object. Its serial number is one past the
                        // current list size, so with 4 rows already listed the new one is numbered
                        // 5. The field is shared with OnMeasurementListReceived.
                        m_TempMeasurementData = new MeasurementData();
                        m_TempMeasurementData.SerialNumIndex = MeasurementDataList.Count + 1;
                        if (e.MeasurementData.MeasurementType != MeasurementUnitType.ANGLE &&
                            e.MeasurementData.MeasurementType != MeasurementUnitType.TILT)
                        {
                            // For distance, area and volume types, MeasurementDispSett returns
                            // "number unit", for example "1.50 m". Splitting on the single space
                            // puts the number in the data column and the unit text in the unit
                            // column.
                            liveData = MeasurementDispSett(e.MeasurementData.Result, e.MeasurementData.MeasurementType);
                            var liveDatas = liveData.Split(' ');
                            m_TempMeasurementData.ColMeasurementData = liveDatas[0];
                            m_TempMeasurementData.ColMeasurementUnitType = liveDatas[1];

                            // On devices other than GLM50, a row is kept in
                            // TempmeasurementDataList120 only if the Result's string form has no
                            // "E". The branch below reads that list back.
                            if (!SelectedDevice.Contains("GLM50"))
                            {
                                if (!(e.MeasurementData.Result.ToString().Contains("E")))
                                    TempmeasurementDataList120.Add(m_TempMeasurementData);
                            }
                        }
                        else
                        {
                            // Angle and tilt values are converted to m_AngleUnit first. In percent
                            // mode the value is rounded to an integer and kept if it lies in
                            // -999..999, with m_IsPercent cleared. Otherwise it is recomputed in
                            // degrees and rounded, and m_IsPercent is set. For example, 1200.4
                            // percent rounds to 1200, which is out of range, so the degree value
                            // is shown instead.
                            liveData = GetAngleData(m_AngleUnit, e.MeasurementData.Result).ToString();
                            if (m_AngleUnit == AngleUnitType.PERCENT)
                            {
                                int intresult = (int)Math.Round(Convert.ToDouble(liveData));
                                if (intresult <= 999 && intresult >= -999)
                                {
                                    m_IsPercent = false;
                                }
                                else
                                {
                                    liveData = GetAngleData(AngleUnitType.DEGREE, e.MeasurementData.Result).ToString();
                                    intresult = (int)Math.Round(Convert.ToDouble(liveData));
                                    m_IsPercent = true;
                                }
                                liveData = intresult.ToString();
                            }
                            else
                            {
                                // In degree mode the raw Result is used. Values at or above
                                // CONVERSIONFACTOR_CENTIMETER, or at or below -100, are rounded to
                                // a whole number, so -100.4 becomes "-100". Smaller values keep
                                // one decimal in the current culture, so 45.27 becomes "45.3". Any
                                // other angle unit always gets one decimal.
                                if (m_AngleUnit == AngleUnitType.DEGREE)
                                {
                                    if (e.MeasurementData.Result >= CONVERSIONFACTOR_CENTIMETER || e.MeasurementData.Result <= -100)
                                    {
                                        liveData = ((int)Math.Round(Convert.ToDouble(e.MeasurementData.Result))).ToString();
                                    }
                                    else
                                        liveData = string.Format(CultureInfo.CurrentCulture, "{0:0.0}", e.MeasurementData.Result);
                                }
                                else
                                    liveData = string.Format(CultureInfo.CurrentCulture, "{0:0.0}", e.MeasurementData.Result);
                            }
                            m_TempMeasurementData.ColMeasurementData = liveData;
                            // Angle rows take their unit text from ConvertToMeasurementString,
                            // using the type and device configuration, instead of the length-unit
                            // settings that MeasurementDispSett reads.
                            m_TempMeasurementData.ColMeasurementUnitType = ConvertToMeasurementString(e.MeasurementData.MeasurementType, e.MeasurementData.DeviceConfigType); ;

                            if (!SelectedDevice.Contains("GLM50"))
                            {
                                if (!(e.MeasurementData.Result.ToString().Contains("E")))
                                    TempmeasurementDataList120.Add(m_TempMeasurementData);
                            }
                        }
                        // GLM50 rows are stamped with the local clock and added straight away.
                        // Other devices use the device's timestamp, and a row is added only when
                        // its Result string contains "E" and a buffered entry exists. In that case
                        // the value, unit and serial number are taken from the last buffered
                        // entry, so rows without "E" only ever appear through a later "E" packet.
                        if(SelectedDevice.Contains("GLM50"))
                        {
                             m_TempMeasurementData.ColDate = DateTime.Now;
                             m_TempMeasurementData.ColTime = DateTime.Now;
                        MeasurementDataList.Add(m_TempMeasurementData);

                        // The grid is bound to a plain list that raises no change events.
                        // Rebinding and calling Items.Refresh make the new row show up, and
                        // selecting the last item marks it for scrolling.
                        Dtgrid.ItemsSource = MeasurementDataList;
                        Dtgrid.Items.Refresh();
                        this.Dtgrid.SelectedValue = MeasurementDataList[MeasurementDataList.Count - 1];

                        }
                        else
                        {
                             m_TempMeasurementData.ColDate = e.MeasurementData.MeasurementDateTime.Date;
                             m_TempMeasurementData.ColTime = e.MeasurementData.MeasurementDateTime;
                            if ((e.MeasurementData.Result.ToString().Contains("E")) && (TempmeasurementDataList120.Count > 0))
                            {
                                m_TempMeasurementData.ColMeasurementData = TempmeasurementDataList120.LastOrDefault<MeasurementData>().ColMeasurementData;
                                m_TempMeasurementData.ColMeasurementUnitType = TempmeasurementDataList120.LastOrDefault<MeasurementData>().ColMeasurementUnitType;
                                m_TempMeasurementData.SerialNumIndex = TempmeasurementDataList120.LastOrDefault<MeasurementData>().SerialNumIndex;
                                MeasurementDataList.Add(m_TempMeasurementData);

                                Dtgrid.ItemsSource = MeasurementDataList;
                                Dtgrid.Items.Refresh();
                                this.Dtgrid.SelectedValue = MeasurementDataList[MeasurementDataList.Count - 1];


                            }

                        }

                        // The layout is updated before ScrollIntoView, so the container for the
                        // newly added row exists when the grid scrolls to it.
                        this.Dtgrid.UpdateLayout();
                        this.Dtgrid.ScrollIntoView(this.Dtgrid.SelectedValue);

                        UpdateActionStatus(string.Empty, false);
                        // Get Data and About are enabled at full opacity only when the grid row
                        // count reaches MTProtocol.m_lastSavedMeasurementIndex. For example, with
                        // an index of 10 and 7 rows listed, both stay disabled at 0.4 opacity
                        // until more rows arrive.
                        if (this.Dtgrid.Items.Count >= MTProtocol.m_lastSavedMeasurementIndex)
                        {
                            this.btnGetData.IsEnabled = true;
                            this.btnGetData.Opacity = 1.0;
                            btnAbout.IsEnabled = true;
                            btnAbout.Opacity = 1.0;
                        }
                        else
                        {
                            this.btnGetData.IsEnabled = false;
                            this.btnGetData.Opacity = 0.4;
                            btnAbout.IsEnabled = false;
                            btnAbout.Opacity = 0.4;
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Errors are logged and only the cursor is restored. The grid and the buttons
                    // keep whatever state the failed packet left.
                    if (App.EnableAppLogger)
                    {
                        App.appLogger.LogAppData(new
                            ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                MethodBase.GetCurrentMethod().Name,
                                AppEventType.Error, exp.Message, exp.StackTrace));
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Cursor = Cursors.Arrow;
                    }));
                }

                // The Exit log entry is written after the try block, so it is recorded whether or
                // not processing failed.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new
                        ApplicationLogger.ApplicationEvent(
                            MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name,
                            AppEventType.Exit, string.Empty, string.Empty));
                }
            }));
        }

        /// <summary>
        /// Called when [measurement list data received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MeasurementListDataEventArgs"/> instance containing the event data.</param>
        private void OnMeasurementListReceived(object sender, MeasurementListDataEventArgs e)
        {
            // The outer try catches failures from the Dispatcher call itself. The inner try
            // catches failures while building rows and restores the controls in a usable state.
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // A packet with list index 0 and a nonzero float value is held in
                        // m_TempMeasurementData instead of being added right away. Any other
                        // packet is converted and added. Once the list has at least one row, the
                        // next such packet is appended only if its ColIndex differs from the last
                        // row's, and the loop stops either way. So when the list starts empty, at
                        // most two of these rows are added per call.
                        foreach (SyncContainerPacket measurement in e.MeasurementListData)
                        {
                            if (measurement.MeasurementListIndex == 0 && measurement.FloatMeasurement != 0)
                            {
                                m_TempMeasurementData = new MeasurementData();
                                m_TempMeasurementData = GetMeasurementData(measurement);
                            }
                            else
                            {
                                // Before another packet is added, any copy of the held index-0
                                // entry already in the list is removed, so it is not left in the
                                // middle of the rows.
                                if (m_TempMeasurementData != null && m_TempMeasurementData.ColIndex == 0 && m_TempMeasurementData.ColFloatMeasurementData != 0 && MeasurementDataList.Contains(m_TempMeasurementData))
                                {
                                    var tempIndex = MeasurementDataList.IndexOf(m_TempMeasurementData);
                                    MeasurementDataList.RemoveAt(tempIndex);
                                }

                                var currentMeasurement = GetMeasurementData(measurement);
                                if (MeasurementDataList.Count >= 1)
                                {
                                    if (MeasurementDataList.Last().ColIndex == currentMeasurement.ColIndex)
                                        break;
                                    else
                                    {
                                        MeasurementDataList.Add(currentMeasurement);
                                        break;
                                    }
                                }
                                else
                                    MeasurementDataList.Add(currentMeasurement);
                            }
                        }

                        // The held index-0 measurement is appended after the loop, so it ends up
                        // after any rows added in this call.
                        if (m_TempMeasurementData != null && m_TempMeasurementData.ColIndex == 0 && m_TempMeasurementData.ColFloatMeasurementData != 0)
                            MeasurementDataList.Add(m_TempMeasurementData);
                    }
                    catch (Exception exp)
                    {
                        if (App.EnableAppLogger)
                        {
                            App.appLogger.LogAppData(
                                new ApplicationLogger.ApplicationEvent(
                                    MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                    MethodBase.GetCurrentMethod().Name,
                                    AppEventType.Error, exp.Message, exp.StackTrace));
                        }
                        // On failure the cursor is reset and Get Data is re-enabled.
                        // EnableControls receives whether the grid still has rows, and the failure
                        // message is shown as an error.
                        this.Cursor = Cursors.Arrow;
                        this.btnGetData.IsEnabled = true;
                        EnableControls(Dtgrid.HasItems, false);
                        UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
                    }
                }));
            }
            catch (Exception exp)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(
                        new ApplicationLogger.ApplicationEvent(
                            MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name,
                            AppEventType.Error, exp.Message, exp.StackTrace));
                }
                this.Cursor = Cursors.Arrow;
                UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
            }

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(
                        MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        /// <summary>
        /// Decides whether the grid's context menu can appear for this right-click.
        /// </summary>
        private void OnDtgridMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(
                        MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Enter, string.Empty, string.Empty));
            }
            //For Disables the Copy menu in right click if no data
            Border border = e.OriginalSource as Border;
            // The Copy context menu is made visible only when the click landed on a Border or
            // TextBlock inside the grid and the grid has rows. A click on any other element, or on
            // an empty grid, hides it.
            TextBlock tblock = e.OriginalSource as TextBlock;
            if (border != null || tblock != null)
            {
                if (Dtgrid.HasItems)
                {
                    cxtMenu.Visibility = Visibility.Visible;
                }
                else
                {
                    cxtMenu.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                cxtMenu.Visibility = Visibility.Hidden;
            }

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(
                        MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        /// <summary>
        /// Handles the Copy menu item on the grid.
        /// </summary>
        private void OnCopyMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Enter, string.Empty, string.Empty));
            }
            // The status is cleared first, the copy runs through SetDataGridClipboardCopyMode, and
            // the success message is then shown without checking the copy's result.
            UpdateActionStatus(string.Empty, false);
            SetDataGridClipboardCopyMode();
            UpdateActionStatus(ACTION_COPY_SUCCESS, false);

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Exit, string.Empty, string.Empty));
            }
        }


        /// <summary>
        /// Watches keys before the grid handles them, to catch Ctrl+C.
        /// </summary>
        private void OnDtgridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Enter, string.Empty, string.Empty));
            }
            // The modifier state must equal Control exactly, so Ctrl+C matches but Ctrl+Shift+C
            // does not. e.Handled is left unset, so the key still reaches the grid after this
            // handler runs.
            ModifierKeys ctrlKey = Keyboard.PrimaryDevice.Modifiers;

            if (e.Key == Key.C && ctrlKey == ModifierKeys.Control)
            {
                SetDataGridClipboardCopyMode();
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        /// <summary>
        /// Runs for each cell copied from the date column, to format what goes to the clipboard.
        /// </summary>
        private void OnDataGridTextDateColumnCopyingCellClipboardContent(object sender, System.Windows.Controls.DataGridCellClipboardEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Enter, string.Empty, string.Empty));
            }
            // When the column's clipboard binding has a StringFormat, the copied value is
            // formatted with it in the current culture, so "{0:0.00}" applied to 1.5 gives "1.50".
            // Without a binding or a format, the content is copied unchanged.
            if (e.Column.ClipboardContentBinding != null && !string.IsNullOrEmpty(e.Column.ClipboardContentBinding.StringFormat))
            {
                e.Content = string.Format(e.Column.ClipboardContentBinding.StringFormat, e.Content);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name,
                        AppEventType.Exit, string.Empty, string.Empty));
            }
        }
        // Function for set the Bluetooth Settings

        private void SetBlueToothSettings()
        {
            // Copies each saved menu flag onto its menu item's check state, so the menus show the
            // settings that MeasurementDispSett and the line-skip logic read.
            MnuManualClick.IsChecked = Settings.Default.MnuManual;
            MnuSingleDigit.IsChecked = Settings.Default.MnuSingleDigit;
            MnuDoubleDigits.IsChecked = Settings.Default.MnuDoubleDigits;
            MnuThreeDigits.IsChecked = Settings.Default.MnuThreeDigits;
            MnuMeter.IsChecked = Settings.Default.MnuMeter;
            MnuCM.IsChecked = Settings.Default.MnuCM;
            MnuMM.IsChecked = Settings.Default.MnuMM;
            MnuInch.IsChecked = Settings.Default.MnuInch;
            MnuFeet.IsChecked = Settings.Default.MnuFeet;
            MnuTaiFeet.IsChecked = Settings.Default.MnuTaiFeet;
            MnuLtoR.IsChecked = Settings.Default.MnuLtoR;
            MnuNextLine.IsChecked = Settings.Default.MnuNextLine;
            MnuAutomaticUpdate.IsChecked = Settings.Default.MnuAutomaticUpdate;
        }
        // Function to hold the data on desired conversion used for displaying on UI
        private string MeasurementDispSett(float value, MeasurementUnitType unit)
        {
            // Converts a device value into display text made of a number, a space and a unit.
            // Callers rely on that single space to split the two parts.
            var formattedValue = string.Empty;
            string formatUnit = string.Empty;
            // The display unit is the first set flag in the order centimeter, millimeter, feet,
            // inch, Tai feet, with meter used when none is set. If both MnuCM and MnuFeet are set,
            // centimeters win.
            var unitMeasurement = Settings.Default.MnuCM ? "centimeter" : Settings.Default.MnuMM ? "millimeter" : Settings.Default.MnuFeet ? "feet" : Settings.Default.MnuInch ? "inch" : Settings.Default.MnuTaiFeet ? "taifeet" : "meter";
            Double displayresult = 0;
            // Area and volume values stay in m² and m³ for meter, centimeter and millimeter
            // settings. Feet and inch both give ft² and ft³, using the feet factor squared or
            // cubed. Tai feet uses its own factor. Only plain lengths are converted to cm, mm or
            // inch.
            switch (unitMeasurement)
            {
                case "meter":
                    if (unit == MeasurementUnitType.AREA || unit == MeasurementUnitType.PYTHAGORASAREA)
                    {
                        displayresult = value;
                        formatUnit = "m" + '\u00B2';
                    }
                    else if (unit == MeasurementUnitType.CUBOID)
                    {
                        displayresult = value;
                        formatUnit = "m" + '\u00B3';
                    }
                    else
                    {
                        displayresult = value;
                        formatUnit = "m";
                    }
                    break;

                case "centimeter":
                    if (unit == MeasurementUnitType.AREA || unit == MeasurementUnitType.PYTHAGORASAREA)
                    {
                        displayresult = value;
                        formatUnit = "m" + '\u00B2';
                    }
                    else if (unit == MeasurementUnitType.CUBOID)
                    {
                        displayresult = value;
                        formatUnit = "m" + '\u00B3';
                    }
                    else
                    {
                        displayresult = (value * CONVERSIONFACTOR_CENTIMETER);
                        formatUnit = DISPLAYUNIT_CENTIMETER;
                    }
                    break;

                case "millimeter":
                    if (unit == MeasurementUnitType.AREA || unit == MeasurementUnitType.PYTHAGORASAREA)
                    {
                        displayresult = value;
                        formatUnit = "m" + '\u00B2';
                    }
                    else if (unit == MeasurementUnitType.CUBOID)
                    {
                        displayresult = value;
                        formatUnit = "m" + '\u00B3';
                    }
                    else
                    {
                        displayresult = (value * CONVERSIONFACTOR_MILLIMETER);
                        formatUnit = DISPLAYUNIT_MILLIMETER;
                    }
                    break;

                case "feet":
                    if (unit == MeasurementUnitType.AREA || unit == MeasurementUnitType.PYTHAGORASAREA)
                    {
                        displayresult = (value * CONVERSIONFACTOR_FEET * CONVERSIONFACTOR_FEET);
                        formatUnit = DISPLAYUNIT_FEET + '\u00B2';
                    }
                    else if (unit == MeasurementUnitType.CUBOID)
                    {
                        displayresult = (value * CONVERSIONFACTOR_FEET * CONVERSIONFACTOR_FEET * CONVERSIONFACTOR_FEET);
                        formatUnit = DISPLAYUNIT_FEET + '\u00B3';
                    }
                    else
                    {
                        displayresult = (value * CONVERSIONFACTOR_FEET);
                        formatUnit = DISPLAYUNIT_FEET;
                    }
                    break;

                case "inch":
                    if (unit == MeasurementUnitType.AREA || unit == MeasurementUnitType.PYTHAGORASAREA)
                    {
                        displayresult = (value * CONVERSIONFACTOR_FEET * CONVERSIONFACTOR_FEET);
                        formatUnit = DISPLAYUNIT_FEET + '\u00B2';
                    }
                    else if (unit == MeasurementUnitType.CUBOID)
                    {
                        displayresult = (value * CONVERSIONFACTOR_FEET * CONVERSIONFACTOR_FEET * CONVERSIONFACTOR_FEET);
                        formatUnit = DISPLAYUNIT_FEET + '\u00B3';
                    }
                    else
                    {
                        displayresult = (value * CONVERSIONFACTOR_INCH);
                        formatUnit = DISPLAYUNIT_INCH;
                    }
                    break;

                case "taifeet":
                    if (unit == MeasurementUnitType.AREA || unit == MeasurementUnitType.PYTHAGORASAREA)
                    {
                        displayresult = (value * CONVERSIONFACTOR_TAIFEET * CONVERSIONFACTOR_TAIFEET);
                        formatUnit = "尺" + '\u00B2';
                    }
                    else if (unit == MeasurementUnitType.CUBOID)
                    {
                        displayresult = (value * CONVERSIONFACTOR_TAIFEET * CONVERSIONFACTOR_TAIFEET * CONVERSIONFACTOR_TAIFEET);
                        formatUnit = "尺" + '\u00B3';
                    }
                    else
                    {
                        displayresult = (value * CONVERSIONFACTOR_TAIFEET);
                        formatUnit = "尺";
                    }
                    break;

                default:
                    if (unit == MeasurementUnitType.AREA || unit == MeasurementUnitType.PYTHAGORASAREA)
                    {
                        displayresult = value;
                        formatUnit = "m" + '\u00B2';
                    }
                    else if (unit == MeasurementUnitType.CUBOID)
                    {
                        displayresult = value;
                        formatUnit = "m" + '\u00B3';
                    }
                    else
                    {
                        displayresult = value;
                        formatUnit = "m";
                    }
                    break;
            }

            // Digits follow MnuSingleDigit, then MnuDoubleDigits, and fall back to three when
            // neither is set. For example, 1.5 m becomes "1.5 m", "1.50 m" or "1.500 m". No
            // culture is passed, so the decimal separator follows the current culture, which does
            // not affect the split on the space.
            formattedValue = Convert.ToString((Settings.Default.MnuSingleDigit ? string.Format("{0:0.0}", displayresult)
                : Settings.Default.MnuDoubleDigits ? string.Format("{0:0.00}", displayresult) : string.Format("{0:0.000}", displayresult))
                + " " + formatUnit);
            return formattedValue;
        }

        protected void OnMnuLineSkip(object sender, RoutedEventArgs e)
        {
            // All three line-skip flags are cleared first and exactly one is set again from the
            // clicked item's header. Any header other than Manual or left-to-right falls through
            // to next line.
            Settings.Default.MnuNextLine = false;
            Settings.Default.MnuLtoR = false;
            Settings.Default.MnuManual = false;

            if (Convert.ToString(((System.Windows.Controls.HeaderedItemsControl)(e.Source)).Header) == MENU_ITEM_MANUAL)
            {
                MnuNextLine.IsChecked = false;
                MnuLtoR.IsChecked = false;
                Settings.Default.MnuManual = true;
            }
            else if (Convert.ToString(((System.Windows.Controls.HeaderedItemsControl)(e.Source)).Header) == MENU_ITEM_LTOR)
            {
                MnuNextLine.IsChecked = false;
                MnuManualClick.IsChecked = false;
                Settings.Default.MnuLtoR = true;
            }
            else
            {
                MnuLtoR.IsChecked = false;
                MnuManualClick.IsChecked = false;
                Settings.Default.MnuNextLine = true;
            }

            // Saving makes the choice persist, so SetBlueToothSettings restores it next time.
            Settings.Default.Save();
        }

        protected void OnMnuDecimalDigitChange(object sender, RoutedEventArgs e)
        {
            // Uses the same clear-then-set pattern as line skip. A header matching neither the
            // 1-digit nor the 2-digit item selects three digits. MeasurementDispSett reads the new
            // value for rows built after this point, and existing rows keep their text.
            Settings.Default.MnuSingleDigit = false;
            Settings.Default.MnuDoubleDigits = false;
            Settings.Default.MnuThreeDigits = false;

            if (Convert.ToString(((System.Windows.Controls.HeaderedItemsControl)(e.Source)).Header) == MENU_ITEM_1D)
            {
                Settings.Default.MnuSingleDigit = true;
                MnuDoubleDigits.IsChecked = false;
                MnuThreeDigits.IsChecked = false;
            }
            else if (Convert.ToString(((System.Windows.Controls.HeaderedItemsControl)(e.Source)).Header) == MENU_ITEM_2D)
            {
                Settings.Default.MnuDoubleDigits = true;
                MnuSingleDigit.IsChecked = false;
                MnuThreeDigits.IsChecked = false;
            }
            else
            {
                Settings.Default.MnuThreeDigits = true;
                MnuSingleDigit.IsChecked = false;
                MnuDoubleDigits.IsChecked = false;
            }

            Settings.Default.Save();
        }

        protected void OnMnuUOMChange(object sender, RoutedEventArgs e)
        {
            Settings.Default.MnuMeter = false;
            Settings.Default.MnuCM = false;
            Settings.Default.MnuMM = false;
            Settings.Default.MnuInch = false;
            Settings.Default.MnuFeet = false;
            Settings.Default.MnuTaiFeet = false;

            // The header text is matched against "m" and the display-unit constants. There is no
            // default case, so an unmatched header leaves all six unit flags false, which
            // MeasurementDispSett treats as meters.
            switch (Convert.ToString(((System.Windows.Controls.HeaderedItemsControl)(e.Source)).Header))
            {
                case "m":
                    Settings.Default.MnuMeter = true;
                    MenuUOMCheckChanges(MnuMeter);
                    break;

                case DISPLAYUNIT_CENTIMETER:
                    Settings.Default.MnuCM = true;
                    MenuUOMCheckChanges(MnuCM);
                    break;

                case DISPLAYUNIT_MILLIMETER:
                    Settings.Default.MnuMM = true;
                    MenuUOMCheckChanges(MnuMM);
                    break;

                case DISPLAYUNIT_INCH:
                    Settings.Default.MnuInch = true;
                    MenuUOMCheckChanges(MnuInch);
                    break;

                case DISPLAYUNIT_FEET:
                    Settings.Default.MnuFeet = true;
                    MenuUOMCheckChanges(MnuFeet);
                    break;

                case DISPLAYUNIT_TAIFOOT:
                    Settings.Default.MnuTaiFeet = true;
                    MenuUOMCheckChanges(MnuTaiFeet);
                    break;
            }
            Settings.Default.Save();
        }
        private void MenuUOMCheckChanges(System.Windows.Controls.MenuItem mnuUOM)
        {
            // Lists all six unit items, removes the chosen one, and unchecks the rest, so only one
            // unit shows as checked. The chosen item's own check state is left as it is.
            ArrayList arList = new ArrayList
            {
                MnuCM, MnuMM, MnuMeter, MnuFeet, MnuInch, MnuTaiFeet
            };
            arList.Remove(mnuUOM);

            foreach (System.Windows.Controls.MenuItem menuItm in arList)
            {
                menuItm.IsChecked = false;
            }
        }
    }
}
