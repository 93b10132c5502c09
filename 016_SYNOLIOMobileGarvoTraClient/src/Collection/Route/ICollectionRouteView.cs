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
        Camera
    }

    public enum SelectedSubTab
    {
        Default,
        Map,
        Camera
    }

    /// <summary>
    /// ReadOnly shows the route without allowing collection.
    /// </summary>
    public enum CollectionMode
    {
        ReadOnly,
        Active
    }
}
