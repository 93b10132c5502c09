/*
 * Builds the page list for a nested job once, while Pages is null. The service page and the
 * container disposal page are added on every job, whatever its flags. The customer signature,
 * productivity and driver signature pages stay optional. The shortest possible list is Overview,
 * Service, ContainerDisposal, Review.
 */
using System.Collections.Generic;

using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class RouteJobNestedFragment : RouteJobDetailsFragment
    {
        protected override void RefreshPages()
        {
            if (Pages == null)
            {
                var routeJob = EditorActivity.RouteJob;

                Pages = new List<RouteJobDetailsPage>();
                Pages.Add(new OverviewPage { Title = Resources.GetString(2131822040) });
                // The service page is always at index 1, directly after the overview.
                Pages.Add(new ServicePage { Title = Resources.GetString(2131822431) });

                if (routeJob.CustomerSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new CustomerSignaturePage { Title = Resources.GetString(2131821020) });
                }

                // Container disposal ignores the disposal flags and sits between the customer
                // signature and productivity pages.
                Pages.Add(new ContainerDisposalPage { Title = Resources.GetString(2131822777) });

                if (!routeJob.IsProductivityDisabled)
                {
                    Pages.Add(new ProductivityPage { Title = Resources.GetString(2131822115) });
                }

                if (routeJob.DriverSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new DriverSignaturePage { Title = Resources.GetString(2131821230) });
                }

                Pages.Add(new ReviewPage { Title = Resources.GetString(2131822180) });
            }
        }
    }
}
