/*
 * Builds the page list for a brokerage collection job, replacing the base list. The list is built
 * once, while Pages is null, from flags on the route job. The overview page always comes first and
 * the review page always comes last. The optional steps between them are kept in a fixed order.
 */
using System.Collections.Generic;

using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class RouteJobBrokerageCollectionFragment : RouteJobDetailsFragment
    {
        /// <summary>
        /// Runs on every Refresh, but once Pages is set it does nothing, so later changes to the
        /// job flags don't change which pages are shown.
        /// </summary>
        protected override void RefreshPages()
        {

            if (Pages == null)
            {
                var routeJob = EditorActivity.RouteJob;

                Pages = new List<RouteJobDetailsPage>();
                Pages.Add(new OverviewPage { Title = Resources.GetString(2131822040) });

                // Both conditions must hold: the job must be a cash job and bulk movements must be
                // enabled.
                if (routeJob.JobType == JobType.Cash && routeJob.IsBulkMovementsEnabled)
                {
                    Pages.Add(new QuantityPage { Title = Resources.GetString(2131822118) });
                }

                if (routeJob.CustomerSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new CustomerSignaturePage { Title = Resources.GetString(2131821020) });
                }

                // For disposal this list adds a ManualWeightPage, not the DisposalPage the base
                // list adds. It needs a requirement level other than NotAvailable and disposal
                // enabled.
                if (routeJob.DisposalRequirementLevel != RequirementLevelEnum.NotAvailable && routeJob.IsDisposalEnabled)
                {
                    Pages.Add(new ManualWeightPage { Title = Resources.GetString(2131821876) });
                }

                if (!routeJob.IsProductivityDisabled)
                {
                    Pages.Add(new ProductivityPage { Title = Resources.GetString(2131822115) });
                }

                if (routeJob.DriverSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new DriverSignaturePage { Title = Resources.GetString(2131821230) });
                }

                // The review page is the last index, which is Pages.Count - 1.
                Pages.Add(new ReviewPage { Title = Resources.GetString(2131822180) });
            }

        }
    }
}
