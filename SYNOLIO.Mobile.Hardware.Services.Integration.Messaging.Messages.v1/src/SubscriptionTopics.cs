/*
 * Topic-name constants, grouped in nested classes named after interfaces. Each value is a
 * "<group>.<event>" string used as a subscription topic.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class SubscriptionTopics
    {
        public class ILiftRecord
        {
            public const string New = "ILiftRecord.New";
        }

        public class IStatus
        {
            public const string Updates = "IStatus.Updated";
        }

        public class IHardwareTriggeredEvents
        {
            public const string New = "IHardwareTriggeredEvents.New";
        }

        public class IHeartbeatEvents
        {
            public const string New = "HeartbeatEvents.New";
        }

        public class IGeoFenceEvents         
        {
            public const string Get = "IGeoFenceEvents.Get";
            public const string New = "IGeoFenceEvents.New";
                   
        }

        public class IStoplistUpdate
        {
            public const string Updates = "IStoplistUpdate.Updated";
        }
    }
}
