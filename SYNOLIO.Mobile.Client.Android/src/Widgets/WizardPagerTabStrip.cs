using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using SYNOLIO.Mobile.Client.Android.Adapter;
using System;
using System.Linq;
using System.Threading;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    /// <summary>
    /// Tab strip that snaps the pager back when a page change happens against the previous page's
    /// next/back setting.
    /// </summary>
    public class WizardPagerTabStrip : PagerTabStrip
    {
        private WizardPagerPage previousPage;
        private float touchDownXLocation;

        private WizardPager WizardPager
        {
            get => Parent as WizardPager;
        }

        public WizardPagerTabStrip(Context context) : base(context)
        {
        }

        public WizardPagerTabStrip(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected WizardPagerTabStrip(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Parent must already be a WizardPager here; otherwise this throws a
        /// NullReferenceException.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            WizardPager.AdapterChanged += WizardPager_AdapterChanged;

            // The adapter may have been set before attach, so previousPage is seeded now instead
            // of waiting for the event.
            if (WizardPager.Adapter != null)
            {
                WizardPager_AdapterChanged(this, new EventArgs());
            }
        }

        protected override void OnDetachedFromWindow()
        {
            WizardPager.PageSelected -= WizardPager_PageSelected;
            WizardPager.AdapterChanged -= WizardPager_AdapterChanged;
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// previousPage tracks the last accepted page. On a rejected change it is left as is, so
        /// the snap-back selection is compared with it again and accepted.
        /// </summary>
        private void WizardPager_PageSelected(object sender, PageSelectedEventArgs e)
        {
            // Prevent the user from changing pages if one of the pages has next, back or paging disabled.
            if (previousPage != null)
            {
                int previousPagePosition;
                if (WizardPager.Adapter is IWizardPagerAdapter adapter)
                {
                    var newPagePosition = e.Position;
                    // For example, previous page at 2 with IsNextEnabled false, and a swipe to 3:
                    // 3 > 2, so the pager returns to 2.
                    previousPagePosition = adapter.GetPagePosition(previousPage);

                    // If next/back is disabled on the current page, the the page will not change and will 'snap' back to the original position
                    if ((!previousPage.IsNextEnabled && newPagePosition > previousPagePosition) || (!previousPage.IsBackEnabled && previousPagePosition > newPagePosition))
                    {
                        // Posting back after the current selection finishes keeps the reset from
                        // running inside the PageSelected callback.
                        ThreadPool.QueueUserWorkItem((state) =>
                        {
                            // Sleep for a small period, this is so that when snap back happens the animation is nice and smooth
                            // Without it the app feels broken & unusable ;)
                            Thread.Sleep(5);

                            (RootView.Context as global::Android.App.Activity).RunOnUiThread(() =>
                            {
                                WizardPager.SetCurrentItem(previousPagePosition, false);
                            });
                        });

                        return;
                    }

                    previousPage = WizardPager.GetCurrentPage();
                }
            }
            else if (WizardPager.Adapter is IWizardPagerAdapter)
            {
                // Reachable when the adapter was set while GetCurrentPage still returned null.
                // Other adapters have no pages to check, so their page changes pass, as in WizardPager.
                throw new InvalidOperationException("previousPage should not be null when this is called - if this is the case something is wrong. Do not bury this problem.");
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (WizardPager.IsPagingDisabled)
            {
                return false;
            }

            var currentPage = WizardPager.GetCurrentPage();

            if (currentPage == null)
            {
                return base.OnTouchEvent(e);
            }

            // We need to know whether to prevent the page from transitioning (and for the start tab
            // We can't simply disable pointer/touch events because this would allow the title text
            // to be used for swiping etc.
            if (e.Action == MotionEventActions.Down)
            {
                touchDownXLocation = e.RawX;
            }
            else if (e.Action == MotionEventActions.Move)
            {
                if (e.RawX > touchDownXLocation)
                {
                    // The direction is back
                    if (!currentPage.IsBackEnabled)
                    {
                        return false;
                    }
                }
                else if (e.RawX < touchDownXLocation)
                {
                    // The direction is forward
                    if (!currentPage.IsNextEnabled)
                    {
                        return false;
                    }
                }
            }

            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Removing before adding keeps the handler from being attached twice when the adapter
        /// changes more than once.
        /// </summary>
        private void WizardPager_AdapterChanged(object sender, EventArgs e)
        {
            WizardPager.PageSelected -= WizardPager_PageSelected;
            previousPage = WizardPager.GetCurrentPage();
            WizardPager.PageSelected += WizardPager_PageSelected;
        }
    }
}
