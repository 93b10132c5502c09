/*
 * Plain implementation of ILiftEventLinkableEntity: settable parent and item ids, customer and
 * site names, container type, an optional container id and address details, with no behaviour of
 * its own.
 */
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    public class LiftEventLinkableEntity : ILiftEventLinkableEntity
    {
        public int ParentId { get; set; }
        public int ItemId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerSiteName { get; set; }
        public string ContainerTypeDescription { get; set; }
        public int? ContainerId { get; set; }
        public string HouseNumber { get; set; }
        public string Address { get; set; }
    }
}
