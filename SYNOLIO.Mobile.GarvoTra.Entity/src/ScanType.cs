namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Records how an identifier was captured; zero means the method is unknown.
    /// </summary>
    public enum ScanType : int
    {
        /// <summary>
        /// Unspecified ScanType.
        /// </summary>
        None = 0,

        /// <summary>
        /// A proper RFID or a barcode scanner.
        /// </summary>
        Scan = 1,

        /// <summary>
        /// Typed in manually by using the keypad/keyboard.
        /// </summary>
        Manual = 2,
        Generated = 3,
        Mayleft = 4,
        Barcode = Scan
    }
}
