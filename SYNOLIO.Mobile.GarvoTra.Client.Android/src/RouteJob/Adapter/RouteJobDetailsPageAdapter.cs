using System.Collections.Generic;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    /// <summary>
    /// Pager adapter of the job's steps. The pages are children of the details fragment, so each
    /// page reaches the activity through its parent fragment.
    /// </summary>
    public class RouteJobDetailsPageAdapter : FragmentPagerAdapter
    {
        private readonly IList<RouteJobDetailsPage> pages;

        public RouteJobDetailsPageAdapter(Fragment parent, IList<RouteJobDetailsPage> pages)
            : base(parent.ChildFragmentManager)
        {
            this.pages = pages;
        }

        public override int Count => pages.Count;

        public override Fragment GetItem(int position)
        {
            return pages[position];
        }

        public RouteJobDetailsPage GetPage(int position)
        {
            return pages[position];
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(pages[position].Title);
        }
    }
}
