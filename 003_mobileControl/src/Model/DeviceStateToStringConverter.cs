/*
 * Turns a DeviceStates value into the text a one-way WPF binding shows for it; any state without
 * its own case gets a fixed fallback text.
 */
using System;
using System.Windows.Data;

namespace mobileControl.Model
{
    public class DeviceStateToStringConverter : IValueConverter
    {
        #region IValueConverter methods

        /// <summary>
        /// The value is unboxed directly, so a null or non-DeviceStates value throws instead of
        /// reaching the default case.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((DeviceStates)value)
            {
                case DeviceStates.MarkingFinal:
                    return "Marking Final";
                case DeviceStates.MarkingQualification:
                    return "Marking Qualification";
                case DeviceStates.StartNoData:
                    return "Cleared";
                case DeviceStates.StartOldData:
                    return "Start, old data available";
                case DeviceStates.StartDataLoaded:
                    return "Start, data loaded";
                case DeviceStates.StartRelease:
                    return "Start, ready for judging";
                case DeviceStates.Signature:
                    return "Signature";
                case DeviceStates.Message:
                    return "Showing message";
                case DeviceStates.QualfificationHelpmarks:
                    return "Qualification, Helpmarks";
                default:
                    return "unknow State";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null; //Will never be used because the control does not support two way binding
        }

        #endregion IValueConverter methods

    }
}
