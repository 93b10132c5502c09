/*
 * Shows a yes/no dialog, with an optional cancel button, for a request. The three callbacks are
 * stored on the agent, which also serves as the context object for MobileAlertDialogFragment, so
 * the fragment path reads them back through the getters. Each call replaces the previous
 * callbacks. AppCompatActivity owners get the fragment, other Activity owners get an AlertDialog
 * built on their UI thread, and any other owner gets no dialog.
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
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace SYNOLIO.Mobile.Client.Android.Request.Dialog
{
    public class ShowChoiceDialogRequestAgent : RequestAgent<ShowChoiceDialogRequest>, IShowChoiceDialogRequestAgent, MobileAlertDialogFragment.IMobileAlertDialogFragmentContext
    {
        public ShowChoiceDialogRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        #region IMobileAlertDialogFragmentContext
        /// <summary>
        /// Shared by every dialog this agent shows; the getters below return whatever the latest
        /// ShowChoiceDialog call stored.
        /// </summary>
        private Action PositiveCallback { get; set; }
        private Action NegativeCallback { get; set; }
        private Action CancelCallback { get; set; }

        public Action GetCancelCallback()
        {
            return CancelCallback;
        }

        public Action GetNegativeCallback()
        {
            return NegativeCallback;
        }

        public Action GetPositiveCallback()
        {
            return PositiveCallback;
        }

        /// <summary>
        /// Hands the fragment this agent, not an Android Context.
        /// </summary>
        public object GetContext()
        {
            return this;
        }
        #endregion

        public void ShowChoiceDialog(object owner, string title, string message, Action yesCallback, Action noCallback, Action cancelCallback, bool isCancelable = true)
        {
            PositiveCallback = yesCallback;
            NegativeCallback = noCallback;
            CancelCallback = cancelCallback;

            // AppCompatActivity derives from Activity, so this test must come first or such owners
            // would take the plain builder path. isCancelable is passed on only here; the builder
            // path does not apply it.
            if (owner is AppCompatActivity activity)
            {
                MobileAlertDialogFragment.Show(owner, this, title, message, isCancelable);
            }
            else if (owner is Activity context)
            {
                // Builds and shows the dialog on the activity's UI thread, whichever thread called
                // this method.
                context.RunOnUiThread(() =>
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(context, Resource.Style.Theme_AlertDialog_Elemos_Light).SetTitle(title).SetMessage(message);

                    AlertDialog alertDialog = builder.Create();

                    SetPositiveButton(yesCallback, builder, alertDialog);
                    SetNegativeButton(noCallback, builder, alertDialog);
                    // The neutral cancel button is added only when a cancel callback is given; the
                    // yes and no buttons are always added.
                    if (cancelCallback != null)
                    {
                        SetNeutralButton(cancelCallback, builder, alertDialog);
                    }

                    builder.Show();
                });
            }
        }

        /// <summary>
        /// Each button handler marks its own button not clickable before running its callback. The
        /// button is looked up on the dialog created before the buttons were set, and a null lookup
        /// skips that step.
        /// </summary>
        private static void SetNeutralButton(Action cancelCallback, AlertDialog.Builder builder, AlertDialog alertDialog)
        {
            builder.SetNeutralButton(Resource.String.Dialog_Cancel, (sender, e) =>
            {
                var cancelButton = alertDialog.GetButton((int)DialogButtonType.Neutral);
                if (cancelButton != null)
                {
                    cancelButton.Clickable = false;
                }

                cancelCallback.Invoke();

                return;
            });
        }

        private static void SetNegativeButton(Action noCallback, AlertDialog.Builder builder, AlertDialog alertDialog)
        {
            builder.SetNegativeButton(Resource.String.Dialog_No, (sender, e) =>
            {
                var noButton = alertDialog.GetButton((int)DialogButtonType.Negative);
                if (noButton != null)
                {
                    noButton.Clickable = false;
                }

                noCallback.Invoke();

                return;
            });
        }

        private static void SetPositiveButton(Action yesCallback, AlertDialog.Builder builder, AlertDialog alertDialog)
        {
            builder.SetPositiveButton(Resource.String.Dialog_Yes, (sender, e) =>
            {
                var yesButton = alertDialog.GetButton((int)DialogButtonType.Positive);
                if (yesButton != null)
                {
                    yesButton.Clickable = false;
                }

                yesCallback.Invoke();

                return;
            });
        }
    }
}
