/*
 * Describes a system user for the mobile interface: names, staff type, outlets, shift times, user
 * type and optional subcontractor. The MobileEntity overrides give its id, display text and sync
 * settings.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Details of a SYS USER as transmitted over the mobile interface
    /// </summary>
    public class SysUserEntity : MobileEntity, IDeletableEntity
    {
        public int SysUserId { get; set; }

        public int StaffTypeId { get; set; }

        public string SysUserName { get; set; }

        public string Surname { get; set; }

        public string Forename { get; set; }

        public string Information { get; set; }

        public int CompanyOutletId { get; set; }

        /// <summary>
        /// Not initialised here, so it stays null unless assigned.
        /// </summary>
        public List<int> LinkedOutletIds { get; set; }

        public DateTime? StartShift { get; set; }
        public DateTime? EndShift { get; set; }

        public bool IsDeleted { get; set; }

        public UserType UserType { get; set; }

        public int? SubContractorId { get; set; }

        /// <summary>
        /// Formats "Surname, Forename"; null parts become empty text, so a user with only a
        /// forename shows as ", Forename".
        /// </summary>
        public override string GetDescription()
        {
            return $"{Surname}, {Forename}";
        }

        public override int GetId()
        {
            return SysUserId;
        }

        /// <summary>
        /// Reports ContainerData sync, and the next overrides turn arrival notification and
        /// persistence both on.
        /// </summary>
        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.ContainerData;
        }
        public override bool NotifyOnArrival()
        {
            return true;
        }
        public override bool Persist()
        {
            return true;
        }
        public override void SetId(int id)
        {
            this.SysUserId = id;
        }

    }
}
