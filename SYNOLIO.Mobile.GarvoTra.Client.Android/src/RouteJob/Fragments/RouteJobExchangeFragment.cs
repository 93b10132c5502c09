/*
 * Builds the page list for an exchange job once, while Pages is null. Serial or tag asset tracking
 * adds both a drop step and a removal step. The signature, disposal, productivity and review pages
 * are then added under the same flag rules as the base list.
 */
using System.Collections.Generic;

using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class RouteJobExchangeFragment : RouteJobDetailsFragment
    {
        protected override void RefreshPages()
        {
            if (Pages == null)
            {
                var routeJob = EditorActivity.RouteJob;

                Pages = new List<RouteJobDetailsPage>();
                Pages.Add(new OverviewPage { Title = Resources.GetString(2131822040) });

                // Drop comes before removal. Without this flag the exchange job has no item step
                // at all.
                if (RouteJob.IsAssetTrackingUsingSerialOrTagEnabled)
                {
                    Pages.Add(new DropPage { Title = Resources.GetString(2131821076) });
                    Pages.Add(new RemovalPage { Title = Resources.GetString(2131822158) });
                }

                if (routeJob.CustomerSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new CustomerSignaturePage { Title = Resources.GetString(2131821020) });
                }

                // Both checks must pass: the requirement level must not be NotAvailable and
                // disposal must be enabled.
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

                // The review page closes the list, at index Pages.Count - 1.
                Pages.Add(new ReviewPage { Title = Resources.GetString(2131822180) });
            }
        }
    }
}
