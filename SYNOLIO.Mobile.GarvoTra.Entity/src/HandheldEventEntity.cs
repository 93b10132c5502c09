/*
 * Records a handheld event as a MobileEntity: a timestamp, an optional event type id, optional
 * coordinates with a location precision value, and the event payload as XML text. HandheldEventId
 * is the entity id. It syncs by GreaterOrEqualTo, is persisted, and raises no arrival
 * notification.
 */
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
	public class HandheldEventEntity : MobileEntity
	{
		public int HandheldEventId { get; set; }
		public DateTime Timestamp { get; set; }
		public int? HandheldEventTypeId { get; set; }
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
		public decimal? LocationPrecisionOfDilution { get; set; }
		public string EventXml { get; set; }

		public override int GetId()
		{
            return HandheldEventId;
		}

		public override void SetId(int id)
		{
			HandheldEventId = id;
		}

		public override SyncTypeEnum GetSyncType()
		{
			return SyncTypeEnum.GreaterOrEqualTo;
		}

		public override bool NotifyOnArrival()
		{
			return false;
		}

		public override bool Persist()
		{
			return true;
		}
	}
}
