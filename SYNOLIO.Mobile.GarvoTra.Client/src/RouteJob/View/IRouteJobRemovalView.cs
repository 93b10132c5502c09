/*
 * Removal screen: hooks report edits to the removed tag, serial, notes and container type. The
 * caller writes back the tag, a formatted tag hint, the serial and its validity.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobRemovalView : IRouteJobView
    {
        Action<string> RemovedTagChanged { get; set; }
        Action<string> RemovedSerialNumberChanged { get; set; }
        Action<string> RemovedContainerNotesChanged { get; set; }
        Action<ContainerTypeEntity> RemovedContainerTypeChanged { get; set; }
        void SetRemovedTag(string tag);
        void SetRemovedTagHint(string formattedTag);
        void SetRemovedSerialNumber(string serialNumber);
        void SetRemovedSerialValidation(bool isValid);
    }
}
