/*
 * Download-only synced record of a job's position, keyed by JobRepositionId through the GetId and
 * SetId overrides, that declines arrival notification and persistence.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class JobRepositionEntity : MobileEntity
    {
        public int JobRepositionId { get; set; }
        public int JobId { get; set; }
        public int Position { get; set; }
        public override int GetId()
        {
            return JobRepositionId;
        }

        public override void SetId(int id)
        {
            JobRepositionId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.DownloadOnly;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return false;
        }

        /// <summary>
        /// The body is empty, so calling this has no effect.
        /// </summary>
        protected void NotifyChange(string propertyName)
        {
        }
    }
}
