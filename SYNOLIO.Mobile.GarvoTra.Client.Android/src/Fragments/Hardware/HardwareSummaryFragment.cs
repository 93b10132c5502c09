/*
 * Displays lift-event counts, cumulative weight, the stoplist version and the connection state of
 * the hardware services, all pushed in by the host activity through the public setters.
 * SetStatistics caches the summary, vehicle stats and unit, toggles the wake-up row and calls
 * FillStatistics, which writes the values on the UI thread. OnResume calls FillStatistics again,
 * so the cached values reappear after the view is rebuilt. The connection icon depends on two
 * pieces of state, the last connection status and the running flag from the last hardware status,
 * and SetConnectionStatus reruns whenever either changes. The host activity has to implement
 * IHardwareSummaryFragmentContext, which receives matched and unmatched clicks and error
 * broadcasts.
 */
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Broadcast.Notification;
using AndroidX.Fragment.App;
using System;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.HardwareIntegration;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware
{
    using View = global::Android.Views.View;
    public class HardwareSummaryFragment : AndroidX.Fragment.App.Fragment
    {
        public const string FragmentKey = "HardwareSummaryFragment";
        private const string StateKey = FragmentKey;

        /// <summary>
        /// Last summary passed to SetStatistics; until then it is null, which makes FillStatistics
        /// do nothing and keeps the count rows from reacting to clicks.
        /// </summary>
        private HardwareLiftEventStatisticSummary hardwareLiftEventStatisticSummary;
        private VehicleStatistics vehicleStats;
        private string defaultUOM;

        /// <summary>
        /// Both fields feed SetConnectionStatus; hwsRunningOk starts false, so a Connected status
        /// shows the warning icon until a hardware status reports running.
        /// </summary>
        private HardwareServicesConnectionStatus hwConnectionStatus;
        private bool hwsRunningOk;

        // Local cached UI bits we use in methods
        private LinearLayout llWakeUpWeighingSystem;

        /// <summary>
        /// Nested in the saved instance state under StateKey and replaced from it in OnCreate.
        /// </summary>
        private Bundle State = new Bundle();

        #region Properties

        /// <summary>
        /// A hard cast: it yields null when the fragment has no activity, but throws
        /// InvalidCastException when the activity lacks the interface.
        /// </summary>
        protected IHardwareSummaryFragmentContext HardwareSummaryFragmentContext => (IHardwareSummaryFragmentContext)Activity;

        /// <summary>
        /// Null before the view is created and after it is destroyed, so every rendering method
        /// checks it first.
        /// </summary>
        private ViewGroup HardwareSummaryContainer => View?.FindViewById<ViewGroup>(Resource.Id.hardwareSummaryContainer);

        /// <summary>
        /// Set by outside code; while it is true, SetStatistics ignores incoming data.
        /// </summary>
        public bool IsStopped { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the statistics.
        /// </summary>
        /// <param name="hardwareLiftEventStatisticSummary">The hardware lift event statistic summary.</param>
        /// <param name="vehicleStats">The vehicle statistics.</param>
        /// <param name="defaultUOM">The default unit of measure.</param>
        public void SetStatistics(
            HardwareLiftEventStatisticSummary hardwareLiftEventStatisticSummary,
            VehicleStatistics vehicleStats, string defaultUOM)
        {
            try
            {
                // Data is accepted only while the fragment is added, not being removed and not
                // stopped, so late updates from the host are dropped.
                if (!IsStopped
                    && IsAdded
                    && !IsRemoving
                    && HardwareSummaryFragmentContext != null)
                {
                    this.hardwareLiftEventStatisticSummary = hardwareLiftEventStatisticSummary;
                    this.vehicleStats = vehicleStats;
                    this.defaultUOM = defaultUOM;

                    // Set the UI property for whether the calvaria section is enabled or not
                    Activity.RunOnUiThread(() => llWakeUpWeighingSystem.Visibility = hardwareLiftEventStatisticSummary.WakeUpCalvariaEnabled.ToVisibility());
                    
                    // Runs after the cached fields are set, because FillStatistics reads them
                    // later on the UI thread.
                    FillStatistics();
                }
            }
            catch (Exception e)
            {
                var message = $"Error while setting stats on hardware summary fragment ";

                // Failures are sent to the host as a notification rather than rethrown.
                HardwareSummaryFragmentContext.Broadcast(new NotificationMessage(message, e, null));
            }
        }

        /// <summary>
        /// Renders the hardware services connection status.
        /// </summary>
        private void SetConnectionStatus()
        {
            // Support code for rendering the HWS status
            if (HardwareSummaryContainer == null)
            {
                return;
            }

            var hwsConnStatus = HardwareSummaryContainer.FindViewById<ImageView>(Resource.Id.hardwareServicesConnStatus);
            if (hwsConnStatus != null)
            {
                // When the services are running, each status gets its own icon, and unknown values
                // show as refreshing.
                if (hwsRunningOk)
                {
                    switch (hwConnectionStatus)
                    {
                        case HardwareServicesConnectionStatus.Error:
                            hwsConnStatus.SetImageResource(Resource.Drawable.status_warning);
                            break;
                        case HardwareServicesConnectionStatus.Connected:
                            hwsConnStatus.SetImageResource(Resource.Drawable.tick);
                            break;
                        case HardwareServicesConnectionStatus.Connecting:
                            hwsConnStatus.SetImageResource(Resource.Drawable.refresh);
                            break;
                        default:
                            hwsConnStatus.SetImageResource(Resource.Drawable.refresh);
                            break;
                    }
                }
                else
                {
                    // When not running, Connected also shows the warning icon; only Connecting and
                    // unknown values show refresh.
                    switch (hwConnectionStatus)
                    {
                        case HardwareServicesConnectionStatus.Error:
                            hwsConnStatus.SetImageResource(Resource.Drawable.status_warning);
                            break;
                        case HardwareServicesConnectionStatus.Connected:
                            hwsConnStatus.SetImageResource(Resource.Drawable.status_warning);
                            break;
                        case HardwareServicesConnectionStatus.Connecting:
                            hwsConnStatus.SetImageResource(Resource.Drawable.refresh);
                            break;
                        default:
                            hwsConnStatus.SetImageResource(Resource.Drawable.refresh);
                            break;
                    }
                }
            }
        }

        public void SetHardwareServicesConnectionStatus(HardwareServicesConnectionStatus hwsConnectionStatus)
        {
            // Stored before rendering, so a later hardware-status update reuses it.
            hwConnectionStatus = hwsConnectionStatus;
            SetConnectionStatus();
        }

        /// <summary>
        /// Sets the hardware services hardware status.
        /// </summary>
        /// <param name="hwsHardwareStatus">Hardware services hardware status.</param>
        public void SetHardwareServicesHardwareStatus(HardwareStatusEventEntity hwsHardwareStatus)
        {
            // Support code for rendering the HWS status
            if (HardwareSummaryContainer == null)
            {
                return;
            }

            var stopListVersion = HardwareSummaryContainer.FindViewById<TextView>(Resource.Id.stopListVersion);

            // A null status, or a null inner status, changes neither the text nor the running
            // flag.
            if (hwsHardwareStatus != null && hwsHardwareStatus.HardwareStatus != null)
            {
                if (stopListVersion != null)
                {
                    if (!string.IsNullOrEmpty(hwsHardwareStatus.HardwareStatus.StoplistVersion))
                    {
                        stopListVersion.Text = hwsHardwareStatus.HardwareStatus.StoplistVersion;
                    }
                    else
                    {
                        // An empty or missing version shows the localized not-available text.
                        stopListVersion.Text = Resources.GetString(Resource.String.NotAvailable);
                    }
                }

                // The icon is rendered again right after this, so it stays in step with the new
                // running flag.
                hwsRunningOk = hwsHardwareStatus.HardwareStatus.RunningOk;

                SetConnectionStatus();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// See AndroidX.Fragment.App.Fragment.OnCreate
        /// </summary>
        /// <param name="savedInstanceState">The saved state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without saved state, State stays the empty bundle created with the field.
            if (savedInstanceState != null)
            {
                State = savedInstanceState.GetBundle(StateKey);
            }
        }

        /// <summary>
        /// See AndroidX.Fragment.App.Fragment.OnSaveInstanceState
        /// </summary>
        /// <param name="outState">The state to save into.</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, State);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// See AndroidX.Fragment.App.Fragment.OnCreateView
        /// </summary>
        /// <param name="inflater">The inflater.</param>
        /// <param name="container">The container.</param>
        /// <param name="savedInstanceState">Saved state.</param>
        /// <returns>Fragment's View.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            var view = inflater.Inflate(Resource.Layout.Fragment_HardwareSummary, container, false) as ViewGroup;

            // Custom handling of unmatched / matched counts
            var unmatchedLiftEvents = view.FindViewById<LinearLayout>(Resource.Id.unmatchedLiftEvents);
            var matchedLiftEvents = view.FindViewById<LinearLayout>(Resource.Id.matchedLiftEvents);

            // The unmatched click is forwarded only while the fragment is attached and the cached
            // summary reports at least one unmatched event; with a null summary the comparison is
            // false.
            unmatchedLiftEvents.Click += (s, e) =>
            {
                if (IsAdded
                    && !IsRemoving
                    && HardwareSummaryFragmentContext != null
                    && hardwareLiftEventStatisticSummary?.UnMatchedLiftEvents > 0)
                {
                    HardwareSummaryFragmentContext.UnMatchedClick();
                }
            };

            // The same guard applies to matched events, using the matched count.
            matchedLiftEvents.Click += (s, e) =>
            {
                if (IsAdded
                    && !IsRemoving
                    && HardwareSummaryFragmentContext != null
                    && hardwareLiftEventStatisticSummary?.MatchedLiftEvents > 0)
                {
                    HardwareSummaryFragmentContext.MatchedClick();
                }
            };

            var cumulative = view.FindViewById<TextView>(Resource.Id.cumulative_weight);

            if (cumulative != null)
            {
                // A repeat limit of -1 scrolls the marquee without end; the marquee runs only when
                // the view is single line, scrolls horizontally and is selected.
                cumulative.Ellipsize = TextUtils.TruncateAt.Marquee;
                cumulative.SetMarqueeRepeatLimit(-1);
                cumulative.SetSingleLine(true);
                cumulative.SetHorizontallyScrolling(true);
                cumulative.Selected = true;
            }

            var stopListVersion = view.FindViewById<TextView>(Resource.Id.stopListVersion);

            if (stopListVersion != null)
            {
                stopListVersion.Ellipsize = TextUtils.TruncateAt.Marquee;
                stopListVersion.SetMarqueeRepeatLimit(-1);
                stopListVersion.SetSingleLine(true);
                stopListVersion.SetHorizontallyScrolling(true);
                stopListVersion.Selected = true;
            }

            // When the user clicks on the open hardware services button
            var openHardwareServices = view.FindViewById<ImageView>(Resource.Id.versionCompatibilityHardwareServicesIcon);

            // Opens the hardware services app only when the package manager finds a launch intent
            // for it; otherwise the tap does nothing.
            openHardwareServices.Click += (s, e) =>
            {
                var appName = "synolio.mobile.hardware.services.droid";

                var intent = Activity.PackageManager.GetLaunchIntentForPackage(appName);

                if (intent != null)
                {
                    StartActivity(intent);
                }
            };

            llWakeUpWeighingSystem = view.FindViewById<LinearLayout>(Resource.Id.container_wakeUpWeighingSystem);
            
            // Hidden while no summary has arrived; SetStatistics updates the row later.
            llWakeUpWeighingSystem.Visibility = (hardwareLiftEventStatisticSummary?.WakeUpCalvariaEnabled ?? false).ToVisibility();

            // When the user clicks on the wake up weighing system link
            llWakeUpWeighingSystem.Click += (s, e) =>
            {
                // Sends the wake-up command through the shared manager, and does nothing when
                // there is no integration manager.
                ApplicationManager.Instance.HardwareIntegrationManager?.TriggerCalvariaCommand(CalvariaCommand.WakeUp);
            };

            return view;
        }

        /// <summary>
        /// See AndroidX.Fragment.App.Fragment.OnDestroy
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// See AndroidX.Fragment.App.Fragment.OnResume
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            // Refills the cached values once the view exists, for example after returning to the
            // screen.
            if (HardwareSummaryContainer != null
                && IsAdded
                && HardwareSummaryFragmentContext != null)
            {
                FillStatistics();
            }
        }

        /// <summary>
        /// See AndroidX.Fragment.App.Fragment.OnPause
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the statistics.
        /// </summary>
        private void FillStatistics()
        {
            Activity.RunOnUiThread(() =>
            {
                // Checked inside the UI-thread action because the view or the summary may be gone
                // by the time it runs.
                if (HardwareSummaryContainer == null || hardwareLiftEventStatisticSummary == null)
                {
                    return;
                }

                var totalLiftEvents = HardwareSummaryContainer.FindViewById<TextView>(Resource.Id.totalLiftEvents);
                var matchedLiftEvents = HardwareSummaryContainer.FindViewById<TextView>(Resource.Id.matchedLiftEventsCount);
                var unMatchedLiftEvents = HardwareSummaryContainer.FindViewById<TextView>(Resource.Id.unmatchedLiftEventsCount);


                if (totalLiftEvents != null)
                {
                    totalLiftEvents.Text = hardwareLiftEventStatisticSummary.TotalLiftEvents.ToString();
                }

                if (matchedLiftEvents != null)
                {
                    matchedLiftEvents.Text = hardwareLiftEventStatisticSummary.MatchedLiftEvents.ToString();
                }

                if (unMatchedLiftEvents != null)
                {
                    unMatchedLiftEvents.Text = hardwareLiftEventStatisticSummary.UnMatchedLiftEvents.ToString();
                }

                var cumulativeWeight = HardwareSummaryContainer.FindViewById<TextView>(Resource.Id.cumulative_weight);
                if (cumulativeWeight != null)
                {
                    // One decimal place followed by the unit; for example, 1234.56 and kg give
                    // "1234.6 kg", with the current culture's decimal separator.
                    cumulativeWeight.Text = $"{vehicleStats.CumulativeWeight.ToString("0.0")} {defaultUOM}";
                }
            });
        }
        #endregion
    }
}
