namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    /// <summary>
    /// Tabs of the collection route view; Map and Camera also appear as sub-tabs.
    /// </summary>
    public enum SelectedTab
    {
        Default,
        Pending,
        Callouts,
        Exclusions,
        Queued,
        Map,
        Camera,
        SmartBin
    }

    public enum SelectedSubTab
    {
        Default,
        None = Default,
        Map,
        Camera
    }

    /// <summary>
    /// ReadOnly shows the route without allowing collection.
    /// </summary>
    public enum CollectionMode
    {
        ReadOnly,
        Active,
        NotStart = ReadOnly,
        Start = Active
    }
}
