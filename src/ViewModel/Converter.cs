/*
 * One-way converter from a boolean to a white or transparent brush. Null gives transparent. A
 * value that System.Convert.ToBoolean cannot handle, such as the string "yes", throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace GenericNet.ViewModel
{
  public class BoolToColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // in caso di errore: null 
      if (value == null)
      {
        return new SolidColorBrush(Colors.Transparent);
      }

      return (System.Convert.ToBoolean(value)) ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Colors.Transparent);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
