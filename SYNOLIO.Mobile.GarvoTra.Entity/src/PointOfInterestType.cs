namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Lists the various types of POI.
    /// </summary>
    public enum PointOfInterestType : int
    {
        /// <summary>
        /// Any other kind of place.
        /// </summary>
        Other = 0,

        /// <summary>
        /// public toilet.
        /// </summary>
        Toilet = 1,

        /// <summary>
        /// Place to take a rest.
        /// </summary>
        BreakArea = 2,

        /// <summary>
        /// Place to get gas / petrol / diesel / fuel / other gallon juice.
        /// </summary>
        Refuel = 3,

        /// <summary>
        /// Place to have a coffee.
        /// </summary>
        CoffeeShop = 4,
        DangerousGoods = 5,
        Depot = 6,
        Parking = 7,
        WeighBridge = 8,
        CurrentPosition = 9
    }
}
