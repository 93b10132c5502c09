/*
 * Builds the page list for a material sale job once, while Pages is null. A quantity page is added
 * for cash jobs with bulk movements. A manual weight page is added for disposal, but only when the
 * job group is MaterialSale. The productivity, driver signature and review pages then follow the
 * usual flag rules.
 */
using System.Collections.Generic;

using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class RouteJobMaterialSaleFragment : RouteJobDetailsFragment
    {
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

                // Here IsDisposalEnabled is not checked; the weight page depends on the
                // requirement level and the job group type.
                if (routeJob.DisposalRequirementLevel != RequirementLevelEnum.NotAvailable)
                {
                    if (routeJob.JobGroupType == JobGroupType.MaterialSale) /* Manual Weight is only available if it is a Material Sale */
                    {
                        Pages.Add(new ManualWeightPage { Title = Resources.GetString(2131821876) });
                    }
                }

                if (!routeJob.IsProductivityDisabled)
                {
                    Pages.Add(new ProductivityPage { Title = Resources.GetString(2131822115) });
                }

                if (routeJob.DriverSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new DriverSignaturePage { Title = Resources.GetString(2131821230) });
                }

                // The review page is last, at index Pages.Count - 1.
                Pages.Add(new ReviewPage { Title = Resources.GetString(2131822180) });
            }
        }
    }
}
