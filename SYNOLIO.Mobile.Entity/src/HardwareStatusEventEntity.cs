/*
 * Wraps one hardware status snapshot with its timestamp, installation GUID and export reference as
 * an outbound, persisted entity keyed by StatusEventId that raises no arrival notification.
 */
namespace SYNOLIO.Mobile.Entity
{
    public class HardwareStatusEventEntity : MobileEntity
    {

        public HardwareStatusEventEntity()
            : base()
        {
        }

        public int StatusEventId { get; set; }

        public DateTime Timestamp { get; set; }

        public Guid InstallationGuid { get; set; }

        /// <summary>
        /// Uses the concrete class, which can be built from any IHardwareStatus through its copying
        /// constructor.
        /// </summary>
        public HardwareStatus HardwareStatus { get; set; }

		public string ExportReference { get; set; }

		public override bool NotifyOnArrival()
		{
			return false;
		}

		public override bool Persist()
		{
			return true;
		}

		public override int GetId()
		{
			return this.StatusEventId;
		}

		public override void SetId(int id)
		{
			this.StatusEventId = id;
		}

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Out;
        }
    }
}
