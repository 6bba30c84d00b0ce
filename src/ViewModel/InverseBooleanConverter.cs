/*
 * WPF value converter that negates a boolean for one-way bindings.
 */
using System;
using System.Windows.Data;

namespace GenericNet.ViewModel
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Only bool targets are accepted; a null or non-bool value fails the unboxing cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Boolean))
                throw new InvalidOperationException("The target must be a boolean");
            return !(Boolean)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Two-way binding through this converter always throws.
            throw new NotSupportedException();
        }
    }
}
