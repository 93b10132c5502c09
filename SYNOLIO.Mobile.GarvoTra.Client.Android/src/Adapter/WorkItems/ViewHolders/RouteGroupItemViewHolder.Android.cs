/*
 * Binds a route group entity to a list row. It fills the counters and wires each button to a
 * controller command or a tagged click listener. Visibility is then set in layers, and each later
 * layer overrides the earlier ones. First every optional control is hidden. Next the controls for
 * the group's drill-down and smart-tracking state are shown. Then the selection and closest styles
 * are applied, a started smart trip gets its own button state, and planner or helper mode hides
 * the action buttons last.
 */
using System;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

public class RouteGroupItemViewHolder : WorkingItemViewHolder
{
    /// <summary>
    /// The row's root view; the selected and closest styles paint its background.
    /// </summary>
    private readonly View _view;

    protected TextView RouteGroupDescription { get; }
    protected TextView RouteGroupPendingText { get; }
    protected TextView RouteGroupCompletedText { get; }
    protected TextView RouteGroupRejectedText { get; }
    private ImageView EBAStatus { get; set; }
    protected View CompleteGroupButton { get; }
    protected View OpenGroupButton { get; }
    protected View DisabledStartTripButton { get; }
    protected View StartTripButton { get; }
    protected View TripIncompleteButton { get; }

    protected View RejectMultipleGroupVisitsButton { get; }
    protected View RejectGroupButton { get; }
    protected View DisabledRejectButton { get; }
    protected View AcceptGroupButtonCallouts { get; }
    protected View OpenGroupButtonCallouts { get; }
    protected View RejectMultipleGroupVisitsButtonCallouts { get; }

    public RouteGroupItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public RouteGroupItemViewHolder(View view) : base(view)
    {
        _view = view;

        RouteGroupDescription = view.FindViewById<TextView>(Resource.Id.route_group_description);
        RouteGroupPendingText = view.FindViewById<TextView>(Resource.Id.route_group_pending);
        RouteGroupCompletedText = view.FindViewById<TextView>(Resource.Id.route_group_completed);
        RouteGroupRejectedText = view.FindViewById<TextView>(Resource.Id.route_group_rejected);
        CompleteGroupButton = view.FindViewById<View>(Resource.Id.route_group_complete);
        OpenGroupButton = view.FindViewById<View>(Resource.Id.route_group_open);
        RejectMultipleGroupVisitsButton = view.FindViewById<View>(Resource.Id.route_group_reject_multiple);
        DisabledRejectButton = view.FindViewById<View>(Resource.Id.route_group_disable_reject_button);
        RejectGroupButton = view.FindViewById<View>(Resource.Id.route_group_reject);
        AcceptGroupButtonCallouts = view.FindViewById<View>(Resource.Id.route_group_accept_callouts);
        OpenGroupButtonCallouts = view.FindViewById<View>(Resource.Id.route_group_open_callouts);
        EBAStatus = view.FindViewById<ImageView>(Resource.Id.ebaStatus);
        StartTripButton = view.FindViewById<ImageView>(Resource.Id.trip_start_button);     
        DisabledStartTripButton = view.FindViewById<ImageView>(Resource.Id.trip_disable_started_button);
        TripIncompleteButton = view.FindViewById<ImageView>(Resource.Id.trip_incomplete_button);
        RejectMultipleGroupVisitsButtonCallouts = view.FindViewById<View>(Resource.Id.route_group_reject_multiple_callouts);
    }

