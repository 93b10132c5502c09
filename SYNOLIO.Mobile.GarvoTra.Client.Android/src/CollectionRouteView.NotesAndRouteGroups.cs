/*
 * Manages the panels laid over the route map or camera area: a safety survey panel, a driver notes
 * panel and a route group header, plus helpers that hand data to dialogs and other screens. Both
 * panels first pick their host container from which of the map or camera containers is visible and
 * which tab is selected. They then hide and empty the other containers, inflate their content only
 * into an empty host, and decide visibility from the selected work item. Closing a panel sets a
 * restrict flag on the class, and later refreshes then keep that panel hidden. Driver instructions
 * are turned from HTML into plain text before display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Gms.Maps;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Entity.Util;
using AndroidX.Core.Content;
using GalaSoft.MvvmLight.Command;
using RouteSelectedTab = SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.SelectedTab;
using RouteSelectedSubTab = SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.SelectedSubTab;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>, ICollectionRouteView, IMapLifts, AdapterView.IOnItemSelectedListener,
        global::Android.Views.View.IOnClickListener, IOnMapReadyCallback, MessageTickerFragment.IMessageTickerFragmentContext, Collection.Fragments.NavigationJumpListDialog.INavigationJumpListDialogContext, IHardwareSummaryFragmentContext, Collection.Fragments.ManualLiftDialog.IManualLiftDialogContext,
        Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen, Dialog.RejectRouteDialog.IRejectRouteDialogContext, Dialog.StartWarningDialog.IAgreeWarningMessageContext, Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext, Dialog.StartRouteDialog.IConfirmStartRouteContext, Dialog.AgreeDialog.IAgreeContext,
        Collection.Fragments.POINavigationJumpListDialog.IPOINavigationJumpListDialogContext, Dialog.SelectableListDialog.ISelectableListDialogContext, Dialog.SerialNumberDialog.ISerialNumberDialogContext
    {
        /// <summary>
        /// True when the camera area has focus: in portrait the collections tab must be selected,
        /// in landscape the map sub-tab. Both panel methods combine it with the camera layout's
        /// visibility to choose their host container.
        /// </summary>
        private bool IsCameraClicked() => (ViewModel.SelectedTab.Equals(RouteSelectedTab.TabCollections) && !IsLandscapeMode) || (ViewModel.SelectedSubTab.Equals(RouteSelectedSubTab.MapTab) && IsLandscapeMode);

        /// <summary>
        /// Places the safety survey panel in one of three containers and shows it only for a
        /// selected route visit or route job. Each call hides and empties the two containers it
        /// does not use, so switching between map and camera never leaves a second copy of the
        /// panel. After the close button is used, RestrictSafetySurveyLayout keeps the panel hidden
        /// on every later call.
        /// </summary>
        public void ShowOrHideSafetySurveyLayout()
        {
            LinearLayout mapSafetyLayout;
            LinearLayout tmpClearVisibilityLayout;
            LinearLayout safetySurveyLayout;

            // Each branch gives the same three container IDs different roles, and only
            // safetySurveyLayout receives the panel. The map test runs first, so when both the map
            // and camera conditions hold, the map placement wins.
            if (mapCameraContainerLayout?.Visibility == ViewStates.Visible && IsMapClicked())
            {
                mapSafetyLayout = FindViewById<LinearLayout>(2131363334);
                tmpClearVisibilityLayout = FindViewById<LinearLayout>(2131363333);
                safetySurveyLayout = FindViewById<LinearLayout>(2131363335);
            }
            else if (cameraLayout?.Visibility == ViewStates.Visible && IsCameraClicked())
            {
                mapSafetyLayout = FindViewById<LinearLayout>(2131363334);
                tmpClearVisibilityLayout = FindViewById<LinearLayout>(2131363335);
                safetySurveyLayout = FindViewById<LinearLayout>(2131363333);

            }
            else
            {
                // Fallback placement when neither the map nor the camera area has focus, for
                // example when both containers are hidden.
                mapSafetyLayout = FindViewById<LinearLayout>(2131363333);
                tmpClearVisibilityLayout = FindViewById<LinearLayout>(2131363335);
                safetySurveyLayout = FindViewById<LinearLayout>(2131363334);
            }

            // Emptying the unused containers as well as hiding them leaves only one copy of the
            // panel. The FindViewById lookups for its buttons further down therefore cannot land
            // on a leftover copy.
            if (mapSafetyLayout != null)
            {
                mapSafetyLayout.Visibility = ViewStates.Gone;
                mapSafetyLayout.RemoveAllViews();
            }

            if (tmpClearVisibilityLayout != null)
            {
                tmpClearVisibilityLayout.Visibility = ViewStates.Gone;
                tmpClearVisibilityLayout.RemoveAllViews();
            }

            // Inflates only into an empty host, so repeated calls reuse the panel that is already
            // there. When the host is null the comparison is false and inflation is skipped.
            if (safetySurveyLayout?.ChildCount <= 0)
            {
                LayoutInflater inflater = LayoutInflater.From(this);
                var view = inflater.Inflate(2131558823, null);
                var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                view.LayoutParameters = layoutParams;
                safetySurveyLayout.AddView(view);
            }

            // The panel needs a route item as the selected work item, an existing host, and a user
            // who has not closed it. Otherwise the host, if there is one, is hidden.
            if (ViewModel.SelectedWorkItem != null && safetySurveyLayout != null && !RestrictSafetySurveyLayout && ViewModel.SelectedWorkItem is IRouteItemEntity)
            {
                ImageButton closeButton = FindViewById<ImageButton>(2131363336);
                ImageButton expandButton = FindViewById<ImageButton>(2131363337);

                // The expand button, its color and the no-records text are reset on every call. A
                // previous call for another work item may have disabled them.
                closeButton.Enabled = true;
                expandButton.Enabled = true;
                expandButton.SetBackgroundColor(new global::Android.Graphics.Color(ContextCompat.GetColor(this, 2131099711)));
                TextView noRecords = FindViewById<TextView>(2131363338);

                noRecords.Visibility = ViewStates.Gone;

                // Setting the restrict flag sends all later calls to the else branch, so the panel
                // stays hidden.
                closeButton.SetClickCommand(new RelayCommand(() =>
                {
                    safetySurveyLayout.Visibility = ViewStates.Gone;
                    RestrictSafetySurveyLayout = true;
                }, true));

                expandButton.SetClickCommand(ViewModel.OpenSafetySurveyCommand);

                switch (((IRouteItemEntity)ViewModel.SelectedWorkItem).WorkItemType)
                {
                    //Show only for route visit and route jobs
                    case WorkItemType.RouteVisit:
                        safetySurveyLayout.Visibility = ViewStates.Visible;

                        // LINQ All returns true on an empty sequence, so a visit with no safety
                        // forms is handled like one without high-risk forms and the panel is
                        // hidden. Example: forms [low, low] or [] hide the panel, and [low, high]
                        // keeps it visible.
                        if (ViewModel.SelectedWorkItem is RouteVisitEntity safetyVisitData)
                        {
                            if (safetyVisitData.SafetyForms.All(s => !s.IsHighRisk))
                            {
                                safetySurveyLayout.Visibility = ViewStates.Gone;

                                return;
                            }
                            // Check if all forms are empty
                            else if (safetyVisitData.SafetyForms.Count > 0 && safetyVisitData.SafetyForms.All(s => s.Content == null || s.Content?.Count() <= 0))
                            {
                                // Reached when at least one form is high-risk and every form has
                                // null or empty Content. The panel stays visible but shows the
                                // no-records text, and the expand button is disabled with the
                                // alternate color.
                                noRecords.Visibility = ViewStates.Visible;
                                expandButton.Enabled = false;
                                expandButton.SetBackgroundColor(new global::Android.Graphics.Color(ContextCompat.GetColor(this, 2131099716)));

                                break;
                            }
                        }
                        break;

                    case WorkItemType.RouteJob:
                        safetySurveyLayout.Visibility = ViewStates.Visible;

                        // Applies the same high-risk and empty-content tests as for visits, here
                        // to the job's safety forms.
                        if (ViewModel.SelectedWorkItem is RouteJobEntity safetyJobData)
                        {
                            if (safetyJobData.SafetyForms.All(s=>!s.IsHighRisk))
                            {
                                safetySurveyLayout.Visibility = ViewStates.Gone;
                            }
                            // Check if all forms are empty
                            if (safetyJobData.SafetyForms.Count > 0 && safetyJobData.SafetyForms.All(s => s.Content == null || s.Content?.Count() <= 0))
                            {
                                noRecords.Visibility = ViewStates.Visible;
                                expandButton.Enabled = false;
                                expandButton.SetBackgroundColor(new global::Android.Graphics.Color(ContextCompat.GetColor(this, 2131099716)));

                                break;
                            }
                        }
                        break;
                    // Any other route item type hides the panel.
                    default:
                        safetySurveyLayout.Visibility = ViewStates.Gone;
                        break;
                }
            }
            else
            {
                if (safetySurveyLayout != null)
                {
                    safetySurveyLayout.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Shows the selected route item's driver instructions as plain text in a notes panel,
        /// using the same host selection as the safety survey but with two containers.
        /// RestrictNotesOnMap, set by the close button, keeps the panel hidden on later calls.
        /// </summary>
        public void ShowNotesView()
        {
            LogUiEvent();
            
            LinearLayout mapNotesLayout = null;
            LinearLayout clearVisibilityLayout = null;
            LinearLayout cameraNotesLayout = null;

            // The map and camera branches swap the roles of the two container IDs. In the
            // landscape fallback mapNotesLayout stays null, so both containers are cleared and
            // nothing is shown. When no branch matches, no container is touched.
            if (mapCameraContainerLayout?.Visibility == ViewStates.Visible && IsMapClicked())
            {
                clearVisibilityLayout = FindViewById<LinearLayout>(2131361871);
                mapNotesLayout = FindViewById<LinearLayout>(2131362782);
            }
            else if (cameraLayout?.Visibility == ViewStates.Visible && IsCameraClicked())
            {
                clearVisibilityLayout = FindViewById<LinearLayout>(2131362782);
                mapNotesLayout = FindViewById<LinearLayout>(2131361871);
            }
            else if (IsLandscapeMode)
            {
                clearVisibilityLayout = FindViewById<LinearLayout>(2131361871);
                cameraNotesLayout = FindViewById<LinearLayout>(2131362782);
            }

            if (clearVisibilityLayout != null)
            {
                clearVisibilityLayout.Visibility = ViewStates.Gone;
                clearVisibilityLayout.RemoveAllViews();
            }

            if (cameraNotesLayout != null)
            {
                cameraNotesLayout.Visibility = ViewStates.Gone;
                cameraNotesLayout.RemoveAllViews();
            }

            // Inflates the notes content only into an empty host and skips this when the host is
            // null.
            if (mapNotesLayout?.ChildCount <= 0)
            {
                LayoutInflater inflater = LayoutInflater.From(this);
                var view = inflater.Inflate(2131558650, null);
                var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                view.LayoutParameters = layoutParams;
                mapNotesLayout.AddView(view);
            }

            if (ViewModel.SelectedWorkItem != null && mapNotesLayout != null && !RestrictNotesOnMap && ViewModel.SelectedWorkItem is IRouteItemEntity)
            {
                if (ViewModel.SelectedWorkItem is IRouteItemEntity)
                {
                    ImageButton closeButton = FindViewById<ImageButton>(2131362780);
                    ImageButton expandButton = FindViewById<ImageButton>(2131362781);
                    closeButton.SetClickCommand(new RelayCommand(() =>
                    {
                        mapNotesLayout.Visibility = ViewStates.Gone;
                        RestrictNotesOnMap = true;
                    }, true));
                    // Only visits and jobs show notes. For a visit, expand runs ShowNotesCommand.
                    // For a job, expand invokes OpenRouteItem with the selected item's ID and
                    // type, and does nothing when no handler is attached. Other types hide the
                    // panel and return before the text is set.
                    switch (((IWorkItemEntity)ViewModel.SelectedWorkItem).WorkItemType)
                    {
                        //Show only for route visit and route jobs
                        case WorkItemType.RouteVisit:
                            mapNotesLayout.Visibility = ViewStates.Visible;
                            expandButton.SetClickCommand(ViewModel.ShowNotesCommand);
                            break;
                        case WorkItemType.RouteJob:
                            mapNotesLayout.Visibility = ViewStates.Visible;
                            expandButton.SetClickCommand(new RelayCommand(() =>
                            {
                                this.OpenRouteItem?.Invoke(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType);
                            }, true));
                            break;
                        default:
                            mapNotesLayout.Visibility = ViewStates.Gone;
                            return;
                    }

                    if (ViewModel.SelectedWorkItem != null && !string.IsNullOrEmpty((ViewModel.SelectedWorkItem as IRouteItemEntity).DriverInstructions))
                    {
                        TextView notesView = FindViewById<TextView>(2131362783);

                        //Set Ellipsize to truncate text at End
                        notesView.Ellipsize = TextUtils.TruncateAt.End;

                        // The conversion can leave only whitespace, for example "<p> </p>"
                        // collapses to "<p></p>" and then to "". The check below hides the panel
                        // in that case.
                        notesView.Text = HtmlToPlainText((ViewModel.SelectedWorkItem as IRouteItemEntity).DriverInstructions);

                        if (string.IsNullOrWhiteSpace(notesView.Text))
                        {
                            mapNotesLayout.Visibility = ViewStates.Gone;
                            return;
                        }

                        mapNotesLayout.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        mapNotesLayout.Visibility = ViewStates.Gone;
                    }
                }
            }
            else
            {
                if (mapNotesLayout != null)
                {
                    mapNotesLayout.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Returns a fresh UiDisposalSupplierSiteEntity for each cached disposal site with valid
        /// coordinates, filled by CopyHelper. A refresh is requested only when the cache field is
        /// null, not when it holds an empty list.
        /// </summary>
        public List<UiDisposalSupplierSiteEntity> GetUiDisposalSites()
        {
            var uiSites = new List<UiDisposalSupplierSiteEntity>();

            if (disposalSites == null)
            {
                this.RefreshDisposalSiteAction(false, false);
            }

            uiSites.AddRange(disposalSites?
            .Where(d => d.HasValidCoordinates)
            .Select(
                site =>
                {
                    var uiSite = new UiDisposalSupplierSiteEntity();
                    CopyHelper.CopyEntity(site, uiSite);
                    return uiSite;
                }));

            return uiSites;
        }

        /// <summary>
        /// Inclusive box test, so a point on an edge counts as inside. Example: with northeast (10,
        /// 8) and southwest (0, 0), the point (10, 5) is inside and (5, 8.1) is not.
        /// </summary>
        private bool IsWithinBounds(double lat, double lng, double northEastLat, double northEastLng, double southWestLat, double southWestLng)
        {
            return (lat >= southWestLat && lat <= northEastLat) && (lng >= southWestLng && lng <= northEastLng);
        }

        private string HtmlToPlainText(string text)
        {
            // Fast path: text with no '<' is returned without HTML decoding, so entities such as
            // &amp; stay as written.
            if (!text.Contains('<'))
            {
                return text;
            }

            // Matches <br>, <BR>, <br/>, <br /> and <br >, allowing at most one space and one
            // slash. Mixed case such as <Br> is not matched, so the anyTag step removes it without
            // adding a line break.
            var tagWithLinebreaks = new Regex("<(br|BR)\\s{0,1}\\/{0,1}>", RegexOptions.Multiline);
            // [^>] also matches line breaks, so an unclosed '<' with no later '>' removes
            // everything after it. Example: "a<b\nc" becomes "a".
            var anyTag = new Regex("<[^>]*(>|$)", RegexOptions.Multiline);
            // The steps run in order. Decoding comes first, so encoded tags like &lt;b&gt; become
            // real tags and are stripped too. Next, whitespace and punctuation between tags are
            // collapsed so layout whitespace does not turn into text. Then br tags become line
            // breaks, and finally all remaining tags are removed. Example: "<p>a</p>\n<p>b</p>"
            // becomes "<p>a</p><p>b</p>" and then "ab".
            var stripFormatting = new Regex("(>|$)(\\W|\\n|\\r)+<", RegexOptions.Multiline);
            text = WebUtility.HtmlDecode(text);
            text = stripFormatting.Replace(text, "><");
            text = tagWithLinebreaks.Replace(text, System.Environment.NewLine);
            text = anyTag.Replace(text, string.Empty);
            return text;
        }

        /// <summary>
        /// Sets the checkbox to the inverse of IsManualInteractionInProgress. RunOnUiThread lets
        /// callers on other threads use it, and nothing happens while no Route is loaded.
        /// </summary>
        private void UpdateManualInteractionIndicator()
        {
            if (Route != null)
            {
                RunOnUiThread(() =>
                {
                    FilterPendingCheckbox.Checked = !IsManualInteractionInProgress;
                });
            }
        }

        /// <summary>
        /// Shows the header when the view model has an active route group and hides it otherwise.
        /// Being async void, callers cannot await the hide.
        /// </summary>
        public async void ToggleActiveRouteGroup()
        {
            if (ViewModel.ActiveRouteGroup != null)
            {
                ShowActiveRouteGroup();
            }
            else
            {
                await HideActiveRouteGroup();
            }
        }

        /// <summary>
        /// Fills the route group header only when the header exists and ActiveRouteGroup is a route
        /// group. Otherwise the header is left as it was.
        /// </summary>
        public void ShowActiveRouteGroup()
        {
            if (RouteGroupHeader != null && ActiveRouteGroup != null && ActiveRouteGroup.IsRouteGroup())
            {
                RouteGroupHeader.Visibility = ViewStates.Visible;
                TextView collectionName = RouteGroupHeader.FindViewById<TextView>(2131363862);
                TextView routeGroupNameTextView = RouteGroupHeader.FindViewById<TextView>(2131363867);
                TextView pendingView = RouteGroupHeader.FindViewById<TextView>(2131363865);
                TextView acceptedView = RouteGroupHeader.FindViewById<TextView>(2131363863);
                TextView rejectedView = RouteGroupHeader.FindViewById<TextView>(2131363864);
                ImageButton startTripBtn = RouteGroupHeader.FindViewById<ImageButton>(2131363690);
                ImageButton startAutoTripBtn = RouteGroupHeader.FindViewById<ImageButton>(2131363685);
                ImageButton startCompanyGarageBtn = RouteGroupHeader.FindViewById<ImageButton>(2131363688);
                ImageButton completeTripBtn = RouteGroupHeader.FindViewById<ImageButton>(2131363684);
                ImageButton cancelbutton = RouteGroupHeader.FindViewById<ImageButton>(2131363682);

                //default hide buttons
                startCompanyGarageBtn.Visibility = ViewStates.Gone;
                completeTripBtn.Visibility = ViewStates.Gone;
                startTripBtn.Visibility = ViewStates.Gone;
                startAutoTripBtn.Visibility = ViewStates.Gone;

                // Cancel hides the header through HideActiveRouteGroup, and complete and start
                // trip use view-model commands. The auto-trip and garage buttons get no click
                // command here.
                cancelbutton.SetClickCommand(new RelayCommand(async () =>
                {
                    await HideActiveRouteGroup();
                }, true));

                completeTripBtn.SetClickCommand(ViewModel.CompleteRouteGroupCommand);

                startTripBtn.SetClickCommand(ViewModel.StartTripCommand);

                collectionName.Visibility = ViewStates.Gone;
                routeGroupNameTextView.Text = ActiveRouteGroup.ConvertToGroupName();
                // On the callouts tab the counters show pending, accepted and rejected callouts,
                // and otherwise pending, completed and rejected items. Example: with PendingItems
                // 4 and PendingCalloutItems 1, the pending counter shows "1" on the callouts tab.
                var isCalloutTab = ViewModel.SelectedTab == RouteSelectedTab.TabCallouts;
                pendingView.Text = (isCalloutTab ? ActiveRouteGroup.PendingCalloutItems : ActiveRouteGroup.PendingItems).ToString();
                acceptedView.Text = (isCalloutTab ? ActiveRouteGroup.AcceptedCalloutItems : ActiveRouteGroup.CompletedItems).ToString();
                rejectedView.Text = (isCalloutTab ? ActiveRouteGroup.RejectedCalloutItems : ActiveRouteGroup.RejectedItems).ToString();

                //Start active route group
                if (ActiveRouteGroup.RouteGroupType == RouteGroupType.Yard && ActiveRouteGroup.IsStarted)
                {
                    startTripBtn.Visibility = ViewStates.Gone;
                    if (ActiveRouteGroup.PendingItems > 0)
                    {
                        startCompanyGarageBtn.Visibility = ViewStates.Visible;
                        completeTripBtn.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        completeTripBtn.Visibility = ViewStates.Visible;
                        startCompanyGarageBtn.Visibility = ViewStates.Gone;
                    }
                }
                //Show Start Trip on LW Route group
                else if (ActiveRouteGroup.RouteGroupType == RouteGroupType.Yard)
                {
                    startCompanyGarageBtn.Visibility = ViewStates.Gone;

                    // The auto-trip button replaces start trip while a trip is in progress or
                    // while the route has no start time yet.
                    if (ViewModel.IsTripInProgress || !ViewModel.Route.StartRouteTime.HasValue)
                    {
                        startAutoTripBtn.Visibility = ViewStates.Visible;
                        startTripBtn.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        startTripBtn.Visibility = ViewStates.Visible;
                        startAutoTripBtn.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on a confirmed reload, so null arguments or an unconfirmed one are ignored. It
        /// passes the first RouteGroup work item, or null when there is none, with false.
        /// </summary>
        public void StartAutoReloadTrip(object sender, AutoReloadEvenArgs e)
        {
            if (e?.IsConfirmAction == true)
            {
                StartTripAction?.Invoke(ViewModel.WorkItems?.FirstOrDefault(w => w.WorkItemType == WorkItemType.RouteGroup), false);
            }
        }

        public void ClosePOIJumpListUI()
        {
            EndNavigationJumpListUI();
        }

        /// <summary>
        /// Refreshes the points of interest first, then returns them through ToList as a new list,
        /// so changes to the result do not alter the field's collection.
        /// </summary>
        public List<PointOfInterestEntity> GetPointsOfInterest()
        {
            RefreshPointsOfInterestAction(false, false);

            return pointsOfInterest.ToList();
        }

        public GPSCoordinate GetTruckPosition()
        {
            return locationSettings.CurrentPosition;
        }

        /// <summary>
        /// When the selected text equals the item's site area description, navigation targets the
        /// site area, and otherwise the item itself. isTurnByTurnNavigation decides between the
        /// turn-by-turn actions and NavigateToWorkItem. Nothing happens without a route item that
        /// has valid site area coordinates. Exceptions are broadcast as a notification tagged
        /// "OnItemSelected" instead of propagating.
        /// </summary>
        public void OnItemSelected(string selectedItem)
        {
            try
            {
                var item = (ViewModel.SelectedWorkItem as IRouteItemEntity);
                if (item != null && item.HasValidCustomerSiteAreaCoordinates)
                {
                    var isSameAsVisitAddress = item.CustomerSiteAreaDescription.Equals(selectedItem);
                    if (isTurnByTurnNavigation)
                    {
                        ((isSameAsVisitAddress) ? StartSiteAreaTurnByTurnNavigation : StartTurnByTurnNavigation)?.Invoke();
                    }
                    else
                    {
                        NavigateToWorkItem(item, true, isSameAsVisitAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage(ex, "OnItemSelected"));
            }
        }

        /// <summary>
        /// Clearing the flag makes the next OnItemSelected use NavigateToWorkItem unless the flag
        /// is set again.
        /// </summary>
        public void OnDialogDismissed()
        {
            isTurnByTurnNavigation = false;
        }

        /// <summary>
        /// Returns null when the selected work item is not a route visit.
        /// </summary>
        public RouteVisitEntity GetRouteVisit()
        {
            return ViewModel.SelectedWorkItem as RouteVisitEntity;
        }
    }
}
