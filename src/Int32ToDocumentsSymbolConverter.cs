using System;
using System.Windows.Data;
using Postbook.Configuration;

namespace Postbook
{
    [ValueConversion(
        typeof(int),
        typeof(string))]
    public class Int32ToDocumentsSymbolConverter : IValueConverter
    {
        /// <summary>
        /// With person reference enabled, the symbol also needs the user's ViewDocuments setting.
        /// Without person reference, the document count alone decides.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declare return value variable in which the result of the following calculation is stored
            object result = null;

            try
            {
                // Check whether the feature is enabled
                if (!GlobalConfiguration.ReferToPerson || UserConfiguration.ViewDocuments)
                {
                    // Check whether there are assigned documents
                    if (value != DBNull.Value && System.Convert.ToInt32(value) > 0)
                    {
                        result = "\uE16C";
                    }
                }
            }
            catch
            {
                // Values that cannot be converted to Int32 yield UnsetValue.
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
