/*
 * Base holder for work-list rows. The view constructor looks up every child view once and keeps
 * the references. Bind fills the name and "#n" header and then calls SetDefaults, which hides all
 * optional sections so that subclasses can show only their own parts afterwards. A click on the
 * root view reports the holder's current BindingAdapterPosition through OnClickAction, and
 * OnRootViewClick turns AdapterPosition into an ItemClick event.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Button = Android.Widget.Button;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

/// <summary>
/// Base holder for the work-list rows. It looks up every optional section once, and SetDefaults
/// hides them all so subclasses show only their own parts.
/// </summary>
public class WorkingItemViewHolder : BaseItemViewHolder
{
    /// <summary>
    /// Assigned only at the end of the view constructor, so it stays null when the holder is
    /// created through the Java handle constructor.
    /// </summary>
    protected readonly View RootView;
    
    protected TextView WorkItemName { get; }
    protected ImageView WorkItemIcon { get; }
    protected TextView WorkItemPosition { get; }
    protected ImageView RouteItemFlags { get; }
    protected TextView MatchedLiftCounts { get; }
    protected ImageView StatusClockIndicator { get; }
    protected LinearLayout GroupSpecificLayout { get; }
    protected LinearLayout RouteItemActionButtons { get; }
    protected LinearLayout RouteItemActionButtons_TakePhoto { get; }
    protected LinearLayout CalloutActionButtons { get; }
    protected LinearLayout QueuedActionButtons { get; }
    protected LinearLayout GroupActionButtons { get; }
    protected LinearLayout GroupCalloutActionButtons { get; }

    protected TextView ContactOtherPhone { get; }
    /// <summary>
    /// ContactPhone and ContactName have setters, unlike the other view properties, so they can be
    /// reassigned after construction.
    /// </summary>
    protected TextView ContactPhone { get; set; }
    protected TextView ContactName { get; set; }
    protected ImageView TripInProgressPlayImage { get; }
    protected LinearLayout TripActionButtons { get; }
    protected View WorkItemExtrasButton { get; }
    protected TextView WorkItemExtrasNumber { get; }
    protected LinearLayout WorkItemExtrasLayout { get; }
    public View MapButton { get; }
    protected View CameraButton { get; }
    protected View CameraButtonIcon { get; }
    protected TextView CameraButtonNumber { get; }
    /// <summary>
    /// OnRootViewClick raises this with a null parent and view and an id of 0, so only the position
    /// in the event arguments carries information.
    /// </summary>
    public Action<AdapterView.ItemClickEventArgs>? ItemClick { get; set; }
        
    protected LinearLayout DestinationLayout { get; }
    protected LinearLayout RouteItemSpecificLayout { get; }
    protected LinearLayout DisposalLayout { get; }
    
    protected ImageView ClockIndicator { get; }
    protected ImageView CheckboxIndicator { get; }
    protected TextView AccessTime1 { get; }
    protected TextView AccessTime2 { get; }
    protected TextView AccessTime3 { get; }
    protected ImageView AccessTimeLock1 { get; }
    protected ImageView AccessTimeLock2 { get; }
    protected ImageView AccessTimeLock3 { get; }
    protected TextView AccessNote1 { get; }
    protected TextView AccessNote2 { get; }
    protected TextView AccessNote3 { get; }
    protected TextView AccessContact1 { get; }
    protected TextView AccessContact2 { get; }
    protected TextView AccessContact3 { get; }
    protected TextView AccessSeparator1 { get; }
    protected TextView AccessSeparator2 { get; }
    protected TextView AccessSeparator3 { get; }

    protected ImageButton UnQueueButton { get; }

    protected TextView SecondsUntilSent { get; }
    
    /// <summary>
    /// Notifies that the user has clicked on this holders item
    /// </summary>
    public Action<int>? OnClickAction { get; set; }

    /// <summary>
    /// Runs when the runtime wraps an existing Java object. It looks up no views, so every view
    /// property and RootView stay null on this path.
    /// </summary>
    public WorkingItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        
    }
    /// <summary>
    /// FindViewById returns null for any id missing from the inflated layout, and a null here only
    /// fails later when Bind or SetDefaults touches that view.
    /// </summary>
    public WorkingItemViewHolder(View view) : base(view)
    {
        WorkItemName = view.FindViewById<TextView>(Resource.Id.workitem_name);
        WorkItemIcon = view.FindViewById<ImageView>(Resource.Id.workitem_icon);
        WorkItemPosition = view.FindViewById<TextView>(Resource.Id.workitem_position);
        RouteItemFlags = view.FindViewById<ImageView>(Resource.Id.route_item_flags);
        MatchedLiftCounts = view.FindViewById<TextView>(Resource.Id.matchedLiftCounts);
        StatusClockIndicator = view.FindViewById<ImageView>(Resource.Id.statusClockIndicator);
        GroupSpecificLayout = view.FindViewById<LinearLayout>(Resource.Id.group_action_buttons_rollup);
        RouteItemActionButtons = view.FindViewById<LinearLayout>(Resource.Id.workitem_actionButtons);
        CalloutActionButtons = view.FindViewById<LinearLayout>(Resource.Id.callout_actionButtons);
        QueuedActionButtons = view.FindViewById<LinearLayout>(Resource.Id.queued_actionButtons);
        GroupActionButtons = view.FindViewById<LinearLayout>(Resource.Id.rutegroup_actionButtons);
        TripActionButtons = view.FindViewById<LinearLayout>(Resource.Id.trip_actionButtons);
        GroupCalloutActionButtons = view.FindViewById<LinearLayout>(Resource.Id.calloutgroup_actionButtons);
        DestinationLayout = view.FindViewById<LinearLayout>(Resource.Id.workitem_subItem_destinationLayout);
        DisposalLayout = view.FindViewById<LinearLayout>(Resource.Id.workitem_subItem_disposalLayout);
        // This must be assigned before the contact and access lookups that follow, because they
        // search inside it. If the layout lacks this id, those lookups throw.
        RouteItemSpecificLayout = view.FindViewById<LinearLayout>(Resource.Id.workitem_subItem);

        // The contact, clock, checkbox and access views are looked up inside
        // RouteItemSpecificLayout rather than the root view, so they must exist within that
        // sub-layout.
        ContactName = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_name);
        ContactPhone = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_phone);
        ClockIndicator = RouteItemSpecificLayout.FindViewById<ImageView>(Resource.Id.workitem_subItem_clockIndicator);
        CheckboxIndicator = RouteItemSpecificLayout.FindViewById<ImageView>(Resource.Id.workitem_subItem_checkboxIndicator);
        ContactOtherPhone = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_otherPhone);
        // From the unqueue button onward, the lookups search the whole row again, so these views
        // may sit anywhere in the layout and not only in the sub-item.
        UnQueueButton = view.FindViewById<ImageButton>(Resource.Id.queued_unqueue_button);
        SecondsUntilSent = view.FindViewById<TextView>(Resource.Id.secondsUntilCollected);
        // The non-generic FindViewById returns a plain View, so any widget type under this id is
        // accepted.
        CameraButton = view.FindViewById(Resource.Id.workitem_cameraButton);
        CameraButtonIcon = view.FindViewById<ImageView>(Resource.Id.workitem_cameraButton_icon);
        CameraButtonNumber = view.FindViewById<TextView>(Resource.Id.workitem_cameraButton_number);
        MapButton = view.FindViewById(Resource.Id.workitem_mapButton);
        WorkItemExtrasLayout = view.FindViewById<LinearLayout>(Resource.Id.workitem_extrasButton_layout);
        WorkItemExtrasButton = view.FindViewById(Resource.Id.workitem_extrasButton);
        WorkItemExtrasNumber = view.FindViewById<TextView>(Resource.Id.workitem_extrasButton_number);
        TripInProgressPlayImage = view.FindViewById<ImageView>(2131363872);

        // There are three numbered access slots, each made of a time, a lock icon, a note, a
        // contact and a separator. SetDefaults hides every one of them.
        AccessTime1 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessTime1);
        AccessTime2 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessTime2);
        AccessTime3 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessTime3);
        AccessTimeLock1 = RouteItemSpecificLayout.FindViewById<ImageView>(Resource.Id.workitem_subItem_accessTime1_lock);
        AccessTimeLock2 = RouteItemSpecificLayout.FindViewById<ImageView>(Resource.Id.workitem_subItem_accessTime2_lock);
        AccessTimeLock3 = RouteItemSpecificLayout.FindViewById<ImageView>(Resource.Id.workitem_subItem_accessTime3_lock);
        AccessNote1 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessNote1);
        AccessNote2 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessNote2);
        AccessNote3 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessNote3);
        AccessContact1 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessContact1);
        AccessContact2 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessContact2);
        AccessContact3 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessContact3);
        AccessSeparator1 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessSeparator1);
        AccessSeparator2 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessSeparator2);
        AccessSeparator3 = RouteItemSpecificLayout.FindViewById<TextView>(Resource.Id.workitem_subItem_accessSeparator3);

        // BindingAdapterPosition is read at click time rather than captured at bind time, because
        // the holder may be rebound to another position.
        view.Click += (a, b) => {OnClickAction?.Invoke(BindingAdapterPosition); };
        // The click handler is attached before this line, so it is already in place when RootView
        // is set.
        RootView = view;
    }
    
    /// <summary>
    /// Subclasses are expected to call this first and then show their own sections, since
    /// SetDefaults hides them all.
    /// </summary>
    public virtual void Bind(int position, IWorkItemEntity item, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        // SetSingleLine together with end ellipsis keeps the row one line tall. A customer name
        // too long for the width is cut and shown with a trailing ellipsis.
        WorkItemName.SetSingleLine();
        WorkItemName.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
        // A null CustomerInfo gives null text, which leaves the name empty rather than throwing.
        // ToUpper uses the current culture.
        WorkItemName.Text = item.CustomerInfo?.ToUpper();
        
        // Position 7 is shown as "#7".
        WorkItemPosition.Text = $@"#{item.Position}";
        // The "#n" position is hidden when the list is ordered by proximity, because the stored
        // position no longer matches the on-screen order.
        WorkItemPosition.Visibility = (!workItemAdapterParameters.IsProximityOrdered).ToVisibility();
        // Clearing the listener and hiding the flags stops a recycled row from keeping the
        // previous item's flag click.
        RouteItemFlags.SetOnClickListener(null);
        RouteItemFlags.Visibility = ViewStates.Gone;
        
        // SetDefaults is virtual, so a subclass override runs here at the end of the base Bind.
        // Anything a subclass shows must therefore be set after base.Bind returns, or it gets
        // hidden again.
        SetDefaults();
    }

    /// <summary>
    /// Hides every optional section. RouteItemActionButtons appears twice in the list, which has no
    /// extra effect.
    /// </summary>
    protected virtual void SetDefaults()
    {
        // Hiding RouteItemSpecificLayout already hides the contact and access views inside it.
        // They are also hidden one by one, so they stay hidden when a subclass shows the container
        // but only some of its children. WorkItemName, WorkItemIcon, WorkItemPosition, MapButton
        // and the extras views are not in this list and keep whatever visibility they already
        // have.
        HideElements(RouteItemActionButtons, GroupSpecificLayout, DestinationLayout,
            RouteItemActionButtons, CalloutActionButtons, GroupActionButtons, TripActionButtons, 
            GroupCalloutActionButtons, TripInProgressPlayImage,

            ContactName , ContactPhone, ContactOtherPhone , ClockIndicator , CheckboxIndicator, 
            StatusClockIndicator, MatchedLiftCounts, AccessTime1, AccessTime2, AccessTime3, 
            AccessTimeLock1, AccessTimeLock2, AccessNote1, AccessNote2, AccessNote3, AccessContact1, 
            AccessContact2, AccessContact3, AccessSeparator1, AccessSeparator2, AccessSeparator3, 
            AccessTimeLock3,

            UnQueueButton, RouteItemSpecificLayout, CameraButton, DisposalLayout, CameraButtonNumber,
            CameraButtonIcon);
    }

    /// <summary>
    /// The possition argument is ignored. The position comes from AdapterPosition at the moment of
    /// the click.
    /// </summary>
    private void OnRootViewClick(object sender, int possition)
    {
        // A negative AdapterPosition means the holder is no longer bound to a row, so no click is
        // raised.
        if (AdapterPosition >= 0) ItemClick?.Invoke(new AdapterView.ItemClickEventArgs(null, null, AdapterPosition, 0));
    }
}
