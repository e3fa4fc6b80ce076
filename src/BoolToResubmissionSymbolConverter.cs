using System;
using System.Windows.Data;

namespace Postbook
{
    /// <summary>
    /// Shows one of the two symbols from the global configuration. Null and DBNull count as false
    /// here, so a symbol is always shown for convertible values.
    /// </summary>
    [ValueConversion(
        typeof(bool),
        typeof(string))]
    public class BoolToResubmissionSymbolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declare return value variable in which the result of the following calculation is stored
            object result = null;

            try
            {
                // Symbols of the global settings, as in the printed list
                result = value != null && value != DBNull.Value && System.Convert.ToBoolean(value) ? Configuration.GlobalConfiguration.ResubmissionTrueSymbol : Configuration.GlobalConfiguration.ResubmissionFalseSymbol;
            }
            catch
            {
                // A value Convert.ToBoolean cannot handle returns UnsetValue, so the binding falls
                // back instead of showing a symbol.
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
