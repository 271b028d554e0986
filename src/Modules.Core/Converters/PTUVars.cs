/*
 * Shows a double as a percent string, with two reserved values shown as fixed markers, and parses
 * text back; the reserved values come from POSClient unless a subclass overrides them.
 */
using System;
using System.Windows.Data;

namespace Modules.Core
{
    public class PTUVars : IValueConverter
    {
        public const string ZwString = "ZW";
        public const string NAString = "--";
        public const string NAStringPartial = "-";

        public virtual double ZwValue
        {
            get { return POSClient.PTUZWVALUE; }
        }

        public virtual double NAValue
        {
            get { return POSClient.PTUNAVALUE; }
        }

        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double; reserved values are checked before formatting, so
            // they never get a percent sign.
            if ((double)value == ZwValue)
            {
                return ZwString;
            }

            if ((double)value == NAValue)
            {
                return NAString;
            }
            return value.ToString() + " %";            
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty text gives 0.0; markers match ignoring case, and a single dash also counts as
            // the not-available marker.
            if (value.ToString() == "")
            {
                return 0.0;
            }

            if ((String.Compare(value.ToString(), ZwString, true) == 0))
            {
                return ZwValue;
            }

            if (String.Compare(value.ToString(), NAStringPartial, true) == 0)
            {
                return NAValue;
            }

            if ((String.Compare(value.ToString(), NAString, true) == 0))
            {
                return NAValue;
            }

            double result;
            // Strips percent signs and spaces and reads a comma as a dot, so 12,5 % gives 12.5;
            // unparseable text gives 0.
            double.TryParse(value.ToString().Replace(",", ".").Replace("%","").Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
            return result;
        }
    }
}
