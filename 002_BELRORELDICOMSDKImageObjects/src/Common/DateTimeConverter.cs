/*
 * Both DICOM conversions go through one exact parse with the invariant culture. The text is
 * trimmed first, so DICOM's trailing space padding still matches.
 */
using System;
using System.Globalization;

namespace BELROREL.DICOMSDK.Common
{
    /// <summary>
    /// DICOM date (DA) and time (TM) text to DateTime; empty or unparsable text gives DateTime.MinValue.
    /// </summary>
    public class DateTimeConverter
    {
        /// <summary>
        /// The formats are tried in turn. Text with no date gets the current date, so "1430" gives
        /// today at 14:30.
        /// </summary>
        private static readonly string[] TimeFormats = { "HHmmss", "HHmmss.FFFFFF", "HHmm", "HH" };

        public static DateTime ToDate(string date)
        {
            return Parse(date, new[] { "yyyyMMdd" });
        }

        public static DateTime ToTime(string time)
        {
            return Parse(time, TimeFormats);
        }

        private static DateTime Parse(string text, string[] formats)
        {
            DateTime result;
            if (string.IsNullOrEmpty(text) ||
                !DateTime.TryParseExact(text.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return DateTime.MinValue;
            return result;
        }
    }
}
