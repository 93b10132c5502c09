/*
 * Adds a selected service item to the route job context, with view callbacks for selecting,
 * completing, rejecting, navigating to or opening it, and a direct set and read of the selection.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobServiceContext : IRouteJobContext
    {
        Action<ContainerWorkEntity> ServiceItemSelected { get; set; }

        Action CompleteServiceItem { get; set; }

        Action RejectServiceItem { get; set; }

        Action NavigateToServiceItem { get; set; }

        Action OpenServiceItem { get; set; }

        Action UpdateDisposalWorkGroups { get; set; }

        void SetSelectedServiceItem(ContainerWorkEntity item);
        ContainerWorkEntity GetSelectedServiceItem();
    }
}
