/*
 * Feeds a fixed list of vehicle check pages to a wizard pager. Each page object is both the
 * Fragment shown at a position and the wizard page reported for it. List order is therefore the
 * single index shared by GetItem, GetPage and GetPagePosition.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.Client.Android.Widgets;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck
{
    public class VehicleCheckPagerAdapter : FragmentPagerAdapter, IWizardPagerAdapter
    {
        private readonly Activity context;
        /// <summary>
        /// Holds the caller's list by reference, so later changes to that list change what Count
        /// and every lookup return.
        /// </summary>
        private readonly IList<VehicleCheckFragmentPage> fragmentPages;

        public VehicleCheckPagerAdapter (Activity context, IList<VehicleCheckFragmentPage> pages, FragmentManager fm)
            : base(fm)
        {
            this.context = context;
            this.fragmentPages = pages;
        }

        public override int Count => fragmentPages.Count();

        public override Fragment GetItem(int position)
        {
            return fragmentPages[position];
        }

        public WizardPagerPage GetPage(int position)
        {
            return fragmentPages[position];
        }

        /// <summary>
        /// Returns -1 for pages of another type, and IndexOf also gives -1 for a matching page that
        /// is not in the list.
        /// </summary>
        public int GetPagePosition(WizardPagerPage page)
        {
            if (page is VehicleCheckFragmentPage vehicleCheckPage)
            {
                return this.fragmentPages.IndexOf(vehicleCheckPage);
            }
            return -1;
        }

        /// <summary>
        /// Wraps the page's Title in a Java string, because the pager's API expects an
        /// ICharSequence.
        /// </summary>
        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(this.fragmentPages[position].Title);
        }
    }
}
