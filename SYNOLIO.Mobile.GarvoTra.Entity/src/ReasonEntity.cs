/*
 * Models a selectable reason with a description, an optional priority, a default flag, an icon
 * file name, a category id and category list, and the company outlets it is linked to. Neither
 * list is initialised here, so each stays null until it is set. The overrides give ReasonId as the
 * id, the Global sync type, true for arrival notification and persistence, and Description as the
 * description.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using SYNOLIO.Mobile.Entity;
    using System;
    using System.Collections.Generic;


    public class ReasonEntity : MobileEntity
    {
        public int ReasonId { get; set; }
        public Guid? GUID { get; set; }
        public string Description { get; set; }
        public int? Priority { get; set; }
        public bool IsDefault { get; set; }
        public string IconTypeFilename { get; set; }
        public int ReasonCategoryId { get; set; }
        public bool IsDeleted { get; set; }
        public List<int> LinkedCompanyOutletIds { get; set; }
        public List<ReasonCategoryEnum> ReasonCategories { get; set; }

        public override int GetId()
        {
            return ReasonId;
        }

        public override void SetId(int id)
        {
            ReasonId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Global;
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
            return Description;
        }
    }
}
