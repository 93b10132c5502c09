/*
 * Contract for an entity that a lift event can be linked to, giving its parent and item IDs, an
 * optional container ID, and customer, site, container type and address text.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    public interface ILiftEventLinkableEntity
    {
        int ParentId { get; set; }
        int ItemId { get; set; }      
        string CustomerName { get; set; }
        string CustomerSiteName { get; set; }
        string ContainerTypeDescription { get; set; }
        int? ContainerId { get; set; }
        string HouseNumber { get; set; }
        string Address { get; set; }
    }
}
