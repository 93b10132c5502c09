namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// The icon of the marker.
    /// Multiple possibilities are available including playstore and local styles, additionally custom
    /// colour is available.
    /// </summary>
    public enum MarkerIcon
    {
        /// <summary>
        /// Marker when no icon type is provided.
        /// </summary>
        Default,

        /// <summary>
        /// A LiftEvent.
        /// </summary>
        LiftEvent,

        /// <summary>
        /// A Vehicle.
        /// </summary>
        Vehicle,

        /// <summary>
        /// A CustomerSite.
        /// </summary>
        CustomerSite,

        /// <summary>
        /// A CompanyOutlet.
        /// </summary>
        CompanyOutlet,

        /// <summary>
        /// A SupplierSite.
        /// </summary>
        SupplierSite,

        /// <summary>
        /// A Container.
        /// </summary>
        Container,

        /// <summary>
        /// A Callout.
        /// </summary>
        Callout,

        /// <summary>
        /// A PlannedCollection.
        /// </summary>
        PlannedCollection,

        /// <summary>
        /// A GreenWasteBag.
        /// </summary>
        GreenWasteBag,

        /// <summary>
        /// A NestedItemRejected.
        /// </summary>
        NestedItemRejected,

        /// <summary>
        /// A NestedItemCompleted.
        /// </summary>
        NestedItemCompleted,

        /// <summary>
        /// A NestedItemToDo.
        /// </summary>
        NestedItemToDo,

        /// <summary>
        /// Customer site area.
        /// </summary>
        CustomerSiteArea,

        /// <summary>
        /// An Other.
        /// </summary>
        Other,

        /// <summary>
        /// A Refuel.
        /// </summary>
        Refuel,
        /// <summary>
        /// A coffee break
        /// </summary>
        Coffee,
        /// <summary>
        /// A Rest Area (aka break area)
        /// </summary>
        BreakArea,
        /// <summary>
        /// A toilet
        /// </summary>
        Toilet,
        Common,
        Dot,
        WaypointMarker,
        DangerousGoods,
        Depot,
        Parking,
        WeighBridge,
        DefaultGreenMarker,
        DefaultRedMarker,
        DefaultWhiteMarker,
        DefaultYellowMarker,
        DriverBlueDrop,
        FromBus,
        MarkerDropIcon,
        MobileArrow,
        maps_flag,
        Normal = Default,
        CompanySite = CompanyOutlet,
        CurrentLocation = Callout,
        RouteContainerArea = CustomerSiteArea,
        DefaultDotMarker = Dot,
        GARBAGE_TRUCK = Vehicle,
        Truck = Vehicle
    }
}
