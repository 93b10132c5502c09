/*
 * Turns a raw RFID tag string into its final printed form, using flags fixed at construction.
 * ReformatTag is the single entry point. It first trims leading zeros if the overridable
 * IsNormalizationEnabled hook allows it. It then either takes the FDX path, which reverses the
 * characters and the bits of each hex digit and returns at once, or runs DoNibbleOrder followed by
 * DoTagReformat. The flags are assigned only in the constructor, while manTagRead is overwritten
 * on every call. The helpers catch their own parse errors and hand back their input, so a
 * malformed tag mostly passes through unchanged instead of throwing.
 */
using System;
using System.Globalization;


namespace SYNOLIO.Mobile.Client.RFID
{
    public abstract class BaseReader
    {
        /// <summary>
        /// The parameterless constructor leaves FDX conversion, stripping of a leading "00" and
        /// per-nibble bit reversal on, with truncation, nibble swapping and decimal conversion off.
        /// </summary>
        private bool manChangeFdxToBdeStandard = true;
        private bool manStripLeading00 = true;
        private bool manReverseNibbleOrder;
        private int manTruncateTagToLength;
        private bool manConvertTagToDecimal;
        private bool manChangeNibbleBitOrder = true;
        /// <summary>
        /// Holds the result of the latest ReformatTag call; every path through that method assigns
        /// it before returning.
        /// </summary>
        private string manTagRead = string.Empty;

        //Need default constructor to prevent interfering with the other reader which use this class as the base class
        public BaseReader()
        {
        }

        //initialise the base class with tag manipulation params
        public BaseReader(bool doChangeFdxToBdeStandard, bool doStripLeading00, bool doReverseNibbleOrder, int truncateTagToLength, bool doConvertTagToDecimal, bool doChangeNibbleBitOrder)
        {
            manChangeFdxToBdeStandard = doChangeFdxToBdeStandard;
            manStripLeading00 = doStripLeading00;
            manReverseNibbleOrder = doReverseNibbleOrder;
            manTruncateTagToLength = truncateTagToLength;
            manConvertTagToDecimal = doConvertTagToDecimal;
            manChangeNibbleBitOrder = doChangeNibbleBitOrder;
        }

        /// <summary>
        /// ArmReader passes ignoreFirstFourCharacters as true; the flag only affects the general
        /// path, since the FDX path always drops the first four characters itself.
        /// </summary>
        public string ReformatTag(string manDataReceivedString, bool ignoreFirstFourCharacters = false)
        {

            // Apply normalization only for derived classes that enable it
            if (IsNormalizationEnabled())
            {
                manDataReceivedString = ApplyNormalizationForLeadingZeros(manDataReceivedString);
            }
            if (manChangeFdxToBdeStandard)
            {
                try
                {
                    // A third character of "2" selects the FDX conversion; a string shorter than
                    // three characters throws here, and the catch continues on the general path
                    // with the input unchanged.
                    if (manDataReceivedString.Substring(2, 1) == "2")
                    {
                        string tempTag = manDataReceivedString.Substring(4);
                        tempTag = ReverseCharacterOrder(tempTag);
                        int tempDigit = 0;
                        manTagRead = string.Empty;

                        // Example for "0020ABCD": "ABCD" is reversed to "DCBA", then each digit's
                        // four bits are reversed, D 1101 to B 1011, C to 3, B to D, A to 5, giving
                        // "B3D5".
                        for (int characterCounter = 0; characterCounter < tempTag.Length; characterCounter++)
                        {
                            string hexCharacter = tempTag.Substring(characterCounter, 1);
                            var usCulture = new CultureInfo("en-US");
                            tempDigit = Reverse_bits_recursive(int.Parse(hexCharacter, NumberStyles.HexNumber, usCulture), 4);
                            manTagRead += tempDigit.ToString("X1");
                        }

                        // This return skips DoNibbleOrder and DoTagReformat, so stripping, nibble
                        // steps, truncation and decimal conversion never apply to FDX tags.
                        return manTagRead;
                    }
                }
                catch (Exception)
                {
                    manTagRead = manDataReceivedString;
                }
            }


            if (ignoreFirstFourCharacters)
            {
                manTagRead = DoNibbleOrder(manDataReceivedString.Substring(4));
            }
            else
            {
                manTagRead = DoNibbleOrder(manDataReceivedString);
            }

            // Truncation and decimal conversion run after the nibble steps, so truncation counts
            // characters of the already stripped and reordered hex.
            manTagRead = DoTagReformat(manTagRead);

            return manTagRead;
        }

