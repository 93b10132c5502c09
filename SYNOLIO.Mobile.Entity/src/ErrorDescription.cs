namespace SYNOLIO.Mobile.Entity
{
    public enum ErrorDescription
    {
        /// <summary>
        /// The codes are not contiguous and must keep their values.
        /// </summary>
        NoError = 0,
        NegativeWeight = 2,
        UnreliableWeight = 3,
        OverLoad = 4,
        UnderLoad = 5,
        TiltExceeded = 8,
        Undefined = 10,//never allow use in valid weighing result
        LoadRitenOnNMI = 11 // When Non-managed item exists LoadRitens will be taken as disabled
    }
}
