/*
 * Plain record of one container action: the container, customer site, material, route and site
 * order it touched, the serial numbers and tags delivered and removed, and the action name, with
 * no behaviour of its own.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity.Adhoc
{
    public class AdhocJobHistoryEntity
    {
        public int ContainerId { get; set; }

        public string ContainerType { get; set; }

        public int ContainerTypeId { get; set; }

        public int CustomerId { get; set; }

        public int CustomerSiteId { get; set; }

        public string Material { get; set; }

        public int MaterialId { get; set; }

        public string Route { get; set; }

        public string DeliveredSerialNo { get; set; }

        public string RemovedSerialNo { get; set; }

        public int SiteOrderId { get; set; }

        public int SiteOrderItemId { get; set; }

        public string DeliveredTag { get; set; }
        public string RemovedTag { get; set; }
        /// <summary>
        /// Not nullable, so an unset When reads as DateTime.MinValue.
        /// </summary>
        public DateTime When { get; set; }

        public string Action { get; set; }
    }
}
