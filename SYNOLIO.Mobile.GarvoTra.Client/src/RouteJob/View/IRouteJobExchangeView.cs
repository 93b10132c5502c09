/*
 * Exchange screen handling a delivered and a removed container with the same members for each.
 * Hooks report tag, serial number, notes and container type edits, and the caller writes back
 * tags, formatted tag hints, serial numbers and serial validity. The delivered half matches
 * IRouteJobDropView and the removed half matches IRouteJobRemovalView member for member, though
 * neither is inherited.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobExchangeView : IRouteJobView
    {
        Action<string> DeliveredTagChanged { get; set; }
        Action<string> DeliveredSerialNumberChanged { get; set; }
        Action<string> DeliveredContainerNotesChanged { get; set; }
        Action<ContainerTypeEntity> DeliveredContainerTypeChanged { get; set; }
        Action<string> RemovedTagChanged { get; set; }
        Action<string> RemovedSerialNumberChanged { get; set; }
        Action<string> RemovedContainerNotesChanged { get; set; }
        Action<ContainerTypeEntity> RemovedContainerTypeChanged { get; set; }
        void SetDeliveredTag(string tag);
        void SetDeliveredTagHint(string formattedTag);
        void SetRemovedTag(string tag);
        void SetRemovedTagHint(string formattedTag);
        void SetDeliveredSerialNumber(string serialNumber);
        void SetRemovedSerialNumber(string serialNumber);
        void SetDeliveredSerialValidation(bool isValid);
        void SetRemovedSerialValidation(bool isValid);
    }
}
