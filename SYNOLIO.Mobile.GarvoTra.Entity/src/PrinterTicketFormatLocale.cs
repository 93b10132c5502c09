namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// How the weight should be displayed on the printed receipt.
    /// </summary>
    public enum PrinterTicketFormatLocale : int
    {
        /// <summary>
        /// The format locale is unspecified.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Display to imperial printer locale.
        /// </summary>
        US = 1,
        /// <summary>
        /// Display to metric printer locale.
        /// </summary>
        CAN = 2,
        Canada = CAN
    }
}
