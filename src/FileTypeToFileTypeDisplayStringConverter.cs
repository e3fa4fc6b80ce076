using System;
using System.Windows.Data;

namespace Postbook
{
    [ValueConversion(
        typeof(string),
        typeof(string))]
    public class FileTypeToFileTypeDisplayStringConverter : IValueConverter
    {
        /// <summary>
        /// Appends "-Datei" to the file type text, so "PDF" becomes "PDF-Datei". An empty text
        /// yields null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declare return value variable in which the result of the following calculation is stored
            object result = null;

            try
            {
                // Check whether the file type is not empty
                if (!string.IsNullOrEmpty(value.ToString()))
                {
                    // Set file type mark as a display string to the file type
                    result = value.ToString() + "-Datei";
                }
            }
            catch
            {
                // A null value throws on ToString() and ends here. UnsetValue lets the binding
                // fall back to its own default.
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
