using SYNOLIO.Mobile.Client.RFID;

namespace SYNOLIO.Mobile.Client.RFID.HIDReader
{
    /// <summary>
    /// HID Reader class that extends BaseReader with optional normalization
    /// </summary>
    public class HIDReader : BaseReader
    {
        /// <summary>
        /// Set only by the seven-parameter constructor, and false otherwise. It decides whether
        /// ReformatTag trims leading zeros first.
        /// </summary>
        private readonly bool normalizationFlag; // Store the normalization flag as instance field

        /// <summary>
        /// Constructor without normalization - for backward compatibility with existing code
        /// </summary>
        /// <param name="doChangeFdxToBdeStandard">Change FDX to BDE standard</param>
        /// <param name="doStripLeading00">Strip leading 00</param>
        /// <param name="doReverseNibbleOrder">Reverse nibble order</param>
        /// <param name="truncateTagToLength">Truncate tag to length</param>
        /// <param name="doConvertTagToDecimal">Convert tag to decimal</param>
        /// <param name="doChangeNibbleBitOrder">Change nibble bit order</param>
        public HIDReader(bool doChangeFdxToBdeStandard, bool doStripLeading00, bool doReverseNibbleOrder,
                        int truncateTagToLength, bool doConvertTagToDecimal, bool doChangeNibbleBitOrder)
            : base(doChangeFdxToBdeStandard, doStripLeading00, doReverseNibbleOrder,
                   truncateTagToLength, doConvertTagToDecimal, doChangeNibbleBitOrder)
        {
            // Normalization flag defaults to false for backward compatibility
        }

        /// <summary>
        /// Constructor with normalization
        /// </summary>
        /// <param name="enableNormalization">Enable normalization for HID-specific features</param>
        /// <param name="doChangeFdxToBdeStandard">Change FDX to BDE standard</param>
        /// <param name="doStripLeading00">Strip leading 00</param>
        /// <param name="doReverseNibbleOrder">Reverse nibble order</param>
        /// <param name="truncateTagToLength">Truncate tag to length</param>
        /// <param name="doConvertTagToDecimal">Convert tag to decimal</param>
        /// <param name="doChangeNibbleBitOrder">Change nibble bit order</param>
        public HIDReader(bool enableNormalization, bool doChangeFdxToBdeStandard, bool doStripLeading00, 
                        bool doReverseNibbleOrder, int truncateTagToLength, bool doConvertTagToDecimal, 
                        bool doChangeNibbleBitOrder)
            : base(doChangeFdxToBdeStandard, doStripLeading00, doReverseNibbleOrder,
                   truncateTagToLength, doConvertTagToDecimal, doChangeNibbleBitOrder)
        {
            normalizationFlag = enableNormalization; // Store the flag for runtime use
        }

        /// <summary>
        /// Reformat tag with normalization logic
        /// </summary>
        public string ReformatTagForLeadingZeros(string manDataReceivedString)
        {
            // Only apply normalization if it was explicitly enabled
            if (!IsNormalizationEnabled())
            {
                return manDataReceivedString; // Return raw data unchanged
            }

            return ApplyNormalizationForLeadingZeros(manDataReceivedString);
        }

        /// <summary>
        /// Override the base class method to check instance field
        /// </summary>
        protected override bool IsNormalizationEnabled()
        {
            return normalizationFlag;
        }
    }
}
