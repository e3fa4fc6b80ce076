/*
 * Converts a bound integer into a multi-line "Kopieempfänger:" text listing the display strings of
 * the related person items that MailDB returns for it, but only when
 * GlobalConfiguration.ReferToPerson is on. The result is null when the feature is off, the value
 * is DBNull or no entries are found, and DependencyProperty.UnsetValue when conversion or the
 * lookup throws.
 */
using System;
using System.Windows.Data;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    [ValueConversion(
        typeof(int),
        typeof(string))]
    class Int32ToCopyRecipientsTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declare return value variable in which the result of the following calculation is stored
            string result = null;

            try
            {
                var recipientsString = string.Empty;

                // Check whether the feature is enabled
                if (GlobalConfiguration.ReferToPerson && value != DBNull.Value)
                {
                    // The bound value is converted to int and passed to the lookup, restricted to
                    // PersonDB.ListStatus.OnlineItems.
                    foreach (var item in MailDB.GetRelatedPersonItems(System.Convert.ToInt32(value), PersonDB.ListStatus.OnlineItems))
                    {
                        // A newline goes in only before the second and later entries, so items "A"
                        // and "B" give "A", newline, "B", with no trailing newline.
                        if (!string.Empty.Equals(recipientsString))
                        {
                            recipientsString += System.Environment.NewLine;
                        }
                        recipientsString += item.DisplayString;
                    }
                }

                // An empty string here covers the feature being off, DBNull input and an empty
                // lookup result, and leaves result null.
                if (!string.Empty.Equals(recipientsString))
                {
                    result = "Kopieempfänger:" + System.Environment.NewLine + recipientsString;
                }
            }
            catch
            {
                // Any failure, from Convert.ToInt32 or from the database call, makes WPF treat the
                // binding as having no value.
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
