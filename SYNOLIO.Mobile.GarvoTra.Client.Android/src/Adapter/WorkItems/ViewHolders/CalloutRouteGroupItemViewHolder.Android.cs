/*
 * Row for a route group on the callout list. It binds as a normal route group, then replaces the
 * three counters with the group's callout counts. On the Callouts tab it also swaps the regular
 * group buttons for their callout versions.
 */
using System;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Runtime;
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

public class CalloutRouteGroupItemViewHolder : RouteGroupItemViewHolder
{
    public CalloutRouteGroupItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public CalloutRouteGroupItemViewHolder(View view) : base(view)
    {
    }

    public override void Bind(int position, IWorkItemEntity item, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        base.Bind(position, item, workItemAdapterParameters, viewModel);

        var routeGroup = (RouteGroupEntity) item;

        // This overwrites the counts the base bind just wrote from PendingItems, CompletedItems
        // and RejectedItems.
        RouteGroupPendingText.Text = routeGroup.PendingCalloutItems.ToString();
        RouteGroupCompletedText.Text = routeGroup.AcceptedCalloutItems.ToString();
        RouteGroupRejectedText.Text = routeGroup.RejectedCalloutItems.ToString();

        // On other tabs the button visibility from the base bind stays as it is.
        if (viewModel.SelectedTab == SelectedTab.Callouts)
        {
            HideElements(CompleteGroupButton, OpenGroupButton, RejectMultipleGroupVisitsButton, RejectGroupButton);
            // The base bind hides these three views, so this is the only place they become
            // visible.
            ShowElements(AcceptGroupButtonCallouts, OpenGroupButtonCallouts, RejectMultipleGroupVisitsButtonCallouts);
        }
    }
}
