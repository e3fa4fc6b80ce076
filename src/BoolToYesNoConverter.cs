using System;
using System.Windows.Data;

namespace Postbook
{
    /// <summary>
    /// Shows "Ja" or "Nein". Null and DBNull yield null, which leaves the cell empty.
    /// </summary>
    [ValueConversion(
        typeof(bool),
        typeof(string))]
    public class BoolToYesNoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declare return value variable in which the result of the following calculation is stored
            object result = null;

            try
            {
                // Check whether the value is set
                if (value != null && value != DBNull.Value)
                {
                    result = System.Convert.ToBoolean(value) ? "Ja" : "Nein";
                }
            }
            catch
            {
                // Unconvertible input, for example the string "abc", returns UnsetValue so the
                // binding uses its fallback value.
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
