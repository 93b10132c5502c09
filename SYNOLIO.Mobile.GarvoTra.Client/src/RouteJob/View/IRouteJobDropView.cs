/*
 * Drop screen: hooks report edits to the delivered tag, serial, notes and container type. The
 * caller writes back the tag, a formatted tag hint, the serial and its validity.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobDropView : IRouteJobView
    {
        Action<string> DeliveredTagChanged { get; set; }
        Action<string> DeliveredSerialNumberChanged { get; set; }
        Action<string> DeliveredContainerNotesChanged { get; set; }
        Action<ContainerTypeEntity> DeliveredContainerTypeChanged { get; set; }
        void SetDeliveredTag(string tag);
        void SetDeliveredTagHint(string formattedTag);
        void SetDeliveredSerialNumber(string serialNumber);
        void SetDeliveredSerialValidation(bool isValid);
    }
}
