using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Text;
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.Broadcast.Notification;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using System.IO;
using Android.OS;
using Android.Content.Res;
using AndroidX.Core.Content;
using Android.Provider;
using AndroidX.ViewPager.Widget;
using Newtonsoft.Json;
using Android;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.Net;
using Autofac;
using Android.Net.Wifi;
using System.Text.Json;

namespace SYNOLIO.Mobile.Client.Android
{
	/// <summary>
	/// Login screen activity. Controller logic is supplied through the public delegate properties;
	/// the view only reads fields, toggles widgets and raises those delegates, so an unset delegate
	/// makes its control do nothing.
	/// </summary>
	public class LoginView : MobileActionBarActivity, ILoginView, global::Android.Widget.TextView.IOnEditorActionListener
	{
		public Func<string, string, bool, Task<bool>> Login { get; set; }
		public Action Exit { get; set; }
		public Action UploadLog { get; set; }
		public Action SystemDiagnostics { get; set; }
		public Action About { get; set; }
		public Action Settings { get; set; }
		public Action ConfigureDemo { get; set; }
		public Action ResetDemo { get; set; }
		public Action InstallClientUpdate { get; set; }
		public Action ResetClientUpdate { get; set; }
		public Action OnResumeAction { get; set; }

		/// <summary>
		/// Stored in stateBundle rather than a field so the value is carried through
		/// OnSaveInstanceState; an absent key reads as false.
		/// </summary>
		private bool IsPasswordVisible
		{
			get => stateBundle.GetBoolean("IsPasswordVisible");
			set => stateBundle.PutBoolean("IsPasswordVisible", value);
		}
		private bool IsClientUpdateAvailable
		{
			get => stateBundle.GetBoolean("IsClientUpdateAvailable", false);
			set => stateBundle.PutBoolean("IsClientUpdateAvailable", value);
		}
		private bool CanClientUpdateBeReset
		{
			get => stateBundle.GetBoolean("CanClientUpdateBeReset", false);
			set => stateBundle.PutBoolean("CanClientUpdateBeReset", value);
		}

		/// <summary>
		/// Key under which the whole stateBundle is nested in the activity's saved instance state.
		/// </summary>
		const string StateKey = "LoginView_State";
		private Bundle stateBundle = new Bundle();

		public Action HelperLogin { get; set; }

		private const string HereWeGoPackageName = "com.here.app.wego";
		private const string HereWeGoAppName = "HERE WeGo";
		private TaskCompletionSource<bool> hereMapActivationSource;

