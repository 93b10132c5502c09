/*
 * Adds a selected disposal item to the route job context, reported through view callbacks and also
 * settable and readable directly.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobDisposalContext : IRouteJobContext
    {
        Action<ContainerWorkEntity> DisposalItemSelected { get; set; }

        Action OpenDisposalItem { get; set; }

        void SetSelectedDisposalItem(ContainerWorkEntity item);
        ContainerWorkEntity GetSelectedDisposalItem();
    }
}
