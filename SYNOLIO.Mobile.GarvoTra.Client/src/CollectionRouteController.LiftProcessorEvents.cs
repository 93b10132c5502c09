/*
 * Connects this controller to the shared lift processor's hardware events and handles each one. An
 * automatic match reloads and re-presents the work items, then runs auto-completion. A manual
 * match pauses proximity updates and opens the manual-match modal with the matchable visits. The
 * other handlers refresh the hardware summary, queue visits for auto-completion, show toasts, and
 * add or remove lifts in the view. SetLiftProcessorHelperEvents must run before any of these
 * handlers can fire.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Security;
using GarvoTra.Server.Wcf.ServiceReference;
using Autofac;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks.Sources;
using System.Timers;
using System.IO.Compression;
using Newtonsoft.Json.Linq;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using System.ServiceModel.Channels;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// Set default behaviours for hardware events
        /// </summary>
        private void SetLiftProcessorHelperEvents()
        {

            // This call comes before the subscriptions. Each += adds another subscription, so
            // calling this method again makes each handler run once more per event unless
            // ClearProcessor drops earlier subscribers.
            LiftProcessorHelper.Instance.ClearProcessor();
            LiftProcessorHelper.Instance.OnLiftMatchMade += HandleLiftMatchMade;
            LiftProcessorHelper.Instance.OnManualMatch += HandleManualMatch;
            LiftProcessorHelper.Instance.UpdateHardwareSummary += HandleUpdateHardwareSummary;
            LiftProcessorHelper.Instance.OnAutoComplete += HandleAutoComplete;
            LiftProcessorHelper.Instance.DisplayMessage += HandleDisplayMessage;
            LiftProcessorHelper.Instance.ConsecutiveNoMatchedLiftCountEvent += OnHWServicesConsecutiveNoMatchedLiftCountEvent;
            LiftProcessorHelper.Instance.OnLiftChanged += HandleLiftChanged;
            LiftProcessorHelper.Instance.OnLiftDeleted += HandleLiftDeleted;
        }

        /// <summary>
        /// Handles matchmade
        /// </summary>
        /// <param name="s"></param>
        /// <param name="eventArgs"></param>
        private void HandleLiftMatchMade(object s, System.EventArgs eventArgs)
        {
            // The callback runs after the work items reload, so the view gets the refreshed list
            // before selection and auto-completion happen.
            ReloadWorkItems(async () =>
            {
                await SendWorkItemsToViewAsync();

                if (Route.IsProximityOrderedVisits)
                {
                    // FirstOrDefault gives null when nothing is presented, and that null is then
                    // passed to the view as the selection.
                    SelectedWorkItem = PresentedWorkItems.FirstOrDefault();
                    View.SetSelectedWorkItem(SelectedWorkItem);
                }

                // This runs last, after the view update and selection are done.
                await AutoCompleteVisits();
            });
        }

        private void HandleManualMatch(object s, dynamic liftArgs)
        {

            // stop proximty from being recalculated prior to any manual match
            // resume at OnManualMobileMatchingClosed
            StopProximityThread();

            // The lambda turns the current work items into a list of matchable visits, and those
            // are the visits offered in the modal.
            List<RouteVisitEntity> visits = GetWorkItems<List<RouteVisitEntity>>(workItems => workItems.GetMatchableVisits().ToList());

            if (Route.IsProximityOrderedVisits)
            {
                // Apply any existing proximity info to the modal to ensure manual matches display this info
                List<RouteVisitEntity> presentedVisits = PresentedWorkItems.OfType<RouteVisitEntity>().ToList();
                foreach (RouteVisitEntity visit in visits)
                {
                    // Visits are paired by RouteVisitId. This is a linear search of the presented
                    // list for each matchable visit.
                    RouteVisitEntity v = presentedVisits.FirstOrDefault(x => x.RouteVisitId == visit.RouteVisitId);
                    // Only visits that are also presented take a proximity value. A null value
                    // sorts as double.MaxValue, so visits at 40 m and 120 m come before an
                    // unmeasured one, and ties fall back to Position, then id.
                    if (v != null)
                        visit.ProximityMeters = v.ProximityMeters;
                }

                // by default, the stop without lifts will have been sorted to the top of the modal
                // and the items with lifts at the bottom
                // therefore override those defaults and sort by proximity
                visits = visits.OrderBy(v => v.ProximityMeters.GetValueOrDefault(double.MaxValue))
                               .ThenBy(x => x.Position)
                               .ThenBy(v => v.GetId())
                               .ToList();
            }

            // SelectedLifts always holds exactly one item, the lift event read from the dynamic
            // args.
            var args = new Dictionary<string, object>
            {
                {"Route", Route},
                {"Visits", visits },
                {"SelectedLifts",  new List<LiftEventEntity>{liftArgs.LiftEvent} }
            };

            // For proximity routes, or a selected suggestion with no prior match, the visit with
            // the selected work item's id is preselected. If none matches, SelectedVisit is still
            // added, with a null value.
            if (Route.IsProximityOrderedVisits
                || (SelectedWorkItem?.WorkItemType == WorkItemType.Suggestion
                    && Route.LastMatchedRouteVisit == null))
            {
                // Open Manual Match with closest visit selected
                args.Add("SelectedVisit", visits.FirstOrDefault(x => x.WorkItemId == SelectedWorkItem?.WorkItemId));
            }
            else if (Route.LastMatchedRouteVisit != null)
            {
                // Otherwise the last matched visit is preselected. If there is none, the
                // SelectedVisit key is left out entirely.
                args.Add("SelectedVisit", Route.LastMatchedRouteVisit);
            }

            // The modal opens through a broadcast message, and the opened and closed callbacks are
            // passed along with it.
            Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Controller.ShowControllerMessage<LiftEventManualMatchController>(
                    this,
                    args,
                    false,
                    OnManualMobileMatchingOpened,
                    OnManualMobileMatchingClosed));
        }

        /// <summary>
        /// Handles update of hardware information
        /// </summary>
        private void HandleUpdateHardwareSummary(object s, System.EventArgs eventArgs)
        {
            // This is the unit code shown with the stats. It is an empty string when there is no
            // default unit.
            string message = defaultUOM?.Code ?? string.Empty;
            HardwareLiftEventStatisticSummary lifteventStat = GetLiftStatistics();

            VehicleStatistics vehicleStats = vehicleStatsHelper.LoadStatistics();

            // The redraw is skipped only when every compared field equals the last shown snapshot.
            // On the first call the snapshots are null, so it always draws. A change in any field
            // not listed here will not trigger a refresh by itself.
            if (lastLiftEventStatistics != null
                && lastShownVehicleStats != null
                && lastLiftEventStatistics.TotalLiftEvents == lifteventStat.TotalLiftEvents
                && lastLiftEventStatistics.MatchedLiftEvents == lifteventStat.MatchedLiftEvents
                && lastLiftEventStatistics.UnMatchedLiftEvents == lifteventStat.UnMatchedLiftEvents
                && lastLiftEventStatistics.SentLiftEvents == lifteventStat.SentLiftEvents
                && lastLiftEventStatistics.LastIncomingLiftEvent?.LiftEventId == lifteventStat.LastIncomingLiftEvent?.LiftEventId
                && lastShownVehicleStats.CumulativeWeight == vehicleStats.CumulativeWeight
                && lastLiftEventStatistics.ConcurrentUnmatchedLiftCount == lifteventStat.ConcurrentUnmatchedLiftCount)
                return;

            View.UpdateHardwareSummaryViewer(lifteventStat, vehicleStats, message);

            // The snapshots are saved only after drawing, so they always reflect what the view
            // currently shows.
            lastLiftEventStatistics = lifteventStat;
            lastShownVehicleStats = vehicleStats;
        }
        private void HandleAutoComplete(object s, dynamic args)
        {
            // The visit is only queued here; nothing is completed in this handler.
            visitsToAutoComplete.Add(args.RouteVisit);
        }

        /// <summary>
        /// Handle displaying a message to the user
        /// </summary>
        /// <param name="s"></param>
        /// <param name="args"></param>
        private void HandleDisplayMessage(object s, dynamic args)
        {
            // Message is read through dynamic binding, so a null or whitespace message shows no
            // toast.
            if (!string.IsNullOrWhiteSpace(args.Message))
                Toaster.ShowToast(args.Message);
        }

        /// <summary>
        /// Handle liftChanged from MappedLifts page
        /// </summary>
        /// <param name="s"></param>
        /// <param name="args"></param>
        private void HandleLiftChanged(object s, dynamic args)
        {
            // Because the lift is dynamic, the View.Add overload is chosen at run time from the
            // lift's actual type.
            View.Add(args.Lift);
        }

        /// <summary>
        /// Handle liftDeleted from MappedLifts page
        /// </summary>
        /// <param name="s"></param>
        /// <param name="args"></param>
        private void HandleLiftDeleted(object s, dynamic args)
        {
            // Removal uses the same run-time overload choice, based on the lift object passed in.
            View.Remove(args.Lift);
        }
    }
}
