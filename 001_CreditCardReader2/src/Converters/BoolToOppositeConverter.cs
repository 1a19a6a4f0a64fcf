/*
 * Binding converter that negates bool values and passes any other value, null included, through
 * unchanged; converting back throws, so bindings that write back to the source fail.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CreditCardReader2.Converters
{
    public class BoolToOppositeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
