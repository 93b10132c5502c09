/*
 * Builds an abstract page that inflates the uncollected-entry layout and wires its list, optional
 * add button, next and back buttons. Subclasses supply the tap handlers and the data through
 * GetCombinations. The page subscribes to the data context's CombinationsChanged only between
 * OnResume and OnPause. Each refresh copies the subclass's combinations into the list adapter and
 * then enables or disables the layout based on IsReadOnly.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public abstract class FlexiblePrePricedQuantityPageBase : RouteJobDetailsPage
    {
        /// <summary>
        /// Holds a new copy of the combinations on each refresh, so the adapter never holds the
        /// list the subclass returned.
        /// </summary>
        private List<JobContainerTypeMaterialCombination> _combinations;

        private ListView _list;
        private Button _addButton;

        protected abstract void OnAddButtonClick(object sender, EventArgs e);
        protected abstract void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e);
        protected abstract List<JobContainerTypeMaterialCombination> GetCombinations();

        /// <summary>
        /// Is null until OnCreateView sets the list, or when the list's adapter is of a different
        /// type.
        /// </summary>
        protected ContainerTypeMaterialCombinationAdapter Adapter => _list?.Adapter as ContainerTypeMaterialCombinationAdapter;
        /// <summary>
        /// Is null when there is no parent fragment or when its activity does not implement the
        /// flexible pre-priced context.
        /// </summary>
        protected IRouteJobFlexiblePrePricedContext DataContext => ParentFragment?.Activity as IRouteJobFlexiblePrePricedContext;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View genericView = inflater.Inflate(Resource.Layout.fragment_uncollected_entry, container, false);
            if (genericView is null)
            {
                return genericView;
            }

            _list = genericView.FindViewById<ListView>(Resource.Id.prices_list);
            _list.Adapter = new QuantityPrePricedContainerTypeMaterialCombinationAdapter(ParentFragment.Activity);
            _list.ItemClick += OnListItemClick;

            _addButton = genericView.FindViewById<Button>(Resource.Id.add_another);
            // Treats the add button as optional in the layout; the next and back buttons below are
            // assumed to be present.
            if (_addButton is not null)
            {
                _addButton.Click += OnAddButtonClick;
            }

            genericView.FindViewById<Button>(Resource.Id.next)
                .Click += (_, _) =>
                {
                    // Passes the confirmation prompt on only when IsNextValid agrees, which this
                    // class always does unless a subclass overrides it.
                    if (IsNextValid())
                    {
                        OnNextPage(Resources.GetString(Resource.String.prompt_confirmation_proceed_to_next));
                    }
                };

            genericView.FindViewById<Button>(Resource.Id.back)
                .Click += (_, _) =>
                {
                    if (IsBackValid())
                    {
                        Back();
                    }
                };

            return genericView;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (DataContext is not null)
            {
                // Subscribes here and unsubscribes in OnPause so that repeated resume cycles do
                // not stack handlers and a paused page is not refreshed.
                DataContext.CombinationsChanged += OnCombinationsChanged;
            }

            // Refreshes on every resume to pick up changes made while the page was not subscribed.
            Refresh();
        }

        public override void OnPause()
        {
            if (DataContext is not null)
            {
                DataContext.CombinationsChanged -= OnCombinationsChanged;
            }

            base.OnPause();
        }

        public override void Refresh()
        {
            RefreshList();

            SetReadOnlyMode();
        }

        public override bool IsBackValid() => true;

        public override bool IsNextValid() => true;

        public override bool IsReadOnly()
        {
            var routeJob = DataContext?.RouteJob;

            // Gives false when there is no job. Otherwise any one condition is enough: no start
            // time, not actionable, a valid customer signature, or a read-only route group. For
            // example, a started, actionable job without a valid signature in an editable group is
            // editable.
            return routeJob is not null && (!routeJob.StartTime.HasValue ||
                                             !routeJob.IsActionable ||
                                             routeJob.IsCustomerSignatureValid ||
                                             DataContext.RouteJob.IsRouteGroupReadonly);
        }

        protected override void SetReadOnlyMode()
        {
            // Skips the update when the view does not exist yet or has been destroyed.
            if (View is null)
            {
                return;
            }

            var layoutMain = View.FindViewById<LinearLayout>(Resource.Id.layout_prepriced);
            
            ReadOnlyModeHelper.EnableDisablePage(layoutMain, IsReadOnly());
        }

        private void OnCombinationsChanged(object sender, EventArgs eventArgs)
        {
            Refresh();
        }

        public override void DoPageNextSpecificOperations()
        {
        }

        public override void DoPageBackSpecificOperations()
        {
        }

        private void RefreshList()
        {
            // A null or empty result from the subclass leaves this as an empty list, so the
            // adapter is cleared instead of keeping old rows.
            _combinations = new List<JobContainerTypeMaterialCombination>();

            var combinations = GetCombinations();

            if (combinations is { Count: > 0 })
            {
                _combinations.AddRange(combinations);
            }

            // Dereferences the adapter without a check, so this must run after OnCreateView has
            // set up the list, as it does from OnResume.
            Adapter.IsReadOnly = IsReadOnly();
            Adapter.SetItems(_combinations);
        }
    }
}
