/*
 * Reuses the disposal page's view with its quantity label changed to the weight label. The rest of
 * the page behaves as in the disposal page.
 */
using System;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Represent the page which lets the driver manually enters the weight.
    /// </summary>
    public class ManualWeightPage : DisposalPage
    {
        public override View OnCreateView(
            LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Assumes the inherited view is not null and contains the quantity label, since
            // neither is checked before the text is set.
            var qtyLabel = view.FindViewById<TextView>(Resource.Id.quantity_label_textview);
            qtyLabel.Text = GetString(Resource.String.label_weight);

            return view;
        }
    }
}
