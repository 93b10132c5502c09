/*
 * Lists a route job's container-type and material combinations and lets the driver open one, or
 * open the details view with no combination through the add button;
 * IRouteJobFlexiblePrePricedContext supplies the details view. OnResume subscribes to the
 * context's CombinationsChanged event and refreshes, so changes made elsewhere reload the list;
 * OnPause unsubscribes. Refresh copies the combinations into a new list, hands it to the adapter
 * with the read-only flag, and then enables or disables the page's panel. Subclasses can change
 * which combinations appear and what a tap or add does through the virtual methods.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class FlexiblePrePricedCombinationsPage : RouteJobDetailsPage
    {
        protected IRouteJobFlexiblePrePricedContext DataContext => (IRouteJobFlexiblePrePricedContext)ParentFragment.Activity;
        private List<JobContainerTypeMaterialCombination> combinations { get; set; }
        protected ListView list { get; set; }
        /// <summary>
        /// OnCreateView assigns a PrePricedContainerTypeMaterialCombinationAdapter, which is read
        /// back through this base type; the property is null before the view exists.
        /// </summary>
        protected ContainerTypeMaterialCombinationAdapter adapter => list.Adapter as ContainerTypeMaterialCombinationAdapter;
        private Button addButton { get; set; }
        /// <summary>
        /// Forwarded unchanged with every ShowCombinationDetails call, both on tap and on add.
        /// </summary>
        public bool IsRecordSummaryQuantity { get; set; }

        public FlexiblePrePricedCombinationsPage()
        {
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_route_job_card_flexible, container, false);
            if (view != null)
            {
                list = view.FindViewById<ListView>(Resource.Id.list);
                list.Adapter = new PrePricedContainerTypeMaterialCombinationAdapter(this.ParentFragment.Activity);
                list.ItemClick += OnListItemClick;

                addButton = view.FindViewById<Button>(Resource.Id.addNewItem);
                // The add button is optional in the layout; without it no add handler is attached.
                if (addButton != null)
                {
                    addButton.Click += OnAddButtonClick;
                }

                var btnNext = view.FindViewById<Button>(Resource.Id.next);
                btnNext.Click += (object s, EventArgs e) =>
                {
                    if (IsNextValid())
                    {
                        // With items-left-on-site recording enabled the normal next page follows;
                        // otherwise OnNextPage is called with the checkout title string.
                        if (DataContext != null && DataContext.RouteJob.IsRecordItemsLeftOnSiteEnabled)
                        {
                            Next();
                        }
                        else
                        {
                            OnNextPage(Resources.GetString(Resource.String.template_title_checkout));
                        }
                    }
                };

                var btnBack = view.FindViewById<Button>(Resource.Id.back);
                btnBack.Click += (object s, EventArgs e) =>
                {
                    if (IsBackValid())
                    {
                        Back();
                    }
                };
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (DataContext != null)
            {
                this.DataContext.CombinationsChanged += OnCombinationsChanged;
            }

            Refresh();
        }

        public override void OnPause()
        {
            if (DataContext != null)
            {
                this.DataContext.CombinationsChanged -= OnCombinationsChanged;
            }

            base.OnPause();
        }

        public override void Refresh()
        {
            RefreshList();
            SetReadOnlyMode();
        }

        public override bool IsBackValid()
        {
            return true;
        }

        public override bool IsNextValid()
        {
            return true;
        }

        public override bool IsReadOnly()
        {
            // A valid customer signature also makes this page read-only, alongside an unstarted
            // job, a non-actionable job or a read-only route group.
            return !DataContext.RouteJob.StartTime.HasValue || !DataContext.RouteJob.IsActionable || DataContext.RouteJob.IsCustomerSignatureValid || DataContext.RouteJob.IsRouteGroupReadonly;
        }

        protected override void SetReadOnlyMode()
        {
            var readOnlyPanel = this.View.FindViewById<LinearLayout>(Resource.Id.readOnlyPanel);
            // Enabling and disabling is applied by the helper to the whole read-only panel instead
            // of to each control.
            ReadOnlyModeHelper.EnableDisablePage(readOnlyPanel, IsReadOnly());
        }

        protected virtual void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // A tap passes the combination at the tapped adapter position; the add button passes
            // null instead.
            this.DataContext?.ShowCombinationDetails(this.adapter[e.Position], IsRecordSummaryQuantity);
        }

        protected virtual void OnAddButtonClick(object sender, EventArgs e)
        {
            this.DataContext?.ShowCombinationDetails(null, IsRecordSummaryQuantity);
        }

        protected virtual List<JobContainerTypeMaterialCombination> GetCombinations()
        {
            return this.DataContext?.GetCombinations();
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
            // Copies into a fresh list on every refresh; GetCombinations must not return null,
            // since AddRange rejects a null collection.
            this.combinations = new List<JobContainerTypeMaterialCombination>();
            this.combinations.AddRange(GetCombinations());

            // The read-only flag is set before the items are handed over.
            this.adapter.IsReadOnly = IsReadOnly();
            this.adapter.SetItems(this.combinations);
        }
    }
}
