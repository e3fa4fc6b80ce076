/*
 * Turns a bound integer into a display ID by putting GlobalConfiguration.PrefixInboxID in front of
 * the number formatted with GlobalConfiguration.InboxSentIDFormatString. DBNull gives null, and a
 * conversion failure gives DependencyProperty.UnsetValue.
 */
using System;
using System.Windows.Data;
using Postbook.Configuration;

namespace Postbook
{
    [ValueConversion(
        typeof(int),
        typeof(string))]
    public class Int32ToInboxIDConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declare return value variable in which the result of the following calculation is stored
            object result = null;

            try
            {
                if (value != DBNull.Value)
                {
                    // Uses the same format string as Int32ToSentIDConverter, so inbox and sent IDs
                    // differ only in their prefix.
                    result = GlobalConfiguration.PrefixInboxID + System.Convert.ToInt32(value).ToString(GlobalConfiguration.InboxSentIDFormatString);
                }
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
