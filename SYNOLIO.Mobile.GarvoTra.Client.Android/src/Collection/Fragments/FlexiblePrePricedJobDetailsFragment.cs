/*
 * Builds the page sequence for a flexible pre-priced collection job. The order is overview, then
 * container type and material combinations, then the customer and driver signature pages only when
 * the job requires them, and finally the review page.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    public class FlexiblePrePricedJobDetailsFragment : CollectionJobDetailsFragment
    {
        protected override void RefreshPages()
        {
            // Pages is built only while it is null, so the signature requirements are read from
            // the job at that moment. For example, customer required and driver NotRequired gives
            // four pages.
            if (Pages == null)
            {
                var collectionJobModel = EditorActivity.CollectionJob;

                Pages = new List<CollectionJobDetailsPage>();
                Pages.Add(new FlexiblePrePricedOverviewPage() { Title = Resources.GetString(Resource.String.Overview) });
                Pages.Add(new FlexiblePrePricedPage() { Title = Resources.GetString(Resource.String.ContainerTypeMaterialCombination) });

                if (collectionJobModel.CustomerSignatureRequirement != RequirementLevelEnum.NotRequired)
                {
                    Pages.Add(new CollectionJobCustomerSignaturePage() { Title = Resources.GetString(Resource.String.CustomerSignature) });
                }

                if (collectionJobModel.DriverSignatureRequirement != RequirementLevelEnum.NotRequired)
                {
                    Pages.Add(new CollectionJobDriverSignaturePage() { Title = Resources.GetString(Resource.String.DriverSignature) });
                }

                Pages.Add(new FlexiblePrePricedReviewPage() { Title = Resources.GetString(Resource.String.Review) });
            }
        }
    }
}
