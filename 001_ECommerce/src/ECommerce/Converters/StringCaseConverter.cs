/*
 * One-way binding converter that changes the case of a value's text according to
 * ConverterParameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace eCommerce.Converters
{
    // ConverterParameter "u" → maiúsculas, "l" → minúsculas.
    public class StringCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string texto = value?.ToString();
            // The parameter is lower-cased first, so "U" and "u" both match. With a missing or
            // other parameter the text is returned unchanged, and a null value stays null.
            switch (parameter?.ToString()?.ToLower())
            {
                case "u":
                    return texto?.ToUpper(culture);
                case "l":
                    return texto?.ToLower(culture);
                default:
                    return texto;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
