/*
 * Formats a byte count bound as a long into display text through Common.FormatFileSize, returning
 * DependencyProperty.UnsetValue when that fails.
 */
using System;
using System.Windows.Data;

namespace Postbook
{
    [ValueConversion(
        typeof(long),
        typeof(string))]
    public class LongToFileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declare return value variable in which the result of the following calculation is stored
            object result = null;
            try
            {
                // There is no DBNull check here; Convert.ToInt64 throws on DBNull, which lands in
                // the catch, while null converts to 0.
                result = Common.FormatFileSize(System.Convert.ToInt64(value));
            }
            catch
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}
