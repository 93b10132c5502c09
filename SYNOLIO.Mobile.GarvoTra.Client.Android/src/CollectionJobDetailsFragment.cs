/*
 * Hosts the collection job's detail steps in a non-swiping view pager. The page list is built once
 * from the job's signature requirements, and page changes are allowed only when the current page's
 * validation agrees. The job's PageIndex is the reference position: RefreshAdapter moves the pager
 * to it, and the PageSelected handler compares each new position against it. OnResume calls
 * Refresh, which builds the pages and then the adapter. RefreshPage needs OnCreateView to have set
 * Pager and Pages to exist.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Android.OS;
using Android.Views;
using Android.Runtime;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using Fragment = AndroidX.Fragment.App.Fragment;

	using View = global::Android.Views.View;

    public abstract class CollectionJobDetailsFragment : Fragment
	{
		/// <summary>
		/// A direct cast, so a host that is not the editor throws InvalidCastException.
		/// </summary>
		protected CollectionJobEditorView EditorActivity => (CollectionJobEditorView) Activity;

		public SYNOLIO.Mobile.GarvoTra.Entity.CollectionJobEntity CollectionJob => EditorActivity.CollectionJob;

		protected virtual ViewPager Pager { get; private set; }

		protected virtual List<CollectionJobDetailsPage> Pages { get; set; }

		protected CollectionJobDetailsFragment()
		{
		}

		/// <summary>
		/// This is the JNI handle constructor the .NET Android runtime uses to wrap an existing
		/// Java instance.
		/// </summary>
		protected CollectionJobDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			View view = inflater.Inflate(Resource.Layout.CollectionJob_Details_Fragment, container, false);
			if (view != null)
			{
				Pager = view.FindViewById<NoSwipeViewPager>(Resource.Id.CollectionJob_PagerHolder);
				// Moving forward needs IsNextValid and moving back needs IsBackValid on the page
				// at PageIndex; a failed check snaps the pager back. Example: PageIndex 1, user
				// reaches 2, IsNextValid false, so SetCurrentItem(1). That re-fires PageSelected
				// with a position equal to PageIndex, which does nothing.
				Pager.PageSelected += (s, e) =>
				{
					int currentPage = CollectionJob.PageIndex;
					if (currentPage != e.Position)
					{
						var currentScreen = Pages[currentPage];
						bool isGoingBack = false;
						if (currentPage < e.Position && !currentScreen.IsNextValid())
						{
							isGoingBack = true;
						}
						else if (currentPage > e.Position && !currentScreen.IsBackValid())
						{
							isGoingBack = true;
						}

						if (isGoingBack)
						{
							Pager.SetCurrentItem(currentPage, true);
							return;
						}

						// PageIndex is not written here; the editor's callback receives the new
						// position.
						EditorActivity.PageSelected?.Invoke(Pager.CurrentItem);
					}
				};

			}

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			Refresh();
		}

		public void Refresh()
		{
			if (EditorActivity?.CollectionJob != null)
			{
				RefreshPages();
				RefreshAdapter();
			}
		}

		public void RefreshPage()
		{
			if (View != null && Activity != null)
			{
				RefreshAdapter();
				// Uses the pager's current item, which RefreshAdapter has just set to PageIndex.
				Pages[Pager.CurrentItem].Refresh();
			}
		}

		protected virtual void RefreshPages()
		{
			// The list is built only once, in this order: overview, customer signature unless
			// Hidden, driver signature unless Hidden, review. That gives 2 to 4 pages; with both
			// signatures hidden, the review page is index 1.
			if (Pages == null)
			{
				var job = EditorActivity.CollectionJob;

				Pages = new List<CollectionJobDetailsPage>();
				Pages.Add(new CollectionOverviewPage { Title = Resources.GetString(Resource.String.CollectionPage_Details_OverviewPage_Title) });

				if (job.CustomerSignatureRequirement != RequirementLevelEnum.Hidden)
				{
					Pages.Add(new CollectionJobCustomerSignaturePage { Title = Resources.GetString(Resource.String.CollectionDetails_CollectionCustomerSignature_Title) });
				}

				if (job.DriverSignatureRequirement != RequirementLevelEnum.Hidden)
				{
					Pages.Add(new CollectionJobDriverSignaturePage { Title = Resources.GetString(Resource.String.CollectionJob_Details_DriverSignature_HeaderText) });
				}
				Pages.Add(new CollectionReviewPage { Title = Resources.GetString(Resource.String.CollectionPage_Details_ReviewPage_Title) });
			}
		}
			

		public T GetPagerPage<T>(int position) where T : CollectionJobDetailsPage
		{
			return (T)GetPagerPage(position);
		}

		/// <summary>
		/// Returns null when there is no pager or its adapter is not a
		/// CollectionJobDetailsPageAdapter.
		/// </summary>
		protected CollectionJobDetailsPage GetPagerPage(int position)
		{
			if (Pager != null)
			{
				CollectionJobDetailsPageAdapter adapter = Pager.Adapter as CollectionJobDetailsPageAdapter;
				if (adapter != null)
				{
					return adapter.GetPage(position);
				}
			}

			return null;
		}

		private void RefreshAdapter()
		{
			// The adapter is created once over Pages; later calls only move the current item.
			if (Pager.Adapter == null)
			{
				Pager.Adapter = new CollectionJobDetailsPageAdapter(this, Pages);
			}

			Pager.CurrentItem = EditorActivity.CollectionJob.PageIndex;
		}
	}
}
