/*
 * Route job screen holding disposal and service items. Selection hooks pass the chosen
 * ContainerWorkEntity, parameterless hooks open, complete, reject or navigate to an item, and the
 * caller sets each selected item.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobNestedView : IRouteJobView
    {
        Action UpdateDisposalWorkGroups { get; set; }
        Action<ContainerWorkEntity> DisposalItemSelected { get; set; }
        Action OpenDisposalItem { get; set; }
        Action<ContainerWorkEntity> ServiceItemSelected { get; set; }
        Action CompleteServiceItem { get; set; }
        Action RejectServiceItem { get; set; }
        Action OpenServiceItem { get; set; }
        Action NavigateToServiceItem { get; set; }
        void SetSelectedServiceItem(ContainerWorkEntity item);
        void SetSelectedDisposalItem(ContainerWorkEntity item);
    }
}
