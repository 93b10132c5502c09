/*
 * Row for a single callout item. It binds like an ordinary route item, then hides the callout
 * action, accept and reject buttons.
 */
using System;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Runtime;
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

public class CalloutItemViewHolder : RouteItemViewHolder
{
    public CalloutItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public CalloutItemViewHolder(View itemView) : base(itemView)
    {
    }

    public override void Bind(int position, IWorkItemEntity item, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        base.Bind(position, item, workItemAdapterParameters, viewModel);
        
        // This runs after the base bind, so these four views end up Gone whatever the base set.
        HideElements(CalloutActionButtons, AcceptCalloutButton, RejectCalloutButton, DefaultRejectCalloutButton);
    }
}
