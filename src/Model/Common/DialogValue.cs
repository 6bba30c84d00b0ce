/*
 * One-way WPF converter that scales a bound number by the converter parameter, plus a checklist
 * entry with a description and a checked flag.
 */
using System;
using System.Windows.Data;

namespace Configuratore_XC3.Model.Common
{
    public class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value 200 with parameter 0.5 gives 100; a null value or parameter counts as 0.
            return System.Convert.ToDouble (value) * System.Convert.ToDouble(parameter);
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class Class_lstCheck : Configuratore_CX3.ViewModel.ObservableObject
    {        
        public string description { get; set; }
        public bool valueCHK { get; set; }
        
    }
}
