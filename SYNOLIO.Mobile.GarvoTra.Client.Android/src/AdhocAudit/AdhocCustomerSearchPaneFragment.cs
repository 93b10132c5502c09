/*
 * Inflates the customer search pane layout and passes its view to two optional callbacks, one
 * after inflation and one on each resume, so the hosting code can wire up and refresh the pane
 * without subclassing.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.AdhocAudit
{
    using View = global::Android.Views.View;

    public class AdhocCustomerSearchPaneFragment : Fragment
    {
        public Action<View> CreateView;

        public Action<View> Resume;

        [Obsolete]
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.customersearchpane, container, false);

            if (CreateView != null)
            {
                CreateView(view);
            }

            return view;
        }

        [Obsolete]
        public override void OnResume()
        {
            base.OnResume();

            if (Resume != null)
            {
                // Fragment.View is the view returned from OnCreateView, so Resume receives the
                // same instance that CreateView was given.
                Resume(this.View);
            }
        }
    }
}
