/*
 * One-way converter that turns a colour name into a solid brush, used to draw a mode value as a
 * coloured block. The value's ToString result must match one of eight names exactly, with the same
 * case. Each match creates a new brush. Null, or any other text such as "blue", returns null, so
 * the target gets no brush. ConvertBack always throws NotSupportedException.
 */
using System.Windows.Media;
using System.Windows.Data;
using System;


namespace GenericNet.ViewModel{
  // This Class must be used when a parameter which has value (e.g. Single Mode, 3-wire Mode and 2-wire mode) must be presented as block with color
  public class StringToBrushConverter:IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ){
      return InternalConvert( value, targetType, parameter );
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ){
      throw new NotSupportedException();
    }

    public object InternalConvert(object value, Type targetType, object parameter)
    {
        if (value == null) return null;

        string colorVal = value.ToString();
        SolidColorBrush brush = new SolidColorBrush();

        // Case-sensitive exact match; surrounding spaces also prevent a match.
        switch (colorVal)
        {
          case "Magenta":
            brush.Color = Colors.Magenta;
            return brush;        
          case "Purple":
            brush.Color = Colors.Purple;
            return brush;    
          case "Brown":
            brush.Color = Colors.Brown;
            return brush;    
          case "Orange":
            brush.Color = Colors.Orange;
            return brush;   
          case "Blue": 
            brush.Color = Colors.Blue;
            return brush;
          case "Red": 
            brush.Color = Colors.Red;
            return brush;
          case "Yellow": 
            brush.Color = Colors.Yellow;
            return brush;
          case "Green": 
            brush.Color = Colors.Green;
            return brush;
          default: return null;
        }
    }
  }
}
