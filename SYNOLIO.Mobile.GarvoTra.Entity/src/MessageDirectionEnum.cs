namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// The direction that the message was sent.
    /// </summary>
    public enum MessageDirectionEnum : int
    {
        /// <summary>
        /// The message direction is unspecified.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// The office has sent the message to the mobile.
        /// </summary>
        OfficeToMobile = 1,
        /// <summary>
        /// The mobile has sent the message to the office.
        /// </summary>
        MobileToOffice = 2,
        FromForge = 3,
        OutMemory = 4,
        FromDispatcher = OfficeToMobile,
        Incoming = OfficeToMobile,
        Outbound = MobileToOffice,
        Inbound = OfficeToMobile,
        Outgoing = MobileToOffice
    }
}
