/*
 * Builds the page list for a flexible pre-priced job once, while Pages is null. Three optional
 * recording pages come after the overview: deliveries, container type and material combinations,
 * and items left on site. The signature, disposal, productivity and review pages follow them. Each
 * page depends only on its own job flag or list, so any mix of the three can appear.
 */
using System.Collections.Generic;
using System.Linq;

using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class RouteJobFlexiblePrePricedFragment : RouteJobDetailsFragment
    {
        protected override void RefreshPages()
        {
            if (Pages == null)
            {
                var routeJob = EditorActivity.RouteJob;

                Pages = new List<RouteJobDetailsPage>();
                Pages.Add(new OverviewPage { Title = Resources.GetString(2131822040) });

                // The delivery page depends only on this flag.
                if (routeJob.DeliveryRecordingEnabled)
                {
                    Pages.Add(new FlexiblePrePricedDeliveryPage { Title = Resources.GetString(2131821373) });
                }

                // A null list and an empty list both leave out the combinations page.
                if (routeJob.ContainerTypeMaterialCombinations != null && routeJob.ContainerTypeMaterialCombinations.Any())
                {
                    // The summary-quantity flag is read from the job once, at the moment the list
                    // is built.
                    Pages.Add(new FlexiblePrePricedCombinationsPage { Title = Resources.GetString(2131821372), IsRecordSummaryQuantity = routeJob.IsRecordSummaryQuantityEnabled });
                }

                // Items-left-on-site recording gets a page of its own after the combinations page.
                if (routeJob.IsRecordItemsLeftOnSiteEnabled)
                {
                    Pages.Add(new FlexiblePrePricedUncollectedPage { Title = Resources.GetString(2131821375) });
                }

                if (routeJob.CustomerSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new CustomerSignaturePage { Title = Resources.GetString(2131821020) });
                }

                if (routeJob.DisposalRequirementLevel != RequirementLevelEnum.NotAvailable && routeJob.IsDisposalEnabled)
                {
                    Pages.Add(new DisposalPage { Title = Resources.GetString(2131822777) });
                }

                if (!routeJob.IsProductivityDisabled)
                {
                    Pages.Add(new ProductivityPage { Title = Resources.GetString(2131822115) });
                }

                if (routeJob.DriverSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new DriverSignaturePage { Title = Resources.GetString(2131821230) });
                }

                // Example: deliveries enabled, no combinations, no items-left page, and every
                // other flag off give Overview, FlexiblePrePricedDelivery, Review.
                Pages.Add(new ReviewPage { Title = Resources.GetString(2131822180) });
            }
        }
    }
}
