/*
 * Shows a Yes/No confirmation for rejecting a route. On YES it calls RejectRouteConfirmed on the
 * host, which must implement IRejectRouteDialogContext, and then dismisses. The message lives in a
 * Bundle that OnSaveInstanceState writes under StateKey and OnCreate reads back, so it survives
 * re-creation. The content is built in code: one text row placed in the layout's row container.
 * The dialog handles its own button clicks by returning itself as DialogEventListener.
 */
using Newtonsoft.Json;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Entity;
using GarvoTra.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class RejectRouteDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// The host implements this so the dialog can report a confirmed rejection back to it.
        /// </summary>
        public interface IRejectRouteDialogContext
        {
            void RejectRouteConfirmed();
        }
        const string StateKey = "RejectRouteDialog_State";

        /// <summary>
        /// Casts ParentContext. NewInstance checks only the activity passed to it, which it does
        /// not store.
        /// </summary>
        protected IRejectRouteDialogContext RejectRouteDialogContext => (IRejectRouteDialogContext)ParentContext;

        protected string Message
        {
            get { return state.GetString("Message"); }
            set { state.PutString("Message", value); }
        }

        /// <summary>
        /// Holds Message; OnCreate replaces it with the restored bundle when there is saved state.
        /// </summary>
        Bundle state = new Bundle();

        public RejectRouteDialog()
        {
            
        }

        public static RejectRouteDialog NewInstance(Activity context, string title, string message)
        {
            // Rejects hosts that cannot receive RejectRouteConfirmed; the check throws
            // ArgumentException before any dialog is built.
            if (!(context is RejectRouteDialog.IRejectRouteDialogContext))
                throw new ArgumentException("context must implement IRejectRouteDialogContext");

            RejectRouteDialog dialog = new RejectRouteDialog();
            dialog.Title = title;
            dialog.Message = message;
            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Restoring here, before the base OnCreate, makes the saved Message available when the
            // content view is built.
            if (savedInstanceState != null)
                state = savedInstanceState.GetBundle(StateKey);

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_message_fragment, null, false);

            LinearLayout confirmLayout = view.FindViewById<LinearLayout>(Resource.Id.Location_LinearLayout_Rows);
            confirmLayout.RemoveAllViews();

            // The message is the only row and has no value column.
            confirmLayout.AddView(GetRow(Message, null));

            // Buttons are added only on first creation, not when the view is rebuilt from saved
            // state.
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.DialogNo), "NO", true);
                AddButton(ParentContext.Resources.GetString(Resource.String.DialogYes), "YES", true);
            }

            Cancelable = false;

            return view;
        }

        protected override IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            // Only the "YES" tag notifies the host; "NO", or any other tag, just dismisses.
            if(buttonTag == "YES")
            {
                RejectRouteDialogContext.RejectRouteConfirmed();
            }
            this.Dismiss();
        }

        /// <summary>
        /// Builds a horizontal row holding Name and, when Value is not blank, a second column for
        /// Value.
        /// </summary>
        LinearLayout GetRow(string Name, string Value = null)
        {
            LinearLayout layout = GetRowLayout();

            layout.AddView(GetTextView(Name));

            if (!string.IsNullOrWhiteSpace(Value))
            {
                layout.AddView(GetTextView(Value));
            }
            
            return layout;
        }

        LinearLayout GetRowLayout()
        {
            LinearLayout layout = new LinearLayout(ParentContext)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
                Orientation = Orientation.Horizontal
            };

            return layout;
        }

        TextView GetTextView(string Text)
        {
            TextView textView = new TextView(ParentContext);
            // Width 0 with weight 1 makes the row's text views share its width equally.
            textView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1);
            textView.SetTextAppearance(ParentContext, Resource.Style.PalletsTextDisplay);
            textView.SetPadding(4, 4, 4, 4);
            textView.Text = Text;
            return textView;
        }
    }
}
