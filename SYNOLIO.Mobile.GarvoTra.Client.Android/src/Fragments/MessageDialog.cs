/*
 * Shows one message row and an OK button in a dialog that handles its own button clicks and closes
 * on any of them. The message lives in a bundle that OnSaveInstanceState stores under a fixed key
 * and OnCreate reads back, so the text survives the dialog being recreated. NewInstance sets the
 * title and message on a fresh dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Color = Android.Graphics.Color;
using String = System.String;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
    using View = global::Android.Views.View;
    public class MessageDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        public MessageDialog()
            : base()
        {
        }

        protected string Message
        {
            // Reads from the state bundle, so it is null until NewInstance or a restore has put a
            // message there.
            get { return this.state.GetString("Message"); }
            set { this.state.PutString("Message", value); }
        }

        public static MessageDialog NewInstance(Activity context, string title,  string message)
        {
            var dialog = new MessageDialog();

            dialog.Title = title;
            dialog.Message = message;

            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Stores the whole bundle under one key before the base class saves the rest.
            outState.PutBundle(MessageDialog.StateKey, this.state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Replaces the fresh bundle with the saved one before base.OnCreate runs, so the
                // content built later shows the restored message.
                this.state = savedInstanceState.GetBundle(MessageDialog.StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.business_request_status, null, false);

            LinearLayout dialogContent = view.FindViewById<LinearLayout>(Resource.Id.dialogContent);

            dialogContent.RemoveAllViews();
            // GetRow gets only the message, so the row holds a single text view.
            dialogContent.AddView(this.GetRow(Message));

            if (savedInstanceState == null)
            {
                // Added only on first creation; a recreated dialog does not add the button again
                // here.
                this.AddButton(ParentContext.Resources.GetString(Resource.String.ok), MessageDialog.CancelButtonTag, true);
            }

            // With Cancelable false, back presses and outside taps do not close the dialog,
            // leaving the button as the way out.
            Cancelable = false;
            return view;
        }
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            // Dismisses for every button tag.
            Dismiss();
        }

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }

        private LinearLayout GetRow(String Name, String Value = null)
        {
            LinearLayout row = this.GetRowLayout();

            row.AddView(this.GetTextView(Name));
            // A second column is added only for a non-blank value.
            if (!string.IsNullOrWhiteSpace(Value))
            {
                row.AddView(this.GetTextView(Value));
            }

            return row;
        }

        private LinearLayout GetRowLayout()
        {
            LinearLayout layout = new LinearLayout(ParentContext)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Horizontal
            };

            return layout;
        }

        private TextView GetTextView(String Text)
        {
            TextView textView = new TextView(ParentContext);
            // Zero width with weight 1 makes the text views in a row share its width equally.
            textView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1);
            textView.SetPadding(4, 4, 4, 4);
            textView.Text = Text;
            return textView;
        }

        private const string StateKey = "Message_State";
        private const string CancelButtonTag = "BUTTON_CANCEL";

        private Bundle state = new Bundle();
    }
}
