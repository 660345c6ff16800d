using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UsabilityStudio.ServiceClasses
{
    public class CursorStateParser
    {
        /// <summary>
        /// The MD5 hash of the text as lower-case hex.
        /// </summary>
        public static string ComputeHash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text))) hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }

        /// <summary>
        /// The time as the number yyyyMMddHHmmss; 0 for none.
        /// </summary>
        public static long ToTimestamp(DateTime? dateTime)
        {
            if (!dateTime.HasValue) return 0;
            return long.Parse(dateTime.Value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The time the text gives in that format; null when it doesn't fit.
        /// </summary>
        public static DateTime? ParseDateTime(string format, string text)
        {
            if (DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result)) return result;
            return null;
        }
    }
}
