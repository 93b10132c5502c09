/*
 * Culture-fixed text conversion and a GZip-plus-Base64 round trip for strings. CompressString
 * turns the text into UTF-8 bytes, gzips them in memory and returns Base64. DecompressString
 * undoes those steps in reverse order, so it only accepts Base64 of a gzip stream of UTF-8 text.
 * Null and empty input is returned unchanged by both methods.
 */
using System;
using System.Globalization;
using System.IO;

namespace SYNOLIO.Mobile.Entity.Util
{
    /// <summary>
    /// string extensions
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// To the language invarient string.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns>number parse to string</returns>
        public static string ToLanguageInvarientString(this object number)
        {
            // Using en-US keeps the decimal separator a dot, so 1.5 becomes "1.5" even on a device
            // set to a comma culture.
            return Convert.ToString(number, CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Compresses the string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>compressed string</returns>
        public static string CompressString(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var buffer = System.Text.Encoding.UTF8.GetBytes(text);
            using (var ms = new MemoryStream())
            {
                // leaveOpen is true, so disposing the gzip stream flushes its final block without
                // closing ms; reading ms before this block ends would give truncated data.
                using (var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionLevel.Optimal, true))
                {
                    zip.Write(buffer, 0, buffer.Length);
                }

                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Decompresses the string.
        /// </summary>
        /// <param name="base64Gzip">The base64 gzip.</param>
        /// <returns>decompressed string</returns>
        public static string DecompressString(this string base64Gzip)
        {
            if (string.IsNullOrEmpty(base64Gzip))
            {
                return base64Gzip;
            }

            // Convert.FromBase64String throws FormatException for text that is not valid Base64.
            using (var ms = new MemoryStream(Convert.FromBase64String(base64Gzip)))
            {
                using (var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
                {
                    using (var resultStream = new MemoryStream())
                    {
                        zip.CopyTo(resultStream);

                        return System.Text.Encoding.UTF8.GetString(resultStream.ToArray());
                    }
                }
            }
        }
    }
}
