/*
 * Binds a trip header row in the work-item list, showing the trip's name and its pending,
 * completed and rejected counts and deciding which trip action buttons are visible. The
 * constructor looks up every child view once. Bind then wires the click listeners and runs a fixed
 * sequence of hide and show steps in which later steps override earlier ones. Visibility depends
 * on the trip (drillable, started), on the controller's smart tracking, trip-in-progress and
 * collection mode, and on helper mode.
 */
using System;
using System.Linq;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

public class TripItemViewHolder : BaseItemViewHolder
{
    protected readonly View RootView;
    
    protected TextView WorkItemName { get; }
    
    protected ImageView WorkItemIcon { get; }
    
    protected View DisabledStartTripButton { get; }
    
    protected View StartTripButton { get; }
    
    protected View TripIncompleteButton { get; }
    
    protected View CompleteTripButton { get; }
    
    protected View RejectTripButton { get; }
    
    protected ImageView TripInProgressPlayImage { get; }
    
    protected TextView RouteGroupDescription { get; }
    
    protected TextView RouteGroupPendingText { get; }
    
    protected TextView RouteGroupCompletedText { get; }
    
    protected TextView RouteGroupRejectedText { get; }
    
    protected TextView RouteGroupName { get; }

    protected RouteGroupEntity Trip { get; set; }
    
    public TripItemViewHolder(View view) : base(view)
    {
        WorkItemName = view.FindViewById<TextView>(Resource.Id.workitem_name);
        WorkItemIcon = view.FindViewById<ImageView>(Resource.Id.workitem_icon);
        
        RouteGroupDescription = view.FindViewById<TextView>(Resource.Id.routegroup_description);
        RouteGroupName = view.FindViewById<TextView>(Resource.Id.workitem_name);
        RouteGroupPendingText = view.FindViewById<TextView>(Resource.Id.routegroup_pending);
        RouteGroupCompletedText = view.FindViewById<TextView>(Resource.Id.routegroup_completed);
        RouteGroupRejectedText = view.FindViewById<TextView>(Resource.Id.routegroup_rejected);
        
        StartTripButton = view.FindViewById<ImageButton>(Resource.Id.trip_start_button);
        DisabledStartTripButton = view.FindViewById<ImageButton>(Resource.Id.trip_disabled_start_button);
        TripIncompleteButton = view.FindViewById<ImageButton>(Resource.Id.trip_incomplete_button);
        CompleteTripButton = view.FindViewById<ImageButton>(Resource.Id.trip_complete_button);
        RejectTripButton = view.FindViewById<ImageButton>(Resource.Id.trip_reject_button);
        TripInProgressPlayImage = view.FindViewById<ImageView>(Resource.Id.trip_in_progress_image);
    }

    /// <summary>
    /// Used by the Android runtime to wrap an existing Java object; no views are looked up, so the
    /// view properties stay null on this path.
    /// </summary>
    public TripItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }
    
    public virtual void Bind(int position, IWorkItemEntity item, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        var trip = (RouteGroupEntity)item;
        // Single line with an end ellipsis keeps a long customer name from wrapping the header
        // row.
        WorkItemName.SetSingleLine();
        WorkItemName.Ellipsize = TextUtils.TruncateAt.End;
        
        WorkItemName.Text = item.CustomerInfo?.ToUpper();

        RouteGroupDescription.Visibility = ViewStates.Gone;
        
        RouteGroupName.Text = GetRouteGroupName(trip, viewModel.WorkItems);
        RouteGroupPendingText.Text = trip.PendingItems.ToString();
        RouteGroupCompletedText.Text = trip.CompletedItems.ToString();
        RouteGroupRejectedText.Text = trip.RejectedItems.ToString();
        
        SetClickListener(StartTripButton, 2131363692, item.WorkItemId);
        SetClickListener(CompleteTripButton, 2131363683, item.WorkItemId);
        SetClickListener(RejectTripButton, Resource.Id.rejectRouteGroupId, item.WorkItemId);
        
        // Starts with every state-dependent control hidden so a recycled row keeps nothing from
        // the item it showed before.
        HideElements(StartTripButton, TripIncompleteButton, 
            DisabledStartTripButton, CompleteTripButton, TripInProgressPlayImage);
        
        // A trip that can be drilled into shows reject, plus an enabled start button only when
        // smart tracking is on and no trip is in progress; otherwise the disabled start button
        // shows. A trip that cannot be drilled into shows complete, the disabled start and reject.
        if (trip.CanDrillDown)
        {
            ShowElements(RejectTripButton);
            
            if (viewModel.IsSmartTrackingEnabled && !viewModel.IsTripInProgress)
            {
                ShowElements(StartTripButton);
                HideElements(DisabledStartTripButton);
            }
            else
            {
                HideElements(StartTripButton);
                ShowElements(DisabledStartTripButton);
            }
        }
        else
        {
            HideElements(TripIncompleteButton, TripInProgressPlayImage);
            ShowElements(CompleteTripButton, DisabledStartTripButton, RejectTripButton);
        }

        // Once started, both start buttons are hidden; a drillable trip shows the incomplete
        // button, and a non-drillable one with at least one rejected or pending item keeps the
        // complete button.
        if (trip.IsStarted)
        {
            HideElements(StartTripButton, DisabledStartTripButton);
            if (trip.CanDrillDown)
            {
                ShowElements(TripIncompleteButton, TripInProgressPlayImage);
            }
            else if (trip.RejectedItems > 0 || trip.PendingItems > 0)
            {
                ShowElements(CompleteTripButton);
                HideElements(TripInProgressPlayImage, TripIncompleteButton);
            }
        }
        // When not collecting or in helper mode the trip cannot be acted on, so complete, reject
        // and start are hidden here, overriding the branches above; the disabled start button can
        // still show.
        if (viewModel.CollectionMode == CollectionMode.NotCollecting || IsHelperMode)
        {
            HideElements(CompleteTripButton, RejectTripButton, StartTripButton);
        }
        
        // The in-progress image ends hidden whatever the branches above chose.
        HideElements(TripInProgressPlayImage);
    }
    
    /// <summary>
    /// A non-empty Name always wins. Example: an unnamed trip with PendingItems 3 and no bin-move
    /// job is labelled "3X Jobs". If any route job in workItems has the same RouteGroupId and
    /// JobGroupType NoDisposalPicking, the bin_mover string is used instead.
    /// </summary>
    public string GetRouteGroupName(RouteGroupEntity trip, WorkItemsCollection workItems)
    {
        if (!string.IsNullOrEmpty(trip.Name)) return trip.Name;

        // If there are at least one bin move job at the trip, return Bin Mover, otherwise return the pending job count
        var anyBinMove = workItems.OfType<RouteJobEntity>()
            .Where(x => x.RouteGroupId == trip.RouteGroupId && x.JobGroupType == JobGroupType.NoDisposalPicking)
            .Any();
        if (anyBinMove) return Context.GetString(Resource.String.bin_mover);
        
        return $"{trip.PendingItems}X Jobs";
    }
}
