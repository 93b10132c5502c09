/*
 * Base for job detail lines. Each detail belongs to a job and records a container type with
 * planned and actual quantities, plus an optional reason id for a quantity that was not planned.
 * Id and ParentId are aliases over JobDetailId and JobId, so code working through
 * IChildMobileEntity reaches the same values. It syncs by EqualOrGreaterOrEqualTo, is persisted,
 * and notifies on arrival.
 */
using System;
using System.Linq;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public abstract class JobDetailEntity : StatusAwareMobileEntity, IChildMobileEntity
    {
        public int Id
        {
            get { return JobDetailId; }
            set { JobDetailId = value; }
        }

        public int ParentId
        {
            get
            {
                return JobId;
            }
            set
            {
                JobId = value;
            }
        }

        public int JobDetailId { get; set; }
        public int JobDetailTransmissionLogId { get; set; }
        public int JobId { get; set; }
        public Guid? JobGUID { get; set; }
        public int ContainerTypeId { get; set; }
        public string ContainerTypeDescription { get; set; }
        public double PlannedQuantity { get; set; }
        public double Quantity { get; set; }
        public int? QuantityNotPlannedReasonId { get; set; }


        public override void SetId(int id)
        {
            Id = id;
        }

        public override int GetId()
        {
            return Id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.EqualOrGreaterOrEqualTo;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        public override string GetDescription()
        {
            // Null or empty parts are dropped before joining, so a detail with id 12 and no
            // container description yields "12" rather than "12 - ".
            return string.Join(" - ", new[] { JobDetailId.ToString(), ContainerTypeDescription }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
