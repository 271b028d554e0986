/*
 * Converts a day offset from today to a date, and a date back to a non-negative day offset.
 */
using System;
using System.Windows.Data;

namespace Modules.Core
{
    public class IntToDateConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime today = DateTime.Today;
            try
            {
                return today.AddDays((int)value);
            }
            catch
            {
                // A value that is not an int, or one that lands outside the DateTime range, falls
                // back to today.
                return today;
            }
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                DateTime today = DateTime.Today;
                TimeSpan time = ((DateTime)value).Date - today;
                // Past dates clamp to 0, e.g. yesterday gives 0 and today plus 3 gives 3; a failed
                // cast also gives 0.
                int days = Math.Max(0, time.Days);                                
                return days;
            }
            catch
            {
                return 0;
            }
        }
    }
}
