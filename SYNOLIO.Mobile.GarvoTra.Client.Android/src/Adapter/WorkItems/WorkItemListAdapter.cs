/*
 * Feeds a RecyclerView with the work items of a route, choosing a view holder per item through a
 * view holder factory. The item list is guarded by a lock and is replaced through the Data setter,
 * which redraws on the UI thread of the activity captured when the adapter is attached. A shared
 * WorkItemAdapterParameters object holds the route flags, the selection and the closest items. It
 * is passed to every bind together with the ViewModel. Clicks on working-item rows reach ItemClick
 * as a position.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;
using TimeTracking = SYNOLIO.Mobile.GarvoTra.Entity.TimeTrackingLevel;


namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems
{
    public class WorkItemListAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// Guards the item list against being replaced while it is read for counts, ids and
        /// binding.
        /// </summary>
        private object _locker = new object();
        readonly IViewHolderFactory _viewHolderFactory;
        /// <summary>
        /// Captured on attach; it is null before that, which skips the UI-thread redraws.
        /// </summary>
        private Activity _context;
        private List<IWorkItemEntity> data = new List<IWorkItemEntity>();
        private AndroidX.RecyclerView.Widget.LinearLayoutManager _linearLayoutManager;
        RouteEntity route;

        #region General Properties
        public List<IWorkItemEntity> Data
        {
            get => data;
            // Copies the value into the held list, so assigning the list returned by the getter
            // back would empty it; a null value throws.
            set
            {
                lock (_locker)
                {
                    data.Clear();
                    data.AddRange(value);
                    _context?.RunOnUiThread(NotifyItemsChanged);
                }
            }
        }
        public RouteEntity Route
        {
            get => route;
            set
            {
                // Null and the route already held are ignored. A new route copies its flags into
                // the shared parameters and redraws, with job status shown unless time tracking is
                // None.
                if (value != null && route != value)
                {
                    route = value;

                    WorkItemAdapterParameters.IsProximityOrdered = route.IsProximityOrderedVisits;
                    WorkItemAdapterParameters.ShowRouteVisitContainerDetails = route.ShowRouteVisitContainerDetails;
                    WorkItemAdapterParameters.IsJobStatusEnabled = route.TimeTracking != TimeTracking.None;
                    NotifyDataSetChanged();
                }
            }
        }
        public override int ItemCount
        {
            get
            {
                lock (_locker)
                {
                    return Data?.Count ?? 0;
                }
            }
        }
        public IWorkItemEntity this[int index]
        {
            get
            {
                lock (_locker)
                {
                    // Out-of-range indexes give null instead of throwing, which binding and the
                    // view-type lookup check for.
                    return index < 0 || index >= data.Count ? null : Data[index];
                }
            }
        }
        public Action<AdapterView.ItemClickEventArgs> ItemClick { get; set; }
        public CollectionRouteController ViewModel { get; set; }
        #endregion

        public WorkItemListAdapter()
        {
            _viewHolderFactory = new WorkingItemViewHolderFactory();
            WorkItemAdapterParameters = new WorkItemAdapterParameters();
            // Stable ids let the list keep rows across redraws; GetItemId derives them from each
            // item's hash code.
            HasStableIds = true;
        }

        public override long GetItemId(int position)
        {
            lock (_locker)
            {
                // Out of range returns 0; otherwise the id is the item's hash code, so two items
                // with equal hash codes share an id.
                return position < 0 || position >= data.Count ? default : Data[position].GetHashCode();
            }
        }

        #region WorkItemAdapterParameters
        public WorkItemAdapterParameters WorkItemAdapterParameters { get; set; }
        public int SelectedPosition
        {
            get => WorkItemAdapterParameters.SelectedPosition;
            set
            {
                // Redraws only on a real change, and redraws everything, because the selected
                // position also decides each row's view type.
                if (WorkItemAdapterParameters.SelectedPosition != value)
                {
                    WorkItemAdapterParameters.SelectedPosition = value;
                    _context?.RunOnUiThread(() => NotifyDataSetChanged());
                }
            }
        }

        /// <summary>
        /// Needs the adapter attached to a RecyclerView with a LinearLayoutManager. When a row is
        /// selected (position 0 or higher), the selection moves to the first row and the list
        /// scrolls to the top; e.g. 5 becomes 0, while -1 leaves everything as is.
        /// </summary>
        public void ManuallySelectListViewItem()
        {
            if (WorkItemAdapterParameters.SelectedPosition >= 0)
            {
                SelectedPosition = 0;
                _linearLayoutManager.ScrollToPosition(0);
            }
        }
        public IWorkItemEntity ClosestWorkItem
        {
            get => WorkItemAdapterParameters.ClosestWorkItem;
            set => WorkItemAdapterParameters.ClosestWorkItem = value;
        }
        public IWorkItemEntity SecondClosestWorkItem
        {
            get => WorkItemAdapterParameters.SecondClosestWorkItem;
            set => WorkItemAdapterParameters.SecondClosestWorkItem = value;
        }
        public bool IsGoogleMapsEnabled
        {
            get => WorkItemAdapterParameters.IsGoogleMapsEnabled;
            set => WorkItemAdapterParameters.IsGoogleMapsEnabled = value;
        }
        public bool HasCalloutRejectReasons
        {
            get => WorkItemAdapterParameters.HasCalloutRejectReasons;
            set => WorkItemAdapterParameters.HasCalloutRejectReasons = value;
        }
        #endregion



        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var item = this[position];
            if (item == null) return;

            if (holder is WorkingItemViewHolder workingItemHolder)
            {
                // Set on every bind since holders are reused; the event args carry only the
                // clicked position, with no parent, view or id.
                workingItemHolder.OnClickAction = (int clickPossition) => ItemClick?.Invoke(new AdapterView.ItemClickEventArgs(null, null, clickPossition, 0));
                workingItemHolder.Bind(position, item, WorkItemAdapterParameters, ViewModel);
            }
            else if (holder is TripItemViewHolder tripItemHolder)
            {
                tripItemHolder.Bind(position, item, WorkItemAdapterParameters, ViewModel);
            }
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return _viewHolderFactory.Resolve(parent, viewType);
        }

        public override int GetItemViewType(int position)
        {
            var item = this[position];
            // Missing items fall back to view type 0.
            if (item == null) return 0;

            return _viewHolderFactory.GetViewType(position, SelectedPosition, item, ViewModel);
        }

        public override void OnAttachedToRecyclerView(AndroidX.RecyclerView.Widget.RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            // Needed by the Data and SelectedPosition setters to post redraws, and by
            // ManuallySelectListViewItem to scroll.
            _context = recyclerView.Context as Activity;
            _linearLayoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
        }


        /// <summary>
        /// Gives RunOnUiThread a method to call for a full redraw.
        /// </summary>
        private void NotifyItemsChanged()
        {
            NotifyDataSetChanged();
        }
    }
}
