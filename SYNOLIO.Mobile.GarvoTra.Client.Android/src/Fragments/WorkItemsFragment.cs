/*
 * Inflates the work items layout and hands the view to callbacks its owner sets: CreateView once
 * the view exists, Resume on each resume.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    using View = global::Android.Views.View;
    public class WorkItemsFragment : Fragment
    {
        /// <summary>
        /// Either callback may be left null; one set after the view is created misses that first
        /// call.
        /// </summary>
        public Action<View> CreateView;
        public Action<View> Resume;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return inflater.Inflate(Resource.Layout.fragment_work_items, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.CreateView?.Invoke(view);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Passes the view returned by OnCreateView, so both callbacks get the same inflated
            // layout.
            this.Resume?.Invoke(this.View);
        }
    }
}
