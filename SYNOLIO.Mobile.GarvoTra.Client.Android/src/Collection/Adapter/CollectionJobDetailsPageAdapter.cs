/*
 * Pages a fixed list of CollectionJobDetailsPage fragments inside CollectionJobDetailsFragment and
 * uses each page's Title as its page title.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;
using Java.Lang;
using String = Java.Lang.String;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Adapter;

using Fragments;
using Fragment = AndroidX.Fragment.App.Fragment;

public class CollectionJobDetailsPageAdapter : FragmentPagerAdapter
{
	private readonly IList<CollectionJobDetailsPage> pages;

	/// <summary>
	/// Uses the parent fragment's ChildFragmentManager so the pages are managed as children of that
	/// fragment. The list is kept by reference, so Count reflects any later change to it.
	/// </summary>
	public CollectionJobDetailsPageAdapter(CollectionJobDetailsFragment context, List<CollectionJobDetailsPage> pages) : base(context.ChildFragmentManager) 
	{
		this.pages = pages;
	}

	public override int Count => pages.Count;

	public override Fragment? GetItem(int position) => pages[position];

	public CollectionJobDetailsPage GetPage(int position) => pages[position];

	public override ICharSequence? GetPageTitleFormatted(int position) => new String(pages[position].Title);
}
