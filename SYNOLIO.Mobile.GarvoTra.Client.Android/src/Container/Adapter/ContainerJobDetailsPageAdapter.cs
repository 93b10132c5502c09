/*
 * Serves a fixed list of detail page fragments to a ViewPager through the parent fragment's child
 * fragment manager, and implements the wizard pager lookups by type, by position and by page.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Java.Lang;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Adapter
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    public class ContainerJobDetailsPageAdapter : FragmentPagerAdapter, IWizardPagerAdapter
    {
        private readonly ContainerJobDetailsFragment context;
        private readonly IList<ContainerJobDetailsPageFragment> detailPages;

        public ContainerJobDetailsPageAdapter(ContainerJobDetailsFragment parentFragment, IList<ContainerJobDetailsPageFragment> pages) : base(parentFragment.ChildFragmentManager)
        {
            context = parentFragment;
            detailPages = pages;
        }

        public override int Count
        {
            get
            {
                return detailPages.Count;
            }
        }

        public override Fragment GetItem(int position)
        {
            return detailPages[position];
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // Wraps the managed title string in a Java string, because the ViewPager API expects
            // an ICharSequence.
            return new Java.Lang.String(detailPages[position].Title);
        }

        public WizardPagerPage GetPageByType(System.Type pageType)
        {
            WizardPagerPage matchingPage = null;

            // Only the exact runtime type matches, so a subclass of pageType does not. The loop
            // does not stop at a match, so if two pages share a type the last one wins; null is
            // returned when nothing matches.
            foreach (ContainerJobDetailsPageFragment page in detailPages)
            {
                if (page.GetType() == pageType)
                {
                    matchingPage = page;
                }
            }

            return matchingPage;
        }

        public WizardPagerPage GetPage(int position)
        {
            return detailPages[position];
        }

        public int GetPagePosition(WizardPagerPage page)
        {
            // Both a page of another kind and a page absent from the list (through IndexOf) yield
            // -1.
            if (page is ContainerJobDetailsPageFragment containerJobPage)
            {
                return detailPages.IndexOf(containerJobPage);
            }

            return -1;
        }
    }
}
