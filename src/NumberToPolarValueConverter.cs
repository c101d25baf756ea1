/*
 * Maps any numeric value to 1 when it converts to a nonzero int, and to 0 otherwise. It supports
 * one-way binding only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RunMemtest
{
    [ValueConversion(typeof(object), typeof(int))]
    public class NumberToPolarValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ChangeType rounds non-integers, so 0.4 becomes 0 and gives 0.
            int v = (int)System.Convert.ChangeType(value, typeof(int));
            if (v == 0)
                return 0;
            else
                return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
