/*
 * Binds one route work item, either a visit or a job, into a reusable list row. It sets the row's
 * visibility, text, icons, colours and click commands from the item, the adapter parameters and
 * the CollectionRouteController. The general Bind runs the base binding and then the
 * route-specific Bind, which hides the action buttons first and then reveals only those that
 * apply, so a recycled row keeps nothing from its previous item. Today's access windows are
 * filtered, kept in CurrentAccessTimes and turned into a coloured clock indicator. The row
 * background is chosen last, and for visits the closest and second-closest items override earlier
 * colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.Client.Android.Animation;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.Providers;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Util;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using GalaSoft.MvvmLight.Command;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders
{
    using View = global::Android.Views.View;
    public class RouteItemViewHolder : WorkingItemViewHolder
    {
        /// <summary>
        /// Builds the text for the RouteItemDetails line and is created once per holder with the
        /// holder's Context.
        /// </summary>
        private readonly RouteItemDescriptionProvider _routeItemDescriptionProvider;
        /// <summary>
        /// Bind picks between this provider and the job provider by the item's WorkItemType to set
        /// the icon and its content description.
        /// </summary>
        private readonly IRouteItemResourceProvider _routeVisitResourceProvider;
        private readonly IRouteItemResourceProvider _routeJobResourceProvider;
        /// <summary>
        /// Keeps the delegate attached to RouteItemFlags so the next Bind can detach it, because a
        /// recycled row would otherwise also run handlers that captured earlier items.
        /// </summary>
        private EventHandler? _routeItemFlagsClickHandler;
        
        // Defines minimum interval in milliseconds between two consecutive clicks of Request button
        private const int MinClickInterval = 800;

        private global::Android.Widget.ImageView WorkItemStatus { get; }

        private global::Android.Widget.ImageView? EBAStatus { get; set; }

        private global::Android.Widget.ImageView? NewCustomerIcon { get; set; }

        private TextView? longAndShortAddress { get; set; }

        private global::Android.Widget.TextView? serviceFrequencyText { get; set; }

        private global::Android.Widget.TextView Address1 { get; }

        protected global::Android.Widget.ImageView SurveyButton { get; }

        private global::Android.Widget.ImageView RequestButton { get; }

        private global::Android.Widget.LinearLayout? siteAreaLayout { get; }

        private global::Android.Widget.TextView siteAreaText { get; }

        protected global::Android.Widget.ImageView AcceptCalloutButton { get; }
        protected ImageButton DefaultRejectCalloutButton { get; }
        protected ImageButton RejectCalloutButton { get; }
        protected global::Android.Widget.TextView RouteItemDetails { get; }
        protected global::Android.Widget.TextView RouteItemJobFlow { get; }
        protected global::Android.Widget.TextView RouteItemSerialTag { get; }
        /// <summary>
        /// Today's deduplicated access windows, replaced on every Bind and visible to subclasses.
        /// </summary>
        protected List<AccessTime>? CurrentAccessTimes { get; set; }

        /// <summary>
        /// A 30-minute margin used both for a window that closes soon and for an exclusion that
        /// starts soon.
        /// </summary>
        protected readonly TimeSpan _closeToDeadlineTimeSpan = new TimeSpan(0, 30, 0);
        /// <summary>
        /// Green clock tint for the inside-window state, built from RGB 0, 158, 15.
        /// </summary>
        protected readonly global::Android.Graphics.Color _availableAccessTime = new global::Android.Graphics.Color(0, 158, 15);
        protected readonly global::Android.Graphics.Color _closeToTheDeadlineAccessTime = global::Android.Graphics.Color.Orange;
        protected readonly global::Android.Graphics.Color _unavailablAccessTime = global::Android.Graphics.Color.DarkRed;
	
        /// <summary>
        /// Constructor the Android runtime uses to wrap an existing Java object; it looks up no
        /// child views and creates no providers.
        /// </summary>
        public RouteItemViewHolder(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Looks up each child view once so later binds reuse the references, then creates the
        /// providers from the holder's Context.
        /// </summary>
        public RouteItemViewHolder(View view) : base(view)
        {
            WorkItemStatus = view.FindViewById<ImageView>(Resource.Id.workItemStatus);
            Address1 = view.FindViewById<TextView>(Resource.Id.address1);
            longAndShortAddress = view.FindViewById<TextView>(Resource.Id.longAndShortAddress);
            serviceFrequencyText = view.FindViewById<TextView>(Resource.Id.serviceFrequencyText);
            siteAreaLayout = view.FindViewById<LinearLayout>(Resource.Id.siteAreaLayout);
            siteAreaText = view.FindViewById<TextView>(Resource.Id.siteAreaText);
            EBAStatus = view.FindViewById<ImageView>(Resource.Id.EBAStatus);
            SurveyButton = view.FindViewById<ImageView>(Resource.Id.buttonSurvey);
            RequestButton = view.FindViewById<ImageView>(Resource.Id.buttonRequest);
            AcceptCalloutButton = view.FindViewById<ImageButton>(Resource.Id.acceptCalloutButton);
            DefaultRejectCalloutButton = view.FindViewById<ImageButton>(Resource.Id.rejectDefaultCalloutButton);
            RejectCalloutButton = view.FindViewById<ImageButton>(Resource.Id.rejectCalloutButton);
            RouteItemDetails = view.FindViewById<TextView>(Resource.Id.routeItemDetails);
            NewCustomerIcon = view.FindViewById<ImageView>(Resource.Id.newCustomerIcon);
            RouteItemJobFlow = view.FindViewById<TextView>(Resource.Id.routeItemJobFlow);
            RouteItemSerialTag = view.FindViewById<TextView>(Resource.Id.navRouteSerialTag);

            _routeItemDescriptionProvider = new RouteItemDescriptionProvider(Context);
            _routeVisitResourceProvider = new RouteVisitResourceProvider();
            _routeJobResourceProvider = new RouteJobResourceProvider(Context);
        }

        /// <summary>
        /// A work item that is not an IRouteItemEntity reaches the route-specific Bind as null.
        /// </summary>
        public override void Bind(int position, IWorkItemEntity item, WorkItemAdapterParameters workItemAdapterParameters,
            CollectionRouteController viewModel)
        {
            base.Bind(position, item, workItemAdapterParameters, viewModel);
            Bind(position, item as IRouteItemEntity, workItemAdapterParameters, viewModel);
        }

        /// <summary>
        /// Runs in a fixed order: status and flags, commands, a hide-all baseline, then selective
        /// reveals, addresses, the request button, lift counts, access time and finally the
        /// background. The background steps come last so that they override one another in that
        /// order.
        /// </summary>
        public virtual void Bind(int position, IRouteItemEntity? routeItem,
            WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
        {
            RouteVisitEntity? routeVisitItem = routeItem as RouteVisitEntity;

            // Execution mode later disables the flags and hides the action buttons, just as a
            // non-actionable item does.
            bool isExecution = viewModel.CollectionMode == CollectionMode.Execution;

            RouteItemSpecificLayout.Visibility = ViewStates.Visible;

            // The status icon is shown only for jobs, and only when the adapter enables job
            // status.
            WorkItemStatus.Visibility = IsRouteJobStatusVisible(routeItem, workItemAdapterParameters.IsJobStatusEnabled)
                .ToVisibility();

            WorkItemStatus.SetImageResource(GetJobStatusIcon(routeItem));

            EBAStatus.Visibility = routeItem is RouteJobEntity wasteTransferJob
                ? wasteTransferJob.IsWasteTransferEventTriggered.ToVisibility()
                : ViewStates.Gone;

            // Detaches the handler from the previous bind before any new one is attached, so at
            // most one flags handler belongs to this holder.
            RouteItemFlags.Click -= _routeItemFlagsClickHandler;

            if (routeItem.InformationFlags?.Count > 0)
            {
                RouteItemFlags.SetColorFilter(GetInformationFlagColor(routeItem));
                RouteItemFlags.Visibility = ViewStates.Visible;
                
                // The row's item is set as SelectedWorkItem before the command runs, so the
                // command executes with this item selected.
                _routeItemFlagsClickHandler = (s, e) =>
                {
                    viewModel.SelectedWorkItem = routeItem;
                    viewModel.ShowWorkItemInfoCommand.Execute(null);
                };

                RouteItemFlags.Click += _routeItemFlagsClickHandler;
            }

            // Context is cast to View.IOnClickListener, so the hosting activity must implement
            // that interface or the cast throws InvalidCastException.
            WorkItemExtrasLayout.SetOnClickListener((View.IOnClickListener)Context);

            SurveyButton.SetClickCommand(viewModel.OpenSafetySurveyCommand);
            // Re-enabled on every bind because SetSafetyFormsState may have disabled the button
            // for an earlier item.
            SurveyButton.Enabled = true;

            AcceptCalloutButton.SetClickCommand(viewModel.AcceptCalloutCommand);
            DefaultRejectCalloutButton.SetClickCommand(viewModel.RejectDefaultCalloutCommand);
            RejectCalloutButton.SetOnClickListener((View.IOnClickListener)Context);

            // A baseline that hides every optional control. Later steps reveal only what applies
            // to this item.
            HideElements(SecondsUntilSent, RequestButton, UnQueueButton, AcceptCalloutButton, SurveyButton,
                RejectCalloutButton, DefaultRejectCalloutButton, WorkItemExtrasButton,
                AcceptCalloutButton, SurveyButton, WorkItemExtrasLayout);

            // Anything that is not a Visit is cast to RouteJobEntity, so the runtime type must
            // match WorkItemType or the cast throws.
            var safetyForms = routeItem.WorkItemType == WorkItemType.Visit
                ? ((RouteVisitEntity)routeItem).SafetyForms
                : ((RouteJobEntity)routeItem).SafetyForms;

            var resourceProvider = routeItem.WorkItemType == WorkItemType.Visit
                ? _routeVisitResourceProvider
                : _routeJobResourceProvider;

            WorkItemIcon.ContentDescription = resourceProvider.GetContentDescription(routeItem);
            resourceProvider.SetWorkItemIcon(WorkItemIcon, routeItem);

            RouteItemDetails.Text = _routeItemDescriptionProvider.GetRouteItemDescription(routeItem);
            // For jobs this is the name of the JobType value; for visits it is empty.
            RouteItemJobFlow.Text = (routeItem is RouteJobEntity routeJobEntity)
                ? routeJobEntity.JobType.ToString()
                : string.Empty;

            // The serial or tag line is shown only when GetSerialOrTagText returns non-empty text;
            // otherwise it is collapsed.
            var serialOrTagText = GetSerialOrTagText(routeItem);

            if (!string.IsNullOrEmpty(serialOrTagText))
            {
                RouteItemSerialTag.Text = serialOrTagText;
                RouteItemSerialTag.Visibility = ViewStates.Visible;
            }
            else
            {
                RouteItemSerialTag.Visibility = ViewStates.Gone;
            }

            // In helper mode only visits get a survey state. Jobs keep the survey button hidden
            // from the baseline step.
            if (!IsHelperMode || routeItem is RouteVisitEntity)
            {
                SetSafetyFormsState(safetyForms);
            }

            // The site area row is shown only when a description exists.
            siteAreaLayout.Visibility = (!string.IsNullOrEmpty(routeItem.CustomerSiteAreaDescription)).ToVisibility();
            siteAreaText.Text = routeItem.CustomerSiteAreaDescription;
            // The short address is used only when both short and long formats are present. For
            // example, a long format with a blank short one falls back to AddressBlockOne.
            if (!string.IsNullOrWhiteSpace(routeItem.ShortFormatAddress) && !string.IsNullOrWhiteSpace(routeItem.LongFormatAddress))
            {
                longAndShortAddress.Text = routeItem.ShortFormatAddress;
                longAndShortAddress.Visibility = ViewStates.Visible;
                Address1.Visibility = ViewStates.Gone;
            }
            else
            {
                Address1.Text = routeItem.AddressBlockOne;
                Address1.Visibility = ViewStates.Visible;
                longAndShortAddress.Visibility = ViewStates.Gone;
            }

            // The frequency line is shown only for jobs that have a non-blank frequency
            // description.
            if (routeItem is RouteJobEntity routeJob && !string.IsNullOrWhiteSpace(routeJob.ServiceFrequencyDescription))
            {
                serviceFrequencyText.Text = "Service Frequency: " + routeJob.ServiceFrequencyDescription;
                serviceFrequencyText.Visibility = ViewStates.Visible;
            }
            else
            {
                serviceFrequencyText.Visibility = ViewStates.Gone;
            }

            RequestButton.Visibility = IsRequestButtonVisible(routeItem).ToVisibility();

            // A new command is created on each bind, so it captures the item currently bound to
            // this row.
            RequestButton.SetClickCommand(new RelayCommand(() =>
            {
                viewModel.SelectedWorkItem = routeItem;
                OnRequestJobClicked(viewModel);
            }));

            // Lift counts appear only outside helper mode and are visible only for visits. For a
            // job the text is null, since routeVisitItem is null.
            if (!IsHelperMode)
            {
                MatchedLiftCounts.SetOnClickListener((View.IOnClickListener)Context);

                MatchedLiftCounts.Visibility = (routeItem.WorkItemType == WorkItemType.Visit)
                    .ToVisibility();

                MatchedLiftCounts.Text = routeVisitItem?.MatchedLiftEvents.ToString();
                MatchedLiftCounts.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.black)));
                MatchedLiftCounts.Background = GetMatchedLiftBackgroundColor(routeVisitItem);
                // The count is shown disabled, after its click listener has been attached.
                MatchedLiftCounts.Enabled = false;
            }

            // Stored in CurrentAccessTimes before being classified, so subclasses can read the
            // same filtered list.
            CurrentAccessTimes = FilterAccessTimesByTodayWeekDay(routeItem.AccessTimes);

            var isVisitTimeState = IsAllowedToVisit(CurrentAccessTimes);

            SetIsVisitTimeState(isVisitTimeState);

            // Non-actionable items and execution mode both disable the flags and hide the actions;
            // only non-actionable items get the not-actionable background.
            if (!routeItem.IsActionable || isExecution)
            {
                RouteItemFlags.Enabled = false;
                RouteItemActionButtons.Visibility = ViewStates.Gone;
                WorkItemExtrasLayout.Visibility = ViewStates.Gone;

                if (!routeItem.IsActionable)
                {
                    RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.not_actionable_work_item)));
                }
                else
                {
                    RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.route_item)));
                }
            }

            NewCustomerIcon.Visibility = routeItem.IsNewCustomer.ToVisibility();
            // Runs after the actionable check, so a visit's background always ends up as one of
            // these three colours. For example, a non-actionable visit that is also the closest
            // item gets the warning colour.
            if (routeVisitItem != null)
            {
                if (routeVisitItem == workItemAdapterParameters.ClosestWorkItem)
                {
                    RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.work_item_warning)));
                }
                else if (routeVisitItem == workItemAdapterParameters.SecondClosestWorkItem)
                {
                    RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.work_item_second_closest)));
                }
                else
                {
                    RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.route_item)));
                }
            }
        }

        /// <summary>
        /// Blocks repeated taps: Clickable is cleared, and an 800 ms animation that changes no
        /// property only serves as a timer whose end sets Clickable back to true.
        /// </summary>
        private void OnRequestJobClicked(CollectionRouteController viewModel)
        {
            if (!RequestButton.Clickable)
            {
                return;
            }

            RequestButton.Clickable = false;

            RequestButton.Animate()
                .SetStartDelay(0L)
                .SetDuration(MinClickInterval)
                .SetListener(new AnimatorListener
                {
                    OnEnd = _ => RequestButton.Clickable = true
                })
                .Start();

            // The dialog is built from the controller's SelectedWorkItem, which the click handler
            // sets to the item bound to this row.
            var routeItem = viewModel.SelectedWorkItem as RouteJobEntity;
            // The hosting Context must be a CollectionRouteView; its SupportFragmentManager shows
            // the dialog, tagged with the dialog type's name.
            var collectionRouteView = (CollectionRouteView)Context;
            var requestJobDialog = RequestJobDialog.NewInstance(collectionRouteView, routeItem.RouteJobId,
                routeItem.Details, routeItem.AddressBlockOne, routeItem.MaterialDescription, routeItem.ContainerTypes);

            requestJobDialog.Show(collectionRouteView.SupportFragmentManager, nameof(RequestJobDialog));
        }

        /// <summary>
        /// Maps the access-time state to the clock indicator's visibility and tint. No access time,
        /// and any value not listed, collapses the indicator.
        /// </summary>
        private void SetIsVisitTimeState(IsVisitTimeEnum isVisitTimeState)
        {
            switch (isVisitTimeState)
            {
                case IsVisitTimeEnum.InsideVisitingTime:
                    StatusClockIndicator.Visibility = ViewStates.Visible;
                    StatusClockIndicator.SetColorFilter(_availableAccessTime);
                    break;
                case IsVisitTimeEnum.CloseToEndOfVisitingTime:
                    StatusClockIndicator.SetColorFilter(_closeToTheDeadlineAccessTime);
                    StatusClockIndicator.Visibility = ViewStates.Visible;
                    break;
                case IsVisitTimeEnum.OutsideVisitingTime:
                    StatusClockIndicator.Visibility = ViewStates.Visible;
                    StatusClockIndicator.SetColorFilter(_unavailablAccessTime);
                    break;
                case IsVisitTimeEnum.NoAccessTimeSpecified:
                default:
                    StatusClockIndicator.Visibility = ViewStates.Gone;
                    break;
            }
        }

        private List<AccessTime> FilterAccessTimesByTodayWeekDay(List<AccessTime>? accessTimes)
        {
            // Uses the device's local current day of the week to pick the entries.
            var todayDayOfWeek = DateTime.Now.DayOfWeek;

            var workingAccessTimes = accessTimes ?? new List<AccessTime>();

            // Keeps only today's entries, then one entry per window: entries with the same
            // opening and closing times are collapsed to the first seen. An empty or null input
            // gives an empty list.
            return workingAccessTimes
                    .Where(p => p.DayOfWeek == todayDayOfWeek)
                    .GroupBy(p => new { p.UtcOpeningTime, p.UtcClosingTime })
                    .Select(g => g.First())
                    .ToList();
        }

        /// <summary>
        /// True only outside helper mode, for jobs with requesting enabled and at least one
        /// container type. Null ContainerTypes makes the comparison false.
        /// </summary>
        private bool IsRequestButtonVisible(IRouteItemEntity routeItemEntity)
        {
            if (!IsHelperMode && routeItemEntity is RouteJobEntity routeItem)
            {
                return routeItem.IsRequestJobEnabled && routeItem.ContainerTypes?.Count > 0;
            }

            return false;
        }

        /// <summary>
        /// Picks the flag with the highest Level value; Bind calls this only when the list has at
        /// least one flag. For example, Possible and Critical give the critical colour, and any
        /// level other than Critical or Possible gives the warning colour.
        /// </summary>
        private Color GetInformationFlagColor(IRouteItemEntity routeItem)
        {
            var routeItemFlag = routeItem.InformationFlags.OrderByDescending(f => f.Level).First();

            switch (routeItemFlag.Level)
            {
                case FlagLevel.Critical:
                    return new global::Android.Graphics.Color(
                        ContextCompat.GetColor(Context, Resource.Color.information_flags_critical));
                case FlagLevel.Possible:
                    return new global::Android.Graphics.Color(
                        ContextCompat.GetColor(Context, Resource.Color.information_flags_possible));
                default:
                    return new global::Android.Graphics.Color(
                        ContextCompat.GetColor(Context, Resource.Color.information_flags_warning));
            }
        }

        /// <summary>
        /// Any high-risk form shows the button: with content it gets the critical colour, and
        /// without content it gets the no-content colour and is disabled. Without high-risk forms,
        /// content alone gives the possible colour, and with neither the button stays hidden from
        /// the baseline.
        /// </summary>
        private void SetSafetyFormsState(IList<SafetyFormEntity> safetyForms)
        {
            if (safetyForms.Any(s => s.IsHighRisk))
            {
                SurveyButton.Visibility = ViewStates.Visible;

                // A form whose Content is null counts as having no content, because the
                // null-conditional comparison yields false.
                if (safetyForms.Any(s => s.Content?.Count() > 0))
                {
                    SurveyButton.SetBackgroundColor(
                        new Color(ContextCompat.GetColor(Context, Resource.Color.information_flags_critical)));
                    SurveyButton.ContentDescription = "SafetySurveyButton_HighRisk";
                }
                else
                {
                    SurveyButton.SetBackgroundColor(
                        new Color(ContextCompat.GetColor(Context, Resource.Color.no_content_button_color))
                    );
                    SurveyButton.Enabled = false;
                    SurveyButton.ContentDescription = "SafetySurveyButton_NoContent";
                }
            }
            else if (safetyForms.Any(s => s.Content?.Count() > 0))
            {
                SurveyButton.Visibility = ViewStates.Visible;
                SurveyButton.SetBackgroundColor(new Color(
                    ContextCompat.GetColor(Context, Resource.Color.information_flags_possible)));
                SurveyButton.ContentDescription = "SafetySurveyButton_NotHighRisk";
            }
        }

        private bool IsRouteJobStatusVisible(IRouteItemEntity routeItemEntity, bool isJobStatusEnabled)
        {
            return routeItemEntity.WorkItemType == WorkItemType.Job && isJobStatusEnabled;
        }

        /// <summary>
        /// Returns the active icon for states in RouteConstants.ActiveJobStates and the exception
        /// icon for CompletedWithException. Visits and all other states return 0.
        /// </summary>
        private int GetJobStatusIcon(IRouteItemEntity routeItemEntity)
        {
            if (routeItemEntity is RouteJobEntity jobItemEntity)
            {
                if (RouteConstants.ActiveJobStates.Contains(jobItemEntity.Status))
                {
                    return Resource.Drawable.jobtype_is_active;
                }

                if (jobItemEntity.Status == EventEntityTypeEnum.CompletedWithException)
                {
                    return Resource.Drawable.job_status_exception;
                }
            }

            return 0;
        }

        /// <summary>
        /// With PlannedQuantity 3, matches of 3 or more give the check drawable, 1 or 2 give the
        /// partial drawable, and 0 gives the plain background. A null visit also gets the plain
        /// background, and 0 planned with 0 matched counts as complete, since 0 &gt;= 0.
        /// </summary>
        private global::Android.Graphics.Drawables.Drawable? GetMatchedLiftBackgroundColor(RouteVisitEntity? routeVisitItem)
        {
            if (routeVisitItem != null)
            {
                if (routeVisitItem.MatchedLiftEvents >= routeVisitItem.PlannedQuantity)
                {
                    return ContextCompat.GetDrawable(Context, Resource.Drawable.route_visit_check);
                }
                else if (routeVisitItem.MatchedLiftEvents < routeVisitItem.PlannedQuantity && routeVisitItem.MatchedLiftEvents > 0)
                {
                    return ContextCompat.GetDrawable(Context, Resource.Drawable.route_visit_part);
                }
            }

            return ContextCompat.GetDrawable(Context, Resource.Drawable.route_visit_quantities_background);
        }

        /// <summary>
        /// Only jobs with ContainerWorkItems and a Dump container give text. A serial number wins
        /// over a tag, and each is prefixed with its string-resource label and ": ".
        /// </summary>
        private string? GetSerialOrTagText(IRouteItemEntity routeItem)
        {
            if (routeItem is not RouteJobEntity routeJobEntity || routeJobEntity.ContainerWorkItems is null)
            {
                return null;
            }

            var tippingContainerEntity = routeJobEntity.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Dump);

            if (tippingContainerEntity is not null)
            {
                if (!string.IsNullOrWhiteSpace(tippingContainerEntity.SerialNumber))
                {
                    return Context.Resources.GetString(Resource.String.serial) + ": " + tippingContainerEntity.SerialNumber;
                }

                if (!string.IsNullOrWhiteSpace(tippingContainerEntity.Tag))
                {
                    return Context.Resources.GetString(Resource.String.container_tag) + ": " + tippingContainerEntity.Tag;
                }
            }

            return null;
        }

        /// <summary>
        /// Only NoAccessTimeSpecified comes from an empty or null list. Windows are checked in
        /// order, and the first with the current time strictly inside decides: an exclusion gives
        /// Outside, less than 30 minutes left gives CloseToEnd, and otherwise Inside. For example,
        /// with 08:00–17:00 and a time of 16:45 there are 15 minutes left, which gives CloseToEnd.
        /// </summary>
        protected IsVisitTimeEnum IsAllowedToVisit(List<AccessTime>? accessTimes)
        {
            if (accessTimes == null || accessTimes.Count == 0)
                return IsVisitTimeEnum.NoAccessTimeSpecified;

            // Only time-of-day parts are compared, so the dates stored in the access times play no
            // part.
            var nowTime = DateTime.Now.TimeOfDay;

            foreach (var accessTime in accessTimes)
            {
                var utcOpeningTime = accessTime.UtcOpeningTime.TimeOfDay;
                var utcClosingTime = accessTime.UtcClosingTime.TimeOfDay;

                if (utcOpeningTime < nowTime && utcClosingTime > nowTime)
                {
                    if (accessTime.IsFromExclusion)
                        return IsVisitTimeEnum.OutsideVisitingTime;

                    return utcClosingTime - nowTime < _closeToDeadlineTimeSpan && !accessTime.IsFromExclusion
                        ? IsVisitTimeEnum.CloseToEndOfVisitingTime
                        : IsVisitTimeEnum.InsideVisitingTime;
                }

                // An exclusion that is not yet active but starts within 30 minutes also reports
                // CloseToEnd, because the visiting time is about to be cut off.
                if (accessTime.IsFromExclusion && nowTime < utcOpeningTime &&
                    utcOpeningTime - nowTime < _closeToDeadlineTimeSpan)
                {
                    return IsVisitTimeEnum.CloseToEndOfVisitingTime;
                }
            }

            // When no window matched, the first entry decides: outside an exclusion the item
            // counts as Inside, and outside a normal window it counts as Outside.
            return accessTimes.FirstOrDefault()!.IsFromExclusion ? IsVisitTimeEnum.InsideVisitingTime : IsVisitTimeEnum.OutsideVisitingTime;
        }
    }
}
