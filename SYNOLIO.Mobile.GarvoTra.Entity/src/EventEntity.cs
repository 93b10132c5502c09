/*
 * Describes one recorded event as a MobileEntity: its type, time, owner and parent references
 * (each as an int id plus an optional GUID), optional coordinates, vehicle and driver details,
 * free-form text fields and attached pictures. EventId is the entity id read and written by GetId
 * and SetId. The sync type is GreaterOrEqualTo, and both Persist and NotifyOnArrival return false.
 */
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
	public class EventEntity : MobileEntity
	{
		public int EventId { get; set; }
		public EventEntityTypeEnum EventType { get; set; }
		public DateTime Timestamp { get; set; }
        public EntityOwnerType OwnerType { get; set; }
        public int ParentId  { get; set; }
        public Guid? ParentGUID { get; set; }
        public int OwnerId { get; set; }
        public Guid? OwnerGUID { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string VehicleCode { get; set; }
        public string AdditionalInfo { get; set; }
        public int DriverId { get; set; }
        public string DriverName { get; set; }
        public int VehicleId { get; set; }
        public string FlexibleData { get; set; }
        public string VehicleRegNumber { get; set; }
        /// <summary>
        /// Each new instance gets a fresh GUID from this initializer, so it is non-null unless a
        /// caller assigns null.
        /// </summary>
        public Guid? GUID { get; set; } = Guid.NewGuid();
        public List<PictureEntity> Pictures { get; set; }

        public override string GetDescription()
		{
			// String concatenation calls ToString on both enums and joins the two results with " -
			// ".
			return OwnerType + " - " + EventType;
		}

		public override bool NotifyOnArrival()
		{
			return false;
		}

		public override bool Persist()
		{
			return false;
		}

		public override int GetId()
		{
			return EventId;
		}

		public override void SetId(int id)
		{
			EventId = id;
		}

		public override SyncTypeEnum GetSyncType()
		{
			return SyncTypeEnum.GreaterOrEqualTo;
		}
	}
}
