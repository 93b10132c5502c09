/*
 * Manual weight entry screen built on the shared disposal event view: it supplies its own title,
 * header, dialog and warning text resources and shows the customer site section while hiding the
 * disposal site section.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Weighing;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class ManualWeightView : BaseDisposalEventView, IManualWeightView
    {
        /// <summary>
        /// A new resource id set is built on each read of the property.
        /// </summary>
        protected override WeighingResourceIds ResourceIds => new WeighingResourceIds
        {
            Dialog_CompleteChangesTitle = Resource.String.Dialog_CompleteChangesTitle,
            Dialog_CompleteChanges = Resource.String.Dialog_CompleteChanges,
            InternalSiteWarning = Resource.String.Warning_InternalSite,
            Title = Resource.String.Title_ViewManualWeightView,
            Header = Resource.String.Header_ViewManualWeightView
        };

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            // Applied after the base setup returns, so these visibilities are the last ones set
            // during creation.
            DisposalSiteLayout.Visibility = global::Android.Views.ViewStates.Gone;
            CustomerSiteLayout.Visibility = global::Android.Views.ViewStates.Visible;
        }
    }
}
