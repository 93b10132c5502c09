/*
 * Fills an expanded route-list row for the selected visit or job. It colours the row by state and
 * distance, picks which address line to show, and fills contact details, job-only fields, up to
 * three access-time slots and the action buttons (map, notes, serial number, extras, camera). Bind
 * calls base.Bind first and then runs each setter on the shared views, so later steps override
 * earlier ones. In SetItemButtons, setColorWorkItemExtrasButton has to run before the extras
 * visibility is worked out. The photo count on the camera button is filled in later by a broadcast
 * callback. In helper photo-only mode a set of controls is hidden as the last step, so that hiding
 * wins over anything set before.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity.Mapping;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Views.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders
{
    using View = global::Android.Views.View;
    public class SelectedRouteItemViewHolder : RouteItemViewHolder
    {
        /// <summary>
        /// Read once from the device setting when the holder is built, then passed to every
        /// ToRequestedTimeFormat call. A change to the device setting only shows up in holders
        /// created after it.
        /// </summary>
        private readonly bool _is24HourFormat;

        /// <summary>
        /// Shown only when both the short and long address formats are non-blank. In every other
        /// case Address2 is shown instead, so exactly one of the two is visible after Bind.
        /// </summary>
        private TextView longAndShortAddress { get; }
        private TextView Address2 { get; }

        protected ImageView NotesButton { get; }

        /// <summary>
        /// An image button, not a text field. It is visible only for visits whose associated
        /// containers include at least one non-blank serial number or tag.
        /// </summary>
        protected ImageView SerialNumber { get; }

        private TextView DestinationSiteName { get; }

        private TextView DisposalSite { get; }

        private TextView JobReference { get; }

        /// <summary>
        /// Runtime constructor for wrapping an existing Java peer. It does no view lookups, so
        /// every view property above stays null on this path.
        /// </summary>
        public SelectedRouteItemViewHolder(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Looks up the row's child views by resource id. The camera click listener is the hosting
        /// Context cast to IOnClickListener, so the context must implement that interface or the
        /// cast throws.
        /// </summary>
        public SelectedRouteItemViewHolder(View view) : base(view)
        {
            Address2 = view.FindViewById<TextView>(Resource.Id.routeAddress2);
            longAndShortAddress = view.FindViewById<TextView>(Resource.Id.routeLongAndShortAddress);
            NotesButton = view.FindViewById<ImageView>(Resource.Id.routeNotesBackground);
            SerialNumber = view.FindViewById<ImageView>(Resource.Id.routeSerialNumberBackground);
            DestinationSiteName = view.FindViewById<TextView>(Resource.Id.destinationSiteName);
            DisposalSite = view.FindViewById<TextView>(Resource.Id.disposalSite);
            JobReference = view.FindViewById<TextView>(Resource.Id.jobReference);
            CameraButton?.SetOnClickListener((IOnClickListener)Context);
            _is24HourFormat = global::Android.Text.Format.DateFormat.Is24HourFormat(Context);
        }

        /// <summary>
        /// Binds one route item. currentRouteVisit is null for jobs, which SetBgColor uses to skip
        /// its proximity colouring.
        /// </summary>
        public override void Bind(int position, IRouteItemEntity routeItem, WorkItemAdapterParameters workItemAdapterParameters,
                                    CollectionRouteController viewModel)
        {
            var currentRouteVisit = routeItem as RouteVisitEntity;
            // base.Bind runs first so the inherited views it prepares can be adjusted by the steps
            // below.
            base.Bind(position, routeItem, workItemAdapterParameters, viewModel);

            // Helper photo-only mode. It triggers the final HideElements call, which removes
            // flags, extras, notes, map, survey and serial-number controls.
            bool isOnHelperReadOnlyMode = IsHelperMode && viewModel.SystemConfiguration.HelperAppPhotoOnly;

            // Passed to SetItemButtons as isReadOnly. It hides the extras layout and the camera
            // button for helper jobs and for any item in unplanned collection mode.
            bool hideWorkItemExtrasIconAndCameraIcon = (IsHelperMode && routeItem.WorkItemType == WorkItemType.Job) ||
                                                       viewModel.CollectionMode == CollectionMode.Unplanned;

            WorkItemName.SetSingleLine(false);

            // Non-actionable items get the success colour. For actionable visits, SetBgColor may
            // later replace this white with a proximity colour.
            var backgroundColour = (routeItem.IsActionable) ? Resource.Color.white_bg_color :
                                                              Resource.Color.message_success_color;

            RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, backgroundColour)));

            RouteItemFlags.Enabled = true;

            // The visit-time state from the current access times drives the clock and checkbox
            // indicators in SetIsVisitTimeState.
            var isVisitTimeState = IsAllowedToVisit(CurrentAccessTimes);
            SetIsVisitTimeState(isVisitTimeState);

            // Both formats must be present. For example, a blank short address with a filled long
            // address still falls through to AddressBlockTwo.
            if (!string.IsNullOrWhiteSpace(routeItem.ShortFormatAddress) && !string.IsNullOrWhiteSpace(routeItem.LongFormatAddress))
            {
                longAndShortAddress.Text = routeItem.LongFormatAddress;
                longAndShortAddress.Visibility = ViewStates.Visible;
                Address2.Visibility = ViewStates.Gone;
            }
            else
            {
                Address2.Text = routeItem.AddressBlockTwo;
                Address2.Visibility = ViewStates.Visible;
                longAndShortAddress.Visibility = ViewStates.Gone;
            }

            ContactName.Text = routeItem.ContactName;
            ContactName.Visibility = routeItem.ContactPhone.ToVisibility();

            ContactPhone.Text = routeItem.ContactPhone;
            // Visibility is taken from the text just assigned, so an empty or missing phone hides
            // the view.
            ContactPhone.Visibility = ContactPhone.Text.ToVisibility();
            // The disposal, job reference and job-flow rows all require WorkItemType.Job and a
            // RouteJobEntity instance. For visits the cast gives null, so DisposalSite and
            // JobReference get null text and stay hidden.
            DisposalLayout.Visibility = IsDisposalLayoutVisible(routeItem).ToVisibility();

            DisposalSite.Text = (routeItem as RouteJobEntity)?.DisposalSiteDescription;
            JobReference.Visibility = IsJobReferenceVisible(routeItem).ToVisibility();
            JobReference.Text = (routeItem as RouteJobEntity)?.JobReference;
            RouteItemJobFlow.Visibility = IsJobflowVisible(routeItem).ToVisibility();

            ContactOtherPhone.Text = routeItem.ContactOtherPhone;
            // The second phone is shown only when SafeNotEquals reports it differs from the main
            // phone, so the same number is not listed twice.
            ContactOtherPhone.Visibility = routeItem.ContactOtherPhone.SafeNotEquals(routeItem.ContactPhone).ToVisibility();

            // Fills up to three access-time slots from the same list used for the visit-time state
            // above.
            SetCurrentAccessTimes(CurrentAccessTimes);

            SetItemButtons(routeItem, workItemAdapterParameters, viewModel, hideWorkItemExtrasIconAndCameraIcon);
            // showLink is always true here, so visits get the underlined, clickable
            // container-details text.
            SetContainerDetailsLink(workItemAdapterParameters, RouteItemDetails, routeItem, true);
            SetDestinationInformation(routeItem);

            WorkItemName.SetSingleLine(false);

            // Lift counts can't be edited in helper mode.
            MatchedLiftCounts.Enabled = !IsHelperMode;
            RouteItemActionButtons.Visibility = ViewStates.Visible;

            // Runs after the background set near the top, so the closest and second-closest
            // colours replace it for actionable visits.
            SetBgColor(routeItem, workItemAdapterParameters, currentRouteVisit);

            // Runs last so these hidden states override visibilities set by SetItemButtons and the
            // steps above.
            if (isOnHelperReadOnlyMode)
            {
                HideElements(new View[] { RouteItemFlags, WorkItemExtrasLayout, NotesButton, MapButton, SurveyButton, SerialNumber });
            }
        }
        /// <summary>
        /// Sets up the map, notes, serial-number, extras and camera buttons. isReadOnly hides the
        /// extras layout and the camera button.
        /// </summary>
        private void SetItemButtons(IRouteItemEntity routeItem, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel, bool isReadOnly)
        {
            MapButton.Enabled = workItemAdapterParameters.IsNavigationEnabled;
            MapButton.SetClickCommand(viewModel.FindOnMapCommand);
            RouteItemActionButtons.Visibility = ViewStates.Visible;

            // The map button needs Google Maps enabled, map functionality on for routes, a
            // non-HERE provider and, in helper mode, a visit. For example, a helper viewing a job
            // never sees it.
            var shouldShowMapButton = (workItemAdapterParameters.IsGoogleMapsEnabled
                                       && GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes
                                       && (!IsHelperMode ||
                                           routeItem.WorkItemType.Equals(WorkItemType.Visit)))
                                       && viewModel.MapProvider != TurnByTurnMapProvider.HERE;

            MapButton.Visibility = shouldShowMapButton.ToVisibility();

            NotesButton.Visibility = IsNotesIconVisible(routeItem).ToVisibility();
            NotesButton.SetImageResource(HasNotes(routeItem) ? Resource.Drawable.notes_has : Resource.Drawable.notes_no);

            // The serial-number command is attached only in the visible branch. An item with
            // containers whose serials and tags are all blank hides the button.
            if (routeItem is RouteVisitEntity currentRouteVisit 
                && currentRouteVisit.AssociatedContainers?.Count > 0
                && currentRouteVisit.AssociatedContainers.Any(x => !string.IsNullOrWhiteSpace(x.SerialNumber) || !string.IsNullOrWhiteSpace(x.Tag)))
            {
                SerialNumber.Visibility = ViewStates.Visible;
                SerialNumber.SetClickCommand(viewModel.ShowSerialNumberCommand);
            }
            else
            {
                SerialNumber.Visibility = ViewStates.Gone;
            }

            NotesButton.SetClickCommand(viewModel.ShowNotesCommand);

            // True only for a route group that is neither started nor complete and is of sign-off
            // type. A null RouteGroup fails the property pattern, so the type check is never
            // reached.
            var shouldShowSignOff = routeItem.RouteGroup is { IsStarted: false, IsComplete: false } && routeItem.RouteGroup.RouteGroupType == RouteGroupType.RouteSignOff;

            // Call order matters: setColorWorkItemExtrasButton sets the layout visible, so the
            // visibility is computed after it.
            setColorWorkItemExtrasButton(routeItem);

            // Shown only when not read-only, not sign-off, and the associated extras list has at
            // least one id. A null list makes the lifted comparison false, so the layout is
            // hidden.
            WorkItemExtrasLayout.Visibility = (!isReadOnly && !shouldShowSignOff && GetAssociatedWorkItemExtras(routeItem)?.Count > 0).ToVisibility();

            // The camera follows the same read-only and sign-off rule but does not depend on
            // extras. Its colour and count are then reset and reloaded.
            CameraButton.Visibility = (!isReadOnly && !shouldShowSignOff).ToVisibility();
            setColorCameraButton(routeItem);

            // Items with notes get a fixed highlight colour; items without notes get the tertiary
            // colour.
            var notesButtonColor = HasNotes(routeItem) ? Color.ParseColor("#FDC41F") : new Color(ContextCompat.GetColor(Context, Resource.Color.text_tertiary_color));
            NotesButton.SetBackgroundColor(notesButtonColor);

            // The accessibility description switches with HasNotes, matching the icon chosen
            // above.
            var description = HasNotes(routeItem)
                ? Resource.String.workItem_notes_has_content_description
                : Resource.String.workItem_notes_content_description;
            NotesButton.ContentDescription = Context?.Resources?.GetString(description);
        }

        /// <summary>
        /// Only actionable visits are recoloured. Jobs and non-actionable items keep the background
        /// set earlier in Bind.
        /// </summary>
        private void SetBgColor(IRouteItemEntity routeItem, WorkItemAdapterParameters workItemAdapterParameters,
                                RouteVisitEntity routeVisit)
        {
            if (routeVisit != null && routeItem.IsActionable)
            {
                // The row is compared with the adapter's closest and second-closest items. A visit
                // that is neither is reset to white.
                if (routeVisit == workItemAdapterParameters.ClosestWorkItem)
                {
                    RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.closest_workItem_bg_color)));
                }
                else if (routeVisit == workItemAdapterParameters.SecondClosestWorkItem)
                {
                    RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.second_closest_workItem_bg_color)));
                }
                else
                {
                    RootView.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.white_bg_color)));
                }
            }
        }

        /// <summary>
        /// Each visibility check requires a job type and a RouteJobEntity; any other item yields
        /// false through the null from the as-cast.
        /// </summary>
        private bool IsJobflowVisible(IRouteItemEntity routeJob)
            => routeJob.WorkItemType == WorkItemType.Job && !string.IsNullOrEmpty((routeJob as RouteJobEntity)?.JobType.ToString());
        private bool IsJobReferenceVisible(IRouteItemEntity routeJob)
            => routeJob.WorkItemType == WorkItemType.Job && !string.IsNullOrEmpty((routeJob as RouteJobEntity)?.JobReference);
        private bool IsDisposalLayoutVisible(IRouteItemEntity routeJob)
            => routeJob.WorkItemType == WorkItemType.Job && !string.IsNullOrEmpty((routeJob as RouteJobEntity)?.DisposalSiteDescription);

        /// <summary>
        /// Expects a job or a visit. For a job it returns the job's extras ids, and otherwise the
        /// visit's.
        /// </summary>
        private List<int> GetAssociatedWorkItemExtras(IRouteItemEntity routeItem)
            => routeItem is RouteJobEntity ? (routeItem as RouteJobEntity).AssociatedWorkItemExtrasIds : (routeItem as RouteVisitEntity).AssociatedWorkItemExtrasIds;

        /// <summary>
        /// Acts only when container details are enabled and the item is a visit. Otherwise the
        /// details view is left untouched by this method.
        /// </summary>
        private void SetContainerDetailsLink(WorkItemAdapterParameters args, TextView routeItemDetails, IRouteItemEntity routeItem, bool showLink)
        {
            if (args.ShowRouteVisitContainerDetails)
            {
                if (routeItem.WorkItemType.Equals(WorkItemType.Visit))
                {
                    if (routeItem is RouteVisitEntity currentRouteVisit)
                    {
                        // For example, PlannedQuantity 3 with container "Bin" and material "Glass"
                        // gives "3 * Bin (Glass)".
                        var routeItemDetailsText = $"{currentRouteVisit.PlannedQuantity} * {currentRouteVisit.ContainerTypeDescription} ({currentRouteVisit.MaterialDescription})";

                        if (showLink)
                        {
                            var spanString = new SpannableString(routeItemDetailsText);
                            // The underline covers the whole string, from index 0 to its length.
                            spanString.SetSpan(new UnderlineSpan(), 0, spanString.Length(), 0);

                            routeItemDetails.SetText(spanString, TextView.BufferType.Spannable);
                            routeItemDetails.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.primaryClickableLink)));
                            // Clicks are routed to the hosting Context, which must implement
                            // IOnClickListener.
                            routeItemDetails.SetOnClickListener((IOnClickListener)Context);
                        }
                        else
                        {
                            routeItemDetails.Text = routeItemDetailsText;
                            routeItemDetails.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.text_secondary_color)));
                            // The plain branch removes the listener and makes the view
                            // non-clickable, so it does not keep click handling it was given
                            // earlier.
                            routeItemDetails.SetOnClickListener(null);
                            routeItemDetails.Clickable = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the extras block to its default look on every bind, then adds the count badge
        /// only when applied extras exist.
        /// </summary>
        private void setColorWorkItemExtrasButton(IRouteItemEntity routeItem)
        {
            WorkItemExtrasLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.text_tertiary_color)));
            WorkItemExtrasLayout.Visibility = ViewStates.Visible;
            WorkItemExtrasButton.Visibility = ViewStates.Visible;
            WorkItemExtrasNumber.Visibility = ViewStates.Visible;

            // Replaces a null list with an empty one on the entity itself, so the count below and
            // later readers see an empty list instead of null.
            routeItem.WorkItemAppliedExtras ??= [];

            decimal workItemAssociatedExtraAppliedCount = routeItem.WorkItemAppliedExtras.Count;

            // Measuring with 0, 0 is an unspecified measure spec, which gives the layout's natural
            // size. With no applied extras, that size is fixed into the layout params once the
            // number is hidden.
            WorkItemExtrasLayout.Measure(0, 0);
            var layoutParams = WorkItemExtrasLayout.LayoutParameters;
            if (workItemAssociatedExtraAppliedCount == 0)
            {
                layoutParams.Height = WorkItemExtrasLayout.MeasuredHeight;
                layoutParams.Width = WorkItemExtrasLayout.MeasuredWidth;
                WorkItemExtrasNumber.Visibility = ViewStates.Gone;
                WorkItemExtrasLayout.LayoutParameters = layoutParams;
                return;
            }

            // With extras applied, the border colour and 2px padding frame the button, and the
            // badge shows the count, for example "3".
            WorkItemExtrasLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.workitemextras_border)));
            WorkItemExtrasButton.SetPadding(2, 2, 2, 2);
            WorkItemExtrasNumber.Text = workItemAssociatedExtraAppliedCount.ToString();
        }

        /// <summary>
        /// Resets the camera button to grey with "0" on every bind, then asks for stored images
        /// keyed by the entity's runtime type name and id.
        /// </summary>
        private void setColorCameraButton(IRouteItemEntity routeItem)
        {
            CameraButton.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.text_tertiary_color)));
            CameraButtonIcon.Visibility = ViewStates.Visible;
            CameraButtonNumber.Visibility = ViewStates.Visible;
            CameraButtonNumber.Text = "0";
            ImageFile imageFile = new ImageFile(routeItem.GetType().Name, routeItem.GetId());

            // The callback changes the button only when images are found, so an item with no
            // photos keeps the grey "0" state set above.
            ApplicationManager.Instance.Broadcast(new LoadFileMessage<ImageFile>(imageFile, (images) =>
            {
                if (images.Count > 0)
                {
                    CameraButton.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.workitemextras_border)));
                    CameraButtonNumber.Text = Convert.ToString(images.Count);
                }
            }, false));

        }

        /// <summary>
        /// In the three time states both indicators are shown with the state's colour. Inside the
        /// visiting time the checkbox gets a check mark; close to the end or outside it gets a
        /// clock. Any other value hides the clock, status clock and checkbox.
        /// </summary>
        private void SetIsVisitTimeState(IsVisitTimeEnum isVisitTimeState)
        {
            switch (isVisitTimeState)
            {
                case IsVisitTimeEnum.InsideVisitingTime:
                    ClockIndicator.Visibility = ViewStates.Visible;
                    ClockIndicator.SetColorFilter(_availableAccessTime);
                    CheckboxIndicator.SetImageResource(Resource.Drawable.check_mark);
                    CheckboxIndicator.Visibility = ViewStates.Visible;
                    CheckboxIndicator.SetColorFilter(_availableAccessTime);
                    break;
                case IsVisitTimeEnum.CloseToEndOfVisitingTime:
                    ClockIndicator.SetColorFilter(_closeToTheDeadlineAccessTime);
                    ClockIndicator.Visibility = ViewStates.Visible;
                    CheckboxIndicator.Visibility = ViewStates.Visible;
                    CheckboxIndicator.SetImageResource(Resource.Drawable.clock);
                    CheckboxIndicator.SetColorFilter(_closeToTheDeadlineAccessTime);
                    break;
                case IsVisitTimeEnum.OutsideVisitingTime:
                    CheckboxIndicator.SetImageResource(Resource.Drawable.clock);
                    CheckboxIndicator.SetColorFilter(_unavailablAccessTime);
                    CheckboxIndicator.Visibility = ViewStates.Visible;
                    ClockIndicator.Visibility = ViewStates.Visible;
                    ClockIndicator.SetColorFilter(_unavailablAccessTime);
                    break;
                default:
                    ClockIndicator.Visibility = ViewStates.Gone;
                    StatusClockIndicator.Visibility = ViewStates.Gone;
                    CheckboxIndicator.Visibility = ViewStates.Gone;
                    break;
            }
        }

        /// <summary>
        /// A destination is shown only for Move jobs with a non-blank destination site name, on a
        /// single line cut off at the end. For other items this method leaves DestinationLayout
        /// unchanged.
        /// </summary>
        private void SetDestinationInformation(IRouteItemEntity routeItem)
        {
            if (routeItem.WorkItemType == WorkItemType.Job)
            {
                if (routeItem is RouteJobEntity routeJob && !string.IsNullOrWhiteSpace(routeJob.DestinationSiteName) && routeJob.JobType == JobType.Move)
                {
                    DestinationLayout.Visibility = ViewStates.Visible;
                    DestinationSiteName.SetSingleLine(true);
                    DestinationSiteName.Ellipsize = TextUtils.TruncateAt.End;
                    DestinationSiteName.Text = routeJob.DestinationSiteName;
                }
            }
        }

        /// <summary>
        /// Fills three fixed slots from the first three entries, and any further entries are not
        /// shown. In each slot the contact and its separator are shown or hidden together. An empty
        /// list hides every slot and the status clock.
        /// </summary>
        private void SetCurrentAccessTimes(List<SYNOLIO.Mobile.GarvoTra.Entity.AccessTime> currentAccessTimes)
        {
            if (currentAccessTimes.Count > 0)
            {
                AccessTime1.Visibility = ViewStates.Visible;
                AccessTime1.Text = currentAccessTimes[0].ToRequestedTimeFormat(_is24HourFormat);
                // The lock icon is shown when the access time comes from an exclusion.
                AccessTimeLock1.Visibility = ActivityViewExtensions.ToVisibility(currentAccessTimes[0].IsFromExclusion);

                if (string.IsNullOrWhiteSpace(currentAccessTimes[0].Contact))
                {
                    HideElements(new View[] { AccessContact1, AccessSeparator1 });
                }
                else
                {
                    AccessContact1.Visibility = ViewStates.Visible;
                    AccessContact1.Text = currentAccessTimes[0].Contact;
                    AccessSeparator1.Visibility = ViewStates.Visible;
                }

                if (string.IsNullOrWhiteSpace(currentAccessTimes[0].Notes))
                {
                    AccessNote1.Visibility = ViewStates.Gone;
                }
                else
                {
                    AccessNote1.Text = currentAccessTimes[0].Notes;
                    AccessNote1.Visibility = ViewStates.Visible;
                }

                if (currentAccessTimes.Count > 1)
                {
                    AccessTime2.Visibility = ViewStates.Visible;
                    AccessTime2.Text = currentAccessTimes[1].ToRequestedTimeFormat(_is24HourFormat);
                    AccessTimeLock2.Visibility = ActivityViewExtensions.ToVisibility(currentAccessTimes[1].IsFromExclusion);

                    if (string.IsNullOrWhiteSpace(currentAccessTimes[1].Contact))
                    {
                        HideElements(new View[] { AccessContact2, AccessSeparator2 });
                    }
                    else
                    {
                        AccessContact2.Visibility = ViewStates.Visible;
                        AccessContact2.Text = currentAccessTimes[1].Contact;
                        AccessSeparator2.Visibility = ViewStates.Visible;
                    }

                    if (string.IsNullOrWhiteSpace(currentAccessTimes[1].Notes))
                    {
                        AccessNote2.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        AccessNote2.Text = currentAccessTimes[1].Notes;
                        AccessNote2.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    // With exactly one entry, slots 2 and 3 are hidden in full; with two entries
                    // only slot 3 is hidden.
                    HideElements(new View[]
                    {
                        AccessTime2, AccessTimeLock2, AccessNote2, AccessContact2, AccessSeparator2
                    });
                }

                if (currentAccessTimes.Count > 2)
                {
                    AccessTime3.Visibility = ViewStates.Visible;
                    AccessTime3.Text = currentAccessTimes[2].ToRequestedTimeFormat(_is24HourFormat);
                    AccessTimeLock3.Visibility = ActivityViewExtensions.ToVisibility(currentAccessTimes[2].IsFromExclusion);

                    if (string.IsNullOrWhiteSpace(currentAccessTimes[2].Contact))
                    {
                        HideElements(new View[] { AccessContact3, AccessSeparator3 });
                    }
                    else
                    {
                        AccessContact3.Visibility = ViewStates.Visible;
                        AccessContact3.Text = currentAccessTimes[2].Contact;
                        AccessSeparator3.Visibility = ViewStates.Visible;
                    }

                    if (string.IsNullOrWhiteSpace(currentAccessTimes[2].Notes))
                    {
                        AccessNote3.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        AccessNote3.Text = currentAccessTimes[2].Notes;
                        AccessNote3.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    HideElements(new View[]
                    {
                        AccessTime3, AccessTimeLock3, AccessNote3, AccessContact3, AccessSeparator3
                    });
                }
            }
            else
            {
                HideElements(new View[]
                {
                    StatusClockIndicator,AccessTime1, AccessTime2, AccessTime3, AccessTimeLock1, AccessTimeLock2,
                    AccessTimeLock3, AccessNote1, AccessNote2, AccessNote3, AccessContact1, AccessContact2,
                    AccessContact3, AccessSeparator1,  AccessSeparator2, AccessSeparator3
                });
            }
        }

        /// <summary>
        /// True only for visits and jobs, so other work item types get no notes icon.
        /// </summary>
        private bool IsNotesIconVisible(IRouteItemEntity routeItem)
        {
            return routeItem.WorkItemType.Equals(WorkItemType.Visit) || routeItem.WorkItemType.Equals(WorkItemType.Job);
        }

        /// <summary>
        /// True if any of driver notes, notes or driver feedback is non-blank, or, for a visit, its
        /// driver instructions. SetItemButtons uses it for the icon, the colour and the
        /// description.
        /// </summary>
        private bool HasNotes(IRouteItemEntity routeItem)
        {
            return !string.IsNullOrWhiteSpace(routeItem.DriverNotes) ||
                   !string.IsNullOrWhiteSpace(routeItem.Notes) ||
                   !string.IsNullOrWhiteSpace(routeItem.DriverFeedback) ||
                   (routeItem is RouteVisitEntity routeVisit && !string.IsNullOrWhiteSpace(routeVisit.DriverInstructions));
        }
    }
}