		private ProgressDialog _loginProgress;
		/// <summary>
		/// Setup the controls on this view. Called by ui thread.
		/// </summary>
		protected override void OnCreateActivity(Bundle bundle)
		{
			base.OnCreateActivity(bundle);
			if (bundle != null)
			{
				// Replaces the default bundle with the one saved in OnSaveInstanceState, so the
				// password visibility and client-update menu flags survive recreation. This must
				// run before the IsPasswordVisible check below reads from it.
				stateBundle = bundle.GetBundle(StateKey);
			}
			SetContentView(Resource.Layout.LoginView);

			LogUiEvent(null);

			// initialise Anr Watch Dog.
			var app = (MainApp)global::Android.App.Application.Context;
			// Done on the first screen created so the ANR watch dog is running before login work
			// starts.
			app.SetupANRWatchDog();

			Title = Resources.GetString(Resource.String.LoginView_Title);

			var buttonLogin = FindViewById<Button>(Resource.Id.LoginView_btnLogin);
			buttonLogin.Click += btnLoginClick;

			var buttonUploadLog = FindViewById<Button>(Resource.Id.LoginView_btnUploadLog);
			buttonUploadLog.Click += btnUploadLogClick;

			var buttonSystemDiagnostics = FindViewById<Button>(Resource.Id.LoginView_btnSystemDiagnostics);
			buttonSystemDiagnostics.Click += btnSystemDiagnosticsClick;

			var buttonHelperLogin = FindViewById<Button>(Resource.Id.LoginView_btnHelperLogin);
			buttonHelperLogin.Click += btnHelperLoginClick;

			var buttonShowHidePassword = FindViewById<ImageButton>(Resource.Id.LoginView_btnShowHidePassword);

			var usernameField = FindViewById<EditText>(Resource.Id.LoginView_txtUsername);
			usernameField.SetOnEditorActionListener(this);

			var passwordField = FindViewById<EditText>(Resource.Id.LoginView_txtPassword);
			passwordField.SetOnEditorActionListener(this);

			// Restores the field's input type from saved state; without this a recreated activity
			// would always mask the password while the icon state was lost.
			if (IsPasswordVisible)
			{
				passwordField.InputType = InputTypes.ClassText;
				buttonShowHidePassword.SetImageResource(Resource.Drawable.ic_visibility_black_36dp);
			}
			else
			{
				passwordField.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
				buttonShowHidePassword.SetImageResource(Resource.Drawable.ic_visibility_off_black_36dp);
			}

			buttonShowHidePassword.Click += (s, e) =>
			{
				// Plain ClassText means currently visible, so this switches back to masked. Any
				// other input type is treated as masked and switches to visible.
				if (passwordField.InputType == InputTypes.ClassText)
				{
					passwordField.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
					buttonShowHidePassword.SetImageResource(Resource.Drawable.ic_visibility_off_black_36dp);
					IsPasswordVisible = false;
				}
				else
				{
					passwordField.InputType = InputTypes.ClassText;
					buttonShowHidePassword.SetImageResource(Resource.Drawable.ic_visibility_black_36dp);
					IsPasswordVisible = true;
				}
			};

			// Show system uptime start.
			TimeSpan uptime = TimeSpan.FromMilliseconds(SystemClock.UptimeMillis(),0);
			// Days are folded into hours, e.g. 1 day 3 h 5 min reads as "Uptime Hours 27 : Minutes
			// 5".
			Broadcast(new NotificationMessage($"Uptime Hours {uptime.Days * 24 + uptime.Hours} : Minutes {uptime.Minutes} : Seconds {uptime.Seconds}"));
			Broadcast(new NotificationMessage($"Process id {(global::Android.OS.Process.MyPid())}"));
			// Masking with SizeMask keeps only the screen size category bits of the layout flags.
			global::Android.Content.Res.ScreenLayout screenLayout = Resources.Configuration.ScreenLayout &
															global::Android.Content.Res.ScreenLayout.SizeMask;
			double size = OrientationHelper.GetDiagonalInches(this);
			var screenInfo = $"screenLayoutSize: {screenLayout}, diagonalInches: {size} ";
			Broadcast(new NotificationMessage(screenInfo));
			// Show system uptime end.

			this.OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));

			// NOTE: We are always looking up details now because we can get multiple login screens
			// open if we have error noti popups in the queue.

