/*
 * Converts between an IPv4 address string and its integer form, most significant byte first.
 */
using System;
using System.Windows.Data;
using System.Net;

namespace Modules.Core
{
    public class IPIntConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var addressBytes = new byte[4];
            long valueAsLong = System.Convert.ToInt64(value);

            for (int i = addressBytes.Length - 1; i >= 0; --i)
            {
                addressBytes[i] = (byte)(valueAsLong & 0xff);
                valueAsLong = valueAsLong >> 8;
            }

            return new IPAddress(addressBytes).ToString();
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IPAddress ip;

            if (!IPAddress.TryParse(value.ToString(), out ip))
            {
                ip = IPAddress.Any;
            }

            long result = 0;
            var addressBytes = ip.GetAddressBytes();

            for (int i = 0; i < addressBytes.Length; ++i)
            {
                result = (result << 8) + addressBytes[i];
            }
            return result;
        }
    }
}
