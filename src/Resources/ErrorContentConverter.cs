/*
 * Turns a binding's validation error collection into text. A null value, a value of another type
 * and an empty collection all give an empty string; otherwise the first error's ErrorContent is
 * returned. ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Collections.ObjectModel;


namespace CMDB.Resources
{
    public class ErrorContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ReadOnlyObservableCollection<ValidationError> errors = value as ReadOnlyObservableCollection<ValidationError>;
            
            
            if (errors == null)
            {
                return "";
            }

            if (errors.Count <= 0)
            {
                return "";
            }

            return errors[0].ErrorContent;
        }

        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
