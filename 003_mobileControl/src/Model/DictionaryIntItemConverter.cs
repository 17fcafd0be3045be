/*
 * One-way WPF converter that reads one judge's entry from a nested dictionary shaped like
 * Couple.SumMarking and returns it as display text, or a blank when nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace mobileControl.Model
{
    public class DictionaryIntItemConverter : IValueConverter
    {
        /// <summary>
        /// A parameter like "A_W" selects judge A in bucket W and shows 0 as a blank. A parameter
        /// without an underscore, like "A", reads bucket "all" and shows 0 as "0". Only the first
        /// two underscore-separated parts are used, and a null parameter throws at Contains.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Dictionary<string, Dictionary<string, int>> dictionaryValue = value as Dictionary<string, Dictionary<string, int>>;

            string parameterKey = parameter as string;
            string judgeSign;
            string danceCode = "all";

            //if parameterkey includes '_', it´s a normal round if not it´s the final round
            bool normalRound = false;
            if (parameterKey.Contains("_"))
            {
                string[] split = parameterKey.Split('_');
                judgeSign = split[0];
                danceCode = split[1];
                normalRound = true;
            }
            else
            {
                judgeSign = parameterKey;
            }
            if (dictionaryValue != null)
            {
                if (dictionaryValue.ContainsKey(danceCode))
                {
                    var marking = dictionaryValue[danceCode];

                    if (marking.ContainsKey(judgeSign))
                        return normalRound ? marking[judgeSign] == 0 ? " " : marking[judgeSign].ToString() : marking[judgeSign].ToString();
                    
                }
            }
            return " ";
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
