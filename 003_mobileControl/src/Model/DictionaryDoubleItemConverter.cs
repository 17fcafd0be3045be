/*
 * One-way WPF converter that reads one entry of a string-to-double dictionary, such as
 * Couple.MarkingsA or MarkingsB, using the ConverterParameter as the key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace mobileControl.Model
{
    public class DictionaryDoubleItemConverter : IValueConverter
    {
        /// <summary>
        /// Returns null when the bound value is not that dictionary type, the parameter is not a
        /// string, or the key is absent, which leaves the target empty.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Dictionary<string, double> dictionaryValue = value as Dictionary<string, double>;
            if (dictionaryValue == null)
                return null;

            string valueKey = parameter as string;
            if (valueKey == null)
                return null;

            if (dictionaryValue.ContainsKey(valueKey))
                return dictionaryValue[valueKey];
            else
                return null;
        }

        /// <summary>
        /// Will never be used because the control does not support 2way binding
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
