/*
 * Handles the window's reactions to events from the device communication layer and to the Get Data
 * button, updating the cursor, buttons, status text and the measurement grid. The device-event
 * handlers put their UI work inside Dispatcher.Invoke, so it runs on the window's thread and
 * finishes before the handler goes on. Get Data takes one of two paths. If a device is selected
 * and m_IsConnected is set, it calls BTCommunicationBridge directly. Otherwise it resets state and
 * sends CommunicationBridge a protocol-version request, and later handlers restore the cursor and
 * buttons. The handlers share m_IsConnected, m_IsDataSaved, the unit fields, MeasurementDataList
 * and the Dtgrid binding, and log start and completion entries when App.EnableAppLogger is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Management;

using System.Windows.Controls;

using Ixdalin.GLM100C.UI.Properties;
using Ixdalin.GLM100C.CommunicationHandler;
using Ixdalin.GLM100C.MTProtocolHandler;

using Ixdalin.GLM100C.UI;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// This is an event handler for device removal(plug/unplug).
        /// </summary>
        /// <param name="sender">Represents the object</param>
        /// <param name="e">An object that contains no event data</param>
        private void OnDeviceRemovalEventArrived(object sender, EventArgs e)
        {
            // The start entry is written only when logging is enabled; the class and method names
            // come from reflection on the running method rather than from literals.
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventStart,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
            // The handler only acts when neither Layer_1 nor rbtnDeviceLst is visible; otherwise
            // it goes straight to the completion entry and changes nothing.
            if (Layer_1.Visibility != System.Windows.Visibility.Visible && rbtnDeviceLst.Visibility != System.Windows.Visibility.Visible)
            {
                // m_IsConnected is the same flag OnGetDataClick uses to pick the
                // BTCommunicationBridge path. Only when it is false does this handler inspect the
                // CommunicationBridge port.
                if (!m_IsConnected)
                {
                    // With no port instance there is nothing to inspect. This return, like the two
                    // below, leaves before the EventComplete log entry is written.
                    if (CommunicationBridge.Instance.ComPortInstance == null)
                    {
                        return;
                    }
                    // A closed port is handled as a lost device: the connection status becomes
                    // CONN_FAILED at once, then the window is updated in two dispatched steps.
                    if (!CommunicationBridge.Instance.ComPortInstance.IsOpen)
                    {
                        UpdateConnectionStatus(CONN_FAILED, true);
                        // Dispatcher.Invoke blocks until the lambda has run, so this cursor and
                        // status update always finishes before the button update in the next
                        // Invoke starts. The cursor is only switched back to the arrow if it was
                        // showing the wait cursor.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (Cursor == Cursors.Wait)
                            {
                                Cursor = Cursors.Arrow;
                            }
                            UpdateActionStatus(MSG_DEVICE_NOTCONNECTED, true);
                        }));
                        // Chooses what stays usable after the device goes away. Example: the grid
                        // holds 5 rows and m_IsDataSaved is false. The rows stay visible, and Get
                        // Data and Delete are disabled and dimmed to 0.4 opacity. If the grid is
                        // empty or the data was saved, the whole BG_Buttons panel is hidden
                        // instead.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                if (Dtgrid.HasItems && !m_IsDataSaved)
                                {
                                    btnGetData.IsEnabled = false;
                                    btnGetData.Opacity = 0.4;
                                    btnDelete.IsEnabled = false;
                                    btnDelete.Opacity = 0.4;
                                }
                                else
                                {
                                    BG_Buttons.Visibility = System.Windows.Visibility.Hidden;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures in this button update are only logged; no status
                                // message is shown for them.
                                if (App.EnableAppLogger)
                                {
                                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                                       Logger.AppEventType.Error,
                                                                                                       ex.Message,
                                                                                                       ex.StackTrace));
                                }
                            }
                        }));
                        // Returns so the presence check in the else branch is not also run for a
                        // port that is already closed.
                        return;
                    }
                    else
                    {
                        try
                        {
                            // When m_IsUpdateClicked is set, the presence check runs only if the
                            // port is still non-null and open; otherwise the handler returns
                            // quietly. Without that flag the check runs unconditionally.
                            if (m_IsUpdateClicked)
                            {
                                if (CommunicationBridge.Instance.ComPortInstance != null && CommunicationBridge.Instance.ComPortInstance.IsOpen)
                                {
                                    // A missing device is reported by CheckIfDevicePresent
                                    // throwing DeviceNotConnectedException, caught below. Other
                                    // exception types are not caught here and reach whoever raised
                                    // the event.
                                    CommunicationBridge.Instance.CheckIfDevicePresent();
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                CommunicationBridge.Instance.CheckIfDevicePresent();
                            }
                        }
                        catch (DeviceNotConnectedException ex)
                        {
                            if (App.EnableAppLogger)
                            {
                                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                                   Logger.AppEventType.Error,
                                                                                                   ex.Message,
                                                                                                   ex.StackTrace));
                            }
                            // Same reaction as the closed-port branch above, except that the
                            // cursor is left as it is.
                            UpdateConnectionStatus(CONN_FAILED, true);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                UpdateActionStatus(MSG_DEVICE_NOTCONNECTED, true);
                            }));
                            Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    // Same rule as in the closed-port branch: unsaved rows keep
                                    // the grid visible with Get Data and Delete dimmed; otherwise
                                    // BG_Buttons is hidden.
                                    if (Dtgrid.HasItems && !m_IsDataSaved)
                                    {
                                        btnGetData.IsEnabled = false;
                                        btnGetData.Opacity = 0.4;
                                        btnDelete.IsEnabled = false;
                                        btnDelete.Opacity = 0.4;
                                    }
                                    else
                                    {
                                        BG_Buttons.Visibility = System.Windows.Visibility.Hidden;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (App.EnableAppLogger)
                                    {
                                        App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                                           Logger.AppEventType.Error,
                                                                                                           ex.Message,
                                                                                                           ex.StackTrace));
                                    }
                                }
                            }));
                        }
                    }
                }
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventComplete,
                                                                                       string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Replaces the grid's own sorting for the measurement column with
        /// CustomMeasurementDataComparer. Clicks on any other column return before e.Handled is
        /// set, so the DataGrid sorts those columns itself.
        /// </summary>
        private void OnDataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventStart,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
            try
            {
                // Any sort click marks the data as unsaved, even on columns that return early. A
                // later device removal then keeps the rows and dims the buttons instead of hiding
                // BG_Buttons.
                m_IsDataSaved = false;
                DataGridColumn column = e.Column;
                // Only the column bound to "ColMeasurementData" gets the custom comparer.
                if (e.Column.SortMemberPath != "ColMeasurementData")
                {
                    return;
                }
                // The cast assumes a DataGridTextColumn. Any other column type throws
                // InvalidCastException, which the catch below turns into MSG_ERROR.
                DataGridTextColumn dataGridColumn = (DataGridTextColumn)column;
                IComparer comparer = null;
                // Marking the event handled stops the DataGrid from applying its own
                // SortDescriptions after the custom sort.
                e.Handled = true;
                // Toggles direction. Anything other than Ascending, including null for a column
                // never sorted, becomes Ascending, and Ascending becomes Descending. Clicks run
                // null → Ascending → Descending → Ascending.
                ListSortDirection direction = (column.SortDirection != ListSortDirection.Ascending)
                    ? ListSortDirection.Ascending : ListSortDirection.Descending;
                // Writing the direction back shows the sort arrow and gives the next click the
                // state it toggles from.
                column.SortDirection = direction;
                // GetDefaultView returns null when ItemsSource is null, and casting null gives
                // null, hence the check below. A default view that is not a ListCollectionView
                // makes the cast throw.
                ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(this.Dtgrid.ItemsSource);
                // Apply sort
                comparer = new CustomMeasurementDataComparer(direction);
                if (lcv != null)
                {
                    // In WPF, setting CustomSort clears any SortDescriptions on the view and
                    // re-sorts the items with the comparer in the chosen direction.
                    lcv.CustomSort = comparer;
                }
            }
            catch (Exception ex)
            {
                // The wait cursor is cleared so a failed sort does not leave the window looking
                // busy, and MSG_ERROR is shown.
                Cursor = Cursors.Arrow;
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message, ex.StackTrace));
                }
                UpdateActionStatus(MSG_ERROR, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventComplete,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
        }

        /// <summary>
        /// This is an event handler for unit setting.
        /// </summary>
        /// <param name="sender">Represents the object</param>
        /// <param name="e">See <see cref="Ixdalin.GLM100C.CommunicationHandler.DeviceUnitSettingsDataEventArgs"/>. It has the information relating to the request/response.</param>
        private void OnDeviceUnitSettingsInformationReceived(object sender,
                                                             Ixdalin.GLM100C.CommunicationHandler.DeviceUnitSettingsDataEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventStart,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
            try
            {
                // All of the work below runs on the window's thread, so the unit fields and the
                // grid controls are read and written from one thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // The angle unit is taken from the device's response.
                        m_AngleUnit = e.Data.AngleUnit;

                        // The metric unit comes from the user's menu settings, not from the
                        // device. Flags are tested in a fixed order: CM, MM, Feet, Inch, TaiFeet,
                        // and meters if none is set. Example: MnuMM and MnuFeet both true gives
                        // MetricUnitMM.
                        m_MetricUnit = Settings.Default.MnuCM ? MetricUnitType.MetricUnitCM : (Settings.Default.MnuMM ? MetricUnitType.MetricUnitMM : (Settings.Default.MnuFeet ? MetricUnitType.MetricUnitFt : (Settings.Default.MnuInch ? MetricUnitType.MetricUnitInch : (Settings.Default.MnuTaiFeet ? MetricUnitType.MetricUnitTaifoot : MetricUnitType.MetricUnitM))));
                        // The payload size is requested only after both m_AngleUnit and
                        // m_MetricUnit have been stored.
                        CommunicationBridge.Instance.RequestPayloadSize();
                    }
                    catch (Exception ex)
                    {
                        // On failure the bridge's m_RequestCommandTimer is stopped. The cursor,
                        // Get Data button and controls are restored from the grid's contents, and
                        // the failed-measurement status is shown.
                        CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                        Cursor = Cursors.Arrow;
                        btnGetData.IsEnabled = true;
                        EnableControls(Dtgrid.HasItems, false);
                        if (App.EnableAppLogger)
                        {
                            App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                                   Logger.AppEventType.Error,
                                                                                                   ex.Message, ex.StackTrace));
                        }
                        UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                // This outer catch only sees exceptions that escape the dispatched work; it resets
                // the cursor and reports the same failed-measurement status.
                Cursor = Cursors.Arrow;
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message, ex.StackTrace));
                }
                UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventComplete,
                                                                                       string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// This is an event handler for invalid MT Protocol version.
        /// </summary>
        /// <param name="sender">Represents the object</param>
        /// <param name="e">See <see cref="Ixdalin.GLM100C.CommunicationHandler.MTProtocolVersionDataEventArgs"/>. It has the information relating to the request/response.</param>
        private void OnInvalidMTProtocolVersionInformationReceived(object sender, MTProtocolVersionDataEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventStart,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // Ends the wait started by Get Data: arrow cursor, Get Data re-enabled,
                        // the other controls set from whether the grid has rows, and the
                        // incompatible-protocol message shown.
                        Cursor = Cursors.Arrow;
                        btnGetData.IsEnabled = true;
                        EnableControls(Dtgrid.HasItems, false);
                        UpdateActionStatus(MSG_INCOMPATIBLE_MTPROTOCOL, true);
                    }
                    catch (Exception ex)
                    {
                        if (App.EnableAppLogger)
                        {
                            App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                                   Logger.AppEventType.Error,
                                                                                                   ex.Message,
                                                                                                   ex.StackTrace));
                        }
                        // Repeats the same reset if the steps above fail part way, but shows the
                        // general failed-measurement message instead.
                        Cursor = Cursors.Arrow;
                        btnGetData.IsEnabled = true;
                        EnableControls(Dtgrid.HasItems, false);
                        UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message, ex.StackTrace));
                }
                // The outer fallback resets only the cursor and status; the buttons are left as
                // they were.
                Cursor = Cursors.Arrow;
                UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventComplete,
                                                                                       string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// This is an event handler for delete response received.
        /// </summary>
        /// <param name="sender">Represents the object</param>
        /// <param name="e">An object that contains no event data</param>
        private void OnDeleteResponseReceivedEvent(object sender, EventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventStart,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
            try
            {
                // A delete response only restores the cursor and shows the success message. In
                // this file the second UpdateActionStatus argument is true for every failure
                // message and false for success, progress or empty text.
                Dispatcher.Invoke(new Action(() =>
                {
                    Cursor = Cursors.Arrow;
                    UpdateActionStatus(ACTION_DELETE_SUCCESS, false);
                }));
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message, ex.StackTrace));
                }
                // Reached only if the dispatched update itself fails, in which case the delete is
                // reported as failed.
                Cursor = Cursors.Arrow;
                UpdateActionStatus(ACTION_DELETE_FAILED, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventComplete,
                                                                                       string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// This is an event handler for no response received.
        /// </summary>
        /// <param name="sender">Represents the object</param>
        /// <param name="e">An object that contains no event data</param>
        private void OnNoResponseReceivedEvent(object sender, EventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventStart,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
            try
            {
                // m_IsClosing is signalled and m_UpdateWorker is asked to cancel if busy. Both
                // happen on the calling thread before any UI update.
                m_IsClosing.Set();

                if (m_UpdateWorker.IsBusy)
                {
                    // CancelAsync only requests cancellation; the worker finishes when its own
                    // code notices the request.
                    m_UpdateWorker.CancelAsync();
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // Shows the no-response message first, then restores the cursor, Get Data
                        // and the other controls so the user can retry.
                        UpdateActionStatus(MSG_NO_RESPONSE_FROMDEVICE, true);
                        Cursor = Cursors.Arrow;
                        btnGetData.IsEnabled = true;
                        EnableControls(Dtgrid.HasItems, false);
                    }
                    catch (Exception ex)
                    {
                        if (App.EnableAppLogger)
                        {
                            App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                                   Logger.AppEventType.Error,
                                                                                                   ex.Message,
                                                                                                   ex.StackTrace));
                        }
                        // The fallback repeats the reset but replaces the no-response text with
                        // MSG_ERROR.
                        Cursor = Cursors.Arrow;
                        btnGetData.IsEnabled = true;
                        EnableControls(Dtgrid.HasItems, false);
                        UpdateActionStatus(MSG_ERROR, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message, ex.StackTrace));
                }
                // The outer fallback covers failures in the cancellation steps or the dispatch;
                // only the cursor and status are reset.
                Cursor = Cursors.Arrow;
                UpdateActionStatus(MSG_ERROR, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventComplete,
                                                                                       string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// This is an event handler for signal hour glass event.
        /// </summary>
        /// <param name="sender">Represents the object</param>
        /// <param name="e">An object that contains no event data</param>
        private void OnSignalHourGlassEvent(object sender, EventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventStart,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // Ends a wait period. Get Data is set back to full opacity 1.0, which
                        // undoes the 0.4 dimming applied when the device was removed.
                        Cursor = Cursors.Arrow;
                        btnGetData.IsEnabled = true;
                        btnGetData.Opacity = 1.0;
                        EnableControls(Dtgrid.HasItems, false);
                        // Status depends on the grid. Any rows show the measurement-success
                        // message; an empty grid clears the status text.
                        if (Dtgrid.HasItems)
                        {
                            UpdateActionStatus(ACTION_GET_MEASUREMENT_SUCCESS, false);
                        }
                        else if ((!Dtgrid.HasItems))
                        {
                            UpdateActionStatus(string.Empty, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (App.EnableAppLogger)
                        {
                            App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                                   Logger.AppEventType.Error,
                                                                                                   ex.Message,
                                                                                                   ex.StackTrace));
                        }
                        // If the restore fails part way, it is repeated and MSG_ERROR replaces the
                        // success or empty status.
                        Cursor = Cursors.Arrow;
                        btnGetData.IsEnabled = true;
                        EnableControls(Dtgrid.HasItems, false);
                        UpdateActionStatus(MSG_ERROR, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message, ex.StackTrace));
                }
                // The outer fallback resets only the cursor and status text.
                Cursor = Cursors.Arrow;
                UpdateActionStatus(MSG_ERROR, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventComplete,
                                                                                       string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// This is an event handler for 'Get Data' button clicked.
        /// </summary>
        /// <param name="sender">Represents the object</param>
        /// <param name="e">Contains the data for the RoutedEventArgs</param>
        private void OnGetDataClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventStart,
                                                                                       string.Empty,
                                                                                       string.Empty));
            }
            try
            {
                // The About window is hidden before either download path starts.
                if (showAboutWindow.IsVisible == true)
                {
                    showAboutWindow.Visibility = System.Windows.Visibility.Hidden;
                }
                // Two paths. With a selected device and m_IsConnected set, data is fetched through
                // BTCommunicationBridge inside this call. Otherwise the CommunicationBridge
                // exchange is started and finished by the event handlers above.
                if ((SelectedDevice != null) && m_IsConnected)
                {
                    // The grid is unbound while MeasurementDataList is cleared and the transfer
                    // runs, then rebound after StartBTComm returns.
                    if (Dtgrid.ItemsSource != null)
                    {
                        Dtgrid.ItemsSource = null;
                    }
                    MeasurementDataList.Clear();
                    m_TempMeasurementData = new MeasurementData();
                    // downloadData is true only for the duration of the StartBTComm call on the
                    // normal path, and is passed to it together with the connection flag.
                    downloadData = true;
                    // The wait cursor is set and cleared within this one call, so this path does
                    // not depend on the hourglass event to restore it.
                    Cursor = Cursors.Wait;
                    BTCommunicationBridge.Instance.StartBTComm(SelectedDevice, downloadData, m_IsConnected);
                    downloadData = false;
                    Dtgrid.ItemsSource = MeasurementDataList;
                    Cursor = Cursors.Arrow;
                }
                else
                {
                    // Resets state for a new CommunicationBridge download. Data counts as unsaved,
                    // Get Data is disabled until a later handler re-enables it, the status is
                    // cleared, and the connection shows failed for now.
                    m_IsDataSaved = false;
                    btnGetData.IsEnabled = false;
                    UpdateActionStatus(string.Empty, false);
                    UpdateConnectionStatus(CONN_FAILED, true);

                    // Units fall back to degrees and meters until
                    // OnDeviceUnitSettingsInformationReceived overwrites them with the device
                    // angle unit and the menu's metric unit.
                    m_AngleUnit = AngleUnitType.AngleUnitDeg;
                    m_MetricUnit = MetricUnitType.MetricUnitM;

                    // Clears the sort the grid's item collection holds before re-sorting the
                    // default view below.
                    if (Dtgrid.Items != null)
                    {
                        if (Dtgrid.Items.SortDescriptions != null)
                        {
                            Dtgrid.Items.SortDescriptions.Clear();
                        }
                    }
                    // When ItemsSource is still null, as before the first download, GetDefaultView
                    // returns null and the date sort is skipped. Otherwise the view is reset to
                    // ascending by ColDate and refreshed.
                    ICollectionView cv = CollectionViewSource.GetDefaultView(Dtgrid.ItemsSource);
                    if (cv != null)
                    {
                        cv.SortDescriptions.Clear();
                        cv.SortDescriptions.Add(new SortDescription("ColDate", ListSortDirection.Ascending));
                        cv.Refresh();
                    }
                    // As in the other path, the grid is detached while the list is cleared and a
                    // fresh m_TempMeasurementData is created, and it is rebound at the end.
                    if (Dtgrid.ItemsSource != null)
                    {
                        Dtgrid.ItemsSource = null;
                    }
                    MeasurementDataList.Clear();
                    m_TempMeasurementData = new MeasurementData();
                    // The wait cursor stays on after this handler returns. The hourglass,
                    // no-response, invalid-protocol and unit-settings failure handlers turn it
                    // back to the arrow.
                    Cursor = Cursors.Wait;
                    // m_SerialIndex restarts at 0 for the new download, and controls are disabled
                    // while the exchange runs.
                    m_SerialIndex = 0;
                    EnableControls(false, false);
                    // Sends the protocol-version request that starts the CommunicationBridge
                    // exchange. Exceptions from anywhere in the try block are mapped to status
                    // messages by the catches below.
                    CommunicationBridge.Instance.RequestMTProtocolVersion();
                    // The connecting message is shown only after the request call returns without
                    // throwing.
                    UpdateActionStatus(ACTION_CONNECTING, false);
                    Dtgrid.ItemsSource = MeasurementDataList;
                }
            }
            catch (DeviceNotConnectedException ex)
            {
                // Device not connected: controls are restored and BG_Buttons is hidden. Unlike the
                // catches below, this one does not stop m_RequestCommandTimer.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message, ex.StackTrace));
                }
                Cursor = Cursors.Arrow;
                btnGetData.IsEnabled = true;
                EnableControls(Dtgrid.HasItems, false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(MSG_DEVICE_NOTCONNECTED, true);
                BG_Buttons.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access to the port is denied: the request timer is stopped, controls are
                // restored and the access-denied status is shown.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message,
                                                                                           ex.StackTrace));
                }
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                Cursor = Cursors.Arrow;
                btnGetData.IsEnabled = true;
                EnableControls(Dtgrid.HasItems, false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(ACTION_COMPORT_ACCESS_DENIED, true);
            }
            catch (System.IO.IOException ex)
            {
                // An IOException is reported as the port not existing, after the same timer stop
                // and control reset.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message,
                                                                                           ex.StackTrace));
                }
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                Cursor = Cursors.Arrow;
                btnGetData.IsEnabled = true;
                EnableControls(Dtgrid.HasItems, false);
                UpdateConnectionStatus(CONN_FAILED, true);
                UpdateActionStatus(ACTION_COMPORT_DOES_NOT_EXIST, true);
            }
            catch (Exception ex)
            {
                // Any other failure stops the timer and restores controls, but the connection
                // status is left as it was, and the failed-measurement message is shown.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                           Logger.AppEventType.Error,
                                                                                           ex.Message, ex.StackTrace));
                }
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                Cursor = Cursors.Arrow;
                btnGetData.IsEnabled = true;
                EnableControls(Dtgrid.HasItems, false);
                UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                                                       Logger.AppEventType.EventComplete,
                                                                                       string.Empty, string.Empty));
            }
        }
    }
}
