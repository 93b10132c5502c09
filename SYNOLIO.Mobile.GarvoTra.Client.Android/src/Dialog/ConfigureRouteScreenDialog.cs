/*
 * Lets the user choose which route screen parts are shown (map, hardware services, camera) and
 * passes each choice to the hosting activity. The flags live in a private Bundle named State,
 * which NewInstance fills from a ConfigurationRouteScreenSetting. OnSaveInstanceState stores that
 * Bundle under StateKey, and OnCreate puts it back, so ticks survive the fragment being recreated.
 * Each row click flips a flag, updates its checkbox and calls UpdateAndSaveScreenConfiguration
 * with false. Building the view and pressing OK call it with true. The host must implement
 * IConfigureRouteScreen, and NewInstance rejects an activity that doesn't.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class ConfigureRouteScreenDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// Tag given to the single dialog button; DialogButtonClicked acts only on this value.
        /// </summary>
        private const string OkButtonTag = "BUTTON_OK";
        /// <summary>
        /// Key under which the whole State bundle is nested in the saved instance state.
        /// </summary>
        private const string StateKey = "ConfigureRouteScreen_State";

        /// <summary>
        /// Contract the host activity implements to receive the three flags; the last argument is
        /// true on view creation and OK, and false on row toggles.
        /// </summary>
        public interface IConfigureRouteScreen
        {
            void UpdateAndSaveScreenConfiguration(bool checkBoxMap, bool checkBoxHWServices, bool checkBoxCamera, bool saveSettings);
        }

        protected IConfigureRouteScreen ConfigureRouteScreenContext
        {
            // A direct cast: a parent that does not implement IConfigureRouteScreen throws
            // InvalidCastException the first time this is read.
            get { return (IConfigureRouteScreen) ParentContext; }
        }

        protected bool CheckBoxMap
        {
            // Bundle.GetBoolean returns false for a missing key, so any flag never written reads
            // as unticked.
            get { return State.GetBoolean("CheckBoxMap"); }
            set { State.PutBoolean("CheckBoxMap", value); }
        }

        protected bool CheckBoxHWServices
        {
            get { return State.GetBoolean("CheckBoxHWServices"); }
            set { State.PutBoolean("CheckBoxHWServices", value); }
        }

        protected bool CheckBoxCamera
        {
            get { return State.GetBoolean("CheckBoxCamera"); }
            set { State.PutBoolean("CheckBoxCamera", value); }
        }

        /// <summary>
        /// Written by NewInstance and saved and restored with the other flags in State.
        /// </summary>
        protected bool ActionBarNeedsCamera
        {
            get { return State.GetBoolean("ActionBarNeedsCamera"); }
            set { State.PutBoolean("ActionBarNeedsCamera", value); }
        }

        /// <summary>
        /// Starts as an empty bundle; OnCreate replaces it with the saved one when the fragment is
        /// restored.
        /// </summary>
        private Bundle State = new Bundle();

        /// <summary>
        /// Empty constructor for dynamically created instances by system and/or OnSaveInstanceState
        /// </summary>
		public ConfigureRouteScreenDialog()
        {
        }

		public override void OnSaveInstanceState(Bundle outState)
		{
			// Nests State under StateKey so OnCreate can get all four flags back with a single
			// GetBundle.
			outState.PutBundle(StateKey, State);

			base.OnSaveInstanceState(outState);
		}

		/// <summary>
		/// Create an instance of this, initialised from the given route screen configuration
		/// </summary>
		public static ConfigureRouteScreenDialog NewInstance(Activity context, ConfigurationRouteScreenSetting routeScreenConfiguration, bool actionBarNeedsCamera)
        {
            // Checked early so the misuse fails here, rather than later at the cast in
            // ConfigureRouteScreenContext.
            if (!(context is IConfigureRouteScreen))
            {
                throw new ArgumentException("context must implement IConfigureRouteScreen");
            }

            ConfigureRouteScreenDialog dialog = new ConfigureRouteScreenDialog();
            // Every value is written into State, not into views, because the view does not exist
            // until OnCreateContentView.
            dialog.Title = context.Resources.GetString(Resource.String.action_configure_screen);
            dialog.CheckBoxMap = routeScreenConfiguration.CheckBoxMapEnabled;
            dialog.CheckBoxHWServices = routeScreenConfiguration.CheckBoxHWServicesEnabled;
            dialog.CheckBoxCamera = routeScreenConfiguration.CheckBoxCameraEnabled;
            dialog.ActionBarNeedsCamera = actionBarNeedsCamera;
            return dialog;
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
	        View view = inflater.Inflate(Resource.Layout.configure_vehicle_route_screen, null, false);

            if (view != null)
            {
                var checkBoxMap = view.FindViewById<CheckBox>(Resource.Id.checkbox_map);
                var checkBoxHWServices = view.FindViewById<CheckBox>(Resource.Id.checkbox_hw_services);
                var checkBoxCamera = view.FindViewById<CheckBox>(Resource.Id.checkbox_camera);
                var llMapSelection = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_map);
                var llHWServicesSelection = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_hw_services);
                var llCameraSelection = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_camera);
                var ivCameraStatus = view.FindViewById<ImageView>(Resource.Id.image_hw_services_status);

                // Shows the stored flags; the map and hardware services blocks below may override
                // these widget states.
                checkBoxMap.Checked = CheckBoxMap;
                checkBoxHWServices.Checked = CheckBoxHWServices;
                checkBoxCamera.Checked = CheckBoxCamera;

                // update tick box if screen is clicked
                if (checkBoxMap != null && llMapSelection != null && GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes && Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
                {
                    // The map row gets a click handler only when map functionality is enabled on
                    // routes and the screen is in landscape; otherwise tapping the row does
                    // nothing.
                    llMapSelection.Click += (s, e) =>
                    {
                        CheckBoxMap = !CheckBoxMap;
                        checkBoxMap.Checked = CheckBoxMap;
                        // Passes false so each tap updates the host at once, unlike the true sent
                        // when the view is built and when OK is pressed.
                        ConfigureRouteScreenContext.UpdateAndSaveScreenConfiguration(CheckBoxMap, CheckBoxHWServices, CheckBoxCamera, false);
                    };
                }

                if (checkBoxHWServices != null && llHWServicesSelection != null)
                {
                    llHWServicesSelection.Click += (s, e) =>
                    {
                        // The flag flips first and the checkbox is then set from it, so State
                        // stays the single source the host receives.
                        CheckBoxHWServices = !CheckBoxHWServices;
                        checkBoxHWServices.Checked = CheckBoxHWServices;
                        ConfigureRouteScreenContext.UpdateAndSaveScreenConfiguration(CheckBoxMap, CheckBoxHWServices, CheckBoxCamera, false);
                    };
                }

                if (checkBoxCamera != null && llCameraSelection != null)
                {
                    llCameraSelection.Click += (s, e) =>
                    {
                        CheckBoxCamera = !CheckBoxCamera;
                        checkBoxCamera.Checked = CheckBoxCamera;
                        ConfigureRouteScreenContext.UpdateAndSaveScreenConfiguration(CheckBoxMap, CheckBoxHWServices, CheckBoxCamera, false);
                    };
                }

                // disable map if no license or if default portrait orientation
                if (!GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes || Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait)
                {
                    checkBoxMap.Checked = false;
                    checkBoxMap.Enabled = false;
                    checkBoxMap.Clickable = false;
                    // Example: in portrait with a stored map flag of false, State becomes true and
                    // the box shows ticked but disabled, so the host receives true at the end of
                    // view creation.
                    if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait)
                    {
                        // force map checkbox to be ticked if portrait, since we remove the map from the actionbar if not ticked
                        CheckBoxMap = true;
                        checkBoxMap.Checked = true;
                    }
                }

                // disable checkbox hardware services when hardware services are not configured
                if (!ApplicationManager.Instance.IsHardwareServicesConfigured)
                {
                    // The hardware services box is disabled and unticked, and its status image is
                    // disabled too.
                    checkBoxHWServices.Enabled = false;
                    checkBoxHWServices.Checked = false;
                    ivCameraStatus.Enabled = false;

                    if (llHWServicesSelection != null)
                    {
                        // Stops taps on the row when hardware services are not configured.
                        llHWServicesSelection.Clickable = false;
                    }
                }
            }

			// first time: add the OK button
			if (savedInstanceState == null)
			{
                // Tagged with OkButtonTag so DialogButtonClicked can tell that this button was
                // pressed.
                AddButton(ParentContext.Resources.GetString(Resource.String.label_ok), OkButtonTag, true);
            }

            // Together with DialogButtonClicked, this leaves OK as the only way the dialog
            // dismisses itself.
            Cancelable = false;

            // Runs on every view creation, including after a restore, and sends the host the
            // current State, including any map value forced in portrait.
            ConfigureRouteScreenContext.UpdateAndSaveScreenConfiguration(CheckBoxMap, CheckBoxHWServices, CheckBoxCamera, true);

            return view;
        }

		#region IMobileDialogEventListener

		/// <summary>
		/// Mobile dialog fragment callback after a dialog button has been clicked
		/// </summary>
		/// <param name="dialog">The MobileDialogFragment calling this</param>
		/// <param name="buttonTag">The tag of the button that was clicked, e.g. "BUTTON_OK"</param>
		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
	        // Any other tag is ignored, and the dialog stays open.
	        if (buttonTag == OkButtonTag)
            {
                // Sends the final flags with true before dismissing.
                ConfigureRouteScreenContext.UpdateAndSaveScreenConfiguration(CheckBoxMap, CheckBoxHWServices, CheckBoxCamera, true);
                Dismiss();
            }
        }
        #endregion

		public override void OnCreate(Bundle savedInstanceState)
		{
			if (savedInstanceState != null)
			{
				// Restores the flags saved by OnSaveInstanceState, so the properties read the
				// previous ticks instead of an empty bundle.
				State = savedInstanceState.GetBundle(StateKey);
			}

			base.OnCreate(savedInstanceState);
		}

		/// <summary>
		/// If the default implementation of this dialog will suffice then this property may be ignored.

		/// HOWEVER if any specific event behaviour is required in response to button clicks then this
		/// abstract property should be overriden to provide a listener (e.g. this) who implments
		/// IMobileDialogEventListener interface
		/// </summary>
		protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
        {
            // Returns this dialog, so that button clicks reach DialogButtonClicked above.
            get { return this; }
        }

	}

}
