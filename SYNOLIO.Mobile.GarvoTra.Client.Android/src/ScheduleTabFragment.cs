/*
 * Inflates the schedule layout as a fragment and hands the view to whoever assigned the CreateView
 * and Resume callbacks. Both callbacks are optional, and the view is returned whether or not
 * CreateView is set.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	using View = global::Android.Views.View;
	using Fragment = AndroidX.Fragment.App.Fragment;

	public class ScheduleTabFragment : Fragment
	{
		public Action<View> Resume;
		public Action<View> CreateView;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			// Use this to return your custom view for this Fragment
			var schedulesView = inflater.Inflate(Resource.Layout.schedule_fragment, container, false);

			if (CreateView != null)
			{
				CreateView(schedulesView);
			}

			return schedulesView;
		}

		public override void OnResume()
		{
			base.OnResume();

			if (Resume != null)
			{
				// View is the view returned from OnCreateView, so Resume sees the same inflated
				// layout.
				Resume(View);
			}
		}
	}
}
