using System;
using System.Globalization;

namespace SYNOLIO.Mobile.Entity.Util
{
    /// <summary>
    /// number extension
    /// </summary>
    public static class NumberExtension
    {
        /// <summary>
        /// Values whose magnitude is below one millionth are treated as zero by IsZero.
        /// </summary>
        private const double ZeroTolerance = 0.000001;

        /// <summary>
        /// Converts to double.
        /// </summary>
        /// <param name="convertString">The convert string.</param>
        /// <returns>val</returns>
        public static double ConvertToDouble(this string convertString)
        {
            // The en-US culture makes "." the decimal separator whatever the device language, so
            // "1,5" is not read as 1.5. Throws on text that cannot be parsed.
            return Convert.ToDouble(convertString, CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Converts to decimal.
        /// </summary>
        /// <param name="convertString">The convert string.</param>
        /// <returns>val</returns>
        public static decimal ConvertToDecimal(this string convertString)
        {
            return Convert.ToDecimal(convertString, CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Tries the parse to double.
        /// </summary>
        /// <param name="convertString">The convert string.</param>
        /// <returns>val</returns>
        public static double TryParseToDouble(this string convertString)
        {
            // The success flag is ignored, so unparsable text and a real zero both give 0.
            // NumberStyles.Any also accepts currency symbols and thousands separators, for example
            // "$1,234.5" gives 1234.5.
            double.TryParse(convertString, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out double result);

            return result;
        }

        /// <summary>
        /// Tries the parse to decimal.
        /// </summary>
        /// <param name="convertString">The convert string.</param>
        /// <returns>val</returns>
        public static decimal TryParseToDecimal(this string convertString)
        {
            decimal.TryParse(convertString, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out decimal result);

            return result;
        }

        /// <summary>
        /// Determines whether this instance is zero.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is zero; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsZero(this double value)
        {
            // NaN counts as zero here, so a failed calculation is handled like an empty value.
            return double.IsNaN(value) || Math.Abs(value) < ZeroTolerance;
        }

        /// <summary>
        /// Convert from KG to Tons
        /// </summary>
        public static double ToTons(this double? inValue)
        {
            // A missing weight converts to 0 tons rather than null, for example 2500 kg gives 2.5.
            if (!inValue.HasValue)
                return 0;

            return inValue.Value / 1000;
        }

        /// <summary>
        /// Converts to cm.
        /// </summary>
        /// <param name="inValue">The in value.</param>
        ///<returns></returns>
        public static double ToCm(this double? inValue)
        {
            // A missing value gives 0, and 1.25 gives 125.
            if (!inValue.HasValue)
                return 0;

            return inValue.Value * 100;
        }


        /// <summary>
        /// Converts bytes to the most appropriate data storage unit (KB, MB, GB) as a string.
        /// </summary>
        /// <param name="bytes">The number of bytes.</param>
        /// <returns>A string representing the number of bytes in terms of KB, MB, or GB.</returns>
        public static string ToDataStorageUnit(this long bytes)
        {
            // Binary units are used, where 1 KB is 1024 bytes. For example 1536 bytes gives "1.50
            // KB" and 1023 bytes gives "1023 Bytes".
            if (bytes >= 1073741824)
                return $"{bytes / 1073741824.0:F2} GB"; // Anything 1 GB or greater

            if (bytes >= 1048576)
                return $"{bytes / 1048576.0:F2} MB"; // Anything 1 MB or greater

            if (bytes >= 1024)
                return $"{bytes / 1024.0:F2} KB"; // Anything 1 KB or greater

            return $"{bytes} Bytes"; // Less than 1 KB
        }

        /// <summary>
        /// Converts a data storage string (e.g., "123.123 KB", "123.123 MB", "123.123 GB") to the most appropriate data storage unit.
        /// </summary>
        /// <param name="storageString">The input string representing the storage size.</param>
        /// <returns>A string representing the storage size in the most appropriate unit (bytes, KB, MB, GB).</returns>
        public static string ToDataStorageUnit(this string storageString)
        {
            if (string.IsNullOrWhiteSpace(storageString))
                throw new ArgumentException("Input string cannot be null or empty.", nameof(storageString));

            // Split the input string into value and unit
            string[] parts = storageString.Trim().Split(' ');
            // Exactly one space must separate number and unit, so "1.5  MB" with two spaces fails.
            // This parse uses the en-US culture, like the helpers above.
            if (parts.Length != 2 || !double.TryParse(parts[0].Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.GetCultureInfo("en-US"), out double value) || string.IsNullOrWhiteSpace(parts[1]))
                throw new FormatException("Input string is not in the correct format.");

            // Convert the value to bytes based on the unit
            string unit = parts[1].ToLower();

            // Only kb, mb and gb in any letter case are accepted. A plain byte count such as "10
            // bytes" throws.
            switch (unit)
            {
                case "kb":
                    value *= 1024; // Kilobytes to bytes
                    break;
                case "mb":
                    value *= 1048576; // Megabytes to bytes
                    break;
                case "gb":
                    value *= 1073741824; // Gigabytes to bytes
                    break;
                default:
                    throw new NotSupportedException($"Unit '{unit}' is not supported.");
            }

            // Determine the most appropriate data storage unit and format the result
            if (value >= 1073741824)
                return $"{value / 1073741824.0:0.##} GB";

            if (value >= 1048576)
                return $"{value / 1048576.0:0.##} MB";

            if (value >= 1024)
                return $"{value / 1024.0:0.##} KB";

            return $"{value:0.##} bytes";
        }
    }
}
