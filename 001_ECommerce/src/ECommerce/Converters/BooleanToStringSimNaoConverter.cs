/*
 * Shows a bool binding as "Sim" or "Não" and reads the text back as a bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace eCommerce.Converters
{
    public class BooleanToStringSimNaoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a true bool, null included, becomes "Não".
            return value is bool b && b ? "Sim" : "Não";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the exact string "Sim" converts back to true.
            return value as string == "Sim";
        }
    }
}
