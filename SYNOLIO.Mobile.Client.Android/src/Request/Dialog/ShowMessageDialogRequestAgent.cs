/*
 * Shows a single-button message dialog for a request. The OK callback is stored on the agent,
 * which acts as the MobileAlertDialogFragment context. The fragment path reads it through
 * GetPositiveCallback, while the negative and cancel getters return null. AppCompatActivity owners
 * get the fragment, other Activity owners get a framework AlertDialog built on their UI thread,
 * and any other owner shows nothing.
 */
using System;
using _Microsoft.Android.Resource.Designer;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Broadcast;
using AlertDialog = Android.App.AlertDialog;

namespace SYNOLIO.Mobile.Client.Android.Request.Dialog
{
    public class ShowMessageDialogRequestAgent : RequestAgent<ShowMessageDialogRequest>, IShowMessageDialogRequestAgent, MobileAlertDialogFragment.IMobileAlertDialogFragmentContext
    {
        /// <summary>
        /// Replaced by each ShowMessageDialog call.
        /// </summary>
        private Action PositiveCallback { get; set; }

        public ShowMessageDialogRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public Action GetCancelCallback()
        {
            return null;
        }

        public Action GetNegativeCallback()
        {
            return null;
        }

        public Action GetPositiveCallback()
        {
            return PositiveCallback;
        }

        public void ShowMessageDialog(object owner, string title, string message, bool isError, Action okCallback, bool isCancelable)
        {
            PositiveCallback = okCallback;

            // Show a MobileAlertDialogFragment if owner is one of the versions of AppCompatActivity
            if (owner is AppCompatActivity activity)
            {
                MobileAlertDialogFragment.Show(owner, this, title, message, isCancelable);
            }
            else if (owner is Activity context)
            {
                // Builds on the activity's UI thread and, unlike the choice dialog, applies
                // isCancelable to the builder before showing.
                context.RunOnUiThread(() =>
                {
                    var builder = new AlertDialog.Builder(context, Resource.Style.Theme_AlertDialog_Elemos_Light);

                    builder.SetTitle(title);
                    builder.SetMessage(message);

                    var alertDialog = builder.Create();

                    SetPositiveButton(okCallback, builder, alertDialog);

                    builder.SetCancelable(isCancelable);

                    builder.Create();
                    builder.Show();
                });
            }
        }

        /// <summary>
        /// Marks the OK button of the earlier created dialog not clickable, when the lookup finds
        /// it, before running the callback.
        /// </summary>
        private static void SetPositiveButton(Action okCallback, AlertDialog.Builder builder, AlertDialog alertDialog)
        {
            builder.SetPositiveButton(Resource.String.Dialog_Ok, (sender, e) =>
            {
                var okButton = alertDialog.GetButton((int)DialogButtonType.Positive);
                if (okButton != null)
                {
                    okButton.Clickable = false;
                }

                okCallback.Invoke();

                return;
            });
        }

        /// <summary>
        /// Overload without isCancelable, so the dialog stays cancelable.
        /// </summary>
        public void ShowMessageDialog(object owner, string title, string message, bool isError, Action callbackOk)
        {
            ShowMessageDialog(owner, title, message, isError, callbackOk, true);
        }
    }
}
