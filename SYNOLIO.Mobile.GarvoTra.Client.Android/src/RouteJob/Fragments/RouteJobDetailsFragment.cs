/*
 * Hosts a route job's step-by-step editor: a ViewPager of RouteJobDetailsPage fragments, a
 * numbered progress strip and a "current / total" counter. OnResume calls Refresh, which builds
 * the page list once, attaches the adapter, moves the pager to the job's stored PageIndex and
 * redraws the progress strip. Subclasses override RefreshPages to choose pages from job flags.
 * Every page change goes through a PageSelected handler, which asks the page being left whether it
 * may be left and snaps back if not. The route job and its PageIndex belong to the host activity
 * and are reached through EditorActivity.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity;

using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using Fragment = AndroidX.Fragment.App.Fragment;
    using View = global::Android.Views.View;
    /// <summary>
    /// The job-type fragments here differ from this class only in the pages their RefreshPages
    /// adds.
    /// </summary>
    public abstract class RouteJobDetailsFragment : Fragment
    {
        /// <summary>
        /// Caches the inflated view so the pager and its handler are set up once per view lifetime.
        /// OnDestroyView clears it.
        /// </summary>
        private View _view;

        /// <summary>
        /// Throws a NullReferenceException when the host activity is not a RouteJobView, because
        /// EditorActivity is then null.
        /// </summary>
        public RouteJobEntity RouteJob => EditorActivity.RouteJob;

        protected virtual ViewPager Pager { get; private set; }

        /// <summary>
        /// Built lazily and never rebuilt while it is non-null. The adapter is given this same
        /// list, so page positions and list indexes match.
        /// </summary>
        protected virtual List<RouteJobDetailsPage> Pages { get; set; }

        /// <summary>
        /// Null when the fragment is detached or the activity is of another type; callers check it
        /// before use.
        /// </summary>
        protected RouteJobView EditorActivity => Activity as RouteJobView;

        protected RouteJobDetailsFragment() { }

        /// <summary>
        /// Constructor used by the Java interop layer when it wraps an existing Java instance.
        /// </summary>
        protected RouteJobDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            (Context as MobileActionBarActivity)?.Broadcast(new NotificationMessage("RouteJobDetailsFragment: OnCreateView called"));
            base.OnCreateView(inflater, container, savedInstanceState);

            // A cached view already has its PageSelected handler attached, so it is returned as
            // is, which avoids adding a second handler.
            if (_view == null)
            {
                _view = inflater.Inflate(Resource.Layout.RouteJobView_Details, container, false);
                Pager = _view.FindViewById<NoSwipeViewPager>(Resource.Id.Pager);
                // Runs after the pager has already moved. The job's PageIndex still holds the old
                // position, so comparing the two tells the direction.
                Pager.PageSelected += (s, e) =>
                {
                    if (EditorActivity?.RouteJob == null)
                    {
                        return;
                    }
                    var currentPosition = EditorActivity.RouteJob.PageIndex;

                    // This also ends the event raised by the snap-back below, because PageIndex
                    // has not changed and so equals the new position.
                    if (currentPosition == e.Position) return;
                    // PageIndex is used directly as an index into Pages, so it must lie within the
                    // list that RefreshPages built.
                    var page = Pages[currentPosition];
                    var invalid = false;

                    // Example: moving from index 2 to 3 asks page 2 IsNextValid, and moving from 2
                    // to 1 asks page 2 IsBackValid. A jump over several pages is checked only
                    // against the page being left.
                    if (currentPosition < e.Position && !page.IsNextValid())
                    {
                        invalid = true;
                    }

                    if (currentPosition > e.Position && !page.IsBackValid())
                    {
                        invalid = true;
                    }

                    if (invalid)
                    {
                        // Animates back to the page being left; the job's PageIndex is left
                        // untouched.
                        Pager.SetCurrentItem(currentPosition, true);
                    }
                    else
                    {
                        // The leaving page's side effects run only after its validation has
                        // passed.
                        if (currentPosition < e.Position)
                        {
                            page.DoPageNextSpecificOperations();
                        }
                        else if (currentPosition > e.Position)
                        {
                            page.DoPageBackSpecificOperations();
                        }

                        // Hands the new position to the activity. This fragment never writes
                        // PageIndex itself.
                        EditorActivity.PageSelected?.Invoke(Pager.CurrentItem);
                    }
                };
            }

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Re-syncs the pages, pager position, progress strip and job status each time the
            // fragment resumes.
            Refresh();
        }

        public void Refresh()
        {
            // Without a route job nothing is built. The order matters: pages must exist before the
            // adapter wraps them, and the pager position must be set before RefreshProgress reads
            // CurrentItem.
            if (EditorActivity?.RouteJob != null)
            {
                RefreshPages();
                RefreshAdapter();
                RefreshProgress();
                EditorActivity?.RefreshJobStatus();
            }
        }

        public override void OnDestroyView()
        {
            (Context as MobileActionBarActivity)?.Broadcast(new NotificationMessage("RouteJobDetailsFragment: OnDestroyView called"));
            base.OnDestroyView();
            // The next OnCreateView then inflates a new view, pager and handler.
            _view = null;
        }

        /// <summary>
        /// Refreshes only the page on screen, using the existing list. It indexes Pages by
        /// CurrentItem, so Refresh must have built the list first.
        /// </summary>
        public void RefreshPage()
        {
            if (View != null && Activity != null)
            {
                RefreshAdapter();
                Pages[Pager.CurrentItem].Refresh();
                RefreshProgress();
            }
        }

        /// <summary>
        /// Default sequence: the overview first, the review last, and optional pages between them
        /// chosen by job flags. It is built only while Pages is null.
        /// </summary>
        protected virtual void RefreshPages()
        {
            if (EditorActivity?.RouteJob == null)
            {
                return;
            }
            if (Pages == null)
            {
                var routeJob = EditorActivity.RouteJob;

                Pages = new List<RouteJobDetailsPage>();
                Pages.Add(new OverviewPage { Title = Resources.GetString(Resource.String.Overview) });

                // Example: a cash job with bulk movements, a customer signature requirement,
                // productivity disabled, and no driver signature or disposal gives Overview,
                // Quantity, CustomerSignature, Review, with indexes 0 to 3.
                if (routeJob.JobType == JobType.Cash && routeJob.IsBulkMovementsEnabled)
                {
                    Pages.Add(new QuantityPage { Title = Resources.GetString(Resource.String.Quantity) });
                }

                if (routeJob.CustomerSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new CustomerSignaturePage { Title = Resources.GetString(Resource.String.CustomerSignature) });
                }

                if (routeJob.DisposalRequirementLevel != RequirementLevelEnum.NotAvailable && routeJob.IsDisposalEnabled)
                {
                    Pages.Add(new DisposalPage { Title = Resources.GetString(Resource.String.Weighing) });
                }

                if (!routeJob.IsProductivityDisabled)
                {
                    Pages.Add(new ProductivityPage { Title = Resources.GetString(Resource.String.Productivity) });
                }

                if (routeJob.DriverSignatureRequirement != RequirementLevelEnum.NotAvailable)
                {
                    Pages.Add(new DriverSignaturePage { Title = Resources.GetString(Resource.String.DriverSignature) });
                }

                Pages.Add(new ReviewPage { Title = Resources.GetString(Resource.String.Review) });
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the page at that position is of another type; a
        /// null result stays null.
        /// </summary>
        public T GetPagerPage<T>(int position) where T : RouteJobDetailsPage
        {
            return (T)GetPagerPage(position);
        }

        /// <summary>
        /// Returns null until the adapter has been attached, or when the pager holds an adapter of
        /// another type.
        /// </summary>
        public RouteJobDetailsPage GetPagerPage(int position)
        {
            if (Pager != null)
            {
                if (Pager.Adapter is RouteJobDetailsPageAdapter pagerAdapter)
                {
                    return pagerAdapter.GetPage(position);
                }
            }

            return null;
        }

        private void RefreshAdapter()
        {
            if (EditorActivity?.RouteJob == null || Pager == null)
            {
                return;
            }
            // The adapter is created once over Pages. Since that list is never replaced, the
            // adapter and the list stay in step.
            if (Pager.Adapter == null)
            {
                Pager.Adapter = new RouteJobDetailsPageAdapter(this, Pages);
            }

            // Applied on every refresh. If this moves the pager, PageSelected sees the same index
            // as PageIndex and returns without validating.
            Pager.CurrentItem = EditorActivity.RouteJob.PageIndex;
        }

        private void RefreshProgress()
        {
            // View is the fragment's root view. Nothing is drawn until both it and the pager
            // exist.
            if (Pages == null || View == null || Pager == null)
            {
                return;
            }

            var pageIndicatorContainer = View.FindViewById<LinearLayout>(Resource.Id.RouteJobView_Details_Page_Indicator_Container);
            // The strip is rebuilt from scratch on every call, with one indicator per page, so
            // removed or moved highlights never linger.
            pageIndicatorContainer.RemoveAllViews();
            for (int i = 0; i < Pages.Count; i++)
            {
                var pageIndicatorView = new LinearLayout(Context);
                pageIndicatorView.SetPadding(16, 4, 16, 4);
                pageIndicatorView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                var pageIndicatorNumberInner = new TextView(Context);
                pageIndicatorNumberInner.Text = (i + 1).ToString();
                pageIndicatorNumberInner.SetTextAppearance(Context, Resource.Style.Elemos_Light_TextAppearance_Medium);
                pageIndicatorNumberInner.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                pageIndicatorNumberInner.Gravity = GravityFlags.Center;
                // Only the current page's number sits on the blue circle; every other page gets
                // the grey one.
                pageIndicatorNumberInner.SetBackgroundResource(Pager.CurrentItem == i ? Resource.Drawable.blue_circle : Resource.Drawable.grey_circle);
                pageIndicatorNumberInner.SetTextColor(new global::Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.white)));

                var pageIndicatorTitle = new TextView(Context);
                pageIndicatorTitle.Text = Pages[i].Title;
                pageIndicatorTitle.SetTextAppearance(Context, Resource.Style.Elemos_Light_TextAppearance_Medium);
                pageIndicatorTitle.SetPadding(4, 0, 4, 0);
                pageIndicatorTitle.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                pageIndicatorView.AddView(pageIndicatorNumberInner);
                pageIndicatorView.AddView(pageIndicatorTitle);

                pageIndicatorContainer.AddView(pageIndicatorView);

                // Passes focus for the current indicator up through its container, so an enclosing
                // scrolling view can bring it into view.
                if (Pager.CurrentItem == i)
                {
                    pageIndicatorView.Parent.RequestChildFocus(pageIndicatorView, pageIndicatorView);
                }
            }
            var pageCount = View.FindViewById<TextView>(Resource.Id.RouteJobView_Details_Page_Count);
            // Example: on index 2 of a five-page list this reads "3 / 5".
            pageCount.Text = $"{Pager.CurrentItem + 1} / {Pages.Count}";
            pageCount.SetPadding(16, 0, 4, 0);
        }
    }
}
