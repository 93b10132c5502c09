namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// An enumeration indicating the type of entity for the associated action.
    /// </summary>
    public enum EventEntityTypeEnum : int
    {
        /// <summary>
        /// Indicates that the entity type is unspecified.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Indicates that the entity type is a start event.
        /// </summary>
        Start = 1,
        /// <summary>
        /// Indicates that the entity type is a pause event.
        /// </summary>
        Pause = 2,
        /// <summary>
        /// Indicates that the entity type is a complete event.
        /// </summary>
        Complete = 3,
        /// <summary>
        /// Indicates that the entity type is a reject event.
        /// </summary>
        Reject = 4,
        /// <summary>
        /// Indicates that the entity type is a vehicle idle event.
        /// </summary>
        VehicleIdle = 5,
        /// <summary>
        /// Indicates that the entity type is a zero weight count event.
        /// </summary>
        ZeroWeightCount = 6,
        /// <summary>
        /// Indicates that the entity type is no RFID read count event.
        /// </summary>
        NoRFIDReadCount = 7,
        /// <summary>
        /// Indicates that the entity type is no matched lifts count event.
        /// </summary>
        NoMatchedLiftCount = 8,
        /// <summary>
        /// Indicates that the entity type is a user login event.
        /// </summary>
        Login = 9,
        /// <summary>
        /// Indicates that the entity type is a user logout event.
        /// </summary>
        Logout = 10,
        /// <summary>
        /// Indicates that the entity type is a shift start event.
        /// </summary>
        StartShift = 11,
        /// <summary>
        /// Indicates that the entity type is a shift end event.
        /// </summary>
        EndShift = 12,
        /// <summary>
        /// Indicates that the entity type is a driving to customer event.
        /// </summary>
        DrivingToCustomer = 13,
        /// <summary>
        /// Indicates that the entity type is a queued to customer event.
        /// </summary>
        QueuedAtCustomer = 14,
        /// <summary>
        /// Indicates that the entity type is a driving to disposal event.
        /// </summary>
        DrivingToDisposal = 15,
        /// <summary>
        /// Indicates that the entity type is a queued at disposal event.
        /// </summary>
        QueuedAtDisposal = 16,
        /// <summary>
        /// Indicates that the entity type is a working at disposal event.
        /// </summary>
        WorkingAtDisposal = 17,
        /// <summary>
        /// Indicates that the entity type is a driving to depot event.
        /// </summary>
        DrivingToDepot = 18,
        /// <summary>
        /// Indicates that the entity type is a stop event.
        /// </summary>
        Stop = 19,
        /// <summary>
        /// Indicates that the entity type is a flexible event.
        /// </summary>
        Flexible = 20,
        /// <summary>
        /// Indicates that the entity type is a geofence enter event.
        /// </summary>
        GeofenceEnter = 21,
        /// <summary>
        /// Indicates that the entity type is a geofence exit event.
        /// </summary>
        GeofenceExit = 22,
        /// <summary>
        /// Indicates that the entity type is a Eba driving to disposal trip event.
        /// </summary>
        EBADrivingToDisposal = 23,
        /// <summary>
        /// Indicates that the entity type is a Eba Cancel disposal trip event.
        /// </summary>
        EBACancelDisposal = 24,
        /// <summary>
        /// Indicates that the entity type is a StopList Send To HWS
        /// </summary>
        StopListSendToHWS = 25,

        /// <summary>
        /// Indicates that the entity type is a update status from HWS
        /// </summary>
        StopListUpdateStatus = 26,

        /// <summary>
        /// Indicates that the entity type is a LoadInspection submit to history.
        /// </summary>
        LoadInspection = 27,

        /// <summary>
        /// New values are appended at the end; renumbering would change the meaning of events
        /// already stored or sent as integers.
        /// </summary>
        WaitingTime = 28,
        JOB_COMPLETED_NOT_CLOSED = 29,
        JobAccepted = 30,
        JobAssigned = 31,
        JobDropoff = 32,
        JobEnrouteToDepot = 33,
        JobEnrouteToDropoffSite = 34,
        JobEnrouteToPickupSite = 35,
        JobPickup = 36,
        ProximityBegin = 37,
        ProximityEnd = 38,
        RouteCompleted = 39,
        RouteGroupEnd = 40,
        RouteRejected = 41,
        RouteStart = 42,
        StartTrip = 43,
        StopListHandler = 44,
        WaitingTimeEnd = 45,
        Unload = 47,
        Collection = 48,
        Arrive = 49,
        Complained = 50,
        Canceled = 51,
        Depart = 52,
        Loading = 53,
        StopDriving = 54,
        PreStart = 55,
        Driving = 56,
        Scanning = 57,
        SecondaryOrder = 58,
        Rejected = Reject,
        Rejection = Reject,
        NoMachedLifts = NoMatchedLiftCount,
        NoRFIDLifts = NoRFIDReadCount,
        ZeroWeightCountLifts = ZeroWeightCount,
        UserLogin = Login,
        JOB_STARTED = Start,
        JOB_PAUSED = Pause,
        Unknown = Unspecified,
        StoplistUpdate = StopListUpdateStatus,
        RouteStarted = RouteStart,
        Type_01_StartTrip = Start,
        Type_13_AccessSite = DrivingToCustomer,
        Type_21_AccessSite = GeofenceEnter,
        Type_22_ExitSite = GeofenceExit,
        EnRoute = 59,
        ExtraProductTipped = 60,
        Arrived = Arrive,
        Tipping = Unload,
        Leaving = Depart,
        Incomplete = 61,
        CompletedWithException = 62,
        EBALeavingDisposal = 63,
        Completed = Complete
    }
}
