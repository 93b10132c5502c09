namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Message state the route screen keeps for its messaging menu item.
    /// </summary>
    public class MessageSettings
    {
        public int? UnreadMessageCount { get; set; }
    }
}
