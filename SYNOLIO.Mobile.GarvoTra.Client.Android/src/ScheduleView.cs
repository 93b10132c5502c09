using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Mapping.Android;
using AndroidX.Core.Content;
using AndroidX.SlidingPaneLayout.Widget;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using Timer = System.Timers.Timer;

    using View = global::Android.Views.View;

    /// <summary>
    /// Schedule view.
    /// </summary>
    /// <seealso cref="SYNOLIO.Mobile.Client.Android.MobileActionBarActivity" />
    /// <seealso cref="SYNOLIO.Mobile.GarvoTra.Client.View.IScheduleView" />
    public abstract class ScheduleView : MobileActionBarActivity, IScheduleView,
        JobContextMenuDialog.IJobContextMenuDialogContext,
        SelectDisposalSiteDialog.ISelectDisposalSiteDialogContext,
        JobPrintPreviewDialog.IJobPrintPreviewDialogContext,
        View.IOnClickListener,
        PopupMenu.IOnMenuItemClickListener,
        TextView.IOnEditorActionListener,
        IOnMapReadyCallback,
        StartWarningDialog.IAgreeWarningMessageContext
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the select job action.
        /// </summary>
        /// <value>
        /// The select job action.
        /// </value>
        public Action<JobEntity> SelectJob { get; set; }

        /// <summary>
        /// Gets or sets open entity action.
        /// </summary>
        /// <value>
        /// The open job action.
        /// </value>
        public Action<JobEntity> OpenJob { get; set; }

        /// <summary>
        /// Gets or sets open entity action for images.
        /// </summary>
        /// <value>
        /// The open job for images action.
        /// </value>
        public Action<JobEntity> OpenJobForImages { get; set; }

        /// <summary>
        /// Gets or sets open disposal action for specific JobSite entity.
        /// </summary>
        /// <value>
        /// The launch disposal for job action.
        /// </value>
        public Action<JobEntity> LaunchDisposalForJob { get; set; }

        /// <summary>
        /// Gets or sets the complete entity action.
        /// </summary>
        /// <value>
        /// The complete job action.
        /// </value>
        public Action<JobEntity> CompleteJob { get; set; }

        /// <summary>
        /// Gets or sets the preview print job action.
        /// </summary>
        /// <value>
        /// The preview print job action.
        /// </value>
        public Action<JobEntity> PreviewPrintJob { get; set; }

        /// <summary>
        /// Gets or sets the print job docket print action.
        /// </summary>
        /// <value>
        /// The print job action.
        /// </value>
        public Action<JobEntity> PrintJob { get; set; }

        /// <summary>
        /// Gets or sets the reject job action.
        /// </summary>
        /// <value>
        /// The reject job action.
        /// </value>
        public Action<JobEntity> RejectJob { get; set; }

        /// <summary>
        /// Gets or sets the record job start time action.
        /// </summary>
        /// <value>
        /// The record job start time action.
        /// </value>
        public Action<JobEntity> RecordJobStartTime { get; set; }

        /// <summary>
        /// Gets or sets the record job end time action.
        /// </summary>
        /// <value>
        /// The record job end time action.
        /// </value>
        public Action<JobEntity> RecordJobEndTime { get; set; }

        /// <summary>
        /// Gets or sets the enter job navigation mode action.
        /// </summary>
        /// <value>
        /// The enter job navigation mode action.
        /// </value>
        public Action<JobEntity> EnterNavigationMode { get; set; }

        /// <summary>
        /// Gets or sets the enter Street view action.
        /// </summary>
        /// <value>
        /// The enter street view action.
        /// </value>
        public Action<JobEntity> EnterStreetView { get; set; }

        /// <summary>
        /// Gets or sets the enter Turn by Turn job navigation model action.
        /// </summary>
        /// <value>
        /// The enter turn by turn navigation mode action.
        /// </value>
        public Action<JobEntity> EnterTurnByTurnNavigationMode { get; set; }

        /// <summary>
        /// Gets or sets the enter Turn by Turn job navigation model action.
        /// </summary>
        /// <value>
        /// The enter turn by turn navigation mode action.
        /// </value>
        public Action<JobEntity> EnterDestinationTurnByTurnNavigationMode { get; set; }

        /// <summary>
        /// Gets or sets the navigate to disposal site action.
        /// </summary>
        /// <value>
        /// The navigate to disposal site action.
        /// </value>
        public Action<DisposalSupplierSiteEntity, NavigationTypeEnum> NavigateToDisposalSite { get; set; }

        /// <summary>
        /// Gets or sets the filter jobs action.
        /// </summary>
        /// <value>
        /// The filter jobs action.
        /// </value>
        public Action FilterJobs { get; set; }

        /// <summary>
        /// Gets or sets the start schedule action.
        /// </summary>
        /// <value>
        /// The start schedule action.
        /// </value>
        public Action StartSchedule { get; set; }

        /// <summary>
        /// Gets or sets the complete schedule action.
        /// </summary>
        /// <value>
        /// The complete schedule action.
        /// </value>
        public Action CompleteSchedule { get; set; }

        /// <summary>
        /// Gets or sets the reject schedule action.
        /// </summary>
        /// <value>
        /// The reject schedule action.
        /// </value>
        public Action RejectSchedule { get; set; }

        /// <summary>
        /// Gets or sets the logout action.
        /// </summary>
        /// <value>
        /// The logout action.
        /// </value>
        public Action Logout { get; set; }

        /// <summary>
        /// Gets or sets the on break action.
        /// </summary>
        /// <value>
        /// The on break action.
        /// </value>
        public Action OnBreak { get; set; }

        /// <summary>
        /// Gets or sets the history action.
        /// </summary>
        /// <value>
        /// The show history action.
        /// </value>
        public Action ShowHistory { get; set; }

        /// <summary>
        /// Gets or sets the record event action.
        /// </summary>
        /// <value>
        /// The record event action.
        /// </value>
        public Action RecordEvent { get; set; }

        /// <summary>
        /// Gets or sets the record refueling action.
        /// </summary>
        /// <value>
        /// The record refueling action.
        /// </value>
        public Action RecordRefuelEvent { get; set; }

        /// <summary>
        /// Gets or sets the record disposal action.
        /// </summary>
        /// <value>
        /// The record disposal action.
        /// </value>
        public Action RecordDisposalEvent { get; set; }

        /// <summary>
        /// Gets or sets the record blockage action.
        /// </summary>
        /// <value>
        /// The record blockage action.
        /// </value>
        public Action RecordBlockageEvent { get; set; }

        /// <summary>
        /// Gets or sets the record misc action.
        /// </summary>
        /// <value>
        /// The record misc action.
        /// </value>
        public Action RecordMiscEvent { get; set; }

        /// <summary>
        /// Gets or sets the refresh messages action.
        /// </summary>
        /// <value>
        /// The refresh messages action.
        /// </value>
        public Action RefreshMessages { get; set; }

        /// <summary>
        /// Gets or sets the send message action.
        /// </summary>
        /// <value>
        /// The send message action.
        /// </value>
        public Action<ScheduleMessageEntity> SendMessage { get; set; }

        /// <summary>
        /// Gets or sets the view messages action.
        /// </summary>
        /// <value>
        /// The view messages action.
        /// </value>
        public Action ViewMessages { get; set; }

        /// <summary>
        /// Gets or sets the on view closed action.
        /// </summary>
        /// <value>
        /// The on view closed action.
        /// </value>
        public Action OnViewClosed { get; set; }

        /// <summary>
        /// Gets or sets the resequence action.
        /// </summary>
        /// <value>
        /// The resequence action.
        /// </value>
        public Action Resequence { get; set; }

        /// <summary>
        /// Gets or sets the close action.
        /// </summary>
        /// <value>
        /// The close action.
        /// </value>
        public Action Close { get; set; }

        /// <summary>
        /// Gets or sets the new order action.
        /// </summary>
        /// <value>
        /// The new order action.
        /// </value>
        public Action NewOrder { get; set; }

        /// <summary>
        /// Gets or sets the expand map action.
        /// </summary>
        /// <value>
        /// The expand map action.
        /// </value>
        public Action<PhoneLayoutEnum> TogglePhoneLayout { get; set; }

        /// <summary>
        /// Gets or sets the SaveAndPostJobs action.
        /// </summary>
        /// <value>
        /// The SaveAndPostJobs action.
        /// </value>
        public Action SaveAndPostJobs { get; set; }

        /// <summary>
        /// Gets or sets the UnQueue Job action.
        /// </summary>
        /// <value>
        /// The UnQueue Job action.
        /// </value>
        public Action<JobEntity> UnQueueJob { get; set; }

        /// <summary>
        /// Gets or sets agree Warning dialog message.
        /// </summary>
        /// <value>
        /// Gets or sets agree Warning dialog message.
        /// </value>
        public Action AgreeWarnMessage { get; set; }

        /// <summary>
        /// Gets or sets the pending jobs.
        /// </summary>
        /// <value>
        /// The pending jobs.
        /// </value>
        public List<JobEntity> PendingJobs { get; set; }

        /// <summary>
        /// Gets or sets the queued jobs.
        /// </summary>
        /// <value>
        /// The queued jobs.
        /// </value>
        public List<JobEntity> QueuedJobs { get; set; }

        /// <summary>
        /// Gets or sets the mappable jobs.
        /// </summary>
        /// <value>
        /// The mappable jobs.
        /// </value>
        public List<JobEntity> MappableJobs { get; set; }

        /// <summary>
        /// Gets or sets the queued job grace period.
        /// </summary>
        /// <value>
        /// The queued job grace period.
        /// </value>
        public int QueuedJobGracePeriod { get; set; }

        #endregion

        /// <summary>
        /// The currentTab tracks which filter has been selected by the user.
        /// Persisting this in the activity's bundle ensures the current filter is retained across layout changes.
        /// </summary>
        protected int currentTab;

        /// <summary>
        /// The list fragment tag.
        /// </summary>
        private const string LIST_FRAGMENT_TAG = "listPane";

        /// <summary>
        /// The is map loading
        /// </summary>
        private bool isMapLoading;

        /// <summary>
        /// The schedule.
        /// </summary>
        protected ScheduleEntity Schedule;

        /// <summary>
        /// The schedule route.
        /// </summary>
        protected Route ScheduleRoute;

        /// <summary>
        /// The selected job.
        /// </summary>
        protected JobEntity SelectedJob;

        /// <summary>
        /// The selected disposal site.
        /// </summary>
        protected DisposalSupplierSiteEntity SelectedDisposalSite;

        /// <summary>
        /// The disposal sites.
        /// </summary>
        protected IList<DisposalSupplierSiteEntity> DisposalSites = new List<DisposalSupplierSiteEntity>();

        /// <summary>
        /// The mappable disposal sites.
        /// </summary>
        protected IList<DisposalSupplierSiteEntity> MappableDisposalSites = new List<DisposalSupplierSiteEntity>();

        /// <summary>
        /// The Messages.
        /// </summary>
        protected IList<ScheduleMessageEntity> Messages;

        /// <summary>
        /// The Unread Message Count.
        /// </summary>
        protected int UnreadMessageCount;

        /// <summary>
        /// Docket printing status
        /// </summary>
        protected bool JobDocketPrinting;

        /// <summary>
        /// The Disposal-site Marker.
        /// </summary>
        private IMarker disposalSiteMarker;

        /// <summary>
        /// The map fragment.
        /// </summary>
        private MapFragment mapFrag;

        /// <summary>
        /// The map helper.
        /// </summary>
        private MapHelper _mapHelper;

        /// <summary>
        /// The list fragment.
        /// </summary>
        private JobListFragment _listFragment;

        /// <summary>
        /// The kill mapping flag.
        /// </summary>
        private bool _killMapping;

        private ProgressDialog _mapProgress;

        private static BackgroundWorker backgroundWorker;

        private Timer queuedJobsTimer;

        private Button pendingJobsButton;

        private Button queuedJobsButton;

        /// <summary>
        /// The schedule notes title
        /// </summary>
        private EditText _ScheduleNotes;

        #region Public methods

        /// <summary>
        /// Selects the disposal site.
        /// </summary>
        /// <param name="index">Disposal-Site index.</param>
        /// <param name="type">Navigation Mode type.</param>
        public void SelectDisposalSite(int index, NavigationTypeEnum type)
        {
            if (NavigateToDisposalSite != null)
            {
                // The previous disposal site marker is removed before the map zooms back out to
                // all markers. MappableDisposalSites must match the list of names the dialog
                // showed, because the index comes from that dialog.
                ClearDisposalSiteMarker();
                _mapHelper.ZoomToAllMarkers(true);
                NavigateToDisposalSite(MappableDisposalSites[index], type);
            }
        }

        /// <summary>
        /// Perform Do Selected Job.
        /// </summary>
        public void PerformDoSelectedJob()
        {
            PerformDoJob(SelectedJob);
        }

        /// <summary>
        /// Open Selected Job.
        /// </summary>
        public void OpenSelectedJob()
        {
            PerformDoJob(SelectedJob);
        }

        /// <summary>
        /// Open Selected Job for image management.
        /// </summary>
        public void OpenSelectedJobForImages()
        {
            OpenJobForImages(SelectedJob);
        }

        /// <summary>
        /// Complete the selected job.
        /// </summary>
        public void CompleteSelectedJob()
        {
            CompleteJob(SelectedJob);
        }

        /// <summary>
        /// Pre-Print job design to screen
        /// </summary>
        public void PrintPreviewSelectedJob()
        {
            PreviewPrintJob(SelectedJob);
        }

        /// <summary>
        /// Print Pre-Print job design to Bluetooth printer
        /// </summary>
        public void PrintSelectedJob()
        {
            PrintJob(SelectedJob);
        }

        /// <summary>
        /// Reject the selected job.
        /// </summary>
        public void RejectSelectedJob()
        {
            RejectJob(SelectedJob);
        }

        /// <summary>
        /// Enter the navigation mode for selected job.
        /// </summary>
        public void EnterNavigationModeForSelectedJob()
        {
            EnterNavigationMode(SelectedJob);
        }

        /// <summary>
        /// Enter the navigation mode for selected job.
        /// </summary>
        public void EnterTurnByTurnNavigationModeForSelectedJob()
        {
            EnterTurnByTurnNavigationMode(SelectedJob);
        }

        /// <summary>
        /// Enter the destination turn by turn navigation model.
        /// </summary>
        public void EnterDestinationTurnByTurnNavigationModeForSelectedJob()
        {
            EnterDestinationTurnByTurnNavigationMode(SelectedJob);
        }

        /// <summary>
        /// Enters the street view for selected job.
        /// </summary>
        public void EnterStreetViewForSelectedJob()
        {
            EnterStreetView(SelectedJob);
        }

        /// <summary>
        /// Invokes Agree Warning Message
        /// </summary>
        public void AgreeWarningMessage()
        {
            AgreeWarnMessage?.Invoke();
        }

        /// <summary>
        /// Shows Warning Message Dialog
        /// </summary>
        public void ShowWarningDialog()
        {
            StartWarningDialog startWarningDialog = StartWarningDialog.NewInstance(this);
            startWarningDialog.Show(SupportFragmentManager, "StartWarningDialog");
        }

        /// <summary>
        /// Launch disposal for job.
        /// </summary>
        public void LaunchDisposalForSelectedJob()
        {
            LaunchDisposalForJob(SelectedJob);
        }

        /// <summary>
        /// Performs the do job.
        /// </summary>
        /// <param name="job">Job to do.</param>
        public virtual void PerformDoJob(JobEntity job)
        {
            if (OpenJob != null)
            {
                OpenJob(job);
            }
        }

        /// <summary>
        /// Zooms to selected job.
        /// </summary>
        /// <param name="forceMapToDisplay">if set to <c>true</c> [force map to display].</param>
        public void ZoomToSelectedJob(bool forceMapToDisplay = false)
        {
            // ScheduleRoute is null until RefreshMap has built a route with at least one waypoint.
            // Until then the user sees a "not rendered" notice and, if asked, the full map.
            if (ScheduleRoute == null)
            {
                // map not yet rendered
                Broadcast(new NotificationMessage(Resources.GetString(Resource.String.map_not_yet_rendered)));
                if (forceMapToDisplay)
                {
                    TogglePhoneLayout?.Invoke(PhoneLayoutEnum.MapFull);
                }
                return;
            }
            // Show map
            if (SelectedJob != null)
            {
                // Pickup and delivery jobs are drawn at their destination, so their marker is
                // found among the destination markers. Every other job is found among the job
                // markers.
                if (SelectedJob.ActionTypeEnum.Equals(ActionType.PickupDelivery))
                {
                    var marker = ScheduleRoute.Waypoints.Where(x => x is JobDestinationEntityMapMarker)
                        .FirstOrDefault(x => ((JobDestinationEntityMapMarker)x).JobId == SelectedJob.JobId);
                    UpdateMarkerOnUI(marker, forceMapToDisplay);
                }
                else
                {
                    var marker = ScheduleRoute.Waypoints.Where(x => x is JobEntityMapMarker)
                        .FirstOrDefault(x => ((JobEntityMapMarker)x).JobId == SelectedJob.JobId);
                    UpdateMarkerOnUI(marker, forceMapToDisplay);
                }
            }
        }

        /// <summary>
        /// Updates the marker on UI.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="forceMapToDisplay">if set to <c>true</c> [force map to display].</param>
        private void UpdateMarkerOnUI(IMarker marker, bool forceMapToDisplay)
        {
            if (marker != null)
            {
                RunOnUiThread(() =>
                {
                    _mapHelper.ZoomToMarker(marker, true);
                    _mapHelper.ShowMarkerInfoWindow(marker);
                    if (forceMapToDisplay)
                    {
                        TogglePhoneLayout?.Invoke(PhoneLayoutEnum.MapFull);
                    }
                });
            }
            else
            {
                // item not map able
                ShowToast(Resources.GetString(Resource.String.map_not_yet_rendered), IToastDuration.Short, IToastType.Warning);
            }
        }

        #endregion

        #region MobileActionBarActivity Members

        /// <summary>
        /// Option to save state on the Activity.
        /// </summary>
        /// <param name="outState"></param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The selected tab is saved so OnListPaneViewCreated can restore it after a
            // configuration change.
            outState.PutInt(nameof(currentTab), currentTab);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Implement the on activity create method to set the content view.
        /// </summary>
        /// <param name="instanceState">Instance state.</param>
        protected override void OnCreateActivity(Bundle instanceState)
        {
            base.OnCreateActivity(instanceState);

            SetContentView(Resource.Layout.schedule_view);
            Title = Resources.GetString(Resource.String.schedule_title);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // The worker is static, so it is shared across activity instances. A new activity
            // replaces it and attaches its own handlers.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += UpdateQueuedJobsSendCountdown;
            backgroundWorker.ProgressChanged += UpdateSendCountdown;

            mapFrag = this.FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map);
            // The map is loaded asynchronously. isMapLoading blocks back navigation while the map
            // is visible, and it is cleared in OnMapLoaded, or in OnMapReady when there is no
            // connection.
            mapFrag.GetMapAsync(this);
            this.isMapLoading = true;

            // The sliding pane only exists in the tablet layout. When it is absent, the phone
            // layout uses the expand/collapse map button instead.
            var slidingPane = FindViewById<RestrictedTouchSlidingPane>(Resource.Id.slidingpane_layout);
            if (slidingPane != null)
            {
                slidingPane.ParallaxDistance = 200;
                slidingPane.SetShadowDrawableLeft(ContextCompat.GetDrawable(this, Resource.Drawable.sliding_pane_shadow));
                slidingPane.SliderFadeColor = ContextCompat.GetColor(this, Resource.Color.background_color);
                slidingPane.PanelOpened += (s, e) => { OnSlidePaneOpened(); };
                slidingPane.PanelClosed += (s, e) => { OnSlidePaneClosed(); };
            }
            else
            {
                var btnExpandCollapseMap = FindViewById<ImageView>(Resource.Id.btnExpandCollapseMap);
                btnExpandCollapseMap.SetOnClickListener(this);
            }

            // On a fresh start the list fragment is created. On a restore the fragment manager has
            // already recreated it, so it is looked up by tag and the saved tab is read back.
            if (instanceState == null)
            {
                // First time in.
                _listFragment = new JobListFragment();
                FragmentManager.BeginTransaction()
                    .Add(Resource.Id.listPaneFrame, _listFragment, LIST_FRAGMENT_TAG)
                    .Commit();
            }
            else
            {
                if (instanceState.ContainsKey(nameof(currentTab)))
                {
                    currentTab = instanceState.GetInt(nameof(currentTab));
                }
                _listFragment = FragmentManager.FindFragmentByTag<JobListFragment>(LIST_FRAGMENT_TAG);
            }

            // The handler is attached only when none exists, so a restored fragment does not get a
            // second subscription.
            if (_listFragment != null && _listFragment.CreateView == null)
            {
                _listFragment.CreateView += OnListPaneViewCreated;
            }

            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        /// <summary>
        /// Updates the status.
        /// </summary>
        /// <param name="message">Message.</param>
        protected override void UpdateStatus(string message)
        {
            TextView tvStatus = FindViewById<TextView>(Resource.Id.tvStatus);
            tvStatus.Text = message;
        }

        #endregion

        #region Android Activity Members

        /// <summary>
        /// Creates the menu based on the options defined.
        /// </summary>
        /// <returns>The create options menu.</returns>
        /// <param name="menu">Menu.</param>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.schedule_actions, menu);
            var item = menu.FindItem(Resource.Id.menu_messages);
            if (item != null)
            {
                ConfigureCustomMenuItem(item);
                RefreshMessagesMenuItem(item, UnreadMessageCount);
                item.SetShowAsAction(ShowAsAction.Always);
            }

            var startMenuItem = menu.FindItem(Resource.Id.menu_start);
            // Schedule must already be set before the menu is built, otherwise this dereference
            // fails. Start is hidden once a start time has been recorded.
            startMenuItem.SetVisible(!Schedule.IsStartTimeRecorded);

            // Container schedules do not offer the disposal event menu item.
            if (Schedule is ContainerScheduleEntity)
            {
                var disposalMenuItem = menu.FindItem(Resource.Id.menu_disposal);
                disposalMenuItem.SetVisible(false);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        #endregion

        #region helpers

        /// <summary>
        /// Configures the custom menu item.
        /// </summary>
        /// <param name="menuItem">Menu item.</param>
        /// <param name="iconResourceId">Icon resource identifier.</param>
        private void ConfigureCustomMenuItem(IMenuItem menuItem, int? iconResourceId = null)
        {
            if (menuItem != null)
            {
                menuItem.SetActionView(Resource.Layout.menu_item_layout);
                menuItem.ActionView.FindViewById<ImageView>(Resource.Id.ivMenuIcon).ContentDescription = menuItem.TitleFormatted.ToString();
                if (iconResourceId.HasValue)
                {
                    menuItem.ActionView.FindViewById<ImageView>(Resource.Id.ivMenuIcon)
                        .SetImageResource(iconResourceId.Value);
                }
                else
                {
                    menuItem.ActionView.FindViewById<ImageView>(Resource.Id.ivMenuIcon)
                        .SetImageDrawable(menuItem.Icon);
                }
                // The icon has been moved into the custom action view. Clearing it here stops the
                // toolbar from drawing it a second time.
                menuItem.SetIcon(null);

                // The listener and tag are set only once per action view. This keeps repeated menu
                // inflation from replacing the handler.
                if (!menuItem.ActionView.HasOnClickListeners)
                {
                    menuItem.ActionView.Tag = (Java.Lang.Object)menuItem;
                    menuItem.ActionView.SetOnClickListener(this);
                }
            }
        }

        /// <summary>
        /// Refreshes the messages menu item.
        /// </summary>
        /// <param name="messagesMenuItem">Messages menu item.</param>
        /// <param name="unreadMessageCount">Unread message count.</param>
        private void RefreshMessagesMenuItem(IMenuItem messagesMenuItem, int unreadMessageCount)
        {
            if (messagesMenuItem != null)
            {
                if (unreadMessageCount > 0)
                {
                    messagesMenuItem.ActionView.FindViewById(Resource.Id.llUnreadMessageIndicator).Visibility = ViewStates.Visible;
                    messagesMenuItem.ActionView.FindViewById(Resource.Id.tvUnreadMenssageCount).Visibility = ViewStates.Visible;
                    // The "0" format prints the count as a whole number with no grouping
                    // separators.
                    messagesMenuItem.ActionView.FindViewById<TextView>(Resource.Id.tvUnreadMenssageCount).Text = unreadMessageCount.ToString("0");
                    messagesMenuItem.SetShowAsAction(ShowAsAction.Always);
                }
                else
                {
                    messagesMenuItem.ActionView.FindViewById(Resource.Id.llUnreadMessageIndicator).Visibility = ViewStates.Gone;
                    messagesMenuItem.ActionView.FindViewById(Resource.Id.tvUnreadMenssageCount).Visibility = ViewStates.Gone;
                    messagesMenuItem.SetShowAsAction(ShowAsAction.IfRoom);
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Builds the menu based on the options defined.
        /// </summary>
        /// <returns>The options item selected.</returns>
        /// <param name="item">Item.</param>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                case Resource.Id.menu_start:
                    // The start item is gated on RejectSchedule being assigned, but it invokes
                    // StartSchedule.
                    if (RejectSchedule != null)
                    {
                        if (!Schedule.IsStartTimeRecorded)
                        {
                            StartSchedule();
                        }
                    }
                    break;
                case Resource.Id.menu_complete:
                    if (CompleteSchedule != null)
                    {
                        CompleteSchedule();
                    }
                    break;
                case Resource.Id.menu_reject:
                    if (RejectSchedule != null)
                    {
                        RejectSchedule();
                    }
                    break;
                case Resource.Id.menu_select_disposal:
                    ShowNavigateToDialog();
                    break;
                case Resource.Id.menu_messages:
                    if (ViewMessages != null)
                    {
                        ViewMessages();
                    }
                    break;
                case Resource.Id.menu_schedule_notes:
                    OpenScheduleNotesDialog();
                    break;
                case Resource.Id.menu_blockage:
                    if (RecordBlockageEvent != null)
                    {
                        RecordBlockageEvent();
                    }
                    break;
                case Resource.Id.menu_disposal:
                    if (RecordDisposalEvent != null)
                    {
                        RecordDisposalEvent();
                    }
                    break;
                case Resource.Id.menu_misc:
                    if (RecordMiscEvent != null)
                    {
                        RecordMiscEvent();
                    }
                    break;
                case Resource.Id.menu_record_refuel:
                    if (RecordRefuelEvent != null)
                    {
                        RecordRefuelEvent();
                    }
                    break;
                case Resource.Id.menu_history:
                    if (ShowHistory != null)
                    {
                        ShowHistory();
                    }
                    break;
                case Resource.Id.menu_on_break:
                    if (OnBreak != null)
                    {
                        OnBreak();
                    }
                    break;
                case Resource.Id.menu_resequence:
                    if (Resequence != null)
                    {
                        Resequence();
                    }
                    break;
                case Resource.Id.menu_logout:
                    if (Logout != null)
                    {
                        Logout();
                    }
                    break;
                // The popup job menu ids fall through here without any action. Those items are
                // handled in OnMenuItemClick.
                case Resource.Id.popup_jobmenu_do_job:
                    break;
                case Resource.Id.popup_jobmenu_cancel:
                    break;
                case Resource.Id.popup_jobmenu_find_destination:
                    break;
                case Resource.Id.popup_jobmenu_navigate_to_destination:
                    break;
                case Resource.Id.popup_jobmenu_zoom_to_job:
                    break;
                case Resource.Id.popup_jobmenu_set_start_time:
                    break;
                case Resource.Id.popup_jobmenu_set_end_time:
                    break;
                case Resource.Id.popup_jobmenu_complete_job:
                    break;
                case Resource.Id.popup_jobmenu_reject_job:
                    break;
                case Resource.Id.popup_jobmenu_job_images:
                    break;
                case Resource.Id.popup_cancel:
                    break;
            }
            // Every selection rebuilds the menu, so visibility that depends on state, such as the
            // start item, stays current.
            InvalidateOptionsMenu();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected override void OnDestroy()
        {
            DisposeView();
            base.OnDestroy();
        }

        /// <summary>
        /// To free up memory on the map.
        /// </summary>
        private void DisposeView()
        {
            // Setting this flag stops any marker loop that is still running in RefreshMap from
            // adding more markers.
            _killMapping = true;

            queuedJobsTimer?.Stop();
            queuedJobsTimer?.Dispose();
            queuedJobsTimer = null;

            mapFrag?.Dispose();
            _mapHelper?.Dispose();
            System.GC.Collect();
        }

        /// <summary>
        /// Does the back.
        /// </summary>
        private void DoBack()
        {
            // Leaving while the visible map is still loading is refused with a warning.
            if (isMapLoading && mapFrag.IsVisible)
            {
                ShowToast(Resources.GetString(Resource.String.map_loading), IToastDuration.Short, IToastType.Warning);
            }
            else
            {
                if (Close != null)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Handles click event for the Button
        /// Includes the usage of the "Tag" field on the Button
        /// </summary>
        /// <param name="v">View.</param>
        public void OnClick(View v)
        {
            // Custom menu action views carry their IMenuItem in Tag, set up in
            // ConfigureCustomMenuItem. Those clicks are sent through OnOptionsItemSelected so they
            // behave like normal menu selections.
            IMenuItem menuTag = v.Tag as IMenuItem;
            if (menuTag != null)
            {
                // Menu item actions are handled here
                OnOptionsItemSelected(menuTag);
            }
            else
            {
                if (v.Id == Resource.Id.ibtnRejectPendingJob)
                {

                    // The job id is stored under the pslQueuedJobRejectAction tag key on both the
                    // reject and move buttons. Unboxing it to int throws if the tag is missing.
                    int pendingJobId = (int)v.GetTag(Resource.Id.pslQueuedJobRejectAction);

                    // This looks only in PendingJobs. A stale id that is no longer pending does
                    // nothing.
                    var job = PendingJobs.FirstOrDefault(x => x.JobId == pendingJobId);

                    if (job != null)
                    {
                        SelectJob?.Invoke(job);
                        RunOnUiThread(() =>
                        {
                            SelectedJob = job;
                            // The flags passed here are: container schedule, manifest not
                            // required, coordinates invalid, and docket printing enabled. The
                            // dialog uses them to decide which actions it offers.
                            var jobContextMenu = JobContextMenuDialog.NewInstance(this, job, (Schedule is ContainerScheduleEntity), !Schedule.IsManifestRequired, !CoordinateHelper.ValidateCoordinate(job.Latitude, job.Longitude), JobDocketPrinting);
                            jobContextMenu.Show(SupportFragmentManager, "JOB_CONTEXT_MENU");
                        });
                    }
                }

                else if (v.Id == Resource.Id.ibtnQueuedJobMove)
                {
                    int queuedJobId = (int)v.GetTag(Resource.Id.pslQueuedJobRejectAction);

                    var job = QueuedJobs.FirstOrDefault(x => x.JobId == queuedJobId);

                    if (job != null)
                    {
                        if (UnQueueJob != null)
                        {
                            UnQueueJob(job);
                        }

                        // After a job is moved out of the queue, the view switches to the pending
                        // tab, which triggers a refresh.
                        pendingJobsButton.PerformClick();
                    }
                }

                else if (v.Id == Resource.Id.btnExpandCollapseMap)
                {
                    TogglePhoneLayout?.Invoke(PhoneLayoutEnum.ListFull);
                }
            }
        }

        /// <summary>
        /// Called when a context menu item is clicked.
        /// </summary>
        /// <returns>The menu item click.</returns>
        /// <param name="item">Item.</param>
        public bool OnMenuItemClick(IMenuItem item)
        {
            // Every popup action works on SelectedJob, so nothing is handled while no job is
            // selected.
            if (SelectedJob == null)
            {
                return false;
            }
            switch (item.ItemId)
            {
                case Resource.Id.popup_jobmenu_do_job:
                    {
                        PerformDoJob(SelectedJob);
                        return true;
                    }
                case Resource.Id.popup_jobmenu_set_start_time:
                    {
                        RecordJobStartTime(SelectedJob);
                        return true;
                    }
                case Resource.Id.popup_jobmenu_set_end_time:
                    {
                        RecordJobEndTime(SelectedJob);
                        return true;
                    }
                case Resource.Id.popup_jobmenu_complete_job:
                    {
                        CompleteJob(SelectedJob);
                        return true;
                    }
                case Resource.Id.popup_jobmenu_reject_job:
                    {
                        RejectJob(SelectedJob);
                        return true;
                    }
                case Resource.Id.popup_jobmenu_job_images:
                    {
                        OpenJobForImages(SelectedJob);
                        return true;
                    }
                case Resource.Id.popup_jobmenu_navigate_to_destination:
                    {
                        EnterNavigationMode(SelectedJob);
                        return true;
                    }
                case Resource.Id.popup_jobmenu_zoom_to_job:
                    {
                        ZoomToSelectedJob(true);
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            // Only the Search IME action filters the list. Other editor actions are left for the
            // default handling.
            if (actionId == ImeAction.Search) //Alt-Enter from keyboard or close button
            {
                var inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                // The keyboard is hidden before filtering so the updated list is not covered.
                inputMethodManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.NotAlways);

                FilterJobs?.Invoke();

                return true; // Return true to indicate you have handled the event
            }
            return false; // Return false if you have not handled the event
        }

        /// <summary>
        /// Initialises the map.
        /// </summary>
        /// <param name="hostUrl">Host URL.</param>
        /// <param name="initialZoom">Initial zoom.</param>
        /// <param name="defaultCentre">Default centre.</param>
        /// <param name="debuggingPort">Debugging port.</param>
        public void InitialiseMap(String hostUrl, int initialZoom, string defaultCentre, int debuggingPort)
        {
        }

        /// <summary>
        /// Sets the schedule details.
        /// </summary>
        /// <param name="schedule">Schedule Object contains schedule details.</param>
        public void SetSchedule(ScheduleEntity schedule)
        {
            this.Schedule = schedule;

            RunOnUiThread(() =>
            {
                Title = string.Format(Resources.GetString(Resource.String.schedule_id_title), Schedule.Description);
            });
        }

        /// <summary>
        /// Handles the map loaded event.
        /// </summary>
        public void OnMapLoaded()
        {
            // The first camera change after loading zooms to all markers, and then the handler
            // unsubscribes itself.
            _mapHelper.CameraChanged += OnCameraChanged;

            var slidingPane = FindViewById<RestrictedTouchSlidingPane>(Resource.Id.slidingpane_layout);
            if (slidingPane != null && slidingPane.IsOpen)
            {
                OnSlidePaneOpened();
            }
            // The route is drawn before the loading flag is cleared. Clearing the flag re-enables
            // back navigation.
            RefreshMap();
            this.isMapLoading = false;
        }

        /// <summary>
        /// Handles map ready events.
        /// </summary>
        /// <param name="map">The map.</param>
        public void OnMapReady(GoogleMap map)
        {
            // MapHelper exists only once the map is ready. The methods that use it either check it
            // for null or expect to run after this point.
            _mapHelper = new MapHelper(map, this, GarvoTraConfigurationCollection.Instance.MapDirectionsKey, GarvoTraConfigurationCollection.Instance.ScheduleRoutePathBetweenMapsPointsEnabled);
            _mapHelper.IsMapToolbarEnabled = GarvoTraConfigurationCollection.Instance.EnableNavigation;
            _mapHelper.MarkerClick += OnMarkerClick;

            // Without a connection the loaded event is never awaited, so the loading flag is
            // cleared straight away and back navigation is not blocked.
            if (_mapHelper.IsConnectionAlive())
            {
                _mapHelper.MapLoaded += OnMapLoaded;
            }
            else
            {
                this.isMapLoading = false;
            }
        }

        /// <summary>
        /// Gets the selected job.
        /// </summary>
        /// <returns>The selected job.</returns>
        public JobEntity GetSelectedJob()
        {
            // Returns null when the fragment view or adapter is not ready, or when no row is
            // checked within the adapter's range.
            if (_listFragment == null || _listFragment.View == null)
            {
                return null;
            }

            ListView list = _listFragment.View.FindViewById<ListView>(Resource.Id.lvJobs);
            var listAdapter = list.Adapter as ScheduleJobListAdapter;

            if (listAdapter == null)
            {
                return null;
            }

            // CheckedItemPosition can go out of range after the items shrink, so it is checked
            // against Count before indexing.
            if (list.CheckedItemCount > 0 && list.CheckedItemPosition >= 0 && list.CheckedItemPosition < listAdapter.Count)
            {
                return listAdapter[list.CheckedItemPosition];
            }

            return null;
        }

        /// <summary>
        /// Sets the selected job.
        /// </summary>
        /// <param name="job">Job</param>
        public void SetSelectedJob(JobEntity job)
        {
            this.SelectedJob = job;

            RunOnUiThread(() =>
            {
                if (_listFragment != null && _listFragment.View != null)
                {
                    ListView list = _listFragment.View.FindViewById<ListView>(Resource.Id.lvJobs);
                    var listAdapter = list.Adapter as ScheduleJobListAdapter;
                    if (listAdapter != null && listAdapter.Count > 0 && SelectedJob != null)
                    {
                        int? position = listAdapter.GetItemPosition(SelectedJob.JobId);
                        if (position.HasValue)
                        {
                            int itemPosition = position.Value;
                            list.SetItemChecked(itemPosition, true);
                            // The selected row is scrolled to sit 2 pixels below the top of the
                            // list.
                            list.SetSelectionFromTop(itemPosition, 2);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sets the selected disposal site.
        /// </summary>
        /// <param name="site">Site.</param>
        public void SetSelectedDisposalSite(DisposalSupplierSiteEntity site)
        {
            this.SelectedDisposalSite = site;
        }

        /// <summary>
        /// Sets the messages.
        /// </summary>
        /// <param name="messages">Messages.</param>
        public void SetMessages(IList<ScheduleMessageEntity> messages)
        {
            this.Messages = messages;
        }

        /// <summary>
        /// Play a notification sound
        /// </summary>
        public void PlayRingtone()
        {
            var notification = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            var ringtone = RingtoneManager.GetRingtone(this, notification);
            ringtone.Play();

            RunOnUiThread(() =>
                this.InvalidateOptionsMenu());
        }

        /// <summary>
        /// Set the docket printing status
        /// </summary>
        public void SetJobDocketPrinting(bool isPrintingEnabled)
        {
            JobDocketPrinting = isPrintingEnabled;
        }

        /// <summary>
        /// Updates the count for unread messages.
        /// </summary>
        /// <param name="unreadCount">Unread count.</param>
        public void SetMessagesUnreadCount(int unreadCount)
        {
            this.UnreadMessageCount = unreadCount;

            this.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Gets the search filter.
        /// </summary>
        /// <returns>The search filter.</returns>
        public string GetSearchFilter()
        {
            string searchFilter = string.Empty;

            if (_listFragment != null && _listFragment.View != null)
            {
                EditText searchFilterTextBox = _listFragment.View.FindViewById<EditText>(Resource.Id.txtListSearchFilter);

                if (searchFilterTextBox != null)
                {
                    searchFilter = searchFilterTextBox.Text.Trim();
                }
            }

            return searchFilter;
        }

        /// <summary>
        /// Sets the search filter.
        /// </summary>
        /// <param name="filter">Search filter.</param>
        public void SetSearchFilter(string filter)
        {
            // This assumes the fragment view already exists, because it is not null-checked.
            _listFragment.View.FindViewById<EditText>(Resource.Id.txtListSearchFilter).Text = filter;
        }

        /// <summary>
        /// Refreshs the menu.
        /// </summary>
        public void RefreshMenu()
        {
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Sets the phone layout.
        /// </summary>
        /// <param name="phoneLayoutEnum">The phone layout.</param>
        public void SetPhoneLayout(PhoneLayoutEnum phoneLayoutEnum)
        {
            // The expand/collapse button only exists in the phone layout. Without it the call has
            // no effect.
            ImageView btnExpandCollapseMap = FindViewById<ImageView>(Resource.Id.btnExpandCollapseMap);

            if (btnExpandCollapseMap != null)
            {
                RunOnUiThread(() =>
                {
                    FrameLayout jobListFrame = FindViewById<FrameLayout>(Resource.Id.listPaneFrame);
                    View vSpacerHandle = FindViewById(Resource.Id.vSpacerHandle);

                    FragmentTransaction fragmentTransaction = FragmentManager.BeginTransaction();

                    switch (phoneLayoutEnum)
                    {
                        // MapFull shows both the list and the map with the spacer handle. MapOnly
                        // hides the list. Any other value hides the map.
                        case PhoneLayoutEnum.MapFull:
                        {
                            jobListFrame.Visibility = ViewStates.Visible;
                            vSpacerHandle.Visibility = ViewStates.Visible;
                            fragmentTransaction.Show(mapFrag);
                            break;
                        }

                        case PhoneLayoutEnum.MapOnly:
                        {
                            jobListFrame.Visibility = ViewStates.Gone;
                            vSpacerHandle.Visibility = ViewStates.Gone;
                            fragmentTransaction.Show(mapFrag);
                            break;
                        }

                        default:
                        {
                            jobListFrame.Visibility = ViewStates.Visible;
                            vSpacerHandle.Visibility = ViewStates.Gone;
                            fragmentTransaction.Hide(mapFrag);
                            break;
                        }
                    }
                    fragmentTransaction.Commit();
                });
            }
        }

        /// <summary>
        /// Sets the disposal sites.
        /// </summary>
        /// <param name="sites">The sites.</param>
        public void SetDisposalSites(IList<DisposalSupplierSiteEntity> sites)
        {
            DisposalSites = sites;
        }

        /// <summary>
        /// Sets the disposal sites.
        /// </summary>
        /// <param name="sites">The sites.</param>
        public void SetMappableDisposalSites(IList<DisposalSupplierSiteEntity> sites)
        {
            MappableDisposalSites = sites;
        }

        /// <summary>
        /// Updates the send count down.
        /// </summary>
        /// <param name="sender">BackgroundWorker</param>
        /// <param name="e">ProgressChangedEventArgs</param>
        private void UpdateSendCountdown(object sender, ProgressChangedEventArgs e)
        {
            // A non-negative progress value is shown as seconds remaining. A negative one means
            // the grace period has passed, so the "being sent" text is shown.
            string secondsUntilSentToServerText = (e.ProgressPercentage >= 0) ? string.Format(Resources.GetString(Resource.String.seconds_until_sent_to_server), e.ProgressPercentage.ToString()) : Resources.GetString(Resource.String.job_being_sent_to_server);
            // The user state holds the JobId, and that id doubles as the Android view id of the
            // job's row. A row that is scrolled off or not inflated is simply skipped.
            if (int.TryParse(e.UserState.ToString(), out int jobId))
            {
                var jobView = FindViewById(jobId);
                if (jobView != null)
                {
                    TextView countdown = (TextView)jobView.FindViewById(Resource.Id.txtSendCountDown);
                    if (countdown != null)
                    {
                        // ProgressChanged may arrive on a background thread because no UI
                        // synchronization context is captured, so the text update is posted to the
                        // UI thread.
                        RunOnUiThread(() => countdown.Text = secondsUntilSentToServerText);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the disposal site marker.
        /// </summary>
        private void ClearDisposalSiteMarker()
        {
            if (_mapHelper != null && _mapHelper.IsMapReady && disposalSiteMarker != null)
            {
                RunOnUiThread(() => _mapHelper.RemoveMarker(disposalSiteMarker));
            }
        }

        /// <summary>
        /// Zooms to the selected disposal site.
        /// </summary>
        public void ZoomToSelectedDisposalSite()
        {
            if (SelectedDisposalSite != null)
            {
                disposalSiteMarker = new DisposalSupplierSiteMapMarker(SelectedDisposalSite);
                RunOnUiThread(() =>
                {
                    _mapHelper.AddMarker(disposalSiteMarker);
                    _mapHelper.ZoomToMarker(disposalSiteMarker, true);
                    _mapHelper.ShowMarkerInfoWindow(disposalSiteMarker);
                    TogglePhoneLayout?.Invoke(PhoneLayoutEnum.MapFull);
                });
            }
        }
        /// <summary>
        /// Method to show navigate to/select site dialog
        /// </summary>
        private void ShowNavigateToDialog()
        {
            RunOnUiThread(() =>
            {
                var selectDisposalSiteDialog = SelectDisposalSiteDialog.NewInstance(this, MappableDisposalSites.Select(x => x.SiteName).ToList());
                selectDisposalSiteDialog.Show(this.SupportFragmentManager, "NAVIGATE_TO_LOCATION");
            });
        }

        /// <summary>
        /// Shows the JobDesign Print Preview Dialog
        /// </summary>
        /// <param name="request">Printer lines.</param>
        public void ShowPrintPreviewDialog(List<SYNOLIO.Mobile.Entity.PrinterLine> request)
        {
            RunOnUiThread(() =>
            {
                var jobPrintPreviewDialog = JobPrintPreviewDialog.NewInstance(this, request);
                jobPrintPreviewDialog.Show(this.SupportFragmentManager, "PRINT_PREVIEW_DIALOG");
            });
        }

        /// <summary>
        /// Determines whether this instance is map resizable.
        /// </summary>
        /// <returns><c>true</c> if this instance is map resizable; otherwise, <c>false</c>.</returns>
        private bool IsMapResizable()
        {
            bool portraitOrientation = Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait;
            bool landscapeOrientation = Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape;
            int screenWidthDp = Resources.Configuration.ScreenWidthDp;

            // The map is resized only in landscape with a width of at least 650dp, or in portrait
            // with a width of at least 450dp. Narrower screens keep the layout's own width.
            bool tablet = (landscapeOrientation && (screenWidthDp >= 650));
            bool phone = (portraitOrientation && screenWidthDp >= 450);

            return tablet || phone;
        }

        /// <summary>
        /// Handles whenever sliding "pane" is opened.
        /// </summary>
        private void OnSlidePaneOpened()
        {
            if (IsMapResizable()) 
            {
                if (mapFrag != null)
                {
                    LinearLayout screenLayout = FindViewById<LinearLayout>(Resource.Id.big_container);
                    FrameLayout jobListFrame = FindViewById<FrameLayout>(Resource.Id.listPaneFrame);
                    ViewGroup.LayoutParams fragmentLayoutParameters = mapFrag.View.LayoutParameters;
                    // The map fills what the list pane leaves, plus 5 pixels. For example, a 1280
                    // container with a 400 list gives a map 885 wide.
                    fragmentLayoutParameters.Width = screenLayout.Width - jobListFrame.Width + 5;
                    mapFrag.View.LayoutParameters = fragmentLayoutParameters;
                    mapFrag.View.Invalidate();
                    mapFrag.View.RequestLayout();
                }
            }
        }
            
        /// <summary>
        /// Handles whenever sliding "pane" is closed.
        /// </summary>
        private void OnSlidePaneClosed()
        {
            if (IsMapResizable())
            {
                if (mapFrag != null)
                {
                    ViewGroup.LayoutParams fragmentLayoutParameters = mapFrag.View.LayoutParameters;
                    // When the pane is closed, the map goes back to the full parent width.
                    fragmentLayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                    mapFrag.View.LayoutParameters = fragmentLayoutParameters;
                    mapFrag.View.Invalidate();
                    mapFrag.View.RequestLayout();
                }
            }
        }

        /// <summary>
        /// Refreshs the jobs.
        /// </summary>
        public void RefreshJobs()
        {
            RunOnUiThread(() =>
            {
                //Null checks for android stability.     
                if (_listFragment == null || _listFragment.View == null || PendingJobs == null)
                {
                    return;
                }

                var jobCount = _listFragment.View.FindViewById<TextView>(Resource.Id.jobCount);
                // Schedule must already be set through SetSchedule before any refresh gets past
                // the null checks.
                jobCount.Text = Schedule.JobsCount.ToString();

                int pendingJobCount = PendingJobs.Count();
                pendingJobsButton.Text = string.Format(Resources.GetString(SYNOLIO.Mobile.GarvoTra.Client.Android.Resource.String.pending_jobs_button), pendingJobCount);

                // The queued tab is shown only when the grace period is positive and at least one
                // job is queued. A grace period of zero hides the tab entirely.
                if (QueuedJobGracePeriod > 0 && QueuedJobs != null && QueuedJobs.Any())
                {
                    queuedJobsButton.Visibility = ViewStates.Visible;
                    int queuedJobCount = QueuedJobs.Count();
                    string queuedTabText = string.Format(Resources.GetString(SYNOLIO.Mobile.GarvoTra.Client.Android.Resource.String.queued_jobs_button), queuedJobCount);
                    queuedJobsButton.Text = queuedTabText;
                }
                else
                {
                    queuedJobsButton.Visibility = ViewStates.Gone;
                }

                // If the queued tab stays selected while no queued jobs remain, clicking pending
                // switches tabs. That click calls RefreshJobs again through
                // SetSelectedFilterButton.
                if (queuedJobsButton.Selected)
                {
                    // Hotfix check if the queued array is empty and there are selected, refresh to pending.
                    if (QueuedJobs == null || (QueuedJobs != null && QueuedJobs.Count == 0))
                    {
                        pendingJobsButton.PerformClick();
                    }
                }

                // Configures the list
                ListView list = _listFragment.View.FindViewById<ListView>(Resource.Id.lvJobs);
                var listAdapter = list.Adapter as ScheduleJobListAdapter;

                // Band Aid for setting a timer
                Timer timer = queuedJobsTimer ?? new Timer { Interval = 1000, Enabled = false };
                if (queuedJobsTimer == null)
                {
                    queuedJobsTimer = timer;
                    timer.Elapsed += (s, e) =>
                    {
                        // RunWorkerAsync throws if the worker is already running. The IsBusy check
                        // skips that tick so the next second can try again.
                        if (!backgroundWorker.IsBusy)
                        {
                            backgroundWorker.RunWorkerAsync();
                        }
                    };
                }
                timer.AutoReset = true;

                if (listAdapter == null)
                {
                    // No adapter, so no grouping fragment
                    if (queuedJobsButton.Selected)
                    {
                        listAdapter = new ScheduleJobListAdapter(this, QueuedJobs);
                        if (!timer.Enabled)
                        {
                            timer.Start();
                        }
                    }
                    else
                    {
                        listAdapter = new ScheduleJobListAdapter(this, PendingJobs);
                        if (timer.Enabled)
                        {
                            timer.Stop();
                            timer.Dispose();
                            queuedJobsTimer = null;
                        }
                    }

                    list.Adapter = listAdapter;
                    list.ChoiceMode = ChoiceMode.Single;

                    int selectedPosition = -1;
                    // This click handler is attached only when the adapter is first created. Later
                    // refreshes reuse the adapter and do not add a second handler.
                    list.ItemClick += (s, e) =>
                    {
                        // To auto update
                        selectedPosition = e.Position;

                        if (selectedPosition < 0)
                        {
                            SelectedJob = null;
                            list.SetItemChecked(e.Position, false);
                        }
                        else
                        {
                            list.SetItemChecked(e.Position, true);
                            // listAdapter is the adapter captured when the handler was attached.
                            // It stays the list's adapter because later refreshes only call
                            // SetItems on it.
                            SelectedJob = listAdapter[selectedPosition];
                            // Queued jobs only get selected. Opening the job and zooming the map
                            // happen only for jobs the driver has not queued.
                            if (!SelectedJob.QueuedByDriverTimestamp.HasValue)
                            {
                                PerformOpenJob(SelectedJob);
                                ZoomToSelectedJob();
                            }
                        }

                        if (SelectJob != null)
                        {
                            SelectJob(SelectedJob);
                        }
                        
                        listAdapter.NotifyDataSetChanged();
                    };
                }
                else
                {
                    // There is a pre-existing adapter, so refresh list fragment.
                    if (queuedJobsButton.Selected)
                    {
                        (list.Adapter as ScheduleJobListAdapter).SetItems(QueuedJobs);
                        if (!timer.Enabled)
                        {
                            timer.Start();
                        }
                    }
                    else
                    {
                        (list.Adapter as ScheduleJobListAdapter).SetItems(PendingJobs);
                        if (timer.Enabled)
                        {
                            timer.Stop();
                            timer.Dispose();
                            queuedJobsTimer = null;
                        }
                    }
                }

                // Checking and then unchecking row 0 clears any previous check before the selected
                // job's current position is checked again below. That position can move after
                // SetItems.
                list.SetItemChecked(0, true);
                list.SetItemChecked(0, false);
                if (SelectedJob != null)
                {
                    // The lookup is by JobId and not by reference, because the entities are
                    // replaced on every refresh. A job that is not in the current tab's list gets
                    // no checked row.
                    int? position = listAdapter.GetItemPosition(SelectedJob.JobId);
                    if (position.HasValue)
                    {
                        list.SetItemChecked(position.Value, true);
                    }
                }

                listAdapter.NotifyDataSetChanged();
                this.InvalidateOptionsMenu();
            });
        }

        /// <summary>
        /// Sets the selected filter button
        /// </summary>
        private void SetSelectedFilterButton(int selectedButton)
        {
            // Clear all previous selections
            pendingJobsButton.Selected = false;
            pendingJobsButton.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.background_countdown)));
            queuedJobsButton.Selected = false;
            queuedJobsButton.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.background_countdown)));

            switch (selectedButton)
            {
                case Resource.Id.pendingJobsButton:
                    pendingJobsButton.Selected = true;
                    pendingJobsButton.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.background_color)));
                    break;
                case Resource.Id.queuedJobsButton:
                    queuedJobsButton.Selected = true;
                    queuedJobsButton.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.background_color)));
                    break;
                default:
                    pendingJobsButton.Selected = true;
                    pendingJobsButton.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.background_color)));
                    break;
            }

            currentTab = selectedButton;
            RefreshJobs();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Updates the queued jobs send countdown.
        /// </summary>
        /// <param name="sender">BackgroundWorker</param>
        /// <param name="e">DoWorkEventArgs</param>
        private void UpdateQueuedJobsSendCountdown(object sender, DoWorkEventArgs e)
        {
            // This runs on a BackgroundWorker thread, so it reads QueuedJobs while the UI thread
            // may be replacing it. It reports progress only through ReportProgress and never
            // touches views directly.
            var saveAndPostJob = false;

            foreach (var queuedJob in QueuedJobs)
            {
                // Seconds left before a queued job is due to be sent: the grace period minus the
                // seconds since the driver queued it. For example, a 120 second grace period with
                // a job queued 45 seconds ago gives 75. Once the period has passed the value goes
                // negative. Every job in QueuedJobs must have QueuedByDriverTimestamp set, because
                // .Value throws when it is empty.
                int secondsUntilSentToServer = QueuedJobGracePeriod - (int)(DateTime.Now - queuedJob.QueuedByDriverTimestamp.Value).TotalSeconds;
                // The remaining seconds travel as the progress value and the job id as the user
                // state. UpdateSendCountdown uses that id as a view id to find the row, and a
                // negative value makes it show the "being sent" text in place of a count.
                backgroundWorker.ReportProgress(secondsUntilSentToServer, queuedJob.JobId);
                // One overdue job is enough to trigger a single save and post after the loop. Jobs
                // that are still counting down are left to later ticks.
                if (secondsUntilSentToServer <= 0)
                {
                    saveAndPostJob = true;
                }
            }

            if (saveAndPostJob)
            {
                SaveAndPostJobs?.Invoke();
            }
        }

        /// <summary>
        /// Performs the open job.
        /// </summary>
        /// <param name="job">Job to do.</param>
        protected virtual void PerformOpenJob(JobEntity job)
        {
            if (OpenJob != null)
            {
                OpenJob(job);
            }
        }

        /// <summary>
        /// Refreshs the map.
        /// </summary>
        private void RefreshMap()
        {
            if (_mapHelper != null && _mapHelper.IsMapReady)
            {
                RunOnUiThread(() =>
                {
                    // Clear to ensure clean data pool 
                    ClearRoute();

                    // Create the route
                    if (MappableJobs != null && MappableJobs.Count > 0)
                    {
                        // A fresh route is built every time. The previous route and its markers
                        // were removed by ClearRoute first, so no duplicates remain on the map.
                        ScheduleRoute = new Route(RouteMode.ShortestDistance, RouteMarkerMode.None, MapColor.Blue, 10);
                        foreach (JobEntity job in this.MappableJobs)
                        {
                            if (job.ActionTypeEnum.Equals(ActionType.PickupDelivery))
                            {
                                // Pickup and delivery jobs without a valid destination are left
                                // off the route and the map altogether.
                                if (job.HasValidDestinationLocation)
                                {
                                    JobDestinationEntityMapMarker jobEntityMarker = new JobDestinationEntityMapMarker(job);
                                    ScheduleRoute.Waypoints.Add(jobEntityMarker);
                                }
                            }
                            else
                            {
                                JobEntityMapMarker jobEntityMarker = new JobEntityMapMarker(job);
                                ScheduleRoute.Waypoints.Add(jobEntityMarker);
                            }
                        }

                        if (ScheduleRoute.Waypoints.Count > 0)
                        {
                            _mapHelper.AddRoute(ScheduleRoute, false);
                            for (int count = 0; count < ScheduleRoute.Waypoints.Count; count++)
                            {
                                // Stops adding markers once the view is being torn down.
                                if (_killMapping)
                                {
                                    break;
                                }

                                // Each waypoint is cast both to JobEntity and to its marker type.
                                // This relies on the marker classes deriving from JobEntity.
                                JobEntity jobEntity = (JobEntity)ScheduleRoute.Waypoints[count];
                                if (jobEntity.ActionTypeEnum.Equals(ActionType.PickupDelivery))
                                {
                                    JobDestinationEntityMapMarker jobEntityMarker = (JobDestinationEntityMapMarker)ScheduleRoute.Waypoints[count];
                                    jobEntityMarker.MarkerOptions.Color = MapColor.DefaultMapColor;
                                    jobEntityMarker.MarkerOptions.IconType = MarkerIconType.Vector;
                                    jobEntityMarker.MarkerOptions.Icon = MarkerIcon.maps_flag;
                                    _mapHelper.AddMarker(jobEntityMarker);
                                }
                                else
                                {
                                    JobEntityMapMarker jobEntityMarker = (JobEntityMapMarker)ScheduleRoute.Waypoints[count];
                                    jobEntityMarker.MarkerOptions.Color = MapColor.DefaultMapColor;

                                    switch (jobEntityMarker.ActionTypeEnum)
                                    {
                                        case ActionType.Pickup:
                                        {
                                            jobEntityMarker.MarkerOptions.Color = MapColor.Green;
                                            break;
                                        }
                                        case ActionType.Delivery:
                                        {
                                            jobEntityMarker.MarkerOptions.Color = MapColor.Red;
                                            break;
                                        }
                                        case ActionType.WayPoint:
                                        {
                                            jobEntityMarker.MarkerOptions.Color = MapColor.Magenta;
                                            break;
                                        }
                                        case ActionType.Refuel:
                                        {
                                            jobEntityMarker.MarkerOptions.Color = MapColor.Gray;
                                            break;
                                        }
                                        case ActionType.Move:
                                        {
                                            jobEntityMarker.MarkerOptions.Color = MapColor.Blue;
                                            break;
                                        }
                                        case ActionType.Other:
                                        {
                                            jobEntityMarker.MarkerOptions.Color = MapColor.DefaultMapColor;
                                            break;
                                        }
                                    }

                                    jobEntityMarker.MarkerOptions.IconType = MarkerIconType.Vector;
                                    jobEntityMarker.MarkerOptions.Icon = MarkerIcon.maps_flag;
                                    _mapHelper.AddMarker(jobEntityMarker);
                                }
                            }

                            // After drawing, the map focuses on the selected job if there is one.
                            // Otherwise it frames every marker.
                            if (SelectedJob != null)
                            {
                                this.ZoomToSelectedJob();
                            }
                            else
                            {
                                _mapHelper.ZoomToAllMarkers(true);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Show the Loading Progress Bar on the map
        /// </summary>
        public void ShowMapProgress()
        {
            RunOnUiThread(() =>
            {
                if (_mapProgress != null)
                {
                    _mapProgress.Hide();
                }
                // Any earlier dialog is hidden and then replaced, so only one loading dialog is
                // ever shown.
                _mapProgress = new ProgressDialog(this, Resource.Style.ProgressDialogStyle);
                _mapProgress.SetTitle("");
                _mapProgress.SetMessage(Resources.GetString(Resource.String.map_loading));
                _mapProgress.SetCancelable(false);
                _mapProgress.Show();
            });
        }

        /// <summary>
        /// Hide the Loading Progress Bar on the map
        /// </summary>
        public void HideMapProgress()
        {
            RunOnUiThread(() =>
            {
                if (_mapProgress != null)
                {
                    _mapProgress.Hide();
                    _mapProgress = null;
                }
            });
        }

        /// <summary>
        /// Called when [marker click].
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="marker">Marker.</param>
        private void OnMarkerClick(object sender, IMarker marker)
        {
            if (ScheduleRoute != null && PendingJobs != null && PendingJobs.Count > 0)
            {
                if (marker is JobEntityMapMarker)
                {
                    // Destination markers are handled separately below. Other markers, such as
                    // the disposal site marker, are ignored.
                    var job = PendingJobs.FirstOrDefault(x => x.JobId == ((JobEntityMapMarker)marker).JobId);
                    UpdateMarkerClick(job);
                }
                else if (marker is JobDestinationEntityMapMarker)
                {
                    var job = PendingJobs.FirstOrDefault(x => x.JobId == ((JobDestinationEntityMapMarker)marker).JobId);
                    UpdateMarkerClick(job);
                }
            }
        }

        /// <summary>
        /// Updates the marker click.
        /// </summary>
        /// <param name="job">The job.</param>
        private void UpdateMarkerClick(JobEntity job)
        {
            if (job != null)
            {
                RunOnUiThread(() =>
                {
                    // Click on the current schedule will allow the list to show the item that is clicked via the infowindow
                    ListView jobList = _listFragment.View.FindViewById<ListView>(Resource.Id.lvJobs);

                    // The position in PendingJobs is used as the list row. This matches only while
                    // the pending tab is showing that same list.
                    int position = PendingJobs.IndexOf(job);

                    if (position >= 0)
                    {
                        jobList.SetItemChecked(position, true);
                        jobList.SetSelectionFromTop(position, 2);
                    }
                });
            }
        }

        /// <summary>
        /// Called when [camera changed].
        /// </summary>
        private void OnCameraChanged()
        {
            RunOnUiThread(() => _mapHelper.ZoomToAllMarkers(true));
            _mapHelper.CameraChanged -= OnCameraChanged;
        }

        /// <summary>
        /// Clears the route.
        /// </summary>
        private void ClearRoute()
        {
            if (ScheduleRoute != null)
            {
                foreach (IMarker marker in ScheduleRoute.Waypoints)
                {
                    // The markers are removed one by one before the route itself. Afterwards
                    // ScheduleRoute is set to null, which tells other code that nothing is drawn.
                    _mapHelper.RemoveMarker(marker);
                }

                _mapHelper.RemoveRoute(ScheduleRoute);
                ScheduleRoute = null;
            }
        }

        /// <summary>
        /// Handles the list pane view created.
        /// </summary>
        /// <param name="view">View.</param>
        private void OnListPaneViewCreated(View view)
        {
            var slidingPane = FindViewById<RestrictedTouchSlidingPane>(Resource.Id.slidingpane_layout);
            if (slidingPane != null)
            {
                // The pane is opened as soon as the list exists, so the list is visible first on
                // tablets.
                slidingPane.OpenPane();
            }

            EditText listSearchTextBox = view.FindViewById<EditText>(Resource.Id.txtListSearchFilter);
            listSearchTextBox.SetOnEditorActionListener(this);

            this.pendingJobsButton = view.FindViewById<Button>(Resource.Id.pendingJobsButton);
            this.queuedJobsButton = view.FindViewById<Button>(Resource.Id.queuedJobsButton);

            // The saved tab is applied to the button state here, because the buttons only exist
            // once the fragment view has been created.
            switch (currentTab)
            {
                case Resource.Id.pendingJobsButton:
                    pendingJobsButton.Selected = true;
                    pendingJobsButton.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.background_color)));
                    pendingJobsButton.Text = "Pending";
                    break;
                case Resource.Id.queuedJobsButton:
                    queuedJobsButton.Selected = true;
                    queuedJobsButton.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.background_color)));
                    break;
                default:
                    pendingJobsButton.Selected = true;
                    pendingJobsButton.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.background_color)));
                    pendingJobsButton.Text = "Pending";
                    break;
            }

            pendingJobsButton.Click += (sender, e) =>
            {
                this.SetSelectedFilterButton(Resource.Id.pendingJobsButton);
            };

            queuedJobsButton.Click += (sender, e) =>
            {
                this.SetSelectedFilterButton(Resource.Id.queuedJobsButton);
            };

            if (QueuedJobGracePeriod > 0 && QueuedJobs != null && QueuedJobs.Any())
            {
                queuedJobsButton.Visibility = ViewStates.Visible;
            }
            else
            {
                queuedJobsButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Opens the schedule notes dialog.
        /// </summary>
        private void OpenScheduleNotesDialog()
        {
            global::Android.App.AlertDialog.Builder alert = new global::Android.App.AlertDialog.Builder(this);
            alert.SetTitle(SYNOLIO.Mobile.GarvoTra.Client.Android.Resource.String.schedule_notes);
            _ScheduleNotes = new EditText(this);
            _ScheduleNotes.Text = Schedule.Notes;
            alert.SetView(_ScheduleNotes);

            alert.SetPositiveButton(Resource.String.btn_ok, (senderAlert, args) =>
            {
                // The notes are written back only when OK is pressed. Cancel leaves them as they
                // were.
                Schedule.Notes = _ScheduleNotes.Text;
            });

            alert.SetNegativeButton(Resource.String.btn_cancel, (senderAlert, args) =>
            {
                // Do nothing
            });

            alert.Create();
            alert.Show();
        }

        /// <summary>
        /// Job List Fragment.
        /// </summary>
        /// <seealso cref="global::Android.App.Fragment" />
        public class JobListFragment : Fragment
        {
            /// <summary>
            /// Gets or sets the create view action.
            /// </summary>
            /// <value>
            /// The create view action.
            /// </value>
            public Action<View> CreateView;

            /// <summary>
            /// Gets or sets the resume action.
            /// </summary>
            /// <value>
            /// The resume action.
            /// </value>
            public Action<View> Resume;

            /// <summary>
            /// Create the view for the list fragment.
            /// </summary>
            /// <param name="inflater">Inflater.</param>
            /// <param name="container">Container.</param>
            /// <param name="savedInstanceState">Saved instance state.</param>
            /// <returns>The view.</returns>
            [Obsolete]
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                base.OnCreateView(inflater, container, savedInstanceState);

                View view = inflater.Inflate(Resource.Layout.schedule_fragments_jobs, container, false);

                // Each time the view is created, the host receives the new view so it can bind the
                // buttons and the search box.
                if (CreateView != null)
                {
                    CreateView(view);
                }

                return view;
            }

            /// <summary>
            /// Raises the resume event.
            /// </summary>
            [Obsolete]
            public override void OnResume()
            {
                base.OnResume();

                if (Resume != null)
                {
                    Resume(View);
                }
            }
        }
        #endregion
    }
}