        /// <summary>
        /// Reverse_bits_recursive(13, 4): 13 is 1101, its halves 11 and 01 reverse to 11 and 10,
        /// and the reversed low half goes on top, giving 1011 = 11; the upper half is not masked,
        /// so num is expected to fit in numBits bits, as one hex digit does for 4.
        /// </summary>
        private static int Reverse_bits_recursive(int num, int numBits)
        {
            // Reverse_bits_recursive() :: Reverses the lowest numBits bits of num by recursively swapping its upper and lower halves.

            int mask = (1 << numBits / 2) - 1;
            if (numBits == 1)
                return num;

            // reverse each half, then put the reversed lower half on top
            return Reverse_bits_recursive(num >> (numBits / 2), numBits / 2) | Reverse_bits_recursive((num & mask), numBits / 2) << (numBits / 2);
        }

        /// <summary>
        /// Writes all 32 bits of n, most significant first; 5 gives 29 zeros then "101", and a
        /// negative number starts with '1' from its two's-complement sign bit.
        /// </summary>
        public static string GetIntBinaryString(int n)
        {
            char[] b = new char[32];
            int pos = 31;
            int i = 0;

            while (i < 32)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }
            return new string(b);
        }

        /// <summary>
        /// Builds the reversed string one character at a time, "ABCD" to "DCBA"; any exception
        /// returns the input as it came.
        /// </summary>
        private string ReverseCharacterOrder(string tagdata)
        {
            var reverse = string.Empty;

            try
            {
                for (int i = tagdata.Length - 1; i >= 0; i--)
                {
                    reverse += tagdata.Substring(i, 1);
                }
                return reverse;
            }
            catch (Exception)
            {
                return tagdata;
            }
        }



        /// <summary>
        /// Truncation keeps the rightmost characters, so "123456789ABC" with length 10 becomes
        /// "3456789ABC"; a length of zero or less, or a tag no longer than it, leaves the tag as
        /// is.
        /// </summary>
        private string DoTagReformat(string parTag)
        {
            string workingTag = parTag;


            if (manTruncateTagToLength > 0)
            {
                try
                {
                    if (workingTag.Length > manTruncateTagToLength)
                    {
                        workingTag = workingTag.Substring(workingTag.Length - manTruncateTagToLength);
                    }
                }
                catch (Exception)
                {
                }
            }

            if (manConvertTagToDecimal)
            {
                try
                {
                    // The tag is read as hex, so "1A" becomes "26"; text that is not hex or does
                    // not fit in 64 bits leaves the hex string unchanged.
                    workingTag = Int64.Parse(workingTag, NumberStyles.HexNumber).ToString();
                }
                catch (Exception)
                {
                }
            }

            return workingTag;
        }

