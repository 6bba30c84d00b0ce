/*
 * Two-way converter between booleans and Visibility, with an optional parameter that inverts the
 * result. Convert treats any non-boolean value, null included, as false. A string parameter
 * parsing to true swaps the result: for example true with "True" gives Collapsed, and null with
 * "True" gives Visible. A bad parameter in Convert is caught and yields Collapsed. ConvertBack has
 * no such catch, so an unparsable parameter there throws FormatException.
 */
using System.Windows;
using System.Windows.Data;
using System;

namespace GenericNet.ViewModel
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return this.InternalConvert(value, targetType, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return this.InternalConvertBack(value, targetType, parameter);
        }

        private object InternalConvert(object value, Type targetType, object parameter)
        {
            bool flag;

            try
            {
                flag = false;
                if (value is bool)
                {
                    flag = (bool)value;
                }
                else if (value is bool?)
                {
                    bool? value2 = (bool?)value;
                    flag = (value2.HasValue ? value2.GetValueOrDefault() : false);
                }

                if (parameter != null)
                {
                    // A non-string parameter makes this cast throw, and the catch below turns it
                    // into Collapsed.
                    if (bool.Parse((string)parameter))
                    {
                        flag = !flag;
                    }
                }
                if (flag)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
            }

            return Visibility.Collapsed;
        }

        public object InternalConvertBack(object value, Type targetType, object parameter)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            bool isVisible = (value is Visibility) && (((Visibility)value) == Visibility.Visible);

            if (parameter != null)
            {
                // Accepts a bool parameter directly, unlike Convert, which needs a string.
                if (parameter is bool ? (bool)parameter : bool.Parse(parameter.ToString()))
                {
                    isVisible = !isVisible;
                }
            }
            return isVisible;
        }
    }
}
