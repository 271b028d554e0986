/*
 * Binding converter that turns a DeviceVersion into an image path via ImageResolver, falling back
 * to a no-image pack URI.
 */
using Communication.Core;
using System;
using System.Windows.Data;

namespace Modules.Core
{
    public class ImagePathConverter : IValueConverter
    {
        protected static string NoImagePath = "pack://application:,,,/Modules.Core;component/images/NoImage.png";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                object res = NoImagePath;
                // Anything that is not a DeviceVersion, a null result and any exception all give
                // the no-image path, so the binding never receives null.
                if (value != null && value is DeviceVersion)
                {
                    res = ImageResolver.GetImagePath((DeviceVersion)value);
                    if (res == null)
                    {
                        res = NoImagePath;
                    }
                }
                return res;
            }
            catch (Exception)
            {
                return NoImagePath;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
