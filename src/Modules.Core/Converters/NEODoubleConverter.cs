/*
 * Scales by 100 on top of DoubleConverter: a stored 1234 shows as 12.34, and edited text 12.34 is
 * parsed and stored as 1234.
 */
using System;

namespace Modules.Core
{
    public class NEODoubleConverter : DoubleConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)base.Convert(value, targetType, parameter, culture) / 100; 
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)base.ConvertBack(value, targetType, parameter, culture) * 100; 
        }
    }
}
