/*
 * Represents an incident type lookup entry with an id and a description. It syncs as All, is
 * persisted, and skips arrival notification.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
	public class IncidentTypeEntity : MobileEntity
	{
        /// <summary>
        /// Id is an alias for IncidentTypeId, so GetId and SetId read and write the same backing
        /// value whichever name is used.
        /// </summary>
        public int Id
        {
            get { return IncidentTypeId; }
			set { IncidentTypeId = value; }
        }

        public int IncidentTypeId { get; set; }
		public string Description { get; set; }

		public override int GetId()
		{
			return Id;
		}

		public override void SetId(int id)
		{
			IncidentTypeId = id;
		}

		public override SyncTypeEnum GetSyncType()
		{
			return SyncTypeEnum.All;
		}

		public override bool NotifyOnArrival()
		{
			return false;
		}

		public override bool Persist()
		{
			return true;
		}

		public override string GetDescription()
		{
			return Description;
		}
	}
}
