/*
 * Extends an event with an end time, a completion flag and an ignore flag. The ignore flag is
 * stored inside the AdditionalInfo JSON string, so it travels with the event's other extra data.
 */
using System;
using System.Xml.Serialization;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class TimedEvent : EventEntity
    {
        public TimedEvent() { }

        /// <summary>
        /// Copies each inherited field from an existing event and sets EndTime to its Timestamp, so
        /// the new timed event starts with zero length; IsComplete stays false.
        /// </summary>
        public TimedEvent(EventEntity eventEntity)
        {
            AdditionalInfo = eventEntity.AdditionalInfo;
            DriverId = eventEntity.DriverId;
            EventId = eventEntity.EventId;
            EventType = eventEntity.EventType;
            Latitude = eventEntity.Latitude;
            Longitude = eventEntity.Longitude;
            OwnerGUID = eventEntity.OwnerGUID;
            OwnerId = eventEntity.OwnerId;
            OwnerType = eventEntity.OwnerType;
            Timestamp = eventEntity.Timestamp;
            VehicleCode = eventEntity.VehicleCode;
            VehicleId = eventEntity.VehicleId;

            EndTime = eventEntity.Timestamp;
        }
        /// <summary>
        /// Another name for Timestamp: setting StartTime moves Timestamp too.
        /// </summary>
        public DateTime StartTime
        {
            get { return Timestamp; }
            set { Timestamp = value; }
        }

        public DateTime EndTime { get; set; }

        public bool IsComplete { get; set; }

        private bool? _ignoreEvent;

        /// <summary>
        /// Excluded from JSON and XML serialization, so only the copy inside AdditionalInfo
        /// survives a round trip.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public bool IgnoreEvent
        {
            get
            {
                // Once the setter has run, this cached value wins even if AdditionalInfo is later
                // replaced.
                if (_ignoreEvent.HasValue)
                {
                    return _ignoreEvent.Value;
                }

                if (string.IsNullOrEmpty(AdditionalInfo))
                    return false;

                // Without a cached value, AdditionalInfo is parsed on every read, and a missing
                // IgnoreLine counts as false.
                var additionalInfo = JsonSerialization.FromJson<EventAdditionalInfo>(AdditionalInfo);
                return additionalInfo.IgnoreLine ?? false;
            }
            set
            {
                _ignoreEvent = value;
                EventAdditionalInfo eventAdditionalInfo;
                // Merges into the existing JSON so other EventAdditionalInfo fields are kept; with
                // no AdditionalInfo, a new object holding only IgnoreLine is written.
                if (!string.IsNullOrEmpty(AdditionalInfo))
                {
                    eventAdditionalInfo = JsonSerialization.FromJson<EventAdditionalInfo>(AdditionalInfo);
                    eventAdditionalInfo.IgnoreLine = value;
                }
                else
                {
                    eventAdditionalInfo = new EventAdditionalInfo { IgnoreLine = value };
                }
                AdditionalInfo = JsonSerialization.ToJsonString(eventAdditionalInfo);
            }
        }
    }
}
