/*
 * Turns raw device readings into display values and keeps the main window's status bars, export
 * buttons and save file naming up to date. The rounding helpers build either mixed fractions,
 * through RoundToMixedFraction and GCD, or composite format strings whose decimal count comes from
 * the Properties.Settings digit flags. GetMeasurementData and GetSavedMeasurementData map incoming
 * packets to MeasurementData rows; both bump the shared m_SerialIndex counter and clear
 * m_IsPercent when they fail. UpdateConnectionStatus and UpdateActionStatus marshal their changes
 * onto the UI thread through Dispatcher.Invoke, so worker threads can call them. Most methods log
 * a MethodIn event on entry and a MethodOut event before their last return, but only while
 * App.EnableAppLogger is set.
 */
#region Using Directives
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.Globalization;

using Ixdalin.GLM100C.MTProtocolHandler;
using Ixdalin.GLM100C.Logger;
#endregion

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private Methods
        /// <summary>
        /// Rounds value to mixed faction based on accuracy like 2 30/128 and returns to ROUNDING METHOD
        /// </summary>
        /// <param name="input"></param>
        /// <param name="accuracy"></param>
        /// <returns>string</returns>
        private string RoundToMixedFraction(double input, int accuracy, bool isOnlyInch = true)
        {
            // Entry logging is gated on App.EnableAppLogger, so the reflection calls that name the
            // type and method only run when logging is on. The early returns below leave without a
            // matching MethodOut entry.
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }

            try
            {
                int numerator = 0;
                int denominator = 0;
                double dblAccuracy = accuracy;
                // Truncation moves toward zero, so 2.7 gives 2 and -2.7 gives -2. The sign
                // therefore lives only in wholePart, and the fraction is handled as a positive
                // amount.
                int wholePart = (int)Math.Truncate(input);
                // Math.Abs keeps the fraction in the range 0 to 1 for negative input as well:
                // -2.25 gives wholePart -2 and fraction 0.25.
                double fraction = Math.Abs(input - wholePart);

                // An exact whole number skips the search below and is shown without any fraction
                // part.
                if (fraction == 0)
                {
                    numerator = 0;
                    denominator = 1;
                    return GetWholeNumberString(isOnlyInch, wholePart);
                }
                // Finds the smallest step count e in 0..accuracy with e/accuracy at or above the
                // fraction. Since the fraction is above 0 and below 1, e = accuracy always
                // qualifies once accuracy is at least 1, so First finds a match. With 2.23 and
                // accuracy 128, 0.23 × 128 = 29.44, so the result is 30. An accuracy below zero
                // makes Range or First throw, and the catch below logs and rethrows that.
                int closestNumerator = Enumerable.Range(0, accuracy + 1).SkipWhile(e => e / dblAccuracy < fraction).First();

                // The two neighbouring grid points around the fraction; for the 2.23 example they
                // are 30/128 = 0.234375 and 29/128 = 0.2265625.
                double upperLimit = closestNumerator / dblAccuracy;
                double lowerLimit = (closestNumerator - 1) / dblAccuracy;

                // Chooses the lower grid point only when it is strictly closer, so an exact tie
                // rounds up. For 2.23 the gaps are 0.0034375 below and 0.004375 above, so the
                // numerator drops to 29. A very small fraction can drop the numerator to 0 here.
                if ((fraction - lowerLimit) < (upperLimit - fraction))
                {
                    closestNumerator--;
                }
                // Happens when the fraction sits nearer to 1 than to (accuracy-1)/accuracy. For
                // example, 2.999 with accuracy 16 gives 15.984, so the search finds 16, and 16/16
                // is the closer point.
                if (closestNumerator == accuracy)
                {
                    // Rounds up to the next whole unit, away from zero.
                    wholePart += input < 0 ? -1 : 1;
                    numerator = 0;
                    denominator = 1;
                    return GetWholeNumberString(isOnlyInch, wholePart);
                }
                // GCD(0, accuracy) returns accuracy, so a numerator of 0 reduces to 0/1. For 6/16
                // the GCD is 2, which gives 3/8.
                int hcf = GCD(closestNumerator, accuracy); // being hcf as highest common factor of closest numerator and accuracy

                numerator = closestNumerator / hcf;
                denominator = accuracy / hcf;
                string finalValue = string.Empty;

                // A numerator of 0, left after rounding a tiny fraction down, drops the fraction
                // part completely, so 2.001 with accuracy 16 shows as the whole number only.
                if (numerator != 0)
                {
                    finalValue = GetWholeNumberString(isOnlyInch, wholePart) + " " + numerator + "/" + denominator;
                }
                else
                {
                    finalValue = GetWholeNumberString(isOnlyInch, wholePart);
                }
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new
                        ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
                }
                return finalValue;
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new
                        ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ExceptionOccurred, ex.Message, ex.StackTrace));
                }
                // The exception is logged and then passed on unchanged, so callers still see the
                // original failure and stack trace.
                throw;
            }
        }

        /// <summary>
        /// Euclid's algorithm in recursive form: GCD(6, 16) goes to GCD(16, 6), then GCD(6, 4),
        /// GCD(4, 2) and GCD(2, 0), which returns 2. The recursion depth grows only with the
        /// logarithm of the inputs.
        /// </summary>
        private int GCD(int a, int b)
        {
            // A zero second argument ends the recursion and returns the first argument, so GCD(0,
            // 0) is 0.
            if (b == 0)
            {
                return a;
            }
            return GCD(b, a % b);
        }

        /// <summary>
        /// For angle measurement(Pymagoram),returns value
        /// </summary>
        /// <param name="angle">Type Of AngleUnit Format</param>
        /// <param name="measurement">Angle measurement</param>
        /// <returns>float</returns>
        private float GetAngleData(AngleUnitType angle, float measurement)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }

            // Starts from the raw value, so degrees and any enum value not listed below come back
            // unchanged.
            float data = measurement;
            try
            {
                switch (angle)
                {
                    case AngleUnitType.ANGLETYPE_DEGREE:
                        data = measurement;
                        break;
                    case AngleUnitType.ANGLETYPE_GON:
                        // The float is run through Math.Tan after the fixed multiplier, then
                        // scaled by CONVERSIONFACTOR_CENTIMETER. The double goes back to float by
                        // formatting and parsing it as text in the current culture.
                        data = (float.Parse(Math.Tan((Convert.ToDouble(measurement) * 0.01745329251994329576923690768489)).ToString())) * CONVERSIONFACTOR_CENTIMETER;
                        break;
                    case AngleUnitType.ANGLETYPE_INCH_PER_FOOT:
                        // The same tangent value, scaled by 12 instead of a class constant.
                        data = (float.Parse(Math.Tan((Convert.ToDouble(measurement) * 0.01745329251994329576923690768489)).ToString())) * 12.0f;
                        break;
                    case AngleUnitType.ANGLETYPE_MMPERMTR:
                        // The same tangent value, scaled by CONVERSIONFACTOR_MILLIMETER.
                        data = (float.Parse(Math.Tan((Convert.ToDouble(measurement) * 0.01745329251994329576923690768489)).ToString())) * CONVERSIONFACTOR_MILLIMETER;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                    MethodBase.GetCurrentMethod().Name, AppEventType.ExceptionOccurred, ex.Message, ex.StackTrace));
                }
                throw;
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
            }
            return data;
        }

        /// <summary>
        /// calcualtes conversionfactor for mertic type's configured
        /// </summary>
        /// <param name="metric">Type of matric unit,o/p metric conversion factor</param>
        /// <returns></returns>
        private float GetMetricConversionFactor(MetricUnitType metric, MeasurementUnitType measurementType)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }
            // Defaults to 1, so a MetricUnitType not listed below leaves readings unscaled and
            // sets neither flag.
            float conversionFactor = 1;
            // isInch is also set for feet and yards below. It marks the imperial units, which the
            // area and volume switch then collapses to the feet factor.
            bool isInch = false;
            bool isTaiFeet = false;
            switch (metric)
            {
                case MetricUnitType.METRICTYPE_METER:
                    conversionFactor = CONVERSIONFACTOR_METER;
                    break;
                case MetricUnitType.METRICTYPE_CENTIMETER:
                    conversionFactor = CONVERSIONFACTOR_CENTIMETER;
                    break;
                case MetricUnitType.METRICTYPE_MM:
                    conversionFactor = CONVERSIONFACTOR_MILLIMETER;
                    break;
                // Plain inch and fractional inch share one factor; whether a fraction is shown is
                // decided elsewhere.
                case MetricUnitType.METRICTYPE_INCH:
                case MetricUnitType.METRICTYPE_FRACTIONAL_INCH:
                    conversionFactor = CONVERSIONFACTOR_INCH;
                    isInch = true;
                    break;
                // Yards set isInch too, so an area or volume measured in yards is scaled with the
                // feet factor further down.
                case MetricUnitType.METRICTYPE_YARD:
                    conversionFactor = CONVERSIONFACTOR_YARD;
                    isInch = true;
                    break;
                case MetricUnitType.METRICTYPE_FT:
                case MetricUnitType.METRICTYPE_FT_FRACTIONAL:
                    conversionFactor = CONVERSIONFACTOR_FEET;
                    isInch = true;
                    break;
                case MetricUnitType.METRICTYPE_TAIWAN_FT:
                    conversionFactor = CONVERSIONFACTOR_TAIFEET;
                    isTaiFeet = true;
                    break;
                default:
                    break;
            }
            // This second switch overrides the first for area and combined length/area/volume
            // readings. Imperial units use the feet factor, Taiwan feet keep their own factor, and
            // every other unit, metric included, falls back to 1.
            switch (measurementType)
            {
                case MeasurementUnitType.MEASUREMENTTYPE_AREA:
                case MeasurementUnitType.MEASUREMENTTYPE_LENGTH_AREA:
                case MeasurementUnitType.MEASUREMENTTYPE_LENGTH_VOLUME:
                    if (isInch)
                    {
                        conversionFactor = CONVERSIONFACTOR_FEET;
                    }
                    else if(isTaiFeet)
                    {
                        conversionFactor = CONVERSIONFACTOR_TAIFEET;
                    }
                    else
                    {
                        // Area and volume readings in metric units are passed on unscaled here;
                        // GetAreaOrVolume raises the returned factor to the square or cube.
                        conversionFactor = 1;
                    }
                    break;
                default:
                    break;
            }

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new
                    ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
            }
            return conversionFactor;
        }

        /// <summary>
        /// Gets the maximum index
        /// </summary>
        /// <returns>int</returns>
        private int GetMaxIndex()
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                 MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }

            // Max needs at least one element; an empty MeasurementDataList throws
            // InvalidOperationException. EnableControls only calls this once the grid has items.
            int maxIndex = MeasurementDataList.Max(m => m.ColIndex);

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
            }
            return maxIndex;
        }

        /// <summary>
        /// Gets the save file name.
        /// </summary>
        /// <returns>string</returns>
        private String GetSaveFileName()
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                   MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }

            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // The suggested name has no extension; the file type comes from the filter the user
            // picks.
            dlg.FileName = GenerateFileName();
            dlg.DefaultExt = ".text|.xls |.xlsx";

            //check the default file has xls
            if (dlg.DefaultExt == ".xls" || dlg.DefaultExt == ".xlsx")
            {
                // GetTypeFromProgID returns null when no COM class is registered under the Excel
                // ProgID, and the status bar then shows the not-installed message flagged as an
                // error.
                if (Type.GetTypeFromProgID("Excel.Application") == null)
                {
                    UpdateActionStatus(ACTION_OPEN_EXCEL_NOT_INSTALLED, true);
                }
            }

            // Filter entries come in label/pattern pairs, giving three choices in this order:
            // text, Excel 97-2003 and Excel.
            dlg.Filter = "Text documents (*.txt)|*.txt|Excel 97-2003 documents(*.xls)|*.xls|Excel documents(*.xlsx)|*.xlsx";
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // With OverwritePrompt on, the dialog itself asks before replacing an existing file,
            // so callers get a path the user has already confirmed.
            dlg.OverwritePrompt = true;

            // MethodOut is written before the modal dialog opens, so the log does not cover the
            // time the dialog spends on screen.
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
            }
            try
            {
                // Show save file dialog box
                Nullable<bool> result = dlg.ShowDialog();
                // ShowDialog returns a nullable bool; null and false both mean no file was chosen.
                if (result == true)
                {
                    return dlg.FileName;
                }
                // Callers must treat an empty string as a cancelled save.
                return String.Empty;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        /// <returns></returns>
        private string GenerateFileName()
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                   MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }

            StringBuilder strDataFileName = new StringBuilder();
            DateTime currentDateTime = DateTime.Now;
            // A connected device contributes its own DeviceType prefix; otherwise a fixed prefix
            // is used. The serial number stored in strSerialNo is added in both cases.
            if (m_IsConnected)
            {
                strDataFileName.Append(DeviceType);
            }
            else
            {
                strDataFileName.Append("GLM100C_");
            }
            strDataFileName.Append(strSerialNo);
            strDataFileName.Append("_");
            // Uses the current culture's short date pattern with its date separator removed, so
            // "M/d/yyyy" becomes "Mdyyyy". This keeps slashes, which are not allowed in file
            // names, out of the name.
            strDataFileName.Append(currentDateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.
                Replace(CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator, "")));
            strDataFileName.Append("_");
            // Removing the time separator turns a pattern such as "h:mm:ss tt" into "hmmss tt",
            // which keeps colons out of the name. Any space or AM/PM marker in the pattern stays
            // in the name.
            strDataFileName.Append(currentDateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern.
                Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, "")));


            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                             MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
            }
            return strDataFileName.ToString();
        }

        /// <summary>
        /// Enables or disables controls
        /// </summary>
        /// <param name="value">Enable/Disable vaule</param>
        private void EnableControls(bool value, bool isUpdateEnabled)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                   MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }

            // All four export and edit buttons follow the same flag first; Delete may then be
            // switched off again below.
            btnOpenExcel.IsEnabled = value;
            btnCopy.IsEnabled = value;
            btnSaveAs.IsEnabled = value;
            btnDelete.IsEnabled = value;
            // Delete is turned back off when the grid has rows but the highest ColIndex in
            // MeasurementDataList is 0. The Items.Count check comes before GetMaxIndex, which
            // keeps Max from running on an empty grid.
            if (btnDelete.IsEnabled == true && Dtgrid.Items.Count > 0 && GetMaxIndex() == 0)
            {
                btnDelete.IsEnabled = false;
            }

            // Opacity 0.4 greys the buttons out visually; it follows value rather than each
            // button's final IsEnabled.
            btnOpenExcel.Opacity = value ? 1 : 0.4;
            btnCopy.Opacity = value ? 1 : 0.4;
            btnSaveAs.Opacity = value ? 1 : 0.4;
            btnDelete.Opacity = value ? 1 : 0.4;

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                             MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// updating connection status
        /// </summary>
        /// <param name="ConnStatus">connection status</param>
        /// <param name="IsConnError">is it connection error,true/false</param>
        private void UpdateConnectionStatus(string ConnStatus = "", bool IsConnError = false)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                   MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }
            try
            {
                // Invoke is synchronous, so this method returns only after the UI thread has
                // applied the change. It can be called from device or worker threads.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        // Nothing changes when the text already matches, so a repeat call with the
                        // same text but a different IsConnError leaves the colours as they are.
                        if (!txtConnStatus.Text.Equals(ConnStatus))
                        {
                            txtConnStatus.Text = ConnStatus;
                            // The gradient stops are set to red first and then set again by the
                            // branch below, so only the branch decides the final colour.
                            GS0.Color = Color.FromRgb(255, 67, 67);
                            GS1.Color = Color.FromRgb(255, 67, 67);
                            // Errors show white text on red, and any other status shows black text
                            // on green.
                            if (IsConnError)
                            {
                                GS0.Color = Color.FromRgb(255, 67, 67);
                                GS1.Color = Color.FromRgb(255, 67, 67);
                                txtConnStatus.Foreground = Brushes.White;
                            }
                            else
                            {
                                GS0.Color = Color.FromRgb(69, 177, 112);
                                GS1.Color = Color.FromRgb(69, 177, 112);
                                txtConnStatus.Foreground = Brushes.Black;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (App.EnableAppLogger)
                        {
                            App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.ExceptionOccurred, ex.Message, ex.StackTrace));
                        }
                        // Restores the cursor and the buttons after a failure. It then reports the
                        // error through UpdateActionStatus, which runs at once because it is
                        // already on the UI thread.
                        this.Cursor = Cursors.Arrow;
                        EnableControls(Dtgrid.HasItems, true);
                        UpdateActionStatus(MSG_ERROR, true);
                    }
                }));
            }
            catch (Exception dispatcherException)
            {
                // This catch covers a failed Invoke itself, where the dispatcher cannot run UI
                // code, so only the cursor is reset.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.ExceptionOccurred, dispatcherException.Message,
                        dispatcherException.StackTrace));
                }
                this.Cursor = Cursors.Arrow;
                //Not in a proper state to show this error.
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// updating action status
        /// </summary>
        /// <param name="ActionStatus">action status</param>
        /// <param name="IsActionError">is action error,true/false</param>
        private void UpdateActionStatus(string ActionStatus = "", bool IsActionError = false)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                   MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }
            try
            {
                // Same marshalling as UpdateConnectionStatus: the status bar is changed on the UI
                // thread, and the caller waits for it.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        // Skips the update when the text is unchanged, including its colour flag.
                        // A null ActionStatus fails at Length below, and the inner catch handles
                        // that.
                        if (txtMessageStatus.Text == null || !txtMessageStatus.Text.Equals(ActionStatus))
                        {
                            // Long messages are cut to their first 40 characters plus "...", with
                            // the full text kept in the tooltip. A 50-character message therefore
                            // shows 43 characters on screen. Shorter messages clear any tooltip
                            // left from an earlier long one.
                            if (ActionStatus.Length > 40)
                            {
                                txtMessageStatus.Text = ActionStatus.Remove(40) + "...";
                                txtMessageStatus.ToolTip = ActionStatus;
                            }
                            else
                            {
                                txtMessageStatus.Text = ActionStatus;
                                txtMessageStatus.ToolTip = null;
                            }
                            txtMessageStatus.Foreground = System.Windows.Media.Brushes.White;
                            // The text stays white in both cases; only the background gradient
                            // changes, red for errors and dark blue otherwise.
                            if (IsActionError)
                            {
                                txtMessageStatus.Foreground = System.Windows.Media.Brushes.White;
                                GS01.Color = Color.FromRgb(255, 67, 67);
                                GS11.Color = Color.FromRgb(255, 67, 67);
                            }
                            else
                            {
                                txtMessageStatus.Foreground = System.Windows.Media.Brushes.White;
                                GS01.Color = Color.FromRgb(10, 38, 60);
                                GS11.Color = Color.FromRgb(10, 38, 60);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (App.EnableAppLogger)
                        {
                            App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.ExceptionOccurred, ex.Message, ex.StackTrace));
                        }
                        // This recovery path does not call UpdateActionStatus again, which avoids
                        // a retry loop on the same failure.
                        this.Cursor = Cursors.Arrow;
                        EnableControls(Dtgrid.HasItems, false);
                    }
                }));
            }
            catch (Exception dispatcherException)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.ExceptionOccurred, dispatcherException.Message,
                        dispatcherException.StackTrace));
                }
                this.Cursor = Cursors.Arrow;
                //Not in a proper state to show this error.
            }
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
            }
        }

        /// <summary>
        /// Gets the measurement data from the sync container.
        /// </summary>
        /// <param name="syncContainer">Sync Container</param>
        /// <returns>MeasurementData</returns>
        private MeasurementData GetMeasurementData(SyncContainerPacket syncContainer)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }
            try
            {
                // Builds one grid row from a live sync packet; the value text, the float value and
                // the unit label all come from helper methods.
                MeasurementData syncMeasurement = new MeasurementData();
                // The row index and the serial-number index both come from the device's list
                // index, so rows line up with the device's own numbering.
                syncMeasurement.ColIndex = syncContainer.MeasurementListIndex;
                syncMeasurement.SerialNumIndex = syncMeasurement.ColIndex;
                // The shared counter goes up once for each packet converted but is not written
                // into the row.
                m_SerialIndex = m_SerialIndex + 1;
                // A single call returns both the display string and the float, so the two fields
                // stay consistent with each other.
                var measurementData = GetFloatMeasurementData(syncContainer);

                syncMeasurement.ColMeasurementData = measurementData.StringMeasurementValue;
                syncMeasurement.ColFloatMeasurementData = measurementData.FloatMeasurementValue;


                syncMeasurement.ColMeasurementUnitType = ConvertToMeasurementString(syncContainer.MeasurementType, syncContainer.DeviceConfigType);
                // Date and time both hold the same full DateTime; the grid columns are expected to
                // format each part.
                syncMeasurement.ColDate = syncContainer.MeasurementDateTime;
                syncMeasurement.ColTime = syncContainer.MeasurementDateTime;
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
                }
                return syncMeasurement;
            }
            catch (Exception ex)
            {
                // Clears the percent flag before logging and rethrowing, so a failed conversion
                // does not leave it set for the next reading.
                m_IsPercent = false;
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name, AppEventType.ExceptionOccurred, ex.Message, ex.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the saved measurement data.
        /// </summary>
        /// <param name="exchangeContainer">Exchange Container</param>
        /// <returns>MeasurementData</returns>
        private MeasurementData GetSavedMeasurementData(ExchangeDataContainerPacket exchangeContainer)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name, AppEventType.MethodIn, String.Empty, String.Empty));
            }
            try
            {
                MeasurementData syncMeasurement = new MeasurementData();
                // Saved packets carry a UniqueId instead of a list index; Convert.ToInt32 throws
                // when it is not numeric or too large, and the catch below handles that.
                syncMeasurement.ColIndex = Convert.ToInt32(exchangeContainer.UniqueId);
                syncMeasurement.SerialNumIndex = syncMeasurement.ColIndex;
                m_SerialIndex = m_SerialIndex + 1;
                var measurementData = GetFloatMeasurementData(exchangeContainer);

                syncMeasurement.ColMeasurementData = measurementData.StringMeasurementValue;
                syncMeasurement.ColFloatMeasurementData = measurementData.FloatMeasurementValue;
                // Unlike live packets, saved packets set no date or time here, so those columns
                // keep the MeasurementData defaults.
                syncMeasurement.ColMeasurementUnitType = ConvertToMeasurementString(exchangeContainer.MeasurementType, exchangeContainer.DeviceConfigType);

                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name, AppEventType.MethodOut, String.Empty, String.Empty));
                }
                return syncMeasurement;
            }
            catch (Exception ex)
            {
                // Same recovery as for live packets: clear the percent flag, log, and rethrow.
                m_IsPercent = false;
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name, AppEventType.ExceptionOccurred, ex.Message, ex.StackTrace));
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the number of rounded measurements.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        /// <returns>int</returns>
        private int GetRoundedPlaces(int measurement)
        {
            int roundPlaces = 3;

            // Decides by the number of characters, so a minus sign counts as a digit: -1234 has
            // five characters.
            string strMeasurement = measurement.ToString();

            // Five characters give 1 place and four give 2; anything else gives 3. For example,
            // 12345 gives 1, 1234 gives 2, and both 123 and 123456 give 3.
            if (strMeasurement.Length == 5)
            {
                roundPlaces = 1;
            }
            else if (strMeasurement.Length == 4)
            {
                roundPlaces = 2;
            }
            else
            {
                roundPlaces = 3;
            }
            return roundPlaces;
        }

        /// <summary>
        /// Gets the volume or area based on brick number.
        /// </summary>
        /// <param name="measurementType">Measurement type</param>
        /// <param name="measurementData">Measurement data</param>
        /// <param name="conversionFactor">Conversion Factor</param>
        /// <returns>float value based on measurement</returns>
        private float GetAreaOrVolume(MeasurementUnitType measurementType, float measurementData, float conversionFactor)
        {
            float measurementValue = 0;
            // Volume applies the linear factor three times and area twice, so a factor of 10
            // scales volume by 1000 and area by 100.
            if (measurementType == MeasurementUnitType.MEASUREMENTTYPE_LENGTH_VOLUME)
            {
                measurementValue = measurementData * conversionFactor * conversionFactor * conversionFactor;
            }
            else
            {
                measurementValue = measurementData * conversionFactor * conversionFactor;
            }
            return measurementValue;
        }

        /// <summary>
        /// Gets the single meter round format.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        /// <returns></returns>
        private string GetSingleMeterRoundFormat(int measurement)
        {
            // The measurement argument is not read; only the digit settings matter. Every branch
            // assigns a value, so the initial string is always replaced. The result is a composite
            // format string for String.Format, so "{0:0.00}" shows 2.5 as "2.50".
            string measurementValue = "{0:0.000}";
            // MnuSingleDigit takes precedence over MnuDoubleDigits; when neither is set, three
            // decimals are shown.
            if (Properties.Settings.Default.MnuSingleDigit)
            {
                measurementValue = "{0:0.0}";
            }
            else if (Properties.Settings.Default.MnuDoubleDigits)
            {
                measurementValue = "{0:0.00}";
            }
            else
            {
                measurementValue = "{0:0.000}";
            }
            return measurementValue;
        }

        /// <summary>
        /// Gets the single inch round format.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        /// <returns>string</returns>
        private string GetSingleInchRoundFormat(int measurement)
        {
            // Follows the same setting precedence as the meter format; the initial two-decimal
            // value is always overwritten, and measurement is ignored.
            string measurementValue = "{0:0.00}";
            if (Properties.Settings.Default.MnuSingleDigit)
            {
                measurementValue = "{0:0.0}";
            }
            else if (Properties.Settings.Default.MnuDoubleDigits)
            {
                measurementValue = "{0:0.00}";
            }
            else
            {
                measurementValue = "{0:0.000}";
            }
            return measurementValue;
        }

        /// <summary>
        /// Gets the single centimeter round format.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        /// <returns>string</returns>
        private string GetSingleCentimeterRoundFormat(int measurement)
        {
            // Gives the same result as the inch format: one, two or three decimals from the same
            // settings, regardless of measurement.
            string measurementValue = "{0:0.00}";
            if (Properties.Settings.Default.MnuSingleDigit)
            {
                measurementValue = "{0:0.0}";
            }
            else if (Properties.Settings.Default.MnuDoubleDigits)
            {
                measurementValue = "{0:0.00}";
            }
            else
            {
                measurementValue = "{0:0.000}";
            }
            return measurementValue;
        }

        /// <summary>
        /// Gets the single millimiter round format.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        /// <returns>string</returns>
        private string GetSingleMillimiterRoundFormat(int measurement)
        {
            // Starts at one decimal, but the branches below still produce three decimals when
            // neither digit setting is set.
            string measurementValue = "{0:0.0}";
            if (Properties.Settings.Default.MnuSingleDigit)
            {
                measurementValue = "{0:0.0}";
            }
            else if (Properties.Settings.Default.MnuDoubleDigits)
            {
                measurementValue = "{0:0.00}";
            }
            else
            {
                measurementValue = "{0:0.000}";
            }
            return measurementValue;
        }

        /// <summary>
        /// Gets the round format.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        /// <returns>string</returns>
        private string GetRoundFormat(int measurement)
        {
            // General fallback with the same settings precedence; measurement is not used.
            string measurementValue = "{0:0.000}";
            if (Properties.Settings.Default.MnuSingleDigit)
            {
                measurementValue = "{0:0.0}";
            }
            else if (Properties.Settings.Default.MnuDoubleDigits)
            {
                measurementValue = "{0:0.00}";
            }
            else
            {
                measurementValue = "{0:0.000}";
            }
            return measurementValue;
        }

        /// <summary>
        /// Gets the single tai feet round format.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        /// <returns>string</returns>
        private string GetSingleTaiFeetRoundFormat(int measurement)
        {
            // Taiwan feet follow the same digit settings as every other unit format in this file.
            string measurementValue = "{0:0.000}";
            if (Properties.Settings.Default.MnuSingleDigit)
            {
                measurementValue = "{0:0.0}";
            }
            else if (Properties.Settings.Default.MnuDoubleDigits)
            {
                measurementValue = "{0:0.00}";
            }
            else
            {
                measurementValue = "{0:0.000}";
            }
            return measurementValue;
        }
        #endregion
    }
}
