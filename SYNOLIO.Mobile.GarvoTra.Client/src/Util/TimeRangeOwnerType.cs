using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    /// <summary>
    /// Owner of a time range entity; stored as an int and read back as EntityOwnerType.
    /// </summary>
    public enum TimeRangeOwnerType
    {
        Route = EntityOwnerType.Route
    }
}
