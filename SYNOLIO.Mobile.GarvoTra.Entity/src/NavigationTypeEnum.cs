namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of navigation to take.
    /// </summary>
    public enum NavigationTypeEnum : int
    {
        /// <summary>
        /// The zero value, so an unset navigation type falls back to finding the place on the map.
        /// </summary>
        FindOnMap = 0,
        Navigate = 1,
        TurnByTurn = 2,
        NavigationType = Navigate,
        TurnByTurnType = TurnByTurn,
        FindOnMapType = FindOnMap,
    }
}