    /// <summary>
    /// The subclass bind calls this first and then adjusts counts and buttons, so every state set
    /// here can still be overridden.
    /// </summary>
    public override void Bind(int position, IWorkItemEntity item, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        base.Bind(position, item, workItemAdapterParameters, viewModel);

        var routeGroup = (RouteGroupEntity) item;

        // The content description is a fixed string, not a localized resource.
        WorkItemIcon.SetImageResource(Resource.Drawable.ic_route_item_group);
        WorkItemIcon.ContentDescription = "ic_route_item_group";

        GroupSpecificLayout.Visibility = ViewStates.Visible;

        RouteGroupDescription.Text = routeGroup.Description;
        RouteGroupPendingText.Text = routeGroup.PendingItems.ToString();
        RouteGroupCompletedText.Text = routeGroup.CompletedItems.ToString();
        RouteGroupRejectedText.Text = routeGroup.RejectedItems.ToString();

        CompleteGroupButton.SetClickCommand(viewModel.CompleteRouteGroupCommand);
        OpenGroupButton.SetClickCommand(viewModel.OpenRouteGroupCommand);
        RejectMultipleGroupVisitsButton.SetClickCommand(viewModel.RejectGroupItemsCommand);
        StartTripButton.SetClickCommand(viewModel.StartTripCommand);

        var pendingItems = routeGroup.PendingItems;
        var completedItems = routeGroup.CompletedItems;
        var rejectedItems = routeGroup.RejectedItems;

        // Example: pending 0, completed 3, rejected 1 shows the play image and hides the
        // incomplete button. TripInProgressPlayImage is not in the hide list below, so this
        // survives unless a later branch hides it.
        if (completedItems > 0 || rejectedItems > 0)
        {         
            if(pendingItems == 0)
            {
                TripInProgressPlayImage.Visibility = ViewStates.Visible;
                TripIncompleteButton.Visibility = ViewStates.Gone;
            }
        }

        WorkItemName.Text = routeGroup.ConvertToGroupName(false);

        // Each button gets the item's WorkItemId under its own tag key.
        SetClickListener(RejectGroupButton, Resource.Id.route_group_reject_tag, item.WorkItemId);
        SetClickListener(AcceptGroupButtonCallouts, Resource.Id.route_group_accept_callouts_tag, item.WorkItemId);
        SetClickListener(OpenGroupButtonCallouts, Resource.Id.route_group_open_callouts_tag, item.WorkItemId);
        SetClickListener(RejectMultipleGroupVisitsButtonCallouts, Resource.Id.route_group_reject_multiple_callouts_tag, item.WorkItemId);
        
        // Everything optional is hidden first, so the branches below only need to show what
        // applies. This also clears state left over when the row is reused for another item.
        HideElements(CompleteGroupButton, OpenGroupButton, RejectMultipleGroupVisitsButton,
            RejectMultipleGroupVisitsButton, StartTripButton, TripIncompleteButton,
            AcceptGroupButtonCallouts, OpenGroupButtonCallouts, EBAStatus, RouteGroupDescription,
            RejectMultipleGroupVisitsButtonCallouts, MatchedLiftCounts, DisabledRejectButton, DisabledStartTripButton);

        var isSmartTracking = routeGroup.RouteGroupType == RouteGroupType.Smart;
        // Drill-down groups get Open and Reject. A non-smart group can also be completed, and a
        // smart group gets either the active or the disabled start-trip button.
        if (routeGroup.CanDrillDown)
        {
            ShowElements(OpenGroupButton, RejectGroupButton);

            // Can only complete a smart tracking group when trip has been accepted
            if (!isSmartTracking)
            {
                ShowElements(CompleteGroupButton);
            }
            else if (isSmartTracking && viewModel.IsSmartTrackingEnabled && !viewModel.IsTripInProgress)
            {
                // Reached only when smart tracking is enabled and no trip is in progress.
                // Otherwise the else branch shows the disabled variant.
                ShowElements(StartTripButton);
                HideElements(DisabledStartTripButton);
            }
            else
            {
                HideElements(StartTripButton);
                ShowElements(DisabledStartTripButton);
            }
        }
        else if (isSmartTracking)
        {
            HideElements(OpenGroupButton, TripIncompleteButton, TripInProgressPlayImage, DisabledRejectButton, RejectMultipleGroupVisitsButton);
            ShowElements(CompleteGroupButton, DisabledStartTripButton, RejectGroupButton);
        }
        else
        {
            HideElements(OpenGroupButton, RejectMultipleGroupVisitsButton);
            ShowElements(CompleteGroupButton, RejectGroupButton);
        }

        // Closest styling runs after selection styling, so the closest and second-closest colours
        // override the selection highlight.
        SetSelectedStyle(position, workItemAdapterParameters, viewModel);
        SetClosestStyle(item, workItemAdapterParameters);

        // Once user starts a trip, they need an option to revert back to the accept trip
        if (isSmartTracking && routeGroup.IsStarted)
        {
            // A started smart trip never shows either start-trip button. A drill-down group shows
            // the incomplete button and play image. Otherwise Open reappears while rejected or
            // pending items remain.
            HideElements(StartTripButton, DisabledStartTripButton);

            if (routeGroup.CanDrillDown)
            {
                ShowElements(TripIncompleteButton, TripInProgressPlayImage);
            }
            else
            {
                if (routeGroup.RejectedItems > 0 || routeGroup.PendingItems > 0)
                {
                    ShowElements(OpenGroupButton);
                    HideElements(TripInProgressPlayImage);
                    HideElements(TripIncompleteButton);
                }
            }

        }

        // This check runs last, so in planner or helper mode these buttons stay hidden whatever
        // the earlier branches showed.
        if (viewModel.CollectionMode == CollectionMode.Planner || IsHelperMode)
        {
            HideElements(CompleteGroupButton, RejectGroupButton, RejectMultipleGroupVisitsButton, StartTripButton);
        }
    }

    private void SetSelectedStyle(int position, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        // Exactly one of the two button bars can be visible, and only on the selected row. The tab
        // decides which one.
        GroupActionButtons.Visibility = IsActionButtonsAvailable(position, workItemAdapterParameters, viewModel).ToVisibility();
        GroupCalloutActionButtons.Visibility = IsCalloutActionButtonsAvailable(position, workItemAdapterParameters, viewModel).ToVisibility();

        // The selected row's name may wrap across lines; other rows stay on a single line.
        WorkItemName.SetSingleLine(!(workItemAdapterParameters.SelectedPosition == position));

        var highlightColor = workItemAdapterParameters.SelectedPosition == position ? Resource.Color.route_highlight : Resource.Color.route_secondary;

        _view.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, highlightColor)));
    }

    private bool IsActionButtonsAvailable(int position, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        return workItemAdapterParameters.SelectedPosition == position && viewModel.SelectedTab != SelectedTab.Callouts;
    }

    private bool IsCalloutActionButtonsAvailable(int position, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        return workItemAdapterParameters.SelectedPosition == position && viewModel.SelectedTab == SelectedTab.Callouts;
    }

    /// <summary>
    /// Uses reference comparison against the adapter's closest items. If the item matches neither,
    /// the background set by SetSelectedStyle stays.
    /// </summary>
    private void SetClosestStyle(IWorkItemEntity item, WorkItemAdapterParameters workItemAdapterParameters)
    {
        // We can only have one closest route item at a time - so check that first
        if (item == workItemAdapterParameters.ClosestWorkItem)
        {
            _view.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.route_closest)));
        }
        else if (item == workItemAdapterParameters.SecondClosestWorkItem) //If we don't find it, check the second one
        {
            _view.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.route_second_closest)));
        }
    }
}