        /// <summary>
        /// Applies normalization logic for leading zeros
        /// </summary>
        /// <param name="rawTag">Raw tag from reader</param>
        /// <returns>Normalized tag</returns>
        public static string ApplyNormalizationForLeadingZeros(string rawTag)
        {
            if (string.IsNullOrEmpty(rawTag))
                return rawTag;

            // The copy is taken before trimming, so a tag matching neither case comes back with
            // its surrounding whitespace, while a matched tag is cut from the trimmed text.
            var normalizedTag = rawTag;

            // Trim whitespace first
            rawTag = rawTag.Trim();

            try
            {
                // Case 1: Starts with "0000" and is at least 12 characters - remove first 4 chars
                if (rawTag.StartsWith("0000") && rawTag.Length >= 12)
                {
                    normalizedTag = rawTag.Substring(4);
                }
                // Case 2: Starts with "000" and is at least 10 characters - remove first 2 chars  
                else if (rawTag.StartsWith("000") && rawTag.Length >= 10)
                {
                    normalizedTag = rawTag.Substring(2);
                }

                // Case 3: No modification needed
            }
            catch (Exception)
            {
                normalizedTag = rawTag; // Fallback to original
            }

            return normalizedTag;
        }

        /// <summary>
        /// Override this to control if normalization is applied.
        /// Returns false by default.
        /// </summary>
        protected virtual bool IsNormalizationEnabled()
        {
            // ArmReader and HIDReader override this with the flag from their normalization
            // constructor, and ReformatTag checks it before any other step.
            return false;
        }

        private string DoNibbleOrder(string parTag)
        {
            try
            {
                string workingTag = parTag;

                // Only one leading "00" pair is removed, so "0000AB" becomes "00AB".
                if (manStripLeading00 && workingTag.StartsWith("00"))
                {
                    workingTag = workingTag.Substring(2);
                }

                if (manReverseNibbleOrder)
                {
                    string reverseNibbleTag = string.Empty;

                    // Swaps the two characters of each pair, "12AB" to "21BA"; with an odd length
                    // the last character is dropped.
                    for (int i = 0; i < workingTag.Length / 2; i++)
                    {
                        reverseNibbleTag += workingTag[i * 2 + 1].ToString();
                        reverseNibbleTag += workingTag[i * 2].ToString();
                    }

                    workingTag = reverseNibbleTag;
                }

                // Reverses the bit order inside each nibble while keeping the nibbles in place:
                // the switch maps bit 0 to 3, 1 to 2, 4 to 7 and so on, so 0x1C (0001 1100)
                // becomes 0x83 (1000 0011); an odd trailing character is dropped and output is
                // upper-case two-digit hex.
                if (manChangeNibbleBitOrder)
                {
                    string reverseBitTag = String.Empty;
                    for (int i = 0; i < (workingTag.Length / 2); i++)
                    {
                        Byte val = byte.Parse(workingTag.Substring((i * 2), 2), System.Globalization.NumberStyles.HexNumber);
                        Byte result = 0;
                        for (int j = 0; j < 8; j++)
                        {
                            Byte bitMask = (Byte)Math.Pow(2, j);
                            if ((bitMask & val) == bitMask)
                            {

                                switch (j)
                                {
                                    case 0:
                                        result = (Byte)(result + (Byte)Math.Pow(2, 3));
                                        break;
                                    case 1:
                                        result = (Byte)(result + (Byte)Math.Pow(2, 2));
                                        break;
                                    case 2:
                                        result = (Byte)(result + (Byte)Math.Pow(2, 1));
                                        break;
                                    case 3:
                                        result = (Byte)(result + (Byte)Math.Pow(2, 0));
                                        break;
                                    case 4:
                                        result = (Byte)(result + (Byte)Math.Pow(2, 7));
                                        break;
                                    case 5:
                                        result = (Byte)(result + (Byte)Math.Pow(2, 6));
                                        break;
                                    case 6:
                                        result = (Byte)(result + (Byte)Math.Pow(2, 5));
                                        break;
                                    case 7:
                                        result = (Byte)(result + (Byte)Math.Pow(2, 4));
                                        break;
                                }
                            }
                        }
                        reverseBitTag = reverseBitTag + result.ToString("X02");
                    }
                    workingTag = reverseBitTag;
                }

                return workingTag;

            }
            catch (Exception)
            {
                // Any parse failure discards every step, including the stripping, and returns the
                // tag as passed in.
                return parTag;
            }

        }

    }
}
