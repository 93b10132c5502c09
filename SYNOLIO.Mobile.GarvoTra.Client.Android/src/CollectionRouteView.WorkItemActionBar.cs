/*
 * Builds the work-item action bar on the collection route screen and keeps the work-item list
 * selection, the scroll position and the numbered closest-visit toggle in step with the view
 * model. ConfigureWorkItemActionBar clears WorkItemsActionBar and fills it by one of two paths.
 * Datapoints routes that have configured buttons get up to five of them, ordered by priority.
 * Every other route gets a fixed set of accept, optional reject, report problem and open buttons.
 * Each click handler first copies the current ViewModel.SelectedWorkItem into ActionedWorkItemId
 * and ActionedWorkItemType, then hands off to the view model, to a dialog or to an action
 * delegate. Selection changes go through OnSelectedWorkItemChanged and OnToggleClosestVisits,
 * which both end in UpdateClosestToggleButton.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems;
using SYNOLIO.Mobile.Client.Android.Animation;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.RecyclerView;
using SYNOLIO.Mobile.GarvoTra.Client.Collection;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Mapping;
using SYNOLIO.Mobile.Mapping.Android;
using SYNOLIO.Mobile.Security;
using AndroidX.Fragment.App;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Java.Util;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Color = Android.Graphics.Color;
using Console = System.Console;
using IList = System.Collections.IList;
using IMarker = SYNOLIO.Mobile.Entity.Mapping.IMarker;
using IView = SYNOLIO.Mobile.Client.View.IView;
using Orientation = Android.Widget.Orientation;
using RequirementLevelEnum = SYNOLIO.Mobile.Entity.RequirementLevelEnum;
using Timer = System.Threading.Timer;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>,
        ICollectionRouteView,
        IView,
        ITruckMovingDialog,
        ILoadingDialog,
        IMapLifts,
        AdapterView.IOnItemSelectedListener,
        SYNOLIO.Mobile.Client.Android.Widgets.MessageTickerFragment.IMessageTickerFragmentContext,
        Collection.Fragments.NavigationJumpListDialog.INavigationJumpListDialogContext,
        IHardwareSummaryFragmentContext,
        Collection.Fragments.ManualLiftDialog.IManualLiftDialogContext,
        Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen,
        Dialog.RejectRouteDialog.IRejectRouteDialogContext,
        Dialog.StartWarningDialog.IAgreeWarningMessageContext,
        Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext,
        Dialog.StartRouteDialog.IConfirmStartRouteContext,
        Dialog.AgreeDialog.IAgreeContext,
        Collection.Fragments.POINavigationJumpListDialog.IPOINavigationJumpListDialogContext,
        Dialog.SelectableListDialog.ISelectableListDialogContext,
        Dialog.SerialNumberDialog.ISerialNumberDialogContext,
        global::Android.Views.View.IOnClickListener,
        global::Android.Gms.Maps.IOnMapReadyCallback
    {
        /// <summary>
        /// Selects the given position in the adapter, scrolls the list to it and refreshes the
        /// toggle from the adapter's SelectedPosition.
        /// </summary>
        private void CheckWorkItemListValues(WorkItemListAdapter adapter, ExtendedRecyclerView list, int selectedPosition)
        {
            adapter.SelectedPosition = selectedPosition;
            list.ScrollToPosition(selectedPosition);
            UpdateClosestToggleButton(adapter.SelectedPosition);
        }

        /// <summary>
        /// Clears the selection with -1, a value UpdateClosestToggleButton treats as out of range,
        /// so the toggle is hidden.
        /// </summary>
        private void UncheckWorkItemListValues(WorkItemListAdapter adapter, ExtendedRecyclerView list)
        {
            adapter.SelectedPosition = -1;

            // Capture is disabled only when no route item is held in selectedRouteItem and a
            // camera container exists.
            if (selectedRouteItem == null && cameraContainer != null)
            {                
                cameraCaptureButton.Enabled = false;
            }

            UpdateClosestToggleButton(adapter.SelectedPosition);
        }

        /// <summary>
        /// Shows the selected item's 1-based position on the toggle. This happens only on the
        /// AllVisits or ClosestVisit tab, with no active route group, and for a position in [0,
        /// toggleCount). For example, position 2 with toggleCount 5 shows "3". Position 5, or -1
        /// from a cleared selection, hides it.
        /// </summary>
        private void UpdateClosestToggleButton(int selectedPosition)
        {
            if (toggleClosestVisitsView != null)
            {
                if ((ViewModel.SelectedTab.Equals(Client.Collection.Route.SelectedTab.AllVisits) ||
                     ViewModel.SelectedTab.Equals(Client.Collection.Route.SelectedTab.ClosestVisit)) &&
                    ActiveRouteGroup == null)
                {
                    if (selectedPosition >= 0 && selectedPosition < toggleCount)
                    {
                        toggleClosestVisitsView.Text = (selectedPosition + 1).ToString();
                        toggleClosestVisitsView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        toggleClosestVisitsView.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    toggleClosestVisitsView.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Moves the selection to the next presented item and wraps to the first. With toggleCount
        /// 3, position 2 fails 2 + 1 &lt; 3 and goes back to 0. A cleared position of -1 also
        /// starts at 0.
        /// </summary>
        private void OnToggleClosestVisits(object sender, System.EventArgs e)
        {
            var nextIndex = workItemListAdapter.SelectedPosition;

            if (nextIndex >= 0 && nextIndex + 1 < toggleCount)
            {
                nextIndex = nextIndex + 1;
            }
            else
            {
                nextIndex = 0;
            }
            // Guards against toggleCount being larger than the presented list. An empty list
            // returns below without changing the selection.
            if (nextIndex > ViewModel.PresentedWorkItems.Count - 1)
            {
                nextIndex = 0;
            }

            if (ViewModel.PresentedWorkItems.Count == 0)
            {
                return;
            }

            // Any open marker info window is closed before the selection moves to the new item.
            HideMapMarkerInfoWindow();
            ViewModel.SelectedWorkItem = ViewModel.PresentedWorkItems[nextIndex];

            // Only in portrait, list refreshes are turned off and the new item is also kept in
            // selectedRouteItem, the field UncheckWorkItemListValues checks.
            if (!IsLandscapeMode)
            {
                IsRefreshListDisabled = true;
                selectedRouteItem = ViewModel.SelectedWorkItem;
            }

            // The toggle is refreshed with the computed index rather than by reading the adapter
            // back.
            UpdateClosestToggleButton(nextIndex);
        }

        /// <summary>
        /// Looks up a route item marker by work item id and type, or null if none matches. Every
        /// element of routeItemMarkers is cast to RouteItemEntityMapMarker, so any other marker
        /// type in the list throws. Parent lookups compare the integer ParentMarkerId. Other
        /// lookups compare MarkerId with a built string, so id 42 matches
        /// "RouteItemEntityMapMarker_42".
        /// </summary>
        private IMarker FindMapMarkerById(int markerId, WorkItemType markerType, bool isParent = false)
        {
            IMarker result = null;

            if (isParent)
            {
                result = routeItemMarkers.FirstOrDefault(x => ((RouteItemEntityMapMarker)x).ParentMarkerId == markerId && ((RouteItemEntityMapMarker)x).ParentMarkerType.Equals(markerType));
            }
            else
            {
                result = routeItemMarkers.FirstOrDefault(x => ((RouteItemEntityMapMarker)x).MarkerId == ("RouteItemEntityMapMarker_" + markerId.ToString()) && ((RouteItemEntityMapMarker)x).MarkerType.Equals(markerType));
            }

            if (result != null)
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Forwards the selected work item and the button's id to ViewModel.ActionButtonClicked.
        /// </summary>
        private async Task ActionBarWork(WorkItemActionBarButtonEntity workItemActionBarButton)
        {
            await ViewModel.ActionButtonClicked(ViewModel.SelectedWorkItem, workItemActionBarButton.WorkItemActionBarButtonId);
        }

        /// <summary>
        /// Rebuilds the action bar from scratch. It is safe to call again whenever the
        /// configuration or orientation changes, because existing views are removed first.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S138:Functions should not have too many lines of code", Justification = "<Pending>")]
        public void ConfigureWorkItemActionBar()
        {
            if (WorkItemsActionBar != null)
            {
                // Each button gets layout weight 1, so the bar has six equal slots. Five
                // configured buttons plus the report problem button fill it exactly, while the
                // fixed set uses three or four slots.
                WorkItemsActionBar.WeightSum = 6;
                WorkItemsActionBar.RemoveAllViews();

                Orientation workItemActionBarOrientation;
                // The bar runs along the screen's short side. ConfigureWorkItemActionBarButton
                // sizes buttons by weight along whichever axis is chosen here.
                if (IsLandscapeMode)
                {
                    workItemActionBarOrientation = Orientation.Vertical;
                }
                else
                {
                    workItemActionBarOrientation = Orientation.Horizontal;
                }

                if (Route.RouteSpecification == RouteSpecification.Datapoints && WorkItemActionBarButtons != null && WorkItemActionBarButtons.Any())
                {
                    // We're running on the configurable action bar, so we need to add up to 5 buttons

                    for (var i = 0; i < 5; i++)
                    {
                        // Sorting on Priority == 0 puts false before true, so nonzero priorities
                        // come first in ascending order and priority 0 comes last. For example,
                        // priorities {0, 2, 1} give 1, 2, 0. ElementAtOrDefault returns null past
                        // the end, so with fewer than five buttons the remaining iterations add
                        // nothing.
                        var workItemActionBarButton = WorkItemActionBarButtons.OrderBy(x => x.Priority == 0)
                            .ThenBy(x => x.Priority)
                            .ElementAtOrDefault(i);

                        if (workItemActionBarButton != null)
                        {
                            // Checks whether the rejections list contains this button's reject
                            // reason id.
                            var reject = ViewModel.RouteItemRejections.HasRejectReasonOfId(workItemActionBarButton?.RejectReasonId);

                            // Reject-reason buttons are added only when their reason exists; every
                            // other action type is always added.
                            if (!workItemActionBarButton.ButtonActionType.Equals(WorkItemActionBarButtonEntity.ActionType.ActiveRejectReason) || reject)
                            {
                                var button = ConfigureWorkItemActionBarButton(RouteActionButtonIconHelper.GetIcon(workItemActionBarButton.ButtonIconName),
                                RouteActionButtonIconHelper.GetButtonColour(workItemActionBarButton.ButtonActionType), workItemActionBarOrientation,
                                workItemActionBarButton.ButtonIconName, workItemActionBarButton.ButtonActionType);

                                // The button and its entity are declared inside the loop body, so
                                // each handler captures its own pair.
                                button.Click +=  async (sender, e) =>
                                {
                                    // When AnimateClick returns false the click is dropped.
                                    if (!AnimateClick(button))
                                        return;

                                    // The ids come from the selection at click time, not from the
                                    // moment the bar was built.
                                    ActionedWorkItemId = ViewModel.SelectedWorkItem.WorkItemId;
                                    ActionedWorkItemType = ViewModel.SelectedWorkItem.WorkItemType;

                                    // A successful completion on a Job goes straight to the view
                                    // model, even if the button is set to take a photo.
                                    if (ActionedWorkItemType == WorkItemType.Job && workItemActionBarButton.ButtonActionType.Equals(WorkItemActionBarButtonEntity.ActionType.CompletedSuccessfully))
                                    {
                                        await ActionBarWork(workItemActionBarButton);
                                    }
                                    else
                                   if (workItemActionBarButton.TakePhoto ||
                                            (workItemActionBarButton.ButtonActionType.Equals(WorkItemActionBarButtonEntity.ActionType.ActiveRejectReason) && GarvoTraConfigurationCollection.Instance.CollectionRouteVisitAutoCaptureOnReject))
                                    {
                                        CheckForPhotoCountAction?.Invoke(false);

                                        // A live capture is used only while the camera layout is
                                        // showing and fewer than 3 images exist. Otherwise the
                                        // gallery or reject fallback runs.
                                        if (cameraLayout != null && cameraLayout.Visibility != ViewStates.Gone && WorkItemImagesCount < 3)
                                        {
                                            ActionButtonSelected?.Invoke(workItemActionBarButton.WorkItemActionBarButtonId);
                                            CapturePicture(false);
                                        }
                                        else
                                        {

                                            // The toast only informs the user; the gallery or
                                            // reject step below still runs afterwards.
                                            if (WorkItemImagesCount >= ViewModel.SelectedWorkItem.GetPhotoLimit())
                                            {
                                                this.ShowToast(Resources.GetString(Client.Android.Resource.String.CaptureImageModal_MaxImagesReachedError), IToastDuration.Short, IToastType.Info);
                                            }

                                            // Completion buttons open the gallery with their
                                            // button id. Any other button rejects the item with
                                            // the button's own reject reason.
                                            if (workItemActionBarButton.ButtonActionType.Equals(WorkItemActionBarButtonEntity.ActionType.CompletedSuccessfully))
                                            {
                                                OpenGalleryAction?.Invoke(workItemActionBarButton.WorkItemActionBarButtonId);
                                            }
                                            else
                                            {
                                                ViewModel.RejectRouteItem(ViewModel.SelectedWorkItem, false, workItemActionBarButton.RejectReasonId);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await ActionBarWork(workItemActionBarButton);
                                    }
                                };

                                WorkItemsActionBar.AddView(button);

                                // Add always report a problem / mark as incomplete button for priority 1, regardless of chosen colour
                                // Only add this button if it is the highest priority buttons, so at 1
                                if (workItemActionBarButton.Priority == 1)
                                {
                                    CreateReportProblemButton(workItemActionBarOrientation);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The multi-button action bar is not turned on, so we need to show the "Accept" (currently Apply) and "Reject" buttons

                    var acceptButton = ConfigureWorkItemActionBarButton(RouteActionButtonIconHelper.GetIcon(WorkItemActionBarButtonEntity.IconName.Complete),
                        Resource.Drawable.ready_to_collect_capture_button, workItemActionBarOrientation, WorkItemActionBarButtonEntity.IconName.Complete,
                        WorkItemActionBarButtonEntity.ActionType.CompletedSuccessfully);

                    // Fixed-mode accept handler. It returns when nothing is selected or when
                    // AnimateClick returns false. Work item types other than Visit and Job only
                    // record the actioned ids.
                    acceptButton.Click +=  async (sender, e) =>
                    {
                        // Disable button when card list is not rendered
                        if (ViewModel.SelectedWorkItem == null || !AnimateClick(acceptButton))
                            return;

                        ActionedWorkItemId = ViewModel.SelectedWorkItem.WorkItemId;
                        ActionedWorkItemType = ViewModel.SelectedWorkItem.WorkItemType;

                        switch (ViewModel.SelectedWorkItem.WorkItemType)
                        {
                            case WorkItemType.Visit:
                                var selectedWorkItem = (RouteVisitEntity)ViewModel.SelectedWorkItem;

                                // The lift prompt applies only when the route does not use lift
                                // matching confirmation and asks for lifts on completion. The
                                // dialog then opens if quantities are forced or no lift events
                                // were matched.
                                if (selectedWorkItem != null && Route.LiftsMatchingConfirmation == false && Route.PromptForLiftsOnVisitCompletion)
                                {
                                    if (Route.ForceQuantityConfirmation || selectedWorkItem.MatchedLiftEvents.Equals(0))
                                    {
                                        // The visit is not completed here; the method returns once
                                        // the manual lift dialog is shown.
                                        ShowManualLiftDialog(selectedWorkItem, defaultUOM);
                                        return;
                                    }
                                }

                                // In every other case the visit is completed directly with true.
                                await ViewModel.CompleteRouteItem(ActionedWorkItemId, ActionedWorkItemType, true);

                                return;
                            case WorkItemType.Job:

                                // With quick complete enabled, a job is completed directly only
                                // when every work item on the route is a job. Otherwise it falls
                                // through and opens the item.
                                var isSerialNumberDialog = ApplicationManager.Instance.GetConfiguration().IsQuickCompleteJobEnabled;
                                if (isSerialNumberDialog)
                                {
                                    if (ViewModel.WorkItems.All(w => w is RouteJobEntity))
                                    {
                                        await ViewModel.CompleteRouteItem(ViewModel.SelectedWorkItem.WorkItemId, WorkItemType.Job, true);
                                        return;
                                    }
                                }

                                OpenRouteItem?.Invoke(ActionedWorkItemId, ActionedWorkItemType);

                                return;
                        }
                    };

                    WorkItemsActionBar.AddView(acceptButton);

                    // The reject button needs a default reject reason and an ERP identifier equal
                    // to TOWER_IDENTIFIER, compared case-insensitively through ToLower.
                    var showRejectButton = ViewModel.RouteItemRejections.DefaultRejectReason != null;

                    if (showRejectButton && ViewModel.SystemConfiguration.ERPIdentifier.ToLower() == TOWER_IDENTIFIER.ToLower())
                    {
                        var rejectButton = ConfigureWorkItemActionBarButton(RouteActionButtonIconHelper.GetIcon(WorkItemActionBarButtonEntity.IconName.Cancel), Resource.Drawable.cancel_red,
                            workItemActionBarOrientation, WorkItemActionBarButtonEntity.IconName.Cancel, WorkItemActionBarButtonEntity.ActionType.ActiveRejectReason);

                        rejectButton.Click += (sender, e) =>
                        {
                            // The return here happens when AnimateClick returns false, the same as
                            // in the accept and configurable button handlers.
                            if (!AnimateClick(rejectButton))
                                return;

                            ActionedWorkItemId = ViewModel.SelectedWorkItem.WorkItemId;
                            ActionedWorkItemType = ViewModel.SelectedWorkItem.WorkItemType;

                            // With auto-capture on reject, the handler only calls
                            // CapturePicture(true) and does not call RejectRouteItem itself.
                            if(GarvoTraConfigurationCollection.Instance.CollectionRouteVisitAutoCaptureOnReject)
                            {
                                CapturePicture(true);
                                return;
                            }
                            ViewModel.RejectRouteItem(ViewModel.SelectedWorkItem, true);
                        };

                        WorkItemsActionBar.AddView(rejectButton);
                    }

                    // Report problem and open are always added in fixed mode, after accept and the
                    // optional reject.
                    CreateReportProblemButton(workItemActionBarOrientation);

                    CreateOpenButton(workItemActionBarOrientation);
                }

                // The enabled state of the new buttons is applied only after they have all been
                // added.
                SetWorkItemActionBarState();

                // actionBarNeedsCamera is only ever set to true here, when any configured button
                // takes a photo; it is never cleared.
                if (WorkItemActionBarButtons != null)
                {
                    if (WorkItemActionBarButtons.Any(x => x.TakePhoto))
                    {
                        actionBarNeedsCamera = true;
                    }
                }
            }
        }

        /// <summary>
        /// True only when quick complete is on and the selection is a RouteJobEntity. Neither
        /// signature requirement and the disposal requirement may be HideControl. The job type must
        /// not be Open, SwapAndRemove, UnscheduledSwap or UnscheduledExchange, and asset tracking
        /// by serial or tag must be off.
        /// </summary>
        bool IsQuickAcceptJobEnabledWithCriteria()
        {
            if (ApplicationManager.Instance.GetConfiguration().IsQuickCompleteJobEnabled && ViewModel.SelectedWorkItem != null)
            {
                RouteJobEntity job = ViewModel.SelectedWorkItem as RouteJobEntity;
                if (job != null && job.DriverSignatureRequirement != RequirementLevelEnum.HideControl &&
                job.CustomerSignatureRequirement != RequirementLevelEnum.HideControl &&
                job.JobType != Entity.JobType.Open &&
                job.JobType != Entity.JobType.SwapAndRemove &&
                job.JobType != Entity.JobType.UnscheduledSwap &&
                job.JobType != Entity.JobType.UnscheduledExchange &&
                !job.IsAssetTrackingUsingSerialOrTagEnabled &&
                job.DisposalRequirementLevel != RequirementLevelEnum.HideControl)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the button that opens the selected route item. Clicks are throttled: Clickable is
        /// cleared, and an animation with no property changes runs for MinClickInterval and acts as
        /// a timer whose end listener turns Clickable back on.
        /// </summary>
        void CreateOpenButton(Orientation workItemActionBarOrientation)
        {
            var openOverflowButton = ConfigureWorkItemActionBarButton(Resource.Drawable.Ic_navigation_jump_list_black_24dp,
                        Resource.Drawable.accent_blue, workItemActionBarOrientation, WorkItemActionBarButtonEntity.IconName.Open,
                        WorkItemActionBarButtonEntity.ActionType.Open);

            openOverflowButton.Click += (sender, e) =>
            {
                if (!openOverflowButton.Clickable)
                    return;

                openOverflowButton.Clickable = false;
                openOverflowButton.Animate()
                    .SetStartDelay(0)
                    .SetDuration(MinClickInterval)
                    .SetListener(new AnimatorListener { OnEnd = a => { openOverflowButton.Clickable = true; } })
                    .Start();

                // Unlike the accept handler, this one does not check for a null selection before
                // reading the ids.
                ActionedWorkItemId = ViewModel.SelectedWorkItem.WorkItemId;
                ActionedWorkItemType = ViewModel.SelectedWorkItem.WorkItemType;

                OpenRouteItem?.Invoke(ActionedWorkItemId, ActionedWorkItemType);
            };

            WorkItemsActionBar.AddView(openOverflowButton);
        }

        /// <summary>
        /// Adds the yellow report problem button, throttled the same way as the open button. It
        /// rejects the selected item with false and no reject reason id.
        /// </summary>
        void CreateReportProblemButton(Orientation workItemActionBarOrientation)
        {
            var rejectOverflowButton = ConfigureWorkItemActionBarButton(Resource.Drawable.Ic_report_problem_black_24dp,
                Resource.Drawable.incomplete_yellow, workItemActionBarOrientation, WorkItemActionBarButtonEntity.IconName.None,
                WorkItemActionBarButtonEntity.ActionType.ActiveRejectReason);

            rejectOverflowButton.Click += (sender, e) =>
            {
                if (!rejectOverflowButton.Clickable)
                    return;

                rejectOverflowButton.Clickable = false;
                rejectOverflowButton.Animate()
                    .SetStartDelay(0)
                    .SetDuration(MinClickInterval)
                    .SetListener(new AnimatorListener { OnEnd = a => { rejectOverflowButton.Clickable = true; } })
                    .Start();

                ActionedWorkItemId = ViewModel.SelectedWorkItem.WorkItemId;
                ActionedWorkItemType = ViewModel.SelectedWorkItem.WorkItemType;

                ViewModel.RejectRouteItem(ViewModel.SelectedWorkItem, false);
            };

            WorkItemsActionBar.AddView(rejectOverflowButton);
        }

        /// <summary>
        /// Creates one action bar button with padding, an accessibility description and its action
        /// type.
        /// </summary>
        private WorkItemActionBarImageButton ConfigureWorkItemActionBarButton(int imageResourceId, int backgroundResourceId, Orientation parentLayoutOrientation, WorkItemActionBarButtonEntity.IconName iconDescription,
            WorkItemActionBarButtonEntity.ActionType actionType)
        {
            var v = new WorkItemActionBarImageButton(this);

            v.SetImageResource(imageResourceId);
            v.SetBackgroundResource(backgroundResourceId);
            v.SetPadding(32, 16, 32, 16);
            // The description is the enum member name, for example "Complete", or "None" for the
            // report problem button.
            v.ContentDescription = iconDescription.ToString();
            v.ActionType = actionType;

            // The button takes zero size along the bar's axis and weight 1, so it gets one sixth
            // of the bar's length against WeightSum 6.
            if (parentLayoutOrientation.Equals(Orientation.Horizontal))
            {
                v.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1F);
            }
            else if (parentLayoutOrientation.Equals(Orientation.Vertical))
            {
                v.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, 0, 1F);
            }

            return v;
        }

        /// <summary>
        /// Brings the list and action bar in line with the view model's selection. The adapter
        /// position and the scroll come from SelectedWorkItemPosition, and the action bar state is
        /// refreshed for every change.
        /// </summary>
        private void OnSelectedWorkItemChanged()
        {
            LogUiEvent(null, 5903, nameof(OnSelectedWorkItemChanged));
            int selectedPosition = ViewModel.SelectedWorkItemPosition;

            workItemListAdapter.SelectedPosition = selectedPosition;

            if (WorkItemsListView != null)
            {
                WorkItemsListView.ScrollToPosition(workItemListAdapter.SelectedPosition);
            }

            SetWorkItemActionBarState();

            // An IRouteItemEntity updates the toggle, the site area route and turn-by-turn. A null
            // selection hides the toggle and turn-by-turn. Any other non-null item type changes
            // neither.
            IRouteItemEntity selectedWorkItem = ViewModel.SelectedWorkItem as IRouteItemEntity;

            if (selectedWorkItem != null)
            {
                UpdateClosestToggleButton(selectedPosition);
                SetSiteAreaRoute(selectedWorkItem);
                // Turn-by-turn is shown only for valid coordinates, with navigation enabled and
                // the turn-by-turn image present.
                SetTurnByTurnVisibility(selectedWorkItem.HasValidCoordinates && enableNavigation && turnByTurnImage != null);
            }
            else if (ViewModel.SelectedWorkItem == null)
            {
                if (toggleClosestVisitsView != null)
                {
                    toggleClosestVisitsView.Visibility = ViewStates.Gone;
                }

                SetTurnByTurnVisibility(false);
            }

            // These two calls run for every selection, including a null one.
            ShowOrHideSafetySurveyLayout();
            ForceUiRefresh();
        }
    }
}
