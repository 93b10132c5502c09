/*
 * Extends the overview page with a reclassify button. The button is made visible, and clicking it
 * asks the parent fragment, acting as the reclassifiable job context, to show reclassification.
 * Both factory methods build the fragment through the base overview factory.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;
    public class ReclassifiableOverviewPageFragment : OverviewPageFragment
    {
        public new IReclassifiableContainerJobContext DataContext
        {
            // Taken from the parent fragment, not from the base context. The fragment must
            // therefore be hosted in a parent that implements IReclassifiableContainerJobContext,
            // or this explicit cast throws.
            get { return (IReclassifiableContainerJobContext)this.ParentFragment; }
        }



        #region Fragment Functions: Construction & Create View

        public static ReclassifiableOverviewPageFragment NewReclassifiableOverviewPageInstance(string title)
        {
            var fragment = new ReclassifiableOverviewPageFragment();
            fragment.Arguments = new Bundle();
            return OverviewPageFragment.NewOverviewPageInstance(fragment, title) as ReclassifiableOverviewPageFragment;
        }

        /// <summary>
        /// Lets a subclass pass in an instance it has already created, so the base factory sets it
        /// up the same way.
        /// </summary>
        protected static ReclassifiableOverviewPageFragment NewReclassifiableOverviewPageInstance(ReclassifiableOverviewPageFragment fragment, string title)
        {
            return OverviewPageFragment.NewOverviewPageInstance(fragment, title) as ReclassifiableOverviewPageFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // reclassify button
            var reclassifyButton = view.FindViewById<Button>(Resource.Id.reclassifyContainerJobButton);
            // The button is shown only in this subclass. If the inflated layout lacks it,
            // FindViewById returns null and this line throws.
            reclassifyButton.Visibility = ViewStates.Visible;
            reclassifyButton.Click += OnReclassify;

            return view;
        }

        #endregion



        private void OnReclassify(object sender, System.EventArgs e)
        {
            // Only forwards the request; what reclassification does is decided by the parent
            // context.
            this.DataContext.ShowReclassify();
        }

    }
}
