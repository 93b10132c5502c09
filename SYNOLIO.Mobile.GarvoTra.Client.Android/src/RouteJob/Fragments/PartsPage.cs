/*
 * Shows the route job's repair parts in a list and reports a tapped part to the hosting activity,
 * which also serves as the data context. OnCreateView builds the list with an empty adapter and
 * wires up the list, Next and Back handlers. OnResume then calls Refresh, which reloads the parts
 * from the context and enables or disables the list according to the job's read-only state. Next
 * and Back always pass validation here, so those buttons simply forward to the base page's
 * navigation.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using GalaSoft.MvvmLight.Views;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public class PartsPage: RouteJobDetailsPage
    {
        #region private properties
        /// <summary>
        /// The context is the parent fragment's activity cast to the interface. A null activity
        /// yields null, which the null-conditional calls below tolerate, but an activity that does
        /// not implement the interface makes the cast throw.
        /// </summary>
        public IRouteJobRepairPartContext DataContext
        {
            get
            {
                return (IRouteJobRepairPartContext)this.ParentFragment
                .Activity;
            }
        }
        List<IConsumable> parts { get; set; } 
        ListView list { get; set; }
        /// <summary>
        /// Reads back the adapter assigned in OnCreateView, so it can only be used once list has
        /// been set there.
        /// </summary>
        ConsumableAdapter adapter =>
            this.list.Adapter as ConsumableAdapter;
        #endregion
        #region overrides
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_routejob_parts, container,
                false);
            if (view != null)
            {
                this.parts = new List<IConsumable>();
                this.list = view.FindViewById<ListView>(Resource.Id.fragmentrouteJobParts_list);
                this.list.Adapter = new ConsumableAdapter(base.ParentFragment.Activity);
                this.list.ItemClick += (s,e)=>
                {
                    // e.Position indexes the adapter's current items, so the part passed on is the
                    // one drawn at that row by the latest RefreshList.
                    this.DataContext?.PartSelected(this.adapter[e.Position]);
                };
                var nextButton = view.FindViewById<Button>(Resource.Id.fragmentrouteJobParts_next);
                nextButton.Click += (s, e) =>
                {
                    if(this.IsNextValid())
                        this.Next();
                };
                var backButton = view.FindViewById<Button>(Resource.Id.fragmentrouteJobParts_back);
                backButton.Click += (s, e) =>
                {
                    if(this.IsBackValid())
                        this.Back();
                };
            }
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            this.Refresh();
        }
        #endregion


        #region overrides
        public override void Refresh()
        {
            this.RefreshList();
            this.SetReadOnlyMode();
        }

        public override bool IsBackValid()
        {
            return true;
        }

        public override bool IsNextValid()
        {
            return true;
        }

        /// <summary>
        /// Any single condition makes the page read-only. For example, a job that has started and
        /// is actionable but already has a valid customer signature is read-only.
        /// </summary>
        public override bool IsReadOnly()
        {
            return !this.DataContext.RouteJob.StartTime.HasValue
                   || !this.DataContext.RouteJob.IsActionable
                   || this.DataContext.RouteJob.IsCustomerSignatureValid
                   || this.DataContext.RouteJob.IsRouteGroupReadonly;
        }

        public override void DoPageNextSpecificOperations()
        {
        }

        public override void DoPageBackSpecificOperations()
        {
        }


        protected override void SetReadOnlyMode()
        {
            var readOnly = this.IsReadOnly();
            // Only the list is disabled, so in read-only mode taps no longer reach PartSelected,
            // while the Next and Back buttons stay active.
            this.list.Enabled = !readOnly;
        }
        #endregion

        #region private methods
        private void RefreshList()
        {
            // parts becomes null when there is no data context or when GetParts returns null.
            this.parts = this.DataContext?.GetParts();
            // An empty or null result clears the adapter's previous items.
            this.adapter.SetItems(this.parts ?? new List<IConsumable>());
        }
        #endregion


    }
}
