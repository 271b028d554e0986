/*
 * Formats a byte or kilobyte count as text with two decimals and the largest fitting unit up to
 * TB; subclasses set only the starting unit.
 */
using System;
using System.Windows.Data;

namespace Modules.Core
{
    public abstract class FileSizeConverter : IValueConverter
    {
        protected static string[] Units = { "B", "KB", "MB", "GB", "TB" };
        protected abstract int StartUnit { get; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int unit = StartUnit;
            double size = System.Convert.ToDouble(value);

            // Divides by 1024 while the size exceeds 1024 and a larger unit exists; e.g. 1536
            // starting from B gives 1.50 KB, while exactly 1024 stays 1024.00 B.
            for ( ; size > 1024 && unit < Units.Length - 1; size /= 1024, ++unit) { }

            return string.Format("{0:F2} {1}", size, Units[unit]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ByteFileSizeConverter : FileSizeConverter
    {
        protected override int StartUnit
        {
            get { return 0; }
        }
    }

    public class KByteFileSizeConverter : FileSizeConverter
    {
        protected override int StartUnit
        {
            get { return 1; }
        }
    }
}
