/*
 * Shows a non-cancelable dialog with the disposal-required title, a fixed layout and one OK button
 * that dismisses it. The dialog is its own button listener: button taps arrive with their tags,
 * and only the OK tag is acted on. A state bundle is saved and restored across recreation, but
 * nothing is written into it here.
 */
using Android.App;
using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.Client.Android.Widgets;
using GarvoTra.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class DisposalRequiredDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        const string OkButtonTag = "OK";

        public DisposalRequiredDialog() 
        {

        }
        
        private Bundle state = new Bundle();
        const string StateKey = "ActiveDisposalRequiredDialog_State";

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = inflater.Inflate(Resource.Layout.dialog_disposal_required, null);

            // Adds the OK button only on first creation, not when the view is rebuilt from saved
            // state.
            if (savedInstanceState == null)
            {
                AddButton(base.ParentContext.Resources.GetString(Resource.String.ok), OkButtonTag, true);
            }

            // Keeps the back button from closing the dialog.
            this.Cancelable = false;
            return v;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public static DisposalRequiredDialog NewInstance(Activity context)
        {
            // The title is read from the given activity's resources because the new fragment is
            // not yet attached to a context.
            DisposalRequiredDialog f = new DisposalRequiredDialog();
            f.Title = context.Resources.GetString(Resource.String.disposalRequired);
            return f;
        }

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == OkButtonTag)
            {
                Dismiss();
            }
        }

        /// <summary>
        /// Returning itself routes the base class's button events to DialogButtonClicked.
        /// </summary>
        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

    }
}
