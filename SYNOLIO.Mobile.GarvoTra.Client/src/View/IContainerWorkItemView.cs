/*
 * Editing contract for one container work item. The view raises a callback whenever the tag,
 * serial, notes, container type or return location changes. It is filled with the route job, the
 * item and the lists of types and return locations.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IContainerWorkItemView : IView
    {
        Action<string> TagChanged { get; set; }
        Action<string> SerialChanged { get; set; }
        Action<string> ContainerNotesChanged { get; set; }
        Action<ContainerTypeEntity> ContainerTypeChanged { get; set; }
        Action<TipLocationEntity> ReturnLocationChanged { get; set; }
        void SetRouteJob(RouteJobEntity routeJob);
        void SetContainerWorkItem(ContainerWorkEntity item);
        void SetContainerTypes(List<ContainerTypeEntity> containerTypes);
        void SetReturnLocations(List<TipLocationEntity> returnLocations);
    }
}
