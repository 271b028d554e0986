/*
 * Passes values through to the view and parses edited text back to a double.
 */
using System;
using System.Windows.Data;

namespace Modules.Core
{
    public class DoubleConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result;
            // Commas become dots and invariant culture is used, so 1,5 and 1.5 both give 1.5;
            // unparseable text leaves result at 0.
            double.TryParse(value.ToString().Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
            return result;
        }
    }
}
