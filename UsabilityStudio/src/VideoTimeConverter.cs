using System;
using System.Globalization;
using System.Windows.Data;

namespace UsabilityStudio
{
    /// <summary>
    /// This converter is used to show a video time as text
    /// and to turn a bar position back into a timespan.
    /// </summary>
    public class VideoTimeConverter : IValueConverter
    {
        /// <summary>
        /// This one converts the actual time, given in ticks, into a text
        /// of the form hh:mm:ss.
        /// </summary>
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // Ticks are 100 ns, so dividing by 10000 gives whole milliseconds; a value that is not
            // a boxed Int64 throws here.
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(
                (Int64)value / 10000);
            // Hours excludes whole days, so 25 hours shows as "01"; each field is padded to two
            // digits, e.g. 3661 s gives "01:01:01".
            String hours = (9 < timeSpan.Hours) ?
                timeSpan.Hours.ToString() :
                "0" + timeSpan.Hours.ToString();
            hours += ":";
            hours += (9 < timeSpan.Minutes) ?
                timeSpan.Minutes.ToString() :
                "0" + timeSpan.Minutes.ToString();
            hours += ":";
            hours += (9 < timeSpan.Seconds) ?
                timeSpan.Seconds.ToString() :
                "0" + timeSpan.Seconds.ToString();
            return hours;
        }

        /// <summary>
        /// The one used to calculate the timespan from bar position as a double.
        /// </summary>
        public Object ConvertBack(
            Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            Double whichValue = (Double)value;
            // The cast drops the fraction, so 1234.9 becomes 1234 ms, and positions beyond Int32
            // range do not fit.
            Int32 valInt = (Int32)whichValue;
            return TimeSpan.FromMilliseconds(valInt);
        }
    }
}
