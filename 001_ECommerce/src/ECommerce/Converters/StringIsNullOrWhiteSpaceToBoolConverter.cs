/*
 * One-way converter that yields true when a bound value's text is null, empty or only spaces.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace eCommerce.Converters
{
    // Texto vazio ou só com espaços → true.
    public class StringIsNullOrWhiteSpaceToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives true. Other objects are tested through their ToString, so the
            // number 0 gives false.
            return string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
