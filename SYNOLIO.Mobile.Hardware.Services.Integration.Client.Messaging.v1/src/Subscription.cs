namespace SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1
{
    /// <summary>
    /// Denotes the type of capability to subscribe to
    /// </summary>
    public enum Subscription
    {
        /// <summary>
        /// The subscription denotes capturing of new lift records made available by External Hardware
        /// </summary>
        NewLifts,
        
        /// <summary>
        /// The subscription denotes receipt of status updates applicable to either hardware or expireable external lift record references
        /// </summary>
        StatusUpdates,

        /// <summary>
        /// The subscription denotes receipt of triggered input events within the External hardware, likley to hold some information
        /// </summary>
        HardwareTriggeredEvents,

        /// <summary>
        /// The subscription denotes receipt of heartbeat events within the External hardware
        /// </summary>
        HeartbeatEvents,

        /// <summary>
        /// The subscription denotes receipt of stop list update events within the External hardware
        /// </summary>
        StoplistUpdated,

        IncomingLiftRecord = NewLifts,
        IncomingStatusUpdate = StatusUpdates,
        IncomingTriggeredEvent = HardwareTriggeredEvents,
        StoplistUpdate = StoplistUpdated

    }
}
