using System;
using System.Windows.Data;

namespace Postbook
{
    [ValueConversion(
        typeof(int),
        typeof(string))]
    class Int32ToCopyRecipientsSymbolConverter : IValueConverter
    {
        /// <summary>
        /// Yields the symbol only for a count above zero. Zero, a negative count or DBNull yield
        /// null, so nothing is shown. Null converts to 0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declare return value variable in which the result of the following calculation is stored
            object result = null;

            try
            {
                // Check whether the item has at least one copy recipient
                if (value != DBNull.Value && System.Convert.ToInt32(value) > 0)
                {
                    result = "\uE125";
                }
            }
            catch
            {
                // Values that Convert.ToInt32 cannot convert yield UnsetValue instead of an error
                // in the binding.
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
