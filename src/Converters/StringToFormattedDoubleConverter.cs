using System;
using System.Globalization;
using System.Windows.Data;

namespace CMDB.Converters
{
    /// <summary>
    /// Shows a number held as text with the number of decimal places given as the converter
    /// parameter; text that is not a number is shown as it is.
    /// </summary>
    public class StringToFormattedDoubleConverter : IValueConverter
    {
        /// <summary>
        /// Formats the number in value with parameter decimal places.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            if (double.TryParse(value as string, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                return number.ToString("F" + parameter, CultureInfo.CurrentCulture);
            }
            return value;
        }

        /// <summary>
        /// Hands the typed text back unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
