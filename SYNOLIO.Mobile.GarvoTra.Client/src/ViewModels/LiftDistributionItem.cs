/*
 * Turns each group of route visits, grouped by container type id, into one lift distribution row.
 * Display fields come from the group's first visit, and the planned quantity is summed over all
 * visits in the group. ContainerCount is not set here, so it stays 0 until it is edited.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.ViewModels
{
    public static class LiftDistributionExtensions
    {
        public static LiftDistributionItem ToLiftDistributionItem(this IGrouping<int, RouteVisitEntity> routeVisitsGroup)
        {
            // First() throws on an empty group, but GroupBy never produces empty groups.
            var routeVisit = routeVisitsGroup.First();
            return new LiftDistributionItem
            {
                ContainerTypeId = routeVisitsGroup.Key,

                ContainerTypeDescription = routeVisit.ContainerTypeDescription,
                CustomerSiteName = routeVisit.CustomerSiteName,
                Address = String.IsNullOrWhiteSpace(routeVisit.LongFormatAddress) ? routeVisit.ShortFormatAddress : routeVisit.LongFormatAddress,
                RouteVisits = routeVisitsGroup.ToList(),
                PlannedQuantity = routeVisitsGroup.Sum(p => p.PlannedQuantity),
            };
        }
    }

    public class LiftDistributionItem
    {
        public string CustomerSiteName { get; set; }
        public string ContainerTypeDescription { get; set; }
        public int ContainerTypeId { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// LiftDistributionViewModel reads this as the number of lifts to spread round-robin over
        /// RouteVisits. A value of 0 leaves the row out of saving.
        /// </summary>
        public int ContainerCount { get; set; }
        public double PlannedQuantity { get; set; }

        public List<RouteVisitEntity> RouteVisits { get; set; }
    }

}
