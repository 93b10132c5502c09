using SYNOLIO.Mobile.GarvoTra.Entity;

using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    /// <summary>
    /// Payments screen; the view edits payments against a job's charges and consumables.
    /// </summary>
    public interface IRouteJobPaymentsContext : IRouteJobContext
    {
        /// <summary>
        /// Called when the status of the route job's RouteJobPayments has changed (added, removed or modified)
        /// </summary>
        Action PaymentsChanged { get; set; }

        /// <summary>
        /// Called when the view has updated the received charge amount for a route job payment
        /// </summary>
        Action<RouteJobPayment> UpdateRouteJobPayment { get; set; }

        /// <summary>
        /// Called when the view has removed a route job charge
        /// </summary>
        Action<Guid> RemoveRouteJobPayment { get; set; }

        /// <summary>
        /// Gets the list of route job charges available to be paid against for the selected item
        /// </summary>
        /// <returns></returns>
        List<RouteJobCharge> GetRouteJobCharges();

        /// <summary>
        /// Gets the list of consumables avaiable to be paid against for the selected item
        /// </summary>
        /// <returns></returns>
        List<RouteJobConsumable> GetConsumables();

        /// <summary>
        /// Replaces the payments the view shows; GetPayments returns the current edited list.
        /// </summary>
        void SetPayments(List<RouteJobPayment> payments);
        List<RouteJobPayment> GetPayments();
    }
}
