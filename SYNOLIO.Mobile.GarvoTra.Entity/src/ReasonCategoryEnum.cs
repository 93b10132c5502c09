namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// The different categories of reasons that can be submitted to the office.
    /// </summary>
    public enum ReasonCategoryEnum : int
    {
        /// <summary>
        /// The reason category is unspecified.
        /// </summary>
        UnknownCategory = 0,
        /// <summary>
        /// These categories are sent to the office as integers, so the numbers must stay fixed.
        /// </summary>
        MiscTimeSink = 1,
        Repair = 2,
        RouteVisitRejection = 3,
        CalloutRejection = 4,
        ScheduleRejection = 5,
        JobRejection = 6,
        /// <summary>
        /// Reason given when a signature could not be taken.
        /// </summary>
        SignatureNotCaptured = 7,
        /// <summary>
        /// Reason given when no weight was recorded.
        /// </summary>
        WeightNotRecorded = 8,
        /// <summary>
        /// The reason refers to a rejected route group
        /// </summary>
        RouteGroupReject = 9,
        /// <summary>
        /// The reason refers to a rejected trip.
        /// </summary>
        TripRejection = 10,
        /// <summary>
        /// New categories go after this value so existing numbers stay the same.
        /// </summary>
        LiftQuantityChange = 11,
        ContainerWorkItem = 12,
        Reject = 13,
        Rejection = 14,
        RouteJobTask = 15,
        None = UnknownCategory,
        NoSignature = SignatureNotCaptured,
        NoWeightReasons = WeightNotRecorded,
        RouteCalloutRejection = CalloutRejection,
        RouteGroupRejection = RouteGroupReject,
        RouteItemRejection = RouteVisitRejection,
        Job = JobRejection,
        ScheduleGroupRejection = TripRejection,
        DUMP = 16
    }
}
