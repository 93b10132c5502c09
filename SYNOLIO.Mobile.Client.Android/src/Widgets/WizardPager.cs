/*
 * Extends ViewPager for step-by-step wizards whose adapter supplies WizardPagerPage fragments.
 * Swipes are checked per touch against the current page's back and next flags. Next and Back move
 * one step unless the pager-level flags block them. Each page selection calls OnExited on the page
 * left and OnEntered on the page reached. Setting the adapter raises AdapterChanged so listeners
 * can rebind.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using SYNOLIO.Mobile.Client.Android.Adapter;
using System;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    public class WizardPager : ViewPager
    {
        private int lastPosition;
        /// <summary>
        /// True only while SetCurrentItemAsStartPage runs, telling OnPageSelected not to call
        /// OnExited on the previous page.
        /// </summary>
        private bool isSelectingStartPage;
        private float touchDownXLocation;

        public WizardPager(Context context) : base(context)
        {
            Initialize();
        }

        public WizardPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        /// <summary>
        /// Xamarin wraps an existing Java object through this constructor; it skips Initialize, so
        /// no OnPageSelected handler is added here.
        /// </summary>
        protected WizardPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void Initialize()
        {
            PageSelected += OnPageSelected;
        }

        public event EventHandler AdapterChanged;

        public override PagerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                // Raised after the base setter, so handlers such as WizardPagerTabStrip already
                // see the new adapter.
                AdapterChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool IsPagingDisabled { get; set; }
        public bool IsNextDisabled { get; set; }
        public bool IsBackDisabled { get; set; }

        /// <summary>
        /// Null when the adapter does not implement IWizardPagerAdapter; GetCurrentPage then
        /// returns null, and touches are not filtered.
        /// </summary>
        private IWizardPagerAdapter WizardAdapter
        {
            get => Adapter as IWizardPagerAdapter;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (IsPagingDisabled)
            {
                // Returning false drops every touch, so no swipe can start.
                return false;
            }

            var currentPage = GetCurrentPage();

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
                // A finger moving right of where it went down, such as from 300 to 340, is a swipe
                // back; an unchanged X passes through unchecked.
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

        public WizardPagerPage GetCurrentPage()
        {
            return WizardAdapter?.GetPage(CurrentItem);
        }

        public void Next(bool ignoreIsNextDisabled = false)
        {
            // Only the pager flag is checked here; the current page's IsNextEnabled limits swipes,
            // not this call.
            if (!IsNextDisabled || ignoreIsNextDisabled)
            {
                CurrentItem++;
            }
        }

        public void Back(bool ignoreIsPreviousDisabled = false)
        {
            if (!IsBackDisabled || ignoreIsPreviousDisabled)
            {
                CurrentItem--;
            }
        }

        public void SetCurrentItemAsStartPage(int item, bool smoothScroll)
        {
            isSelectingStartPage = true;
            SetCurrentItem(item, smoothScroll);
            isSelectingStartPage = false;
        }

        private void OnPageSelected(object sender, PageSelectedEventArgs e)
        {
            // Without a wizard adapter only the position is tracked. Assumes lastPosition,
            // starting at 0, is still a valid page index.
            if (WizardAdapter == null)
            {
                lastPosition = e.Position;
                return;
            }

            var lastPage = WizardAdapter.GetPage(lastPosition);

            // Reselecting the same position re-enters the page without exiting it. With
            // lastPosition 1 and position 2, page 1 exits, page 2 enters and 2 is stored.
            if (e.Position != lastPosition && !isSelectingStartPage)
            {
                lastPage.OnExited();
            }

            WizardAdapter.GetPage(e.Position).OnEntered();
            lastPosition = e.Position;
        }
    }
}
