/*
 * Builds the ordered tab pages for a transfer route job, which has no repair, parts or collection
 * page. Overview comes first and Review comes last, with signature, disposal and productivity
 * pages in between depending on the route job.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class RouteJobTransferFragment : RouteJobDetailsFragment
    {
        protected override void RefreshPages()
        {
            // The list is created only once, while Pages is still null.
            if (Pages == null)
            {
                var routeJob = EditorActivity.RouteJob;
                Pages = new List<RouteJobDetailsPage>();
                Pages.Add(new OverviewPage { Title = Resources.GetString(Resource.String.RouteJobEditor_Tab_Overview) });

                if (routeJob.CustomerSignatureRequirement != RequirementLevelEnum.Hidden)
                {
                    Pages.Add(new CustomerSignaturePage { Title = Resources.GetString(Resource.String.RouteJobEditor_Tab_CustomerSignature) });
                }

                // Unlike the repair and scan fragments, Disposal here depends only on its
                // requirement level and not on IsDisposalEnabled.
                if (routeJob.DisposalRequirementLevel != RequirementLevelEnum.Hidden)
                {
                    Pages.Add(new DisposalPage { Title = Resources.GetString(Resource.String.RouteJobEdior_Tab_Disposal) });
                }

                if (!routeJob.IsProductivityDisabled)
                {
                    Pages.Add(new ProductivityPage { Title = Resources.GetString(Resource.String.RouteJobEditor_Tab_Productivity) });
                }

                if (routeJob.DriverSignatureRequirement != RequirementLevelEnum.Hidden)
                {
                    Pages.Add(new DriverSignaturePage { Title = Resources.GetString(Resource.String.RouteJobEditor_Tab_DriverSignature) });
                }
                Pages.Add(new ReviewPage
                {
                    Title = Resources.GetString(Resource.String.RouteJobEditor_Tab_Review)
                });
            }
        }
    }
}
