/*
 * A WPF binding converter that shows an integer as text but replaces zero with a localized
 * resource string; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Ixdalin.GLM100C.UI
{
    [ValueConversion(typeof(int), typeof(string))]
    public class IntToStringConverter : IValueConverter
    {
        public static string CONSTANT_SERIAL_INDEX = App.ResourceManager.GetString("ConstantSerialIndex");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is parsed from its text, so 0 or "0" gives the resource string and 7 gives
            // "7"; a null or non-integer value throws.
            if (int.Parse(value.ToString()) == 0)
                return CONSTANT_SERIAL_INDEX;

            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
