/*
 * Handles the collection route screen's menu items, view clicks and notes dialog, and turns most
 * of them into events or view-model calls for the controller. Options-menu choices go through
 * OnOptionsItemSelected, while button and row clicks go through OnClick, which guards
 * OnClickInternal. Popup rows whose tag is a menu item are sent back into the options-menu switch,
 * so menus and popups share one dispatch table. Many actions are nullable delegates that are
 * invoked only when something has subscribed. The notes dialog is built in code, and its Done
 * button writes the edited text back to the route item before raising SaveRouteNotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Controllers;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Entity.Mapping;
using Exception = System.Exception;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>, ICollectionRouteView, global::Android.Views.View.IOnClickListener
    {
        #region Menu Options

        /// <inheritdoc />
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Each case invokes its subscribed delegate, if there is one, and then falls through
            // to the base call after the switch, so even handled items return the base result
            // instead of true.
            switch (item.ItemId)
            {
                // The action-bar up arrow behaves like the hardware back button.
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    break;

                case Resource.Id.action_start_route:
                    // Start/End route
                    ShowStartRouteDialog?.Invoke();
                    break;

                case Resource.Id.action_re_sequence:
                    Resequence?.Invoke();
                    break;

                case Resource.Id.action_sync:
                    ForceSync?.Invoke();
                    break;

                case Resource.Id.action_messages:
                    // ViewMessages is checked before posting, so no closure is queued when nobody
                    // is subscribed.
                    if (ViewMessages != null)
                    {
                        RunOnUiThread(() => { ViewMessages(); });
                    }
                    break;

                case Resource.Id.show_configuration:
                    {
                        ShowRouteScreenConfiguration();
                        break;
                    }

                case Resource.Id.Job_Search:
                    {
                        ViewModel.OpenJobSearch();
                        break;
                    }
                // Both menu ids lead to the same disposal recording action.
                case Resource.Id.disposal_record:
                case Resource.Id.recordDisposalEvent:
                    RecordDisposalEvent?.Invoke();
                    break;
                
                case Resource.Id.recordRefuelEvent:
                    RecordRefuelEvent?.Invoke();
                    break;

                case Resource.Id.recordRoadBlockageEvent:
                    RecordRoadBlockageEvent?.Invoke();
                    break;

                case Resource.Id.recordMiscEvent:
                    RecordMiscEvent?.Invoke();
                    break;
                
                case Resource.Id.recordInspectionEvent:
                    // A null argument starts a new inspection event rather than loading an
                    // existing one.
                    LoadInspectionEvent?.Invoke(null);
                    break;
                
                case Resource.Id.waiting_time_record:
                    WaitingTimeEvent?.Invoke();
                    break;
                
                // Each break menu item maps to one BreakTypeEnum value, which is passed to the
                // shared RecordBreak handler.
                case Resource.Id.breaks_lunch:
                    RecordBreak?.Invoke(BreakTypeEnum.Lunch);
                    break;
                case Resource.Id.breaks_comfort:
                    RecordBreak?.Invoke(BreakTypeEnum.Comfort);
                    break;
                case Resource.Id.breaks_other:
                    RecordBreak?.Invoke(BreakTypeEnum.Other);
                    break;
                case Resource.Id.breaks_tea:
                    RecordBreak?.Invoke(BreakTypeEnum.Tea);
                    break;
                
                case Resource.Id.Dont_Send_Records_To_Garbage:
                    // The handler receives the negation of the route's current
                    // HideTipLocationMapMarkers flag, so each click toggles the markers. For
                    // example, false leads to HideDisposalSites(true).
                    HideDisposalSites?.Invoke(!Route.HideTipLocationMapMarkers);
                    break;
                
                case Resource.Id.Show_points_of_Interest:
                    TogglePointsOfInterest?.Invoke();
                    break;
                
                case Resource.Id.navigation_jump_list:
                    // The null check happens before the UI-thread post, so the lambda can call the
                    // delegate directly.
                    if (RequestNavigationJumpListUI != null)
                    {
                        RunOnUiThread(()=>
                            {
                                RequestNavigationJumpListUI();
                            });                        
                    }
                    break;
                
                case Resource.Id.poi_navigation_jump_list:
                    // The async lambda runs on the UI thread and awaits the map-tab switch, and
                    // the jump list is raised only when the map is already ready.
                    SafeRunOnUiThread(async () =>
                        {
                            if (!IsMapReady())
                            {
                                // While the map is not ready, the request is stored in this flag
                                // instead of raising RequestPOINavigationJumpListUI now.
                                IsPOINavigationJumpListRequestedAfterPOIShown = true;

                                // In portrait mode the map tab is opened to bring the map up. In
                                // landscape mode only the flag is set.
                                if (!IsLandscapeMode)
                                {
                                    await DoOperationOnMapTabClicked();
                                }
                            }
                            else
                            {
                                RequestPOINavigationJumpListUI?.Invoke();
                            }
                        });
                    break;
                
                case Resource.Id.show_history:
                    ShowHistory?.Invoke();
                    break;
                
                case Resource.Id.show_pickup_list:
                    ShowContainerPickList?.Invoke();
                    break;
                
                case Resource.Id.show_icon_legend:
                    ShowIconLegend();
                    break;
                case Resource.Id.test_printer:
                    TestPrinter?.Invoke();
                    break;
                case Resource.Id.helper_list_view:
                    ViewModel.OpenHelperListView();
                    break;
                // A notification with driver, vehicle code, route id and UTC time is broadcast
                // before the reload starts.
                case Resource.Id.reload_menu:
                    ((IBroadcaster)ApplicationManager.Instance).Broadcast(new NotificationMessage("Reload menu clicked on collection screen", new Dictionary<string, string>
                    {
                        { "Driver", ApplicationManager.Instance.LoggedInUsername },
                        {
                            "Logged in vehicle", ApplicationManager.Instance.LoggedInVehicle.VehicleCode
                        },
                        { "RouteId", ViewModel.Route.RouteId.ToString() },
                        {
                            "Date and Time", DateTime.UtcNow.ToString()
                        }
                    })
                    );
                    // ReloadRouteId is set before the activity closes, so the route id is recorded
                    // by the time the screen is torn down.
                    ApplicationManager.Instance.ReloadRouteId = ViewModel.Route.RouteId;
                    CloseActivity();
                    break;
                case Resource.Id.action_test_anr:
                    // Both test items call into CrashHelper directly, one to simulate an
                    // unresponsive app and one to simulate a deep crash.
                    CrashHelper.SimulateAnr(this);
                    break;
                case Resource.Id.action_test_crash:
                    CrashHelper.SimulateDeepCrash();
                    break;
                default:
                    // Menu ids not listed here are left entirely to the base activity.
                    return base.OnOptionsItemSelected(item);
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region View Handling

        /// <summary>
        /// Any exception from click handling is caught here and broadcast as a NotificationMessage,
        /// so it does not leave the click callback.
        /// </summary>
        public void OnClick(global::Android.Views.View v)
        {
            try
            {
                OnClickInternal(v);
            }
            catch (Exception exception)
            {
                Broadcast(new NotificationMessage(exception, nameof(OnClick), null));
            }
        }

        /// <summary>
        /// Ids are compared one by one. Ids not listed fall out of the switch without action.
        /// </summary>
        private void OnClickInternal(global::Android.Views.View v)
        {
            // AnimateClick decides whether the click goes ahead. When it returns false the click
            // is dropped before any handler runs.
            if (!AnimateClick(v))
            {
                return;
            }

            // A view tagged with a menu item is a popup row, so it is handled as if that menu item
            // had been chosen in the options menu.
            if (v.Tag is IMenuItem)
            {
                // Process using the Options approach since the tag is the menu item we clicked to open this popup
                OnOptionsItemSelected((IMenuItem)v.Tag);
                return;
            }

            switch (v.Id)
            {
                case Resource.Id.rejectOption:
                case Resource.Id.rejectCalloutButton:
                    ShowRejectCalloutReasonSelector?.Invoke();
                    break;

                // Three different views reject a route group, and each must carry the group id
                // under the rejectRouteGroupId tag key.
                case Resource.Id.rejectRouteGroup:
                case Resource.Id.RejectTripItemWrapperView:
                case Resource.Id.trip_reject_button:
                    var routeGroupId = (int)v.GetTag(Resource.Id.rejectRouteGroupId);
                    ShowRejectRouteGroupReasonSelector?.Invoke(routeGroupId);
                    break;

                case Resource.Id.unacceptedRouteGroup:
                    // The group id comes from the unacceptedRouteGroupId tag key, which the list
                    // binding has to set on the view.
                    var openRouteGroupId = (int)v.GetTag(Resource.Id.unacceptedRouteGroupId);
                    OpenRouteGroup?.Invoke(openRouteGroupId);
                    break;

                case Resource.Id.acceptUnacceptedGroupCallout:
                    // Accepting and rejecting a callout group read their ids from separate tag
                    // keys, one for each button.
                    var acceptCalloutGroupId = (int)v.GetTag(Resource.Id.acceptUnacceptedGroupCalloutId);
                    AcceptRouteCalloutGroup?.Invoke(acceptCalloutGroupId);
                    break;

                case Resource.Id.rejectUnacceptedGroupCallout:
                    var rejectCalloutGroupId = (int)v.GetTag(Resource.Id.rejectUnacceptedGroupCalloutId);
                    RejectCalloutGroupItems?.Invoke(rejectCalloutGroupId);
                    break;

                case Resource.Id.StartTripItemWrapperView:
                case Resource.Id.trip_start_button:
                    {
                        // The trip id from the tag is matched against WorkItemId in the view
                        // model's work items. If nothing matches, null is passed to
                        // StartTripAction.
                        var startTripId = (int)v.GetTag(Resource.Id.StartTripItemId);
                        IWorkItemEntity item = ViewModel.WorkItems
                            .FirstOrDefault(w => w.WorkItemId == startTripId);

                        // The second argument is always true on this path.
                        StartTripAction?.Invoke(item, true);
                    }

                    break;
                
                case Resource.Id.CompleteRouteGroupItemWrapperView:
                case Resource.Id.trip_complete_button:
                {
                    // Only RouteGroupEntity items are searched, so an id that belongs to another
                    // kind of work item produces null for AskToCompleteRouteGroup.
                    var completeTripId = (int)v.GetTag(Resource.Id.CompleteRouteGroupItemId);
                    var item = ViewModel.WorkItems
                        .OfType<RouteGroupEntity>()
                        .FirstOrDefault(g => g.WorkItemId == completeTripId);

                    AskToCompleteRouteGroup?.Invoke(item);
                    break;
                }

                case Resource.Id.lifts_report_next_step_button:
                case Resource.Id.matchedLiftCounts:
                    {
                        // With no subscriber, an error toast is shown instead of failing silently.
                        if (RequestLiftEventViewerController == null)
                        {
                            ShowToast("Could not open matched lifts for route visit", IToastDuration.LENGTH_SHORT, IToastType.Error);
                        }
                        else
                        {
                            RunOnUiThread(()=>
                                {
                                    // The request reads the selected work item's id inside the
                                    // UI-thread lambda, so it uses the selection at the time the
                                    // lambda runs.
                                    RequestLiftEventViewerController(new LiftEventViewerControllerRequest
                                    {
                                        RouteVisitId = ViewModel.SelectedWorkItem.WorkItemId,
                                        Route = Route
                                    });
                                });
                        }
                        break;
                    }
                    
                case Resource.Id.containers_icon:
                case Resource.Id.routeItemDetails:
                    {
                        // The selected work item is cast with as, so a selection that is not a
                        // RouteVisitEntity reaches the dialog as null.
                        var dialog = RouteVisitContainersDetailListDialog.NewInstance(this, ViewModel.SelectedWorkItem as RouteVisitEntity);

                        dialog.Show(SupportFragmentManager, nameof(RouteVisitContainersDetailListDialog));
                        break;
                    }

                case Resource.Id.routeImageIcon:
                case Resource.Id.workitem_cameraButton:
                    // Nothing happens when no work item is selected.
                    if (ViewModel.SelectedWorkItem != null)
                    {
                        {
                            // The selected item's id and type are recorded on the activity before
                            // the gallery opens.
                            ActionedWorkItemId = ViewModel.SelectedWorkItem.WorkItemId;
                            ActionedWorkItemType = ViewModel.SelectedWorkItem.WorkItemType;
                        }

                        OpenGalleryAction?.Invoke(null);
                    }

                    break;
                
                case Resource.Id.route_additional_extra:
                case Resource.Id.workitem_extrasButton_layout:
                {
                    // The outer check skips the UI-thread post when there is no subscriber. The
                    // inner ?. checks again when the lambda runs.
                    if (RequestAdditionalExtraUI != null)
                    {
                        RunOnUiThread(()=>
                        {
                            RequestAdditionalExtraUI?.Invoke(
                                ViewModel.SelectedWorkItem.WorkItemId,
                                ViewModel.SelectedWorkItem.WorkItemType);
                        });
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Source: https://stackoverflow.com/a/55396502
        /// </summary>
        /// <param name="source">
        /// source.StartsWith("&lt;!DOCTYPE html", StringComparison.OrdinalIgnoreCase)
        /// - it is not case sensitive however this was chosen as it is a word that indicates the html start and
        /// perhaps would be written more ignorant
        /// </param>
        private ISpanned getNotesContentFromHTMLSource(String source)
        {
            // Only text starting with one of the two exact DOCTYPE spellings is treated as HTML.
            // Any other text, including lowercase doctype, is shown as plain text.
            ISpanned sourceSpan;
            if (source.StartsWith("<!DOCTYPE html") || source.StartsWith("<!DOCTYPE HTML"))
            {
                // When htmlHeadRegex matches and captures a group, the captured text is removed
                // from the source before parsing, so the head content does not show up in the
                // rendered notes.
                Match htmlHeadMatch = htmlHeadRegex.Match(source);

                if (htmlHeadMatch.Success && htmlHeadMatch.Groups.Count > 1)
                {
                    String headContent = htmlHeadMatch.Groups[1].Value;
                    // Replace removes every occurrence of the captured text, not only the first.
                    source = source.Replace(headContent, "");
                }

                // Html.FromHtml turns the remaining markup into styled spans for the TextView.
                sourceSpan = global::Android.Text.Html.FromHtml(source);
            }
            else
            {
                // Plain text is wrapped in a SpannedString, so both branches return the same
                // ISpanned type.
                sourceSpan = new SpannedString(source);
            }

            return sourceSpan;
        }

        /// <summary>
        /// Builds a scrollable dialog with optional call-centre notes, visit instructions and
        /// feedback, followed by a driver notes editor. Done saves the editor text into
        /// DriverFeedback or DriverNotes.
        /// </summary>
        public void OpenRouteVisitDriverNotesDialog(IRouteItemEntity routeItem)
        {
            // These three flags make the dialog read-only. When any of them is true, the editor is
            // disabled and the Done button is hidden.
            bool isCollectionMode = ViewModel.CollectionMode == Client.Collection.Route.CollectionMode.COLLECTION_MODE;
            // A route group counts only when it is of type RouteGroup and has neither started nor
            // completed.
            bool isRouteGroupMode = routeItem.RouteGroup != null &&
                                    !routeItem.RouteGroup.IsStarted &&
                                    !routeItem.RouteGroup.IsComplete &&
                                    routeItem.RouteGroup.RouteGroupType == RouteGroupType.RouteGroup;
            // Only route jobs with a valid customer signature are locked. The cast is safe here
            // because the WorkItemType check comes first.
            bool isRouteJob = routeItem?.WorkItemType.Equals(WorkItemType.RouteJob) == true &&
                                        (routeItem as RouteJobEntity).IsCustomerSignatureValid;
            
            AlertDialog.Builder builder = new AlertDialog.Builder(this);

            bool isRouteVisit = routeItem is RouteVisitEntity;
            builder.SetTitle(isRouteVisit ? Resource.String.site_visit_notes_title : Resource.String.job_notes_title);

            var hideButtonIcon = Resource.Drawable.ic_crosso_50px;

            LinearLayout mainLayout = new LinearLayout(this)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            mainLayout.SetPadding(4, 4, 4, 4);

            // The close icon hides the soft keyboard for the dialog's layout instead of closing
            // the dialog.
            ImageView hideKeyboardButton = new ImageView(this);
            hideKeyboardButton.SetBackgroundResource(hideButtonIcon);
            // Converts 36 dp to pixels with rounding. At a density of 2.0 this gives 72 + 0.5 =
            // 72.5, which is truncated to 72 px. At 1.5 it gives 54 px.
            float currentScaleDp = Resources.DisplayMetrics.Density* 36;
            int scaleDp = (int)(currentScaleDp + 0.5f);
            var hideKeyboardButtonLayoutParams = new LinearLayout.LayoutParams(scaleDp, scaleDp);
            hideKeyboardButtonLayoutParams.Gravity = GravityFlags.Right;
            hideKeyboardButtonLayoutParams.TopMargin = 4;
            hideKeyboardButton.LayoutParameters = hideKeyboardButtonLayoutParams;
            hideKeyboardButton.Click += (s, e) => HideKeyboard(HideSoftInputFlags.NotAlways, mainLayout);
            mainLayout.AddView(hideKeyboardButton);

            ScrollView notesScrollView = new ScrollView(this)
            {
                LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent)
            };
            notesScrollView.SetPadding(4, 0, 4, 4);
            mainLayout.AddView(notesScrollView);

            LinearLayout notes = new LinearLayout(this)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            notes.SetPadding(4, 4, 4, 4);
            notesScrollView.AddView(notes);

            // All text views are created up front, but each one is filled and added only when its
            // content exists.
            var callCentreNotesLabel = new TextView(this);
            var callCentreNotes = new TextView(this);
            var visitInstructionsHeader = new TextView(this);
            var visitInstructions = new TextView(this);
            var driverFeedbackLabel = new TextView(this);
            var driverFeedback = new TextView(this);

            //Set Csr notes if exist
            if (!string.IsNullOrWhiteSpace(routeItem.Notes) && !HideCSRNotes)

            {
                var notesText = getNotesContentFromHTMLSource(routeItem.Notes);

                callCentreNotesLabel.SetText(isRouteVisit ? Resource.String.call_centre_notes : Resource.String.job_details);
                callCentreNotesLabel.SetTextAppearance(this, Resource.Style.DialogListTitle);
                callCentreNotesLabel.SetTextSize(ComplexUnitType.Dip, 24);
                callCentreNotesLabel.SetPadding(4, 4, 4, 4);

                callCentreNotes.SetText(notesText, TextView.BufferType.Spannable);
                callCentreNotes.SetPadding(4, 4, 4, 0);
                callCentreNotes.SetTextAppearance(this, Resource.Style.DialogListText);
            }

            //Set Driver Instructions if exist
            if (!string.IsNullOrWhiteSpace((routeItem as RouteVisitEntity)?.DriverInstructions))
            {
                var driverInstructions = getNotesContentFromHTMLSource(((RouteVisitEntity)routeItem).DriverInstructions);

                visitInstructionsHeader.SetText(Resource.String.visit_instructions);
                visitInstructionsHeader.SetTextAppearance(this, Resource.Style.DialogListTitle);
                visitInstructionsHeader.SetTextSize(ComplexUnitType.Dip, 24);
                visitInstructionsHeader.SetPadding(4, 4, 4, 4);

                visitInstructions.SetText(driverInstructions, TextView.BufferType.Spannable);
                visitInstructions.SetPadding(4, 4, 4, 0);
                visitInstructions.SetTextAppearance(this, Resource.Style.DialogListText);
            }

            //Set if Driver Feedback notes exist
            if (!string.IsNullOrWhiteSpace(routeItem.DriverNotes) && routeItem.UseSeparateDriverFeedbackNotes)
            {
                var driverFeedbackNotes = getNotesContentFromHTMLSource(routeItem.DriverNotes);

                driverFeedbackLabel.SetText(Resource.String.teamleader_feedback_from);
                driverFeedbackLabel.SetTextAppearance(this, Resource.Style.DialogListTitle);
                driverFeedbackLabel.SetTextSize(ComplexUnitType.Dip, 24);
                driverFeedbackLabel.SetPadding(4, 4, 4, 4);

                driverFeedback.SetText(driverFeedbackNotes, TextView.BufferType.Spannable);
                driverFeedback.SetPadding(4, 4, 4, 0);
                driverFeedback.SetTextAppearance(this, Resource.Style.DialogListText);
            }

            TextView driverNotesLabel = null;
            EditText driverNotes = null;

            driverNotesLabel = new TextView(this);
            driverNotesLabel.SetText(Resource.String.driver_notes_label);
            driverNotesLabel.SetTextAppearance(this, Resource.Style.DialogListTitle);
            driverNotesLabel.SetTextSize(ComplexUnitType.Dip, 24);
            driverNotesLabel.SetPadding(4, 4, 4, 4);

            driverNotes = new EditText(this);
            driverNotes.Gravity = GravityFlags.Bottom;
            // When separate feedback notes are in use, the editor holds DriverFeedback, because
            // DriverNotes is already shown as the read-only feedback section above.
            driverNotes.Text = routeItem.UseSeparateDriverFeedbackNotes ? routeItem.DriverFeedback : routeItem.DriverNotes;
            driverNotes.SetPadding(4, 10, 4, 25);
            // In read-only cases no hint is set, so an empty field shows as blank.
            if (isCollectionMode || isRouteGroupMode || isRouteJob)
            {
                driverNotes.Enabled = false;
                driverNotes.Focusable = false;
            }
            else
            {
                driverNotes.SetHint(Resource.String.hint_enter_driver_notes);
            }

            // Set all views to notes once they were setup
            if (!HideCSRNotes)
            {
                // The margins are set on this params object after it has been handed to AddView.
                LinearLayout.LayoutParams callCentreNotesView = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                if (!string.IsNullOrWhiteSpace(routeItem.Notes))
                {
                    notes.AddView(callCentreNotesLabel, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                    notes.AddView(callCentreNotes, callCentreNotesView);
                }

                callCentreNotesView.SetMargins(4, 4, 4, 0);
            }
                        
            LinearLayout.LayoutParams visitInstructionsView = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            if (!string.IsNullOrWhiteSpace((routeItem as RouteVisitEntity)?.DriverInstructions))
            {
                notes.AddView(visitInstructionsHeader, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                notes.AddView(visitInstructions, visitInstructionsView);
            }
            visitInstructionsView.SetMargins(4, 0, 4, 0);

            LinearLayout.LayoutParams driverFeedbackView = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            if (!string.IsNullOrWhiteSpace(routeItem.DriverNotes) && routeItem.UseSeparateDriverFeedbackNotes)
            {
                notes.AddView(driverFeedbackLabel, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                notes.AddView(driverFeedback, driverFeedbackView);
            }
            driverFeedbackView.SetMargins(4, 0, 4, 0);

            LinearLayout.LayoutParams driverNotesView = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // The editor is added only for actionable items while the Notes tab is selected. It is
            // still created in every case, so Done writes back its prefilled text even when it is
            // not shown.
            if (routeItem.IsActionable && ViewModel.SelectedTab.Equals(SelectedTab.Notes))
            {
                notes.AddView(driverNotesLabel, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                notes.AddView(driverNotes, driverNotesView);
            }

            driverNotesView.SetMargins(4, 0, 4, 40);

            builder.SetView(mainLayout);
            builder.SetPositiveButton(Resource.String.done, (sender, e) =>
            {
                // The same flag that chose which text to prefill also decides which property the
                // edited text is written back to.
                if (routeItem.UseSeparateDriverFeedbackNotes)     
                {
                    routeItem.DriverFeedback = driverNotes.Text;
                }
                else
                {
                    routeItem.DriverNotes = driverNotes.Text;
                }

                // Saving is left to the SaveRouteNotes subscriber. Afterwards the presented work
                // items are refreshed so the list reflects the new text.
                SaveRouteNotes?.Invoke(routeItem);

                ViewModel.RaisePropertyChangedUiThread(nameof(ViewModel.PresentedWorkItems));
            });
            builder.SetNegativeButton(Resource.String.cancel, (sender, e) =>
            {
                // Cancel discards the editor text but still refreshes the presented work items.
                ViewModel.RaisePropertyChangedUiThread(nameof(ViewModel.PresentedWorkItems));
            });

            builder.Create();
            // The dialog must be shown before GetButton can return its positive button, which is
            // why the hiding below comes after Show.
            var dialog = builder.Show();

            var positiveButton = dialog.GetButton((int)DialogButtonType.Positive);
            if (isCollectionMode || isRouteGroupMode || isRouteJob)
            {
                // Removing the Done button leaves only Cancel, so nothing can be saved in
                // read-only cases.
                positiveButton.Visibility = ViewStates.Gone;
            }
        }

        public void UpdateNavigationRoutePath(GPSCoordinate currentCoordinate)
        {
            LogUiEvent(null, 1241, 
                "UpdateNavigationRoutePath");

            // The path is updated only when both the map helper and a navigation route exist.
            // Otherwise the call does nothing apart from the log entry.
            if (mapHelper != null && navigateRoute != null)
            {
                mapHelper.UpdatePath(currentCoordinate, navigateRoute);
            }
        }        

        public void DetermineNavigateOptions(IWorkItemEntity workItemEntity)
        {
            // The work item is cast to IRouteItemEntity with as before its coordinate flag is
            // read.
            var routeItem = workItemEntity as IRouteItemEntity;

            // An item with valid site-area coordinates offers a choice of destinations. Otherwise
            // navigation starts at once to the view model's selected work item.
            if (routeItem.HasValidCustomerSiteAreaCoordinates)
            {
                NavigateDialog(routeItem);
                return;
            }

            NavigateToWorkItem(ViewModel.SelectedWorkItem, true);
        }

        public void NavigateDialog(IRouteItemEntity routeItem)
        {
            // The list holds the customer site name first and the site-area description second, so
            // the two positions correspond to those two destinations.
            List<string> options = new List<string>();
            options.Add(routeItem.CustomerSiteName);
            options.Add(routeItem.CustomerSiteAreaDescription);

            var fragment = SelectableListDialog.NewInstance(this,
                Resources.GetString(Resource.String.select_navigation_workitem), options, true);

            // The fragment tag identifies this dialog in the support fragment manager.
            fragment.Show(SupportFragmentManager, "SHOW_NAVIGATION_OPTIONS");
        }

        #endregion
    }
}
