/*
 * Offers two ways to open navigation to an already chosen site, reports the choice through a
 * callback supplied by the caller, and then closes. Tapping the first layout passes false and
 * tapping the default map app layout passes true, while the Back button only closes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Widgets;
using InputTypes = Android.Text.InputTypes;
using Android.Graphics;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    public class POINavigationJumpListActionDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        private const string BackButtonTag = "BUTTON_BACK";
        private const string StateKey = "POINavigationJumpListActionState";
        private Bundle State = new Bundle();

        /// <summary>
        /// Public field set only by NewInstance; it is not saved, so after recreation it is null
        /// and a tap only closes the dialog.
        /// </summary>
        public Action<bool> NavigateToSite;

        /// <summary>
        /// No interface check is made on the activity here. The Back button is added at
        /// construction with a literal label, and the callback is stored in the public field.
        /// </summary>
        public static POINavigationJumpListActionDialog NewInstance(Activity context, Action<bool> navigateToSite)
        {
            var instance = new POINavigationJumpListActionDialog()
            {
                Title = context.Resources.GetString(Resource.String.settings_history)
            };
            instance.AddButton("BACK", BackButtonTag, true);
            instance.NavigateToSite = navigateToSite;
            return instance;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Nothing in this class writes to State, but it is still saved and restored like the
            // other dialogs' state.
            outState.PutBundle(StateKey, State);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                State = savedInstanceState.GetBundle(StateKey);
            }
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View? OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup? container, Bundle? savedInstanceState)
        {
            var dialogView = inflater.Inflate(Resource.Layout.poi_navigation_jump_list_action_dialog, null, false);

            var navigateToCargolyButton = dialogView.FindViewById<LinearLayout>(Resource.Id.layoutCargoly);

            navigateToCargolyButton.Click += (object s, EventArgs e) => {
                NavigateToSite?.Invoke(false);
                Dismiss();
            };

            var navigateToDefaultAppButton = dialogView.FindViewById<LinearLayout>(Resource.Id.layoutDefaultMapApp);

            // Passes true, which POINavigationJumpListDialog forwards as openOnDefault.
            navigateToDefaultAppButton.Click += (object s, EventArgs e) => {
                NavigateToSite?.Invoke(true);
                Dismiss();
            };

            return dialogView;
        }        

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            // Only the Back tag is handled; other tags leave the dialog open.
            if (buttonTag == BackButtonTag)
            {
                Dismiss();
            }
        }      
    }
}
