/*
 * Supplies the review page for removal jobs. The factory attaches an empty Arguments bundle, lets
 * the ReviewPageFragment factory set up the page and casts its result back. DataContext hides the
 * base one and exposes the parent wizard under the removal interface. Layout and behaviour come
 * from the base review page.
 */
using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Adapter;
using AndroidApp = Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Review page for removal jobs, reading removal data from the parent wizard fragment.
    /// </summary>
    public class RemovalReviewPageFragment : ReviewPageFragment
    {
        public new IRemovalContainerJobContext DataContext
        {
            // The parent fragment must implement IRemovalContainerJobContext, or reading
            // DataContext throws.
            get { return (IRemovalContainerJobContext)this.ParentFragment; }
        }

        #region Fragment Functions: Construction & Create View

        public static RemovalReviewPageFragment NewRemovalReviewPageInstance(string title)
        {
            var fragment = new RemovalReviewPageFragment();
            fragment.Arguments = new Bundle();
            // If the base factory returned a different type, the as cast would give null instead
            // of throwing.
            return ReviewPageFragment.NewReviewPageInstance(fragment, title) as RemovalReviewPageFragment;
        }

        /// <summary>
        /// Protected overload so a subclass can pass in its own instance for the same base setup.
        /// </summary>
        protected static RemovalReviewPageFragment NewRemovalReviewPageInstance(RemovalReviewPageFragment fragment, string title)
        {
            return ReviewPageFragment.NewReviewPageInstance(fragment, title) as RemovalReviewPageFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        #endregion
    }
}
