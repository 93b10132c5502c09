/*
 * Builds the page list for an installation job once, while Pages is null. After the overview come
 * charges and consumables (only when their expected lists have entries), a QuantityPage when tyres
 * not collected are recorded, and a payments page when payment input is allowed. The signature,
 * disposal, productivity and review pages follow. A job with none of these flags set gets just the
 * overview and the review.
 */
using System.Collections.Generic;
using System.Linq;

using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class RouteJobInstallationFragment : RouteJobDetailsFragment
    {
        protected override void RefreshPages()
        {
            if (Pages == null)
            {
                var routeJob = EditorActivity.RouteJob;

                Pages = new List<RouteJobDetailsPage>();
                Pages.Add(new OverviewPage { Title = Resources.GetString(2131822040) });

                // A null list and an empty list both skip the charges page.
                if (routeJob.ExpectedCharges != null && routeJob.ExpectedCharges.Any())
                {
                    Pages.Add(new ChargesPage { Title = Resources.GetString(2131820721) });
                }
                
                if (routeJob.RecordTyresNotCollected)
                {
                    // This reuses the QuantityPage type under the title resource 2131821375, not
                    // the 2131822118 used by the quantity pages elsewhere.
                    Pages.Add(new QuantityPage { Title = Resources.GetString(2131821375) });
                }

                // Consumables are handled like charges: the page appears only when the list is
                // present and non-empty.
                if (routeJob.ExpectedConsumables != null && routeJob.ExpectedConsumables.Any())
                {
                    Pages.Add(new ConsumablesPage { Title = Resources.GetString(2131822042) });
                }

                // The payments page comes after consumables and before the customer signature.
                if(routeJob.AllowPaymentInput)
                {
                    Pages.Add(new PaymentsPage { Title = Resources.GetString(2131822054) });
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

                // Example: charges present, payment allowed, productivity disabled, and no
                // signatures or disposal give Overview, Charges, Payments, Review.
                Pages.Add(new ReviewPage { Title = Resources.GetString(2131822180) });
            }
        }
    }
}
