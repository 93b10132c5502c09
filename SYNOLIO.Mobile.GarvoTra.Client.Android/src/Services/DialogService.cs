/*
 * Shows message dialogs and one blocking loading dialog on whichever activity is currently in
 * front. ShowLoadingDialog and HideLoadingDialog both run their work on the UI thread through the
 * dispatcher and share the loadingProgress field, so Hide dismisses the dialog created by the
 * latest Show.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Entity;
using Plugin.CurrentActivity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class DialogService : IDialogService
    {
        private ProgressDialog loadingProgress;
        private readonly IUIDispatcher uiDispatcher;

        public DialogService(IUIDispatcher uiDispatcher)
        {
            this.uiDispatcher = uiDispatcher;
        }

        public Task ShowMessage(string title, string message)
        {
            // If there is no current activity or it is not an AppCompatActivity, no dialog appears
            // and the returned task is already complete.
            if (CrossCurrentActivity.Current.Activity is AppCompatActivity activity)
            {
                return AgreeDialog.NewInstance(title, message).ShowDialog(activity.SupportFragmentManager);
            }
            return Task.CompletedTask;
        }
        
        public void ShowLoadingDialog(string message)
        {
	        uiDispatcher.CheckBeginInvokeOnUI(() =>
	        {
		        loadingProgress = new ProgressDialog(CrossCurrentActivity.Current.Activity, Resource.Style.Theme_Theme2);
		        loadingProgress.SetTitle(string.Empty);
		        loadingProgress.SetMessage(message);
		        // Not cancelable by the user, so only HideLoadingDialog removes it.
		        loadingProgress.SetCancelable(false);
		        loadingProgress.Show();  
	        });
        }

        public void HideLoadingDialog()
        {
            uiDispatcher.CheckBeginInvokeOnUI(() =>
            {
                loadingProgress?.Dismiss();
                // Clearing the field means a repeated Hide finds null and does nothing.
                loadingProgress = null;
            });
        }
    }
}
