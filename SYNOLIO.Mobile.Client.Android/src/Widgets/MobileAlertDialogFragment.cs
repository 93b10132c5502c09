/*
 * Wraps an AppCompat alert dialog in a DialogFragment whose buttons come from the callbacks a
 * context object supplies. Show creates the fragment and shows it on the activity's UI thread
 * through its support fragment manager. OnCreateDialog adds a button only for each callback that
 * is not null, so a context that returns only a positive callback gives a single OK button.
 */
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using System;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    using View = global::Android.Views.View;
    using DialogFragment = global::AndroidX.Fragment.App.DialogFragment;
    using AlertDialog = global::AndroidX.AppCompat.App.AlertDialog;
    /// <summary>
    /// Alert dialog with a title, a message (or MessageView) and one button per callback given:
    /// positive (OK, or Yes when there is a negative one), negative (No) and cancel.
    /// </summary>
    public class MobileAlertDialogFragment : DialogFragment
    {
        public interface IMobileAlertDialogFragmentContext
        {
            Action GetPositiveCallback();
            Action GetNegativeCallback();
            Action GetCancelCallback();
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public View MessageView { get; set; }

        public Action PositiveCallback { get; set; }

        public Action NegativeCallback { get; set; }

        public Action CancelCallback { get; set; }

        public static void Show(object owner, IMobileAlertDialogFragmentContext context, string title, string message, bool isCancelable)
        {
            // owner must be an AppCompatActivity; anything else makes the cast throw
            // InvalidCastException.
            var activity = (AppCompatActivity)owner;
            activity.RunOnUiThread(() =>
            {
                // The callbacks are asked for once here, and the dialog keeps the delegates it got
                // at this point.
                var dialog = new MobileAlertDialogFragment
                {
                    Title = title,
                    Message = message,
                    PositiveCallback = context.GetPositiveCallback(),
                    NegativeCallback = context.GetNegativeCallback(),
                    CancelCallback = context.GetCancelCallback(),
                    Cancelable = isCancelable
                };
                dialog.Show(activity.SupportFragmentManager, nameof(MobileAlertDialogFragment));
            });
        }

        public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity).SetTitle(Title);
            if (MessageView != null)
            {
                builder.SetView(MessageView);
            }
            else
            {
                builder.SetMessage(Message);
            }

            if (PositiveCallback != null)
            {
                // With both a positive and a negative callback the buttons read Yes and No; with
                // only a positive one the button reads OK.
                builder.SetPositiveButton(NegativeCallback != null ? Resource.String.Dialog_Yes : Resource.String.Dialog_Ok, (s, e) => PositiveCallback());
            }

            if (NegativeCallback != null)
            {
                builder.SetNegativeButton(Resource.String.Dialog_No, (s, e) => NegativeCallback());
            }

            if (CancelCallback != null)
            {
                // A button click dismisses the dialog rather than cancelling it, so OnCancel does
                // not run CancelCallback a second time.
                builder.SetNeutralButton(Resource.String.Dialog_Cancel, (s, e) => CancelCallback());
            }

            return builder.Create();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // Back or a tap outside, allowed only when Cancelable is true, also ends in
            // CancelCallback.
            CancelCallback?.Invoke();
        }
    }
}
