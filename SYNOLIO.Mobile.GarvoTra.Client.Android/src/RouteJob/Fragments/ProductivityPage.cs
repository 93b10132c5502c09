/*
 * Drives the productivity step of a route job: it shows start and end odometer readings, distance,
 * on-site and off-site times and total time, plus a list of timed events with summed durations.
 * OnCreateView inflates and binds the views, shows or hides sections by the data context's
 * requirement and tracking levels, and wires taps to odometer and time dialogs. Refresh
 * recalculates every displayed value from DataContext.RouteJob and writes corrected odometer and
 * time values back to that job. RefreshReviewTimes fills the shared timedEvents list, which
 * ShowSummary then totals, so they must run in that order. IsNextValid blocks leaving the page
 * while a required odometer update is still missing.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public class ProductivityPage : RouteJobDetailsPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductivityPage"/> class.
        /// </summary>
        public ProductivityPage()
        {

        }

        /// <summary>
        /// Bound in OnCreateView and written by Refresh and ShowSummary.
        /// </summary>
        TextView odometerStart, odometerEnd, totalDistance, timeOnSite, timeOffSite, totalTime, totalDrivingTime,
            totalOnSiteTime, totalDisposalTime;
        LinearLayout productivityPageView;
        Button productivityBackButton;
        ListView list { get; set; }

        /// <summary>
        /// Read from the list on each access, so it is null if the list holds no
        /// ReviewTimesAdapter.
        /// </summary>
        private ReviewTimesAdapter adapter => list.Adapter as ReviewTimesAdapter;

        /// <summary>
        /// Shared buffer: RefreshReviewTimes clears and refills it, and ShowSummary sums it, so it
        /// reflects only the latest refresh.
        /// </summary>
        List<TimedEvent> timedEvents = new List<TimedEvent>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var v = inflater.Inflate(Resource.Layout.routejob_productivity, container, false);
            if (v != null)
            {
                var odometerLayout = v.FindViewById<LinearLayout>(Resource.Id.odometer_layout);
                var timeTrackingLayout = v.FindViewById<LinearLayout>(Resource.Id.timetracking_layout2);
                var timeOnOfSiteLayout = v.FindViewById<LinearLayout>(Resource.Id.timeonoffsite_layout);
                odometerStart = v.FindViewById<TextView>(Resource.Id.odometerstart);
                odometerEnd = v.FindViewById<TextView>(Resource.Id.odometerend);
                totalDistance = v.FindViewById<TextView>(Resource.Id.totaldistance);
                timeOnSite = v.FindViewById<TextView>(Resource.Id.timeonsite);
                timeOffSite = v.FindViewById<TextView>(Resource.Id.timeoffsite);
                totalTime = v.FindViewById<TextView>(Resource.Id.totaltime);
               
                // The odometer section is hidden only when capture is NotRequired. The two time
                // layouts below use the same test with opposite results, so exactly one of them is
                // visible.
                odometerLayout.Visibility = DataContext.GetOdometerCaptureRequirementLevel() == RequirementLevelEnum.NotRequired
                    ? ViewStates.Gone
                    : ViewStates.Visible;
                timeOnOfSiteLayout.Visibility = (DataContext.GetTimeTrackingLevel() == TimeTrackingLevel.Extended) ? ViewStates.Visible : ViewStates.Gone;
                timeTrackingLayout.Visibility = (DataContext.GetTimeTrackingLevel() == TimeTrackingLevel.Extended) ? ViewStates.Gone : ViewStates.Visible;
                
                totalDrivingTime = v.FindViewById<TextView>(Resource.Id.driving_time_edit);
                totalOnSiteTime = v.FindViewById<TextView>(Resource.Id.onsite_time_edit);
                totalDisposalTime = v.FindViewById<TextView>(Resource.Id.disposal_time_edit);

                productivityPageView = v.FindViewById<LinearLayout>(Resource.Id.productivityPageView);
                productivityBackButton = v.FindViewById<Button>(Resource.Id.productivityBackButton);

                list = v.FindViewById<ListView>(Resource.Id.times_list);

                // The adapter's callback runs Refresh, so changes made from the list recompute the
                // odometer, time and summary values.
                list.Adapter = new ReviewTimesAdapter(ParentFragment.Activity, () => { Refresh(); });

                if (DataContext?.RouteJob != null)
                {
                    // When the route job exists, the Refresh call at the end of this method
                    // rewrites these texts from the same fields.
                    timeOnSite.Text = DataContext.RouteJob.StartTime?.ToShortTimeString() ?? DateTime.Now.ToShortTimeString();

                    timeOffSite.Text = DataContext.RouteJob.EndTime != null
                        ? DataContext.RouteJob.EndTime.Value.TimeOfDay.ToString()
                        : Resources.GetString(Resource.String.noValuePlaceholder);

                    if (DataContext.RouteJob.StartTime != null && DataContext.RouteJob.EndTime != null)
                    {
                        var timeSpan = (DataContext.RouteJob.EndTime.Value - DataContext.RouteJob.StartTime.Value).StripMilliseconds();
                        totalTime.Text = timeSpan.ToString();
                    }
                }

                // The end-odometer field reuses the same dialog as the start field, with the end
                // flag set.
                odometerStart.Click += (s, e) => ShowOdometerDataDialog(false);
                odometerEnd.Click += (s, e) => ShowOdometerDataDialog(true);
                timeOnSite.Click += (s, e) => ShowTimeOnDialog();
                timeOffSite.Click += (s, e) => ShowTimeOffDialog();
                productivityBackButton.Click += (s, e) => Back();

                var productivityComplete = v.FindViewById<Button>(Resource.Id.productivityCompleteButton);
                productivityComplete.Click += (s, e) => Next();
            }

            // Fills all values once the views are bound and the handlers are wired.
            Refresh();
            return v;
        }

        public override void Refresh()
        {
            if (DataContext?.RouteJob != null)
            {
                // Both readings at zero means nothing has been captured yet, so the start value is
                // seeded from the vehicle odometer and saved on the route job.
                if (DataContext.RouteJob.LastStartOdometerData == 0 && DataContext.RouteJob.LastEndOdometerData == 0)
                {
                    odometerStart.Text = DataContext.RouteJob.VehicleOdometerData.ToString();
                    DataContext.RouteJob.LastStartOdometerData = DataContext.RouteJob.VehicleOdometerData;

                    odometerEnd.Text = string.Empty;
                }
                else
                {
                    odometerStart.Text = DataContext.RouteJob.LastStartOdometerData > 0
                        ? DataContext.RouteJob.LastStartOdometerData.ToString()
                        : DataContext.RouteJob.VehicleOdometerData.ToString();

                    // Saves the vehicle reading as the start value whenever no positive start
                    // value is stored, matching the text shown above.
                    if (DataContext.RouteJob.LastStartOdometerData <= 0)
                    {
                        DataContext.RouteJob.LastStartOdometerData = DataContext.RouteJob.VehicleOdometerData;
                    }

                    odometerEnd.Text = (DataContext.RouteJob.LastEndOdometerData > 0)
                        ? DataContext.RouteJob.LastEndOdometerData.ToString()
                        : string.Empty;
                }

                // Raises the end reading to at least the start reading and saves it, so distance
                // is never negative. For example, start 12000 with end 0 becomes end 12000. This
                // also replaces the empty end text set in the first branch whenever the vehicle
                // reading is positive.
                if (DataContext.RouteJob.LastStartOdometerData > DataContext.RouteJob.LastEndOdometerData)
                {
                    odometerEnd.Text = DataContext.RouteJob.LastStartOdometerData.ToString();
                    DataContext.RouteJob.LastEndOdometerData = DataContext.RouteJob.LastStartOdometerData;
                }

                // Runs after the clamp, so it uses the corrected readings.
                totalDistance.Text = CalculateTotalDistance();

                timeOnSite.Text = DataContext.RouteJob.StartTime?.ToShortTimeString();

                // The lifted comparison is false when either time is null, so a missing EndTime
                // falls through to the placeholder. A start after the end moves the end time up to
                // the start and saves it.
                if (DataContext.RouteJob.StartTime > DataContext.RouteJob.EndTime)
                {
                    timeOffSite.Text = DataContext.RouteJob.StartTime?.ToShortTimeString();
                    DataContext.RouteJob.EndTime = DataContext.RouteJob.StartTime;
                }
                else
                {
                    timeOffSite.Text = DataContext.RouteJob.EndTime == null
                        ? Resources.GetString(Resource.String.noValuePlaceholder)
                        : DataContext.RouteJob.EndTime?.ToShortTimeString();
                }

                // Total time is only rewritten when both times exist; otherwise the previous text
                // stays.
                if (DataContext.RouteJob.StartTime != null && DataContext.RouteJob.EndTime != null)
                {
                    var timeSpan = (DataContext.RouteJob.EndTime.Value - DataContext.RouteJob.StartTime.Value).StripMilliseconds();
                    totalTime.Text = timeSpan.ToString();
                }

                // When the odometer is already updated, the page is read-only, or capture is not
                // Required, the error markers are cleared and validation is skipped.
                if (DataContext.RouteJob.IsOdometerUpdated || IsReadOnly() || DataContext.GetOdometerCaptureRequirementLevel() != RequirementLevelEnum.Required)
                {
                    odometerStart.Error = null;
                    odometerEnd.Error = null;

                    RefreshReviewTimes();
                    ShowSummary();
                    SetReadOnlyMode();
                    return;
                }

                // A start reading below the vehicle's current reading is flagged.
                if (DataContext.RouteJob.LastStartOdometerData < DataContext.RouteJob.VehicleOdometerData)
                {
                    odometerStart.Error = Resources.GetString(Resource.String.ODOMETER_START_INVALID);
                }

                // The end reading must be strictly greater than the start. After the clamp above,
                // the end is never below the start, so this fires whenever the two are equal.
                if (DataContext.RouteJob.LastEndOdometerData <= DataContext.RouteJob.LastStartOdometerData)
                {
                    odometerEnd.Error = Resources.GetString(Resource.String.ODOMETER_END_INVALID);
                }

                // RefreshReviewTimes must come before ShowSummary, because the summary reads the
                // list it fills.
                RefreshReviewTimes();
                ShowSummary();
                SetReadOnlyMode();
            }
        }

        public override bool IsBackValid()
        {
            return true;
        }

        /// <summary>
        /// Returns false before the view exists or without a route job. It passes on the same three
        /// conditions as the early exit in Refresh; otherwise it shows the start-invalid toast,
        /// whichever reading is at fault.
        /// </summary>
        public override bool IsNextValid()
        {
            var routeJob = DataContext?.RouteJob;

            if ((View == null) || (routeJob == null))
                return false;

            if (routeJob.IsOdometerUpdated || IsReadOnly() || DataContext.GetOdometerCaptureRequirementLevel() != RequirementLevelEnum.Required)
                return true;

            ShowToast(Resources.GetString(Resource.String.ODOMETER_START_INVALID), IToastDuration.Long, IToastType.Error);
            return false;
        }

        /// <summary>
        /// The page is read-only when the job has no start time, is not actionable, or belongs to a
        /// read-only route group.
        /// </summary>
        public override bool IsReadOnly()
        {
            return DataContext.RouteJob.StartTime == null || !DataContext.RouteJob.IsActionable ||
                   DataContext.RouteJob.IsRouteGroupReadonly;
        }

        public override void DoPageNextSpecificOperations()
        {
        }

        public override void DoPageBackSpecificOperations()
        {
        }

        protected override void SetReadOnlyMode()
        {
            // Enables or disables the whole productivityPageView subtree as a unit.
            ReadOnlyModeHelper.EnableDisablePage(productivityPageView, IsReadOnly());
        }

        /// <summary>
        /// Opens the odometer dialog prefilled with the last stored reading, or the vehicle reading
        /// when that is 0, along with the original value and the end flag. The fragment tag tells
        /// the start and end dialogs apart.
        /// </summary>
        private void ShowOdometerDataDialog(bool isEndOdometer)
        {
            if (DataContext?.RouteJob != null)
            {
                if (isEndOdometer)
                {
                    var currentEndOdometerData = DataContext.RouteJob.LastEndOdometerData != 0
                        ? DataContext.RouteJob.LastEndOdometerData
                        : DataContext.RouteJob.VehicleOdometerData;

                    var endOdometerDialog = RouteJobOdometerDialog.NewInstance(ParentFragment.Activity, currentEndOdometerData, DataContext.RouteJob.OriginalEndOdometerData, true);

                    endOdometerDialog.Show(ParentFragment.Activity.SupportFragmentManager, "EndRouteJobOdometerDialog");
                }
                else
                {
                    var currentStartOdometerData = DataContext.RouteJob.LastStartOdometerData != 0
                        ? DataContext.RouteJob.LastStartOdometerData
                        : DataContext.RouteJob.VehicleOdometerData;

                    var startOdometerDialog = RouteJobOdometerDialog.NewInstance(ParentFragment.Activity, currentStartOdometerData, DataContext.RouteJob.OriginalStartOdometerData, false);

                    startOdometerDialog.Show(ParentFragment.Activity.SupportFragmentManager, "StartRouteJobOdometerDialog");
                }
            }
        }

        private void ShowTimeOnDialog()
        {
            if (DataContext?.RouteJob != null)
            {
                var timeOnDialog = RouteJobTimeOnDialog.NewInstance(ParentFragment.Activity, DataContext.RouteJob.StartTime);
                timeOnDialog.Show(ParentFragment.Activity.SupportFragmentManager, "TimeOnDialog");
            }
        }

        private void ShowTimeOffDialog()
        {
            if (DataContext?.RouteJob != null)
            {
                // The time-off dialog also receives the start time along with the end time.
                var timeOnDialog = RouteJobTimeOffDialog.NewInstance(ParentFragment.Activity, DataContext.RouteJob.StartTime, DataContext.RouteJob.EndTime);
                timeOnDialog.Show(ParentFragment.Activity.SupportFragmentManager, "TimeOffDialog");
            }
        }

        private string CalculateTotalDistance()
        {
            return DataContext.RouteJob.CalculateTotalDistance();
        }

        /// <summary>
        /// Keeps only Loading, StopDriving, PreStart and Driving events. Clearing first stops
        /// repeated refreshes from adding duplicates. The list's height is then resized to fit its
        /// children.
        /// </summary>
        private void RefreshReviewTimes()
        {
            timedEvents.Clear();
            var results = DataContext.RouteJob.TimedEvents.Where((TimedEvent timeEvent) => timeEvent.EventType == EventEntityTypeEnum.Loading || 
            timeEvent.EventType == EventEntityTypeEnum.StopDriving || timeEvent.EventType == EventEntityTypeEnum.PreStart || timeEvent.EventType == EventEntityTypeEnum.Driving);
            timedEvents.AddRange(results);
            adapter.SetItems(timedEvents);
        
            ListViewHelper.SetListViewHeightBasedOnChildren(list);
          
        }

        private void ShowSummary()
        {
            TimeSpan totalTimeOnSite = new TimeSpan();
            TimeSpan totalTimeDriving = new TimeSpan();
            TimeSpan totalTimeDisposalTime = new TimeSpan();
            foreach (var @event in timedEvents)
            {
                if (@event.IgnoreEvent)
                {
                    continue;
                }
                // Year 1 marks an unset end, so an open event is measured up to now.
                DateTime endTime = @event.EndTime.Year != 1 ? @event.EndTime.ToLocalTime() : DateTime.Now.ToLocalTime();
                EventEntityTypeEnum eventType = @event.EventType;
                switch (eventType)
                {
                    case EventEntityTypeEnum.Scanning:
                    case EventEntityTypeEnum.SecondaryOrder:
                        continue;
                    case EventEntityTypeEnum.Loading:
                        // Both ends are rounded up to whole minutes before subtracting. For
                        // example, a start of 10:00:20 becomes 10:01 and an end of 10:05:40
                        // becomes 10:06, giving 5 minutes.
                        totalTimeOnSite += endTime.Ceil(new TimeSpan(0, 1, 0)).Subtract(@event.StartTime.ToLocalTime().Ceil(new TimeSpan(0, 1, 0))).StripMilliseconds();
                        continue;
                    case EventEntityTypeEnum.StopDriving:
                    case EventEntityTypeEnum.Driving:
                        totalTimeDriving += endTime.Ceil(new TimeSpan(0, 1, 0)).Subtract(@event.StartTime.ToLocalTime().Ceil(new TimeSpan(0, 1, 0))).StripMilliseconds();
                        continue;
                    // PreStart breaks out of the switch into the disposal total below; every other
                    // case continues to the next event.
                    case EventEntityTypeEnum.PreStart:
                        break;
                    default:
                        continue;
                }
                totalTimeDisposalTime += endTime.Ceil(new TimeSpan(0, 1, 0)).Subtract(@event.StartTime.ToLocalTime().Ceil(new TimeSpan(0, 1, 0))).StripMilliseconds();
            }
            // The format writes hours and minutes, with the colon escaped as a literal.
            totalOnSiteTime.Text = totalTimeOnSite.ToString("hh\\:mm");
            totalDrivingTime.Text = totalTimeDriving.ToString("hh\\:mm");
            totalDisposalTime.Text = totalTimeDisposalTime.ToString("hh\\:mm");
        }
    }
}
