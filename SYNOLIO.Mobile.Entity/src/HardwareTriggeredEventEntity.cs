/*
 * Records one event raised by the hardware: its type, extra text, position and GPS timestamp. It
 * is an outbound, persisted entity keyed by HardwareTriggeredEventId and raises no arrival
 * notification.
 */
namespace SYNOLIO.Mobile.Entity
{
    public class HardwareTriggeredEventEntity : MobileEntity
    {
        /// <summary>
        /// The implicit base call still runs, so Metadata is created here even without an explicit
        /// ": base()".
        /// </summary>
        public HardwareTriggeredEventEntity()
        {
        }

        public int HardwareTriggeredEventId { get; set; }

        public DateTime Timestamp { get; set; }

        public Hardware.Services.Interface.HardwareTriggeredEventType EventType { get; set; }

        public string AdditionalInfo { get; set; }

		public string ExportReference { get; set; }

		public string IType { get; set; }

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public DateTime GpsTimestamp { get; set; }

		public override int GetId()
		{
			return this.HardwareTriggeredEventId;
		}

		public override SyncTypeEnum GetSyncType()
		{
			return SyncTypeEnum.Out;
		}

		public override bool NotifyOnArrival()
		{
			return false;
		}

		public override bool Persist()
		{
			return true;
		}

		public override void SetId(int id)
		{
			this.HardwareTriggeredEventId = id;
		}
	}
}
