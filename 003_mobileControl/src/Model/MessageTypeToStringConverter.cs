/*
 * Turns an integer message-type code into a label for data binding: 12 and 22 share one label, 11
 * and 21 share another, 31 has its own, and any other code gives an empty string. The value must
 * be a boxed int or the cast throws. ConvertBack returns null, so the binding works one way only.
 */
using System;
using System.Windows.Data;

namespace mobileControl.Model
{
    /// <summary>Converts a MessageType to display text</summary>
    public class MessageTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((int)value)
            {
                case 12:
                case 22:
                    return "Total Marking";

                case 11:
                case 21:
                    return "Single Marking";

                case 31:
                    return "Signature";                
            }


            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }

}
