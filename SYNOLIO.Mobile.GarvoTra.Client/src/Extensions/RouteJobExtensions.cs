/*
 * Checks whether a route job may be completed, returning the first matching localized error
 * message, or null when none applies.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Extensions
{
    public static class RouteJobExtensions
    {
        public static string Validate(this RouteJobEntity routeJob)
        {
            if (routeJob.JobGroupType.GetValueOrDefault() == JobGroupType.RunGroupForPickUp)
            {
                if (routeJob.JobType == JobType.Buy)
                {
                    var routeGroup = routeJob.RouteGroup;
                    if (routeGroup != null)
                    {
                        // For a buy job in a pick-up run group, at least one group item must be
                        // completed and at most one may still be pending. Completed 2 with pending
                        // 1 passes, but pending 2 fails.
                        if (routeGroup.CompletedItems == 0)
                        {
                            return Resources.strings.NoBuyJobCompletedError;
                        }

                        if (routeGroup.PendingItems > 1)
                        {
                            return Resources.strings.PendingBuyJobsError;
                        }
                    }
                }
            }

            // The signature check runs after the group checks, so a group error takes precedence.
            if (routeJob.IsCustomerSignatureRequired && !routeJob.IsCustomerSignatureValid)
            {
                return Resources.strings.SignatureRequired_Title_Customer;
            }

            return null;
        }
    }
}
