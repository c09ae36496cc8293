/*
 * Converts raw meter readings, which arrive in two packet types, into display values and unit
 * labels for the currently selected length and angle units. It also sets up parts of the window:
 * localized captions, the grid's clipboard header mode, an error text, the update menu handlers
 * and property change notification. GetFloatMeasurementData scales and formats each value
 * according to m_MetricUnit or m_AngleUnit. ConvertToMeasurementString then builds the matching
 * unit label from the two GetDisplay helpers. The m_IsPercent flag is shared state: conversion
 * sets it and the angle label reads and clears it, so each value's label must be requested right
 * after that value is converted. When App.EnableAppLogger is on, most methods log entry, exit and
 * error events.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Net.Http;
using System.Text;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using System.ComponentModel;
using System.Windows.Controls;
using Ixdalin.GLM100C.CommunicationHandler;
using System.Windows.Threading;
using Ixdalin.GLM100C.MTProtocolHandler;
using BTConnector = Ixdalin.GLM100C.BTCommunicationHandler.BTConnector;
using System.Linq;
using Ixdalin.GLM100C.UI.Properties;
using Ixdalin.GLM100C.Logger;
using System.Reflection;
using System.Globalization;
using System.IO.Compression;
using System.Windows.Markup;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Turns one exchange packet's Result into a MeasurementValue that carries both the
        /// converted float and its display string. Linear types are multiplied by the unit factor
        /// and formatted per unit. Area, volume and tai area go through GetAreaOrVolume. Angle and
        /// slope go through GetAngleData. For any other measurement type, the float is stored
        /// unchanged and no string is assigned here. Any exception clears m_IsPercent, is logged
        /// and is rethrown to the caller.
        /// </summary>
        private MeasurementValue GetFloatMeasurementData(ExchangeDataContainerPacket exchangeContainer)
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Entry, string.Empty, string.Empty));
            try
            {
                MeasurementValue measurementValue = new MeasurementValue();
                // Starts from the raw device value, which every branch below rescales or
                // reformats.
                float data = exchangeContainer.Result;
                float multiplier = 1f;
                if (exchangeContainer.MeasurementType == MeasurementUnitType.DISTANCE || exchangeContainer.MeasurementType == MeasurementUnitType.OFFSET
                    || exchangeContainer.MeasurementType == MeasurementUnitType.HEIGHTINDIRECT || exchangeContainer.MeasurementType == MeasurementUnitType.DISTANCEADDTION
                    || exchangeContainer.MeasurementType == MeasurementUnitType.DISTANCESUBTRACTION)
                {
                    // For all linear types the factor comes from the selected length unit, so data
                    // is in that unit before any branch below formats it.
                    multiplier = GetMetricConversionFactor(m_MetricUnit, exchangeContainer.MeasurementType);
                    data = data * multiplier;

                    // When the Unit format is feet and inch
                    if (m_MetricUnit == MetricUnitType.FEETINCH_FRACTION)
                    {
                        // Takes the fractional part of the converted value by subtracting its
                        // floor. The floor goes through a string round-trip before it is
                        // subtracted. For example, 3.5 gives 0.5, which leads to a mixed fraction;
                        // 4.0 gives 0, which leads to plain "4" followed by an inch mark.
                        float fractionValue = (data - float.Parse(Math.Floor((double)data).ToString()));
                        string inchFraction = string.Empty;
                        if (fractionValue != 0)
                        {
                            // Rounds to 32nds via RoundToMixedFraction; here the two-argument form
                            // (inches only) is used, unlike the FEET_INCH branch, which passes false
                            // as a third argument.
                            inchFraction = RoundToMixedFraction(Convert.ToDouble(data), 32);
                            measurementValue.StringMeasurementValue = inchFraction.ToString();
                        }
                        else
                            measurementValue.StringMeasurementValue = data.ToString() + "\"";
                    }
                    else if (m_MetricUnit == MetricUnitType.FEET_INCH)
                    {
                        //format will be 6' 3"
                        string inchPart = "00\"";
                        // Works in whole inches: for example, 6.25 ft becomes 75 in, DivRem(75,
                        // 12) gives feetPart 6, and inches = 75 − 72 = 3.
                        float valueInInch = ConvertFeetToInches(data);
                        int rem;
                        // The cast truncates toward zero before the division, so rem is discarded
                        // and the fractional inches are recovered on the next line from the uncast
                        // value.
                        int feetPart = Math.DivRem((int)valueInInch, 12, out rem);
                        float inches = (valueInInch - (feetPart * 12));
                        if (inches != 0)
                        {
                            // Only a nonzero remainder is formatted; a whole number of feet keeps
                            // the default "00\"" inch text.
                            inchPart = RoundToMixedFraction(Convert.ToDouble(inches), 32, false);
                        }
                        int inchTempvalue = 0;
                        // The first two characters of the inch text are parsed to catch a rounding
                        // carry. For example, 6.999 ft gives 83.988 in, feetPart 6 and inches
                        // 11.988. If the rounded text starts with 12, the next step turns this
                        // into 7' 00". If parsing fails, inchTempvalue stays 0 and no carry
                        // happens.
                        int.TryParse(inchPart.Substring(0, 2), out inchTempvalue);
                        if (inchTempvalue == 12)
                        {
                            feetPart = feetPart + 1;
                            inchPart = "00\"";
                        }
                        measurementValue.StringMeasurementValue = feetPart.ToString() + "' " + inchPart;
                    }
                    else if ((m_MetricUnit == MetricUnitType.YARDS) || (m_MetricUnit == MetricUnitType.FEETS))
                    {
                        // Integer part of the converted value, truncated toward zero (for example,
                        // 12.7 gives 12 and -2.7 gives -2), which selects the format string. A
                        // value outside the int range makes int.Parse throw, and the catch below
                        // then logs and rethrows.
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.METERS)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        // Meters, inches, centimeters, millimeters and tai feet each get their own
                        // format selector fed with the same truncated integer part; yards and feet
                        // share GetRoundFormat.
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleMeterRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.INCHES)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleInchRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.CENTIMETERS)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleCentimeterRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.MILLIMETERS)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleMillimiterRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.TAIFEET)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleTaiFeetRoundFormat(roundoff), data);
                    }
                    else
                        measurementValue.StringMeasurementValue = data.ToString();
                }
                else if (exchangeContainer.MeasurementType == MeasurementUnitType.AREA || exchangeContainer.MeasurementType == MeasurementUnitType.VOLUME
                    || exchangeContainer.MeasurementType == MeasurementUnitType.AREATAI)
                {
                    // The same length-unit factor is handed to GetAreaOrVolume, which is expected
                    // to apply it per dimension; the result is formatted with GetRoundFormat
                    // whatever the unit.
                    multiplier = GetMetricConversionFactor(m_MetricUnit, exchangeContainer.MeasurementType);
                    data = GetAreaOrVolume(exchangeContainer.MeasurementType, data, multiplier);
                    int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                    measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetRoundFormat(roundoff), data);
                }
                else if (exchangeContainer.MeasurementType == MeasurementUnitType.ANGLE || exchangeContainer.MeasurementType == MeasurementUnitType.SLOPE)
                {
                    // Converts from the device's angle value into the selected angle unit before
                    // the unit-specific formatting below.
                    data = GetAngleData(m_AngleUnit, data);
                    if (m_AngleUnit == AngleUnitType.AngleUnit_mmoM)
                    {
                        // mm/m values are shown as rounded integers. When the rounded value lies
                        // outside −999..999, the value is recomputed as percent from the raw
                        // Result, and m_IsPercent is set so the unit label shows "%" instead.
                        int iterminal = (int)Math.Round(Convert.ToDouble(data));
                        if (iterminal <= 999 && iterminal >= -999)
                            m_IsPercent = false;
                        else
                        {
                            data = GetAngleData(AngleUnitType.AngleUnit_Percent, exchangeContainer.Result);
                            iterminal = (int)Math.Round(Convert.ToDouble(data));
                            m_IsPercent = true;
                        }
                        measurementValue.StringMeasurementValue = iterminal.ToString();
                    }
                    else if (m_AngleUnit == AngleUnitType.AngleUnit_Percent)
                    {
                        // In percent mode, values at or above CONVERSIONFACTOR_CENTIMETER or at or
                        // below −100 are shown as rounded integers; everything in between keeps
                        // one decimal.
                        if (data >= CONVERSIONFACTOR_CENTIMETER || data <= -100)
                            measurementValue.StringMeasurementValue = ((int)Math.Round(Convert.ToDouble(data))).ToString();
                        else
                            measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, "{0:0.0}", data);
                    }
                    else
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, "{0:0.0}", data);
                }
                // The float always holds the converted number, including the percent value when
                // the mm/m overflow path was taken.
                measurementValue.FloatMeasurementValue = data;

                if (App.EnableAppLogger)
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                         AppEventType.Exit, string.Empty, string.Empty));

                return measurementValue;
            }
            catch (Exception ex)
            {
                // Clears the flag so that a failed conversion cannot leave a stale "%" label for
                // the next value.
                m_IsPercent = false;
                if (App.EnableAppLogger)
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                        AppEventType.Error, ex.Message, ex.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Same conversion as the exchange-packet overload, but it reads
        /// SyncContainerPacket.FloatMeasurement. The two bodies match branch for branch, so a
        /// change to one must be made in the other to keep synced and exchanged data displayed
        /// alike.
        /// </summary>
        private MeasurementValue GetFloatMeasurementData(SyncContainerPacket syncContainer)
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Entry, string.Empty, string.Empty));
            try
            {
                MeasurementValue measurementValue = new MeasurementValue();
                // The raw synced value; it is also reused below as the input for the percent
                // fallback.
                float data = syncContainer.FloatMeasurement;
                float multiplier = 1f;
                if (syncContainer.MeasurementType == MeasurementUnitType.DISTANCE || syncContainer.MeasurementType == MeasurementUnitType.OFFSET 
                    || syncContainer.MeasurementType == MeasurementUnitType.HEIGHTINDIRECT || syncContainer.MeasurementType == MeasurementUnitType.DISTANCEADDTION
                    || syncContainer.MeasurementType == MeasurementUnitType.DISTANCESUBTRACTION)
                {
                    multiplier = GetMetricConversionFactor(m_MetricUnit, syncContainer.MeasurementType);
                    // After this line data is in the selected length unit; for example, a factor
                    // of 1000 turns 2.5 into 2500.
                    data = data * multiplier;

                    // When the Unit format is feet and inch
                    if (m_MetricUnit == MetricUnitType.FEETINCH_FRACTION)
                    {
                        float fractionValue = (data - float.Parse(Math.Floor((double)data).ToString()));
                        string inchFraction = string.Empty;
                        if (fractionValue != 0)
                        {
                            inchFraction = RoundToMixedFraction(Convert.ToDouble(data), 32);
                            measurementValue.StringMeasurementValue = inchFraction.ToString();
                        }
                        else
                            measurementValue.StringMeasurementValue = data.ToString() + "\"";
                    }
                    else if (m_MetricUnit == MetricUnitType.FEET_INCH)
                    {
                        //format will be 6' 3"
                        string inchPart = "00\"";
                        float valueInInch = ConvertFeetToInches(data);
                        int rem;
                        // Feet come from integer division of whole inches by 12, the remaining
                        // inches from the float difference, so 75.5 in gives 6 ft and 3.5 in.
                        int feetPart = Math.DivRem((int)valueInInch, 12, out rem);
                        float inches = (valueInInch - (feetPart * 12));
                        if (inches != 0)
                        {
                            inchPart = RoundToMixedFraction(Convert.ToDouble(inches), 32, false);
                        }
                        int inchTempvalue = 0;
                        // Carry check as in the other overload; the default "00\"" text always has
                        // at least two characters to take.
                        int.TryParse(inchPart.Substring(0, 2), out inchTempvalue);
                        if (inchTempvalue == 12)
                        {
                            feetPart = feetPart + 1;
                            inchPart = "00\"";
                        }
                        measurementValue.StringMeasurementValue = feetPart.ToString() + "' " + inchPart;
                    }
                    else if ((m_MetricUnit == MetricUnitType.YARDS) || (m_MetricUnit == MetricUnitType.FEETS))
                    {
                        // Truncated integer part used to choose a format; with CurrentCulture, the
                        // decimal separator follows the user's locale.
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.METERS)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleMeterRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.INCHES)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleInchRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.CENTIMETERS)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleCentimeterRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.MILLIMETERS)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleMillimiterRoundFormat(roundoff), data);
                    }
                    else if (m_MetricUnit == MetricUnitType.TAIFEET)
                    {
                        int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetSingleTaiFeetRoundFormat(roundoff), data);
                    }
                    else
                        measurementValue.StringMeasurementValue = data.ToString();
                }
                else if (syncContainer.MeasurementType == MeasurementUnitType.AREA || syncContainer.MeasurementType == MeasurementUnitType.VOLUME 
                    || syncContainer.MeasurementType == MeasurementUnitType.AREATAI)
                {
                    multiplier = GetMetricConversionFactor(m_MetricUnit, syncContainer.MeasurementType);
                    // Area, volume and tai area all share this path; only the unit label later
                    // separates them through ² or ³.
                    data = GetAreaOrVolume(syncContainer.MeasurementType, data, multiplier);
                    int roundoff = int.Parse(Math.Truncate(Convert.ToDouble(data)).ToString());
                    measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, GetRoundFormat(roundoff), data);
                }
                else if (syncContainer.MeasurementType == MeasurementUnitType.ANGLE || syncContainer.MeasurementType == MeasurementUnitType.SLOPE)
                {
                    data = GetAngleData(m_AngleUnit, data);
                    if (m_AngleUnit == AngleUnitType.AngleUnit_mmoM)
                    {
                        int iterminal = (int)Math.Round(Convert.ToDouble(data));
                        // Values rounding into −999..999 stay in mm/m; for example, 1234.4 rounds
                        // to 1234, so the percent fallback is used and flagged.
                        if (iterminal <= 999 && iterminal >= -999)
                            m_IsPercent = false;
                        else
                        {
                            // The percent fallback starts again from the raw synced value, not
                            // from the mm/m result.
                            data = GetAngleData(AngleUnitType.AngleUnit_Percent, syncContainer.FloatMeasurement);
                            iterminal = (int)Math.Round(Convert.ToDouble(data));
                            m_IsPercent = true;
                        }
                        measurementValue.StringMeasurementValue = iterminal.ToString();
                    }
                    else if (m_AngleUnit == AngleUnitType.AngleUnit_Percent)
                    {
                        // Same percent thresholds as the other overload.
                        if (data >= CONVERSIONFACTOR_CENTIMETER || data <= -100)
                            measurementValue.StringMeasurementValue = ((int)Math.Round(Convert.ToDouble(data))).ToString();
                        else
                            measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, "{0:0.0}", data);
                    }
                    else
                        measurementValue.StringMeasurementValue = string.Format(CultureInfo.CurrentCulture, "{0:0.0}", data);
                }
                // Stores the converted number, while the string above holds its formatted form.
                measurementValue.FloatMeasurementValue = data;

                if (App.EnableAppLogger)
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                         AppEventType.Exit, string.Empty, string.Empty));

                return measurementValue;
            }
            catch (Exception ex)
            {
                // Reset on failure so that the next label request is not affected by a
                // half-finished conversion.
                m_IsPercent = false;
                if (App.EnableAppLogger)
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                        AppEventType.Error, ex.Message, ex.StackTrace));
                throw;
            }
        }
        
        /// <summary>
        /// Twelve inches per foot; for example, 6.25 becomes 75.
        /// </summary>
        float ConvertFeetToInches(float val)
        {
            return val * 12;
        }
        /// <summary>
        /// Returns the angle unit symbol. In mm/m mode, a pending m_IsPercent flag is consumed
        /// here: the first call after an overflowing value returns "%" and clears the flag, so
        /// later calls return the mm/m label. Unmatched units fall back to degrees.
        /// </summary>
        private string GetDisplayAngleUnitTypeString()
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Entry, string.Empty, string.Empty));

            if (m_AngleUnit == AngleUnitType.AngleUnit_Degree)
            {
                return "°";
            }
            else if (m_AngleUnit == AngleUnitType.AngleUnit_Percent)
            {
                return "%";
            }
            else if (m_AngleUnit == AngleUnitType.AngleUnit_InchFeet)
            {
                return DISPLAYUNIT_ANGLE_INCHFEET;
            }
            else if (m_AngleUnit == AngleUnitType.AngleUnit_mmoM)
            {
                if (m_IsPercent == true)
                {
                    // Clearing here makes the percent label apply to exactly one value.
                    m_IsPercent = false;
                    return "%";
                }
                else
                {
                    return DISPLAYUNIT_ANGLE_MILLIMETER_METER;
                }
            }
            return "°";
        }

        /// <summary>
        /// Picks the length label for the selected unit. For area, volume and tai area, imperial
        /// units collapse to feet, tai feet stays 尺, and everything else becomes meters; the power
        /// sign is added by the caller. Both log events are written before the label is chosen.
        /// </summary>
        private string GetDisplayMetricUnitTypeString(MeasurementUnitType measurementType)
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Entry, string.Empty, string.Empty));
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Exit, string.Empty, string.Empty));

            string lengthUnit = string.Empty;
            // These flags only matter to the area and volume override below; an unmatched unit
            // counts as metric and shows "m".
            bool isImperialUnit = false;
            bool isTaichiUnit = false;
            if (m_MetricUnit == MetricUnitType.METERS)
                lengthUnit = "m";
            else if (m_MetricUnit == MetricUnitType.MILLIMETERS)
                lengthUnit = DISPLAYUNIT_MILLIMETER;
            else if (m_MetricUnit == MetricUnitType.CENTIMETERS)
                lengthUnit = DISPLAYUNIT_CENTIMETER;
            else if (m_MetricUnit == MetricUnitType.INCHES)
            {
                lengthUnit = DISPLAYUNIT_INCH;
                isImperialUnit = true;
            }
            else if (m_MetricUnit == MetricUnitType.YARDS)
            {
                lengthUnit = DISPLAYUNIT_YARD;
                isImperialUnit = true;
            }
            else if (m_MetricUnit == MetricUnitType.FEETS)
            {
                lengthUnit = DISPLAYUNIT_FEET;
                isImperialUnit = true;
            }
            else if (m_MetricUnit == MetricUnitType.FEETINCH_FRACTION)
            {
                lengthUnit = DISPLAYUNIT_INCHFRACTION;
                isImperialUnit = true;
            }
            else if (m_MetricUnit == MetricUnitType.FEET_INCH)
            {
                lengthUnit = DISPLAYUNIT_FEETINCHFRACTION;
                isImperialUnit = true;
            }
            else if (m_MetricUnit == MetricUnitType.TAIFEET)
            {
                lengthUnit = "尺";
                isTaichiUnit = true;
            }
            else
                lengthUnit = "m";

            // For example, with INCHES selected, an AREA value is labelled in feet rather than
            // inches.
            if (measurementType == MeasurementUnitType.AREA || measurementType == MeasurementUnitType.AREATAI || measurementType == MeasurementUnitType.VOLUME)
            {
                if (isImperialUnit)
                    lengthUnit = DISPLAYUNIT_FEET;
                else if (isTaichiUnit)
                    lengthUnit = "尺";
                else
                    lengthUnit = "m";
            }
            return lengthUnit;
        }

        /// <summary>
        /// Builds the unit label shown next to a converted value. Because the angle label is
        /// fetched first for every measurement type, each call clears a pending m_IsPercent, even
        /// for length values. It must therefore follow the conversion of the same value.
        /// </summary>
        private string ConvertToMeasurementString(MeasurementUnitType measurementType, DeviceConfigType deviceConfigType)
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Entry, string.Empty, string.Empty));

            string angleStr = GetDisplayAngleUnitTypeString();
            string lengthUnit = GetDisplayMetricUnitTypeString(measurementType);

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Exit, string.Empty, string.Empty));

            switch (measurementType)
            {
                case MeasurementUnitType.DISTANCE:
                case MeasurementUnitType.HEIGHTINDIRECT:
                case MeasurementUnitType.DISTANCEADDTION:
                case MeasurementUnitType.DISTANCESUBTRACTION:
                case MeasurementUnitType.OFFSET:
                {
                    return lengthUnit;
                }
                case MeasurementUnitType.AREA:
                case MeasurementUnitType.AREATAI:
                {
                    // Area and tai area share the squared label; for example, "m" becomes "m²".
                    return lengthUnit + "²";
                }
                case MeasurementUnitType.VOLUME:
                {
                    return lengthUnit + "³";
                }
                case MeasurementUnitType.ANGLE:
                case MeasurementUnitType.SLOPE:
                {
                    return angleStr;
                }
                // Types not listed get the plain length label.
                default:
                {
                    return lengthUnit;
                }
            }
        }

        /// <summary>
        /// Chooses whether copying includes the header row. The header is included when the
        /// selection is every cell, or every cell but one per row. For example, with 5 columns and
        /// 4 rows, 20 or 16 selected cells include the header, while any other count excludes it.
        /// An empty grid gives 0 for both counts, so an empty selection includes the header.
        /// </summary>
        private void SetDataGridClipboardCopyMode()
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Entry, string.Empty, string.Empty));
            int noOfCells = Dtgrid.Columns.Count * Dtgrid.Items.Count;
            int headerRowsCount = 1;
            // headerRowsCount times the row count subtracts one cell per row, which matches a
            // selection that leaves out one column.
            int consideredCellCount = noOfCells - (headerRowsCount * Dtgrid.Items.Count);
            if (Dtgrid.SelectedCells.Count == noOfCells || Dtgrid.SelectedCells.Count == consideredCellCount)
            {
                Dtgrid.ClipboardCopyMode = System.Windows.Controls.DataGridClipboardCopyMode.IncludeHeader;
            }
            else
            {
                Dtgrid.ClipboardCopyMode = System.Windows.Controls.DataGridClipboardCopyMode.ExcludeHeader;
            }
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name,
                    AppEventType.Exit, string.Empty, string.Empty));
        }
        
        /// <summary>
        /// Applies the current language resources to the title, tooltips, grid headers and menus,
        /// and resets the status text to "Disconnected" in white.
        /// </summary>
        private void Localize()
        {
            // Runs first because several menu headers below are taken from DISPLAYUNIT_ values
            // rather than from the resource manager.
            UpdateConstantStrings();
            txtTitle.Text = App.ResourceManager.GetString("WindowTitle");
            txtConnStatus.Text = App.ResourceManager.GetString("Disconnected");
            txtConnStatus.Foreground = Brushes.White;
            btnGetData.ToolTip = App.ResourceManager.GetString("GetData");
            btnOpenExcel.ToolTip = App.ResourceManager.GetString("Open");
            btnCopy.ToolTip = App.ResourceManager.GetString("Copy");
            btnSaveAs.ToolTip = App.ResourceManager.GetString("Save");
            btnDelete.ToolTip = App.ResourceManager.GetString("Erase");
            btnAbout.ToolTip = App.ResourceManager.GetString("About");

            grdHeaderSlNo.Header = App.ResourceManager.GetString("SlNo");
            grdHeaderData.Header = App.ResourceManager.GetString("Data");
            grdHeaderUnit.Header = App.ResourceManager.GetString("Unit");
            grdHeaderDate.Header = App.ResourceManager.GetString("Date");
            grdHeaderTime.Header = App.ResourceManager.GetString("Time");

            MnuSettings.Header = App.ResourceManager.GetString("SettingsMenu");
            MnuManualClick.Header = App.ResourceManager.GetString("ManualConfirm");
            MnuDecimal.Header = App.ResourceManager.GetString("Decimal");
            MnuSingleDigit.Header = App.ResourceManager.GetString("SingleDecimal");
            MnuDoubleDigits.Header = App.ResourceManager.GetString("DoubleDecimal");
            MnuThreeDigits.Header = App.ResourceManager.GetString("TripleDecimal");

            MnuUnit.Header = App.ResourceManager.GetString("MeasurementUnit");
            // The meter header is a fixed "m", matching the literal used in the unit labels above.
            MnuMeter.Header = "m";
            MnuCM.Header = DISPLAYUNIT_CENTIMETER;
            MnuMM.Header = DISPLAYUNIT_MILLIMETER;
            MnuInch.Header = DISPLAYUNIT_INCH;
            MnuFeet.Header = DISPLAYUNIT_FEET;
            MnuTaiFeet.Header = DISPLAYUNIT_TAIFOOT;

            MnuLSkip.Header = App.ResourceManager.GetString("Confirmation");
            MnuNextLine.Header = App.ResourceManager.GetString("VerticalSkip");
            MnuLtoR.Header = App.ResourceManager.GetString("HorizontalSkip");
            MnuHelp.Header = App.ResourceManager.GetString("HelpMenu");
            MnuAbout.Header = App.ResourceManager.GetString("About");
            MnuUpdate.Header = App.ResourceManager.GetString("SoftwareUpdate");
            MnuManualUpdate.Content = App.ResourceManager.GetString("ManualUpdate");
            MnuAutomaticUpdate.Header = App.ResourceManager.GetString("AutomaticUpdate");
        }

        /// <summary>
        /// Builds a multiline message: a lead line followed by three numbered possible causes, each
        /// on its own line.
        /// </summary>
        private System.Text.StringBuilder ErrorMsg()
        {
            System.Text.StringBuilder Errormsg = new StringBuilder();

            Errormsg.AppendLine(MSG_POSSIBILITY_ERROR);
            Errormsg.Append("1. ");
            Errormsg.AppendLine(ACTION_OPEN_EXCEL_NOT_INSTALLED);
            Errormsg.Append("2. ");
            Errormsg.AppendLine(ACTION_EXCEL_NOT_SUPPPORTED);
            Errormsg.Append("3. ");
            Errormsg.AppendLine(ACTION_LANGUAGEPACK_NOT_INSTALLED);

            return Errormsg;
        }
        /// <summary>
        /// The stored setting is cleared first and only takes the checkbox state when the clicked
        /// item's header equals the literal "Check automatically". When Localize has set a resource
        /// header that differs from that literal, false is saved. The setting is saved on every
        /// call.
        /// </summary>
        private void OnAutomaticUpdateCheck(object sender, RoutedEventArgs e)
        {
            Settings.Default.MnuAutomaticUpdate = false;
            if (Convert.ToString(((HeaderedItemsControl)e.Source).Header) == "Check automatically")
            {
                Settings.Default.MnuAutomaticUpdate = MnuAutomaticUpdate.IsChecked;
            }
            Settings.Default.Save();
        }
        private void OnManualUpdateClick(object sender, RoutedEventArgs e)
        {
            // Closes the submenu before starting the update check.
            MnuUpdate.IsSubmenuOpen = false;
            SoftwareUpdater.CheckForUpdate(false);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property; when nothing is subscribed, nothing
        /// happens.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
