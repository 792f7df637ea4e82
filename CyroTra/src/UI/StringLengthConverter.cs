/*
 * A WPF converter that gives true when the bound int exceeds the integer passed as
 * ConverterParameter; for example, value 12 with parameter "10" gives true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CyroTra.UI
{
    public class StringLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int maxLength = 0;
            // A non-numeric string parameter gives false. A missing or non-string parameter leaves
            // the limit at 0, so any positive int gives true.
            if (parameter is string max && !int.TryParse(max, out maxLength))
            {
                return false;
            }
            if (value is int inputValue)
            {
                return inputValue > maxLength;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
