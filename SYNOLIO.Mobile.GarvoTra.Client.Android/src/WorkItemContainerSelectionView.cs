/*
 * Hosts the screen for choosing a route or a schedule. It shows Routes and Schedules as action-bar
 * tabs and swaps the matching fragment into the container frame when a tab is selected. The
 * controller reaches this view by assigning the public Action properties, which the menu, dialogs
 * and clicks then invoke, and by calling the view hooks. Calls that may come from other threads
 * are posted with RunOnUiThread. currentTab is the shared state: it is restored from the saved
 * bundle, resolved by SetCurrentTab, updated by OnTabSelected, and saved again in
 * OnSaveInstanceState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Telephony;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using GalaSoft.MvvmLight.Helpers;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using static SYNOLIO.Mobile.GarvoTra.Client.GarvoTraConfigurationCollection;
using ActionBar = AndroidX.AppCompat.App.ActionBar;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

// ReSharper disable once CheckNamespace
namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	using View = global::Android.Views.View;

	public class WorkItemContainerSelectionView : MvvmActionBarActivity<WorkItemContainerSelectorController>
		, IWorkItemContainerSelectorView, View.IOnClickListener
		, Dialog.SelectableListDialog.ISelectableListDialogContext, ActionBar.ITabListener
	{

		private const string RouteTabFragmentTag = "RouteFragment"; 
		private const string ScheduleTabFragmentTag = "ScheduleFragment";
		private const string CurrentTabKey = "CurrentTab";
		private ActionBar.Tab routesActionBarTab;
		private ActionBar.Tab schedulesActionBarTab;
		private RouteTabFragment routeTabFragment;
		private ScheduleTabFragment scheduleTabFragment;
		/// <summary>
		/// Starts as the enum's default value unless OnCreateActivity restores it from the bundle;
		/// SetCurrentTab turns it into Routes or Schedules.
		/// </summary>
		private TabEnum currentTab;
		public IList<ScheduleEntity> schedules;
		private ProgressDialog loadingProgress;
		private bool isRouteAutoLoading = false;
		private static volatile object objScheduleLock = new();
		/// <summary>
		/// Re-read from configuration on each access. When true, AddTabs creates no tabs and
		/// SetCurrentTab places the route fragment directly.
		/// </summary>
		private bool isRoutesOnly => !Instance.IsSchedulesEnabled;

		public void ShutdownApplication()
		{
			FinishAffinity();
		}

		public Action<RouteEntity> ShowRouteNotes { get; set; }
		public Action<ScheduleEntity> OpenSchedule { get; set; }
		public Action OpenStressTest { get; set; }
		public Action ForceSync { get; set; }
		public Action Close { get; set; }
		public Action AdhocSearchAndAudit { get; set; }
		public Action BackupDatabase { get; set; }
		public Action OpenDiagnostics { get; set; }
		public Action SystemDiagnostics { get; set; }
		public Action VehicleCheckViewer { get; set; }
		public Action ShowTruckMovingDialog { get; set; }
		public Action About { get; set; }
		public Action <int> AutoReloadRoute { get; set; }
		public Action DeleteAutoReloadRouteFile { get; set; }

		/// <summary>
		/// Write-only: assigning a ScheduleId looks it up in schedules and opens the match. Nothing
		/// happens if OpenSchedule is unset or no schedule has that id.
		/// </summary>
		public int SelectedSchedule
		{
			set
			{
				if (OpenSchedule != null) 
				{
					lock (objScheduleLock)
					{
						ScheduleEntity selectedSchedule = null;
						// The loop does not stop early, so when several schedules share an id the
						// last one wins.
						foreach (var schedule in schedules)
						{
							if (schedule.ScheduleId == value) 
							{
								selectedSchedule = schedule;
							}
						}
						if (selectedSchedule != null)
						    OpenSchedule(selectedSchedule);
                    }
                }
			}
		}

		#region Activity Framework

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.menu_main, menu);
			
			var item = menu.FindItem(Resource.Id.action_stress_test);
			// The stress-test item is shown only when demo features are active. The null checks
			// cover a menu layout that lacks the item.
			if (Instance.IsDemoFeaturesActive)
			{
				if (item != null)
				{
					item.SetVisible(true);
				}
			}
			else
			{
				if (item != null)
				{
					item.SetVisible(false);
				}
			}

			return base.OnCreateOptionsMenu(menu);
		}

		public string GetUniqueDeviceId()
        {
			try
			{
				TelephonyManager telephonyManager = GetSystemService(TelephonyService) as TelephonyManager;
				return telephonyManager.Line1Number;
			}
			catch 
			{
				return string.Empty;
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_close:
					 
					Close?.Invoke();
					break;

				case Resource.Id.action_start_adhoc:

					 
					AdhocSearchAndAudit?.Invoke();

					break;

				case Resource.Id.action_backup_database:
					
					 
					BackupDatabase?.Invoke();

					break;
				case Resource.Id.action_force_sync:

					 
					ForceSync?.Invoke();

					break;
				// The Up arrow, enabled in OnCreateActivity, logs out the same way as the logout
				// item and the back button through DoBack.
				case global::Android.Resource.Id.Home:
				case Resource.Id.action_logout:

					 
					ViewModel.Logout();


					break;

				case Resource.Id.action_legacy_diagnostics:

					 
					OpenDiagnostics?.Invoke();

					break;

				case Resource.Id.action_system_diagnostics:

					 
					SystemDiagnostics?.Invoke();
					break;

				case Resource.Id.action_vehicle_check:

					 
					VehicleCheckViewer?.Invoke();

					break;

				case Resource.Id.action_stress_test:
					 
					ShowDialogInvoke();
					break;

				case Resource.Id.action_about:

					 
					About?.Invoke();

					break;
				// Matches a raw item id rather than a resource id. Handled items still fall
				// through to the base call after the switch.
				case 1000:
					 
					OpenStressTest?.Invoke();
					break;
				default:
					return base.OnOptionsItemSelected(item);
			}
			return base.OnOptionsItemSelected(item);
		}
		#endregion

		private void DoBack()
		{
			ViewModel.Logout();
		}

		public void SetAutoRouteLoadingUIFlag(bool isRouteAutoLoading)
        {
			RunOnUiThread(() =>
			{
				this.isRouteAutoLoading = isRouteAutoLoading;
			});
		}

		/// <summary>
		/// Replaces any open loading dialog. The previous one is hidden before a new one is built,
		/// so only the newest can later be dismissed by CompleteLoadingUI.
		/// </summary>
		public void InitiateLoadingUI(string message, bool isCancelable = false, EventHandler cancelEvent = null)
        {
			RunOnUiThread(() =>
			{
               
				if (loadingProgress != null)
                {
					loadingProgress.Hide();
                }


				loadingProgress = new ProgressDialog(this, Resource.Style.KeepOnTopAlertStyle);
				loadingProgress.SetTitle(string.Empty);

				if (string.IsNullOrEmpty(message))
				{
					loadingProgress.SetMessage(Resources.GetString(Resource.String.progress_please_wait));
				}
				else
				{
					loadingProgress.SetMessage(message);
				}

				loadingProgress.SetCancelable(isCancelable);

			   
				// The handler is wired twice: to the dialog's cancel event and to a positive
				// "Cancel" button. This way both cancelling the dialog and pressing the button
				// reach the caller.
				if (cancelEvent != null)
				{
					loadingProgress.CancelEvent += cancelEvent;
					loadingProgress.SetButton((int)DialogButtonType.Positive, "Cancel", ((sender, e) =>
					{
						 
						cancelEvent(sender, e);
					}));
				}

				 
				loadingProgress.Show();
			});
		}
		public void CompleteLoadingUI()
		{
			RunOnUiThread(() =>
			{
				 

				if (loadingProgress != null)
				{
					loadingProgress.Dismiss();
				}
			});
		}
		/// <summary>
		/// The list is stored before the UI post, so OnScheduleFragmentCreated can populate from it
		/// later if the fragment view does not exist yet.
		/// </summary>
		public void SetSchedules(IList<ScheduleEntity> schedules)
        {
			this.schedules = schedules;
			RunOnUiThread(() =>
			{
				if (this.schedules != null && this.schedules.Count >= 0 && scheduleTabFragment != null && scheduleTabFragment.View != null)
				{
					var listView = scheduleTabFragment.View.FindViewById<ListView>(Resource.Id.scheduleListView);
					PopulateScheduleListView(listView);
					RefreshCurrentTab();
					SupportFragmentManager.BeginTransaction().Replace(Resource.Id.containerFrame, scheduleTabFragment);
				}
			});
			
		}
		/// <summary>
		/// Treats the clicked row's id as a ScheduleId and routes it through the SelectedSchedule
		/// setter.
		/// </summary>
		public void ScheduleListView_ItemClick(object source, AdapterView.ItemClickEventArgs e)
		{
			SelectedSchedule = Convert.ToInt32(e.Id);
		}

		protected override void UpdateStatus(string message)
		{
			FindViewById<TextView>(Resource.Id.statusMessage).Text = message;
		}

		/// <summary>
		/// Re-applies the saved tab each time the activity resumes, so the selected tab and
		/// fragment match currentTab.
		/// </summary>
		protected override void OnResume()
		{
 
			base.OnResume();
			SetCurrentTab(currentTab);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			// Stored by enum name; OnCreateActivity parses the same key back with Enum.Parse.
			outState.PutString(CurrentTabKey, currentTab.ToString());
			base.OnSaveInstanceState(outState);
		}

		protected override void OnCreateActivity(Bundle bundle)
		{
			// The orientation is set on the view model before the base creation step runs.
			ViewModel.ScreenOrientation = (int)ScreenOrientation.Landscape;
			base.OnCreateActivity(bundle);
			LogUiEvent(null, 479);

			if (bundle != null && bundle.ContainsKey(CurrentTabKey))
			{
				currentTab =
					(TabEnum) Enum.Parse(typeof (TabEnum), bundle.GetString(CurrentTabKey));
			}

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			SetContentView(Resource.Layout.WorkItemContainerSelection);

			// After recreation the fragment manager may still hold fragments under these tags.
			// They are reused; new instances are created only when none are found.
			routeTabFragment = SupportFragmentManager.FindFragmentByTag(RouteTabFragmentTag) as RouteTabFragment;
			if (routeTabFragment == null)
			{
				routeTabFragment = new RouteTabFragment();
			}

			scheduleTabFragment = SupportFragmentManager.FindFragmentByTag(ScheduleTabFragmentTag) as ScheduleTabFragment;
			if (scheduleTabFragment == null)
			{
				scheduleTabFragment = new ScheduleTabFragment();
			}

			if (scheduleTabFragment != null)
			{
				// Hooks the list setup into the fragment's view creation, which happens when the
				// schedule fragment is placed in the container.
				scheduleTabFragment.CreateView += OnScheduleFragmentCreated;
			}

			Title = Resources.GetString(Resource.String.work_item_container_selection_title);

			SupportActionBar.NavigationMode = ActionBar.NavigationModeTabs;
			AddTabs();

			if (routesActionBarTab != null)
			{
				// Keeps the Routes tab title in step with the route count. The binding only exists
				// when the tab was created, that is, when not in routes-only mode.
				Bindings.Add(this.SetBinding(() => ViewModel.Routes.Count).WhenSourceChanges(() =>
				{
					routesActionBarTab.SetText(string.Format(Resources.GetString(Resource.String.work_item_container_route_default_title), ViewModel.Routes.Count));
				}));
			}			

			OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack));
		}

		private void ShowDialogInvoke()
		{
			if (ShowTruckMovingDialog != null)
			{
				ShowTruckMovingDialog();
			}
		}

		/// <summary>
		/// Tabs are added unselected, with false passed to AddTab, and the actual selection is left
		/// to RefreshCurrentTab.
		/// </summary>
		private void AddTabs()
		{
			if (!isRoutesOnly)
			{
				AddRoutesTab();
				AddSchedulesTab();
			}
			
			RefreshCurrentTab();
		}

		private void AddSchedulesTab()
		{
			schedulesActionBarTab = SupportActionBar.NewTab();

			schedulesActionBarTab.SetIcon(Resource.Drawable.appointments);

			schedulesActionBarTab.SetText(Resources.GetString(Resource.String.work_item_container_schedule_default_title));

			// The content description holds the TabEnum name that OnTabSelected uses to tell the
			// tabs apart.
			schedulesActionBarTab.SetContentDescription(TabEnum.Schedules.ToString());

			schedulesActionBarTab.SetTabListener(this);

			SupportActionBar.AddTab(schedulesActionBarTab, false);

		}

		private void AddRoutesTab()
		{
			routesActionBarTab = SupportActionBar.NewTab();

			routesActionBarTab.SetText(Resources.GetString(Resource.String.work_item_container_route_default_title));

			routesActionBarTab.SetIcon(Resource.Drawable.taskbar_list);

			routesActionBarTab.SetContentDescription(TabEnum.Routes.ToString());

			routesActionBarTab.SetTabListener(this);

			SupportActionBar.AddTab(routesActionBarTab, false);
		}

		private void RefreshCurrentTab()
		{
			SetCurrentTab(currentTab);
		}

		/// <summary>
		/// Resolves NotSet and Schedules to a concrete tab. Routes-only mode always forces Routes.
		/// NotSet uses the configured default tab, and any value other than Schedules becomes
		/// Routes.
		/// </summary>
		private void SetCurrentTab(TabEnum tabEnum)
		{
			// Resolution examples: NotSet with a configured default of Schedules gives Schedules.
			// Schedules in routes-only mode gives Routes. Any other value gives Routes.
			switch (tabEnum)
			{
				case TabEnum.NotSet:
					if (isRoutesOnly)
					{
						tabEnum = TabEnum.Routes;
						break;
					}

					var defaultTab = Instance.DefaultSelectedTab;
					switch (defaultTab)
					{
						case TabEnum.Schedules:
							tabEnum = TabEnum.Schedules;
							break;
						default:
							tabEnum = TabEnum.Routes;
							break;
					}
					break;
				case TabEnum.Schedules:
					if (isRoutesOnly)
					{
						tabEnum = TabEnum.Routes;
						break;
					}
					tabEnum = TabEnum.Schedules;
					break;
				default:
					tabEnum = TabEnum.Routes;
					break;
			}

			// Selecting a tab triggers OnTabSelected, which swaps the fragment and sets
			// currentTab.
			switch (tabEnum)
			{
				case TabEnum.Routes:
					SupportActionBar.SelectTab(routesActionBarTab);
					break;
				case TabEnum.Schedules:
					SupportActionBar.SelectTab(schedulesActionBarTab);
					break;
			}

			currentTab = tabEnum;

			if (schedulesActionBarTab != null) 
			{
				// The schedule count goes into the tab title; for example, 3 loaded schedules
				// format the title string with "3". A null list counts as 0.
				var count = schedules == null ? 0 : schedules.Count;
				schedulesActionBarTab.SetText(
					string.Format(Resources.GetString(Resource.String.work_item_container_schedule_default_title), count.ToString()));
			}
			else if (isRoutesOnly)
			{
				var routeFrag = SupportFragmentManager.BeginTransaction();
				routeFrag.Replace(Resource.Id.containerFrame, routeTabFragment);
				routeFrag.Commit();
				SupportFragmentManager.ExecutePendingTransactions();
				currentTab = TabEnum.Routes;
			}
		}

		public void UncheckRoute()
		{
			routeTabFragment.UncheckRoute();
		}

		/// <summary>
		/// The NotTouchable window flag makes the window ignore touches while true. Passing false
		/// clears it.
		/// </summary>
		public void DisableActivity(bool state)
		{
			RunOnUiThread(() =>
			{
				if (state)
				{
					Window.SetFlags(WindowManagerFlags.NotTouchable, WindowManagerFlags.NotTouchable);
				}
				else
				{
					Window.ClearFlags(WindowManagerFlags.NotTouchable);
				}
			});
		}

		#region Schedule

		private void OnScheduleFragmentCreated(View view)
		{
			RunOnUiThread(() =>
			{
				// The item click handler is attached here, once per view creation of the fragment.
				var listView = view.FindViewById<ListView>(Resource.Id.scheduleListView);
				listView.ItemClick += ScheduleListView_ItemClick;

				//Header View - ListView
				var headerView = LayoutInflater.Inflate(Resource.Layout.schedule_select_date_header, null);
				// The marquee settings let a long header label scroll in one line. The header is
				// added only when both the header layout and its label are found.
				if (headerView != null)
				{
					var headerViewLabel = headerView.FindViewById<TextView>(Resource.Id.scheduleSelectDateHeaderLabel);
					if (headerViewLabel != null)
					{
						headerViewLabel.Ellipsize = TextUtils.TruncateAt.Marquee;
						headerViewLabel.SetMarqueeRepeatLimit(-1);
						headerViewLabel.SetSingleLine(true);
						headerViewLabel.SetHorizontallyScrolling(true);
						headerViewLabel.Selected = true;
						listView.AddHeaderView(headerView);
					}
				}

				PopulateScheduleListView(listView);
			});
		}

		/// <summary>
		/// Populates the schedule list view.
		/// </summary>
		private void PopulateScheduleListView(ListView listView)
		{
			// A null schedules list leaves the list view's current adapter untouched.
			if (schedules != null)
			{
				ScheduleListAdapter scheduleListAdapter = new ScheduleListAdapter(this, schedules);
				listView.Adapter = scheduleListAdapter;
			}
		}
		#endregion Schedule

		#region View Events
		public void OnClick(View v)
		{
			if (v.Id == Resource.Id.routeButton)
			{
				//Click on route button
				var routeId = (int)v.GetTag(Resource.Id.routeButton);
				var route = ViewModel.Routes.FirstOrDefault(x => x.RouteId == routeId);

				ViewModel.ShowRouteNotes(route);
			}
		}
		#endregion View Events

		#region View Hooks
			public void ShowMessage(string title, string message)
            {
				RunOnUiThread(() =>
				{
					var dialog = Fragments.MessageDialog.NewInstance(this, title, message);
					dialog.Show(SupportFragmentManager, "SHOW_MESSAGE_DIALOG");
				});
			}

			public void ShowAboutDialog(AboutInformation aboutInfo)
            {
				RunOnUiThread(() =>
				{
					var dialog = AboutDialog.NewInstance(this, aboutInfo);
					dialog.Show(SupportFragmentManager, "SHOW_ABOUT_DIALOG");
				});
			}

			public void ShowAutoReloadRouteDialog(CollectionRouteEntity routeToReload, string title, string message)
			{
				if (routeToReload != null)
				{
					// The route number (0 when absent) and description fill slots 0 and 1. A
					// literal "{0}" is passed for slot 2, so that placeholder stays in the result.
					message = string.Format(message, routeToReload.RouteNo.GetValueOrDefault().ToString(), routeToReload.Description, "{0}");
					var dialog = AutoReloadDialog.NewInstance(this, routeToReload.RouteId, title, message, true);
					dialog.Show(SupportFragmentManager, "AutoReloadRouteDialog");
					// The handler is subscribed after Show. StartAutoReloadRoute receives the
					// user's choice.
					dialog.AutoReload += StartAutoReloadRoute;
				}
			}

			public void StartAutoReloadRoute(object sender, Dialog.AutoReloadEvenArgs e)
			{
				// Only an explicit confirm reloads, using the item id or 0. Declining or null
				// event args delete the auto-reload route file instead.
				if (e?.IsConfirmAction == true)
				{
					AutoReloadRoute?.Invoke(e?.ItemId ?? 0);
				}
				else
				{
					DeleteAutoReloadRouteFile?.Invoke();
				}
			}

			/// <summary>
			/// Called back from the vehicle selector. It matches the chosen text against the same
			/// display identifier used to build the list, ignoring case, and takes the first match.
			/// </summary>
			public async void OnItemSelected(string selectedItem)
			{
				var vehicle = ViewModel.Vehicles.FirstOrDefault(vehicle => {
					var vehicleIdentifier = RouteTabFragment.GetVehicleDisplayIdentifier(vehicle);
					return string.Equals(vehicleIdentifier, selectedItem, StringComparison.OrdinalIgnoreCase);
				});

				if (vehicle != null)
				{
					ViewModel.SelectedVehicle = vehicle;
					await ViewModel.SetVehicle(vehicle);
				}
				else
				{
					// An unmatched selection is reported by broadcast rather than changing the
					// selected vehicle.
					Broadcast(new NotificationMessage($"Unable to find selected vehicle {selectedItem}, in the vehicles list"));
				}
			}

			public void ShowVehicleSelectorDialog()
			{
				var dialog = SelectableListDialog.NewInstance(this, Resources.GetString(Resource.String.select_vehicle),
					ViewModel.Vehicles.Select(RouteTabFragment.GetVehicleDisplayIdentifier));
				dialog.Show(SupportFragmentManager, "SHOW_VEHICLES");
			}

			public void OnTabSelected(ActionBar.Tab tab, FragmentTransaction ft)
			{
				// Nothing is swapped while scheduleTabFragment is null. The replace goes through
				// the transaction that the tab framework supplies.
				if (scheduleTabFragment != null)
				{
					// Tabs are identified by their content description, which holds the TabEnum
					// name set when the tab was created and is unaffected by title text changes.
					if (string.Equals(tab.ContentDescription, TabEnum.Schedules.ToString()))
					{
						ft.Replace(Resource.Id.containerFrame, scheduleTabFragment);
						currentTab = TabEnum.Schedules;
					}
					else if (string.Equals(tab.ContentDescription, TabEnum.Routes.ToString()))
					{
						ft.Replace(Resource.Id.containerFrame, routeTabFragment);
						currentTab = TabEnum.Routes;
					}	
				}
			}

			public void OnTabReselected(ActionBar.Tab tab, FragmentTransaction ft)
			{
				//Not üsed
			}

			public void OnTabUnselected(ActionBar.Tab tab, FragmentTransaction ft)
			{
				//Not used
			}

			/// <summary>
			/// Maps the current rotation to a screen orientation relative to the device's natural
			/// orientation. For example, on a device that is landscape by default, Rotation90 gives
			/// ReversePortrait, while a portrait-default device gives Landscape. Unknown rotations
			/// give Unspecified.
			/// </summary>
			public int GetOrientation()
			{
				var orientation = (int)ScreenOrientation.Unspecified;

				var rotation = DeviceDisplay.MainDisplayInfo.Rotation;
				var isDefaultLandscape = OrientationHelper.IsDefaultLandscape(this);

				switch (rotation)
				{
					case DisplayRotation.Rotation90:
						orientation = isDefaultLandscape ? (int)ScreenOrientation.ReversePortrait : (int)ScreenOrientation.Landscape;
						break;
					case DisplayRotation.Rotation270:
						orientation = isDefaultLandscape ? (int)ScreenOrientation.Portrait : (int)ScreenOrientation.ReverseLandscape;
						break;
					case DisplayRotation.Rotation180:
						orientation = isDefaultLandscape ? (int)ScreenOrientation.ReverseLandscape : (int)ScreenOrientation.ReversePortrait;
						break;
					case DisplayRotation.Rotation0:
						orientation = isDefaultLandscape ? (int)ScreenOrientation.Landscape : (int)ScreenOrientation.Portrait;
						break;
					default:
						orientation = (int)ScreenOrientation.Unspecified;
						break;
				}

				return orientation;
			}

			public void OnDialogDismissed()
			{
			}
		#endregion View Hooks

	}
}
