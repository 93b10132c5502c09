/*
 * Defines the route screen's tab, sub-tab and collection mode values; most later names are aliases
 * sharing an earlier member's number, so they compare equal and printing such a value may give any
 * of its names.
 */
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
        SmartBin,
        Notes,
        ClosestVisit,
        UnacceptedExclusions,
        /// <summary>
        /// Aliases add no values; SelectedTab holds eleven, 0 to 10.
        /// </summary>
        None = Default,
        Home = Pending,
        PENDING = Pending,
        List = Pending,
        AllVisits = Pending,
        Route = Pending,
        Jobs = Callouts,
        Callout = Callouts,
        TabCallouts = Callouts,
        Exclusion = Exclusions,
        TabCollections = Camera,
        CALLOUT = Callouts
    }

    public enum SelectedSubTab
    {
        Default,
        None = Default,
        /// <summary>
        /// Map follows None (0), so it is 1 here but 5 in SelectedTab; the enums do not match by
        /// number.
        /// </summary>
        Map,
        Camera,
        ClosestVisits,
        ExclusionQueued,
        ExclusionUnaccepted,
        MapTab = Camera
    }

    /// <summary>
    /// ReadOnly shows the route without allowing collection.
    /// </summary>
    public enum CollectionMode
    {
        ReadOnly,
        Active,
        NotStart = ReadOnly,
        Start = Active,
        Collect = Active,
        COLLECTION_MODE = Active,
        Route = Active,
        Camera = Active,
        Normal = Active,
        Planner = ReadOnly,
        NotCollecting = ReadOnly,
        Execution = Active,
        /// <summary>
        /// Unplanned follows Execution (Active, 1), so it is 2, the only mode apart from ReadOnly
        /// and Active.
        /// </summary>
        Unplanned
    }
}
