/*
 * Supplies the overview page for removal jobs. The factory attaches an empty Arguments bundle,
 * passes the new fragment to the OverviewPageFragment factory and casts the result back.
 * DataContext hides the base one and reads the parent wizard fragment under the removal interface.
 * Building the view is left to the base overview page.
 */
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;
using AndroidX.Core.Content;
using AndroidApp = Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Overview page for removal jobs whose DataContext is the removal wizard fragment rather than
    /// the activity.
    /// </summary>
    public class RemovalOverviewPageFragment : OverviewPageFragment
    {
        public new IRemovalContainerJobContext DataContext
        {
            // The parent fragment must implement IRemovalContainerJobContext, or reading
            // DataContext throws.
            get { return (IRemovalContainerJobContext)this.ParentFragment; }
        }

        #region Fragment Functions: Construction & Create View

        public static RemovalOverviewPageFragment NewRemovalOverviewInstance(string title)
        {
            var fragment = new RemovalOverviewPageFragment();
            fragment.Arguments = new Bundle();
            // The as cast gives null rather than throwing if the base factory returns something
            // other than a RemovalOverviewPageFragment.
            return OverviewPageFragment.NewOverviewPageInstance(fragment, title) as RemovalOverviewPageFragment;
        }

        /// <summary>
        /// Protected overload so a subclass can pass its own instance and get the same base setup.
        /// </summary>
        protected static RemovalOverviewPageFragment NewRemovalOverviewPageInstance(RemovalOverviewPageFragment fragment, string title)
        {
            return OverviewPageFragment.NewOverviewPageInstance(fragment, title) as RemovalOverviewPageFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        #endregion
    }
}
