/*
 * Lists the job's container type and material combinations and lets the user open a dialog to edit
 * one or add another. The dialog and the combination data belong to the hosting activity, which is
 * reached through DataContext. While the page is resumed it listens to the activity's
 * CombinationsChanged event and reloads the whole list each time the event fires.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using View = global::Android.Views.View;

    public class FlexiblePrePricedPage : CollectionJobDetailsPage
    {
        protected IFlexiblePrePricedJobContext DataContext
        {
            // The activity that hosts the parent fragment must implement
            // IFlexiblePrePricedJobContext; otherwise this cast throws InvalidCastException.
            get { return (IFlexiblePrePricedJobContext)ParentFragment.Activity; }
        }

        private List<JobContainerTypeMaterialCombination> containerJobCombinations { get; set; }

        private ListView list { get; set; }

        private ContainerTypeMaterialCombinationAdapter adapter
        {
            // Reads the adapter back from the list view, so it can only be used after OnCreateView
            // has set it. It is null if the list holds an adapter of another type.
            get { return list.Adapter as ContainerTypeMaterialCombinationAdapter; }
        }

        public FlexiblePrePricedPage()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FragmentFlexiblePrePricedJobDetails, container, false);
            if (view != null)
            {
                list = view.FindViewById<ListView>(Resource.Id.ContainerTypeMaterialCombinationListView);
                list.Adapter = new PrePricedContainerTypeMaterialCombinationAdapter(ParentFragment.Activity);
                list.ItemClick += (s, e) =>
                {
                    // The tapped row's combination, found by its position in the adapter, is
                    // passed to the dialog. The add button below passes null instead of an
                    // existing combination.
                    DataContext?.ShowCombinationDialog(adapter[e.Position]);
                };

                var addButton = view.FindViewById<Button>(Resource.Id.AddContainerTypeMaterialCombinationButton);
                if (addButton != null)
                    addButton.Click += (s, e) => DataContext.ShowCombinationDialog(null);

                var nextButton = view.FindViewById<Button>(Resource.Id.NextButton);
                nextButton.Click += (s, e) =>
                {
                    if (IsNextValid())
                        Next();
                };

                var backButton = view.FindViewById<Button>(Resource.Id.BackButton);
                backButton.Click += (s, e) =>
                {
                    if (IsBackValid())
                        Back();
                };
            }
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps the handler attached only while
            // the page is resumed, so the activity's event does not refresh a paused page.
            DataContext.CombinationsChanged += OnCombinationsChanged;
            Refresh();
        }

        public override void OnPause()
        {
            DataContext.CombinationsChanged -= OnCombinationsChanged;
            base.OnPause();
        }

        public override void Refresh()
        {
            // The list is rebuilt from the context in full on every refresh and then handed to the
            // adapter, rather than changed item by item.
            containerJobCombinations = new List<JobContainerTypeMaterialCombination>();
            containerJobCombinations.AddRange(DataContext.GetContainerJobCombinations());

            adapter.SetItems(containerJobCombinations);
        }

        public override bool IsBackValid()
        {
            return true;
        }

        public override bool IsNextValid()
        {
            return true;
        }

        void OnCombinationsChanged()
        {
            Refresh();
        }
    }
}
