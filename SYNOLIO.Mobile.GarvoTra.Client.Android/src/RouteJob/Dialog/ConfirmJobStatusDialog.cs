/*
 * Asks the user to confirm a route job status change and, on Yes, reports that status to the
 * hosting activity as a user-initiated change. NewInstance stores the status as its enum name and
 * a message in a state bundle. The message is either the one supplied or one built from the status
 * and the job's site name. OnSaveInstanceState and OnCreate carry that bundle across re-creation.
 * OnCreateContentView shows the message with No and Yes buttons, and DialogButtonClicked parses
 * the stored name back to the enum.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog
{
    using View = global::Android.Views.View;
    [Preserve(AllMembers = true, Conditional = false)]
    public class ConfirmJobStatusDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        private const string StateKey = "ConfirmJobStatusDialog";

        /// <summary>
        /// Backed by the state bundle so the text survives re-creation.
        /// </summary>
        private string Message
        {
            get { return state.GetString("Message"); }
            set { state.PutString("Message", value); }
        }

        /// <summary>
        /// Enum name of the status, e.g. "Complete", kept as a string so the bundle can hold it.
        /// </summary>
        private string Status
        {
            get { return state.GetString("Status"); }
            set { state.PutString("Status", value); }
        }

        /// <summary>
        /// Casts the hosting activity; NewInstance checks that the activity implements this
        /// interface.
        /// </summary>
        protected IRouteJobView DataContext
        {
            get { return (IRouteJobView)Activity; }
        }

        private Bundle state = new Bundle();
        private View view;

        public ConfirmJobStatusDialog()
        {
        }

        public static ConfirmJobStatusDialog NewInstance(global::Android.App.Activity context, RouteJobEntity job, EventEntityTypeEnum status, string message = null)
        {
            // A host that does not implement IRouteJobView throws before the fragment is built.
            if (!(context is IRouteJobView)) throw new ArgumentException("context must implement IRouteJobView");

            var frag = new ConfirmJobStatusDialog { Title = context.Resources.GetString(Resource.String.RouteJobNotificationTitle) };
            frag.Status = status.ToString();
            // A caller-supplied message takes precedence; job is read only when no message is
            // given.
            if (message != null)
            {
                frag.Message = message;
            }
            else
            {
                // Statuses without a case here leave Message unset.
                switch (status)
                {
                    // Unload, Complete and Collection insert job.CustomerSiteName into a format
                    // string; the remaining cases use fixed text.
                    case EventEntityTypeEnum.Unload:
                        frag.Message = string.Format(context.Resources.GetString(Resource.String.RouteJobStatusUnloadMessage), job.CustomerSiteName);
                        break;
                    case EventEntityTypeEnum.Complete:
                        frag.Message = string.Format(context.Resources.GetString(Resource.String.RouteJobStatusCompleteMessage), job.CustomerSiteName);
                        break;
                    case EventEntityTypeEnum.Collection:
                        frag.Message = string.Format(context.Resources.GetString(Resource.String.RouteJobStatusCollectingMessage), job.CustomerSiteName);
                        break;
                    case EventEntityTypeEnum.Arrive:
                        frag.Message = context.Resources.GetString(Resource.String.RouteJobStatusArriveMessage);
                        break;
                    case EventEntityTypeEnum.Complained:
                        frag.Message = context.Resources.GetString(Resource.String.RouteJobStatusWaitingForComplaintMessage);
                        break;
                    case EventEntityTypeEnum.Canceled:
                        frag.Message = context.Resources.GetString(Resource.String.RouteJobStatusCanceledMessage);
                        break;
                    case EventEntityTypeEnum.Depart:
                        frag.Message = context.Resources.GetString(Resource.String.RouteJobStatusMessage);
                        break;
                }
            }

            return frag;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Restores Message and Status saved by OnSaveInstanceState.
                state = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.global_message_dialog, null, false);

            if (view != null)
            {
                var textMessage = view.FindViewById<TextView>(Resource.Id.global_message_dialog_message_text);
                textMessage.Text = Message;
            }

            // The No and Yes buttons are added only on first creation.
            if (savedInstanceState == null)
            {
                //Add buttons
                AddButton(ParentContext.Resources.GetString(Resource.String.No), "NO", true);
                AddButton(ParentContext.Resources.GetString(Resource.String.Yes), "YES", true);
            }
            // Marked not cancelable so the choice is left to the No and Yes buttons.
            Cancelable = false;

            return view;
        }
        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == "YES")
            {
                // Round-trips the stored name, e.g. "Complete" parses back to
                // EventEntityTypeEnum.Complete; EventSource.User marks the change as coming from
                // the user, and nothing is called if the host has no handler.
                DataContext.StateChanged?.Invoke((EventEntityTypeEnum)Enum.Parse(typeof(EventEntityTypeEnum), Status), EventSource.User);
            }
            // Every button, including No, closes the dialog.
            Dismiss();
        }
    }
}
