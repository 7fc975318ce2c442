/*
 * Maps a bound value to Visibility: true gives Visible; false, null or any non-bool value gives
 * Hidden, which keeps the element's layout space.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace CMDB
{
    public class CustomBooleanToVisibilityCoverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility returnValue = Visibility.Hidden; // Default to Hidden

            if (value != null && value is bool)
            {
                returnValue = (bool)value ? Visibility.Visible : Visibility.Hidden;
            }

            return returnValue;
        }

        /// <summary>
        /// Every call throws, so bindings that use this converter must stay one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
