/*
 * Extension methods on Context that show dialogs and return the user's choice as a Task<bool>. The
 * plain variants build an Android AlertDialog and complete a TaskCompletionSource from button
 * callbacks or cancellation, sending every completion through SetDialogResult so only the first
 * one counts. The custom error variant delegates to CustomConfirmDialog with no cancel button.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.Client.Android.Widgets;
using GarvoTra.Client.Android;
using System.Threading.Tasks;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using MobileResources = SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    public static class DialogExtensions
    {
        private static readonly object setResultLock = new object(); // synchronize status setting for dialogs

        public static Task<bool> ShowErrorDialog(this Context context, string message)
        {
            return ShowDialog(context, MobileResources.strings.Warning, message, 2131820737);
        }

        public static Task<bool> ShowConfirmDialog(this Context context, string message)
        {
            // The title is the localized yes-option text; Yes completes with true and No with
            // false.
            return ShowDialog(context, context.Resources.GetString(Resource.String.optionYes), message, 
                Resource.String.optionYes, Resource.String.optionNo);
        }

        public static Task<bool> ShowCustomErrorDialog(this Context context, string message, FragmentManager supportFragmentManager)
        {
            return ShowCustomDialog(context, context.Resources.GetString(Resource.String.error), message, supportFragmentManager);
        }

        private static Task<bool> ShowDialog(this Context context, string title, string message,
            int okButtonResourceId, int? cancelButtonResourceId = null)
        {
            var result = new TaskCompletionSource<bool>();

            var alertDialogBuilder = new AlertDialog.Builder(context);
            alertDialogBuilder.SetTitle(title);
            alertDialogBuilder.SetMessage(message);
            alertDialogBuilder.SetPositiveButton(okButtonResourceId, (sender, e) => result.SetDialogResult(true));

            if (cancelButtonResourceId.HasValue)
            {
                // The cancel choice uses the neutral button slot; without a cancel resource only
                // the positive button is shown.
                alertDialogBuilder.SetNeutralButton(cancelButtonResourceId.Value, (sender, e) => result.SetDialogResult(false));
            }

            // The dialog is cancellable; dismissing it without a button completes the task with false.
            alertDialogBuilder.SetCancelable(true);
            alertDialogBuilder.Create();
            var dialog = alertDialogBuilder.Show();
            // Back press or an outside tap cancels the dialog, and this handler then completes the
            // task with false.
            dialog.CancelEvent += (sender, e) => result.SetDialogResult(false);

            return result.Task;
        }

        /// <summary>
        /// Lets button callbacks and the cancel event race safely; the first caller sets the result
        /// and any later call returns without effect, including when the source is null.
        /// </summary>
        private static void SetDialogResult(this TaskCompletionSource<bool> task, bool result) // used to synchronize dialog result
        {
            lock (setResultLock) // thread sync so result assigned just once
            {
                if ((task == null) || task.Task.IsCompleted) // already handled here
                    return;

                task.SetResult(result);
            }
        }

        /// <summary>
        /// Each call builds a new dialog, so ShowDialog always displays it, and the task completes
        /// only through OK because no cancel button is shown.
        /// </summary>
        private static Task<bool> ShowCustomDialog(this Context context, string title, string message, FragmentManager supportFragmentManager)
        {
            var result = 
                CustomConfirmDialog.NewInstance(title, message, needCancelButton: false);

           return result.ShowDialog(supportFragmentManager);
        }
    }
}
