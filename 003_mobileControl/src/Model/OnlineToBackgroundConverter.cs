/*
 * Gives a green brush for a true online flag and a red one for false, creating a new brush on
 * every call. The value must be a boxed bool. ConvertBack returns null, so the conversion is one
 * way only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace mobileControl.Model
{
    /// <summary>Converts the bool Online value to a color brush</summary>
    public class OnlineToBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool)value) ? new SolidColorBrush(Colors.Green) : new SolidColorBrush(Colors.Red);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