			SetUsername(string.Empty);
			// Fields are cleared on every create, so no credentials from a previous instance are
			// shown.
			SetPassword(string.Empty);
		}

		protected override void OnResume()
		{
			base.OnResume();

			OnResumeAction?.Invoke();
		}

		public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
		{
			// Only the Go IME action submits; returning false for others lets the editor apply its
			// default handling.
			if (actionId == ImeAction.Go)
			{
				var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
				imm.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.NotAlways);
				// Routes keyboard submission through the same path as the login button.
				btnLoginClick(this, new EventArgs());
				return true;
			}
			return false;
		}

		private void DoBack()
		{
			Exit?.Invoke();
		}

		/// <summary>
		/// Overridden to update status label.
		/// </summary>
		/// <param name="message">The message to show on the status label.</param>
		protected override void UpdateStatus(string message)
		{
			TextView statusView = FindViewById<TextView>(Resource.Id.LoginView_lblStatus);
			statusView.Text = message;
		}

		/// <summary>
		/// Builds the action bar menu if there is a menu file for this view.
		/// </summary>
		/// <returns>true to display the menu</returns>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			base.OnCreateOptionsMenu(menu);
			// Drops the base class's demo button so only this view's demo menu from
			// LoginView_Actions can appear.
			menu.RemoveItem(Resource.Id.MobileActionBarActivity_ActionButton_Demos);

			MenuInflater.Inflate(Resource.Menu.LoginView_Actions, menu);

			if (Settings == null)
			{
				menu.FindItem(Resource.Id.LoginView_ActionButton_Settings).SetVisible(false);
			}

			// Demo menu: removed entirely when demo features are off; when on but not in demo
			// mode, only the reset entry is removed.
			var configuration = ApplicationManager.Instance.GetConfiguration();

			if (!configuration.IsDemoFeaturesActive)
			{
				menu.RemoveItem(Resource.Id.LoginView_ActionButton_Demos);
			}
			else if (!ApplicationManager.Instance.IsDemo)
			{
				IMenuItem demoMenuItem = menu.FindItem(Resource.Id.LoginView_ActionButton_Demos);
				if (demoMenuItem.HasSubMenu)
				{
					demoMenuItem.SubMenu.RemoveItem(Resource.Id.LoginView_ActionButton_Demos_ResetDemo);
				}
			}

			// remove menu if not available
			if (!IsClientUpdateAvailable)
			{
				menu.RemoveItem(Resource.Id.LoginView_ActionButton_ClientUpdateInstall);
			}
			if (!CanClientUpdateBeReset)
			{
				menu.RemoveItem(Resource.Id.LoginView_ActionButton_ClientUpdateReset);
			}

			return true;
		}
		/// <summary>
		/// Called when a menu action has been selected.
		/// </summary>
		/// <param name="item">the selected menu action item</param>
		/// <returns>true</returns>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.LoginView_ActionButton_Settings)
			{
				Settings?.Invoke();
			}

			if (item.ItemId == Resource.Id.LoginView_ActionButton_About)
			{
				About?.Invoke();
			}

			if (item.ItemId == Resource.Id.LoginView_ActionButton_Keyboard)
			{
				HideKeyboard(HideSoftInputFlags.NotAlways);
			}

			if (item.ItemId == Resource.Id.LoginView_ActionButton_Demos_ConfigureDemo)
			{
				ConfigureDemo?.Invoke();
			}

			// Only these last three ids form an else-if chain; earlier ids are tested
			// independently, and every selection still reaches the base handler.
			if (item.ItemId == Resource.Id.LoginView_ActionButton_Demos_ResetDemo)
			{
				ResetDemo?.Invoke();
			}
			else if (item.ItemId == Resource.Id.LoginView_ActionButton_ClientUpdateInstall)
			{
				InstallClientUpdate?.Invoke();
			}
			else if (item.ItemId == Resource.Id.LoginView_ActionButton_ClientUpdateReset)
			{
				ResetClientUpdate?.Invoke();
			}
			return base.OnOptionsItemSelected(item);
		}

		protected override void OnStart()
		{
			base.OnStart();

			// This causes the menu items to be re-evaluated whenever the view is started
			InvalidateOptionsMenu();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			// Nests the whole stateBundle under one key; OnCreateActivity reads it back from the
			// same key.
			outState.PutBundle(StateKey, stateBundle);
			base.OnSaveInstanceState(outState);
		}

		/// <summary>
		/// Interface Method. Sets the name of the application.
		/// </summary>
		public void SetApplicationName(string name)
		{
			TextView nameView = FindViewById<TextView>(Resource.Id.LoginView_lblTitle);
			nameView.Text = name;
		}

		/// <summary>
		/// Interface Method. Sets the version of the application.
		/// </summary>
		public void SetApplicationVersion(string version)
		{
			TextView versionView = FindViewById<TextView>(Resource.Id.LoginView_TextView_Version);
			versionView.Text = string.Format(Resources.GetString(Resource.String.LoginView_Version), version);
		}

		/// <summary>
		/// Interface Method. Sets the device friendly name.
		/// </summary>
		public void SetDeviceFriendlyName(string deviceFriendlyName)
		{
			TextView deviceFriendlyNameView = FindViewById<TextView>(Resource.Id.LoginView_TextView_DeviceFriendlyName);
			deviceFriendlyNameView.Text = deviceFriendlyName;
		}

		/// <summary>
		/// Interface Method. Sets the username on login view.
		/// </summary>
		public void SetUsername(string username)
		{
			// Marshalled to the UI thread because these interface methods may be called from
			// controller code off the UI thread.
			RunOnUiThread(() =>
			{
				EditText usernameField = FindViewById<EditText>(Resource.Id.LoginView_txtUsername);
				usernameField.Text = username;
			});
		}

		/// <summary>
		/// Interface Method. Sets the password on login view.
		/// </summary>
		public void SetPassword(string password)
		{
			RunOnUiThread(() =>
			{
				EditText passwordField = FindViewById<EditText>(Resource.Id.LoginView_txtPassword);
				// Set as Editable so the field holds an editable buffer.
				passwordField.SetText(password, TextView.BufferType.Editable);
			});
		}

		/// <summary>
		/// Interface Method. Enables or disables user interaction on login view.
		/// </summary>
		public void SetInteractionEnabled(bool isEnabled)
		{
			RunOnUiThread(() =>
			{
				EditText usernameField = FindViewById<EditText>(Resource.Id.LoginView_txtUsername);
				usernameField.Enabled = isEnabled;

				EditText passwordField = FindViewById<EditText>(Resource.Id.LoginView_txtPassword);
				passwordField.Enabled = isEnabled;

				Button buttonLogin = FindViewById<Button>(Resource.Id.LoginView_btnLogin);
				buttonLogin.Enabled = isEnabled;

				Button buttonUploadLog = FindViewById<Button>(Resource.Id.LoginView_btnUploadLog);
				buttonUploadLog.Enabled = isEnabled;

				Button buttonSystemDiagnostics = FindViewById<Button>(Resource.Id.LoginView_btnSystemDiagnostics);
				buttonSystemDiagnostics.Enabled = isEnabled;
			});
		}

		/// <summary> 
		///  Interface Method. Shows a visual representation that upload log is in progess.
		/// </summary>
		public void SetUploadingLogDialog(bool isVisible)
		{
			// Swaps the upload button for the in-progress panel so the upload cannot be started
			// again while shown.
			RunOnUiThread(() =>
			{
				if (isVisible)
				{
					Button buttonUploadLog = FindViewById<Button>(Resource.Id.LoginView_btnUploadLog);
					buttonUploadLog.Visibility = ViewStates.Gone;
					LinearLayout uploadDialog = FindViewById<LinearLayout>(Resource.Id.LoginView_Layout_UploadDialog);
					uploadDialog.Visibility = ViewStates.Visible;
				}
				else
				{
					LinearLayout uploadDialog = FindViewById<LinearLayout>(Resource.Id.LoginView_Layout_UploadDialog);
					uploadDialog.Visibility = ViewStates.Gone;

					Button buttonUploadLog = FindViewById<Button>(Resource.Id.LoginView_btnUploadLog);
					buttonUploadLog.Visibility = ViewStates.Visible;
				}
			});
		}



		public void SetLoginProgressMessage(string message)
		{
			RunOnUiThread(() =>
			{
				// No effect when no progress dialog is open.
				_loginProgress?.SetMessage(message);
			});
		}
		/// <summary>
		/// Interface Method. Given a username and password tells the Controller to start authenticating.
		/// </summary>
		async private void btnLoginClick(object sender, EventArgs e)
		{
			EditText usernameField = FindViewById<EditText>(Resource.Id.LoginView_txtUsername);
			string username = usernameField.Text;

			EditText passwordField = FindViewById<EditText>(Resource.Id.LoginView_txtPassword);
			string password = passwordField.Text;
			if (Login != null)
			{
				await Login(username.Trim(), password, true);
			}
		}

		private void btnHelperLoginClick(object sender, EventArgs e)
		{
			HelperLogin?.Invoke();
		}

		/// <summary>
		/// Interface Method.  Informs the controller to initiate upload of device logs.
		/// </summary>
		private void btnUploadLogClick(object sender, EventArgs e)
		{
			if (UploadLog != null)
			{
				UploadLog();
			}
		}

		private void btnSystemDiagnosticsClick(object sender, EventArgs e)
		{
			if(SystemDiagnostics is not null)
			{
				SystemDiagnostics();
			}
		}

		/// <summary>
		/// Removes the progress dialog
		/// </summary>
		public void HideLoginProgress()
		{
			RunOnUiThread(() =>
			{
				// Null check makes repeated hide calls harmless.
				if (_loginProgress != null)
				{
					_loginProgress.Dismiss();
					_loginProgress = null;
				}
			});
		}

		/// <summary>
		/// Interface Method. Show an About dialog with the specified body content and version.
		/// </summary>
		/// <param name="aboutInfo">The About information.</param>
		public void ShowAboutDialog(global::SYNOLIO.Mobile.Entity.AboutInformation aboutInfo)
		{
			RunOnUiThread(() =>
			{
				var aboutDialog = AboutDialog.NewInstance(this, aboutInfo);
				aboutDialog.Show(SupportFragmentManager, "SHOW_ABOUT_DIALOG");
			});
		}

		/// <summary>
		/// Show the login progress.
		/// </summary>
		public void ShowLoginProgress() 
		{
			RunOnUiThread(() =>
			{
				// Any existing dialog is dismissed first so at most one progress dialog is tracked
				// and none is left unreachable.
				if (_loginProgress != null)
				{
					_loginProgress.Dismiss();
					_loginProgress = null;
				}

				_loginProgress = new ProgressDialog(this, Resource.Style.Theme_AlertDialog_Elemos_Light);
				_loginProgress.SetTitle("");
				_loginProgress.SetMessage(Resources.GetString(Resource.String.Authenticating));
				// Not cancelable: the dialog stays until HideLoginProgress or another
				// ShowLoginProgress.
				_loginProgress.SetCancelable(false);
				_loginProgress.Show();
			});
		}

		/// <summary>
		/// Interface Method. Sets the status label on the login view.
		/// </summary>
		public void SetStatus(string status)
		{
			RunOnUiThread(() =>
			{
				UpdateStatus(status);
			});
		}

		/// <summary>
		/// Set an AutoUpdate client task available state
		/// </summary>
		/// <param name="isAvailable">True if available else false</param>
		public void SetClientUpdateInstallAvailable(bool isAvailable)
		{
			// Menu is invalidated only on a real change to avoid needless rebuilds.
			if (IsClientUpdateAvailable != isAvailable)
			{
				IsClientUpdateAvailable = isAvailable;
				RunOnUiThread(() =>
				{
					InvalidateOptionsMenu();
				});
			}
		}

		/// <summary>
		/// Set an Reset client task available state
		/// </summary>
		/// <param name="canBeReset">True if available else false</param>
		public void SetClientUpdateCanBeReset(bool canBeReset)
		{
			// Same change check as the install flag.
			if (CanClientUpdateBeReset != canBeReset)
			{
				CanClientUpdateBeReset = canBeReset;
				RunOnUiThread(() =>
				{
					InvalidateOptionsMenu();
				});
			}
		}

		/// <summary>
		/// Interface method. Show an error popup on the login view.
		/// </summary>
		/// <param name="errorType">The error type of this error popup.</param>
		public void ShowErrorPopup(LoginErrorType errorType)
		{
			RunOnUiThread(() =>
			{
				var builder = new global::Android.App.AlertDialog.Builder(this);
				builder.SetTitle(this.Resources.GetString(Resource.String.LoginError_Title));
				// Only WrongLoginAttemptLogin has its own message; every other error type gets the
				// default text.
				if (errorType == LoginErrorType.WrongLoginAttemptLogin)
				{
					builder.SetMessage(this.Resources.GetString(Resource.String.LoginError_LoginAttemptOtherThanDriver));
				}
				else
				{
					builder.SetMessage(this.Resources.GetString(Resource.String.LoginError_Default));
				}
				builder.SetPositiveButton(Resource.String.Dialog_Ok, (s, e) => { });
				builder.SetCancelable(false);
				builder.Create();
				builder.Show();
			});
		}
		/// <summary>
		/// Always reports true without showing anything unless a subclass overrides it.
		/// </summary>
		public virtual Task<bool> ShowAutoUpgradeDialog(Version newVersion, Controller.IController owner)
		{
			return Task.FromResult(true);
		}
	}
}
