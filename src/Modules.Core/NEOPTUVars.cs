using System;

namespace Modules.Core
{
    public class NEOPTUVars : PTUVars
    {
        public override double ZwValue
        {
            // Raw sentinel values. Only values below ZwValue are scaled, so both sentinels pass
            // through unscaled and still match.
            get { return 65534; }
        }

        public override double NAValue
        {
            get { return 65535; }
        }
        
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values below ZwValue are hundredths: 1250 becomes 12.5 before formatting.
            if (value is double && (double)value < ZwValue)
            {
                // PTU transfers data with 2 symbols after the comma; but config parameters are double numbers with 4 symbols after the comma
                value = (double) value / 100;
            }
            return base.Convert(value, targetType, parameter, culture);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object ret = base.ConvertBack(value, targetType, parameter, culture);
            // PTU transfers data with 2 symbols after the comma; but config parameters are double numbers with 4 symbols after the comma
            if (ret is double && (double)ret < ZwValue)
            {
                ret = (double) ret * 100;
            }
            return ret;
        }
    }
}
