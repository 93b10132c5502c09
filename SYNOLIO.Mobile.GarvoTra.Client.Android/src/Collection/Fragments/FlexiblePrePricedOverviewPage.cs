/*
 * Reuses the standard collection overview and, after the base Refresh has filled it, hides the
 * single container type and material rows if the layout has them; this job type shows those values
 * as combinations on the following page.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    public class FlexiblePrePricedOverviewPage : CollectionOverviewPage
    {
        public FlexiblePrePricedOverviewPage()
        {
        }

        public override void Refresh()
        {
            base.Refresh();

            var containerTypeLayout = this.View.FindViewById<LinearLayout>(Resource.Id.ContainerTypeLayout);
            if (containerTypeLayout != null)
                containerTypeLayout.Visibility = ViewStates.Gone;

            var materialTypeLayout = this.View.FindViewById<LinearLayout>(Resource.Id.MaterialTypeLayout);
            if (materialTypeLayout != null)
                materialTypeLayout.Visibility = ViewStates.Gone;
        }
    }
}
