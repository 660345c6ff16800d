using System;
using System.Globalization;
using System.Windows.Data;

namespace UsabilityStudio
{
    /// <summary>
    /// This converter is used to convert a range value from timespan to double
    /// and back.
    /// </summary>
    public class MinimumTimeMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// This one converts the actual value of the playhead into milliseconds,
        /// keeping it from going past the trim end.
        /// </summary>
        public Object Convert(Object[] value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // Expects at least three TimeSpan values in this order: position, end, start.
            TimeSpan position = (TimeSpan)value[0];
            TimeSpan endTime = (TimeSpan)value[1];
            TimeSpan startTime = (TimeSpan)value[2];
            // Only the end bound is applied; the start time is read but a position before it
            // passes through unchanged.
            return (position > endTime) ? endTime.TotalMilliseconds : position.TotalMilliseconds;
        }

        /// <summary>
        /// The one used to calculate the timespan from bar position as a double.
        /// </summary>
        public Object[] ConvertBack(
            Object value, Type[] targetType,
            Object parameter, CultureInfo culture)
        {
            // Fractional milliseconds are truncated, e.g. 500.7 becomes 500.
            Double whichValue = (Double)value;
            Int32 valInt = (Int32)whichValue;
            // The same time goes back to all three bindings, so moving the bar sets position, end
            // and start alike.
            return new Object[] {
                TimeSpan.FromMilliseconds(valInt),
                TimeSpan.FromMilliseconds(valInt),
                TimeSpan.FromMilliseconds(valInt),
            };
        }
    }
}
