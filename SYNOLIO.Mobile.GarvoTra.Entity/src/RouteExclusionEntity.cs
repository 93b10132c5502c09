/*
 * Models a route exclusion: customer and site names, reason, container type, action, notes, and an
 * optional from/to window. It is a child of a route through ParentId. Its id lives in a private
 * field, separate from RouteId. The overrides give the Global sync type, no arrival notification,
 * and persistence.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using SYNOLIO.Mobile.Entity;
    using System;

    [Serializable]
    public class RouteExclusionEntity : MobileEntity, IChildMobileEntity
    {
        /// <summary>
        /// Only GetId and SetId use this field, so it is not exposed as a property and is distinct
        /// from the parent RouteId.
        /// </summary>
        private int id;
        public int RouteId { get; set; }
        public string CustomerName { get; set; }
        public string SiteName { get; set; }
        public string Reason { get; set; }
        public string ContainerType { get; set; }
        public string Action { get; set; }
        public string Notes { get; set; }
        public DateTime? ExcludeFrom { get; set; }
        public DateTime? ExcludeTo { get; set; }

        /// <summary>
        /// Reads and writes RouteId directly, so setting ParentId changes RouteId too.
        /// </summary>
        public int ParentId
        {
            get
            {
                return RouteId;
            }
            set
            {
                RouteId = value;
            }
        }

        public override int GetId()
        {
            return id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Global;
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
            this.id = id;
        }
    }
}
