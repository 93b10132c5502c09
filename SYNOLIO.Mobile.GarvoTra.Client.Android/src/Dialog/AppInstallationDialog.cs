/*
 * Builds a full-screen confirm dialog that asks the user to install another app, identified by its
 * package name, and relabels the OK button as install. When the package is already present,
 * pressing the button continues the base confirm flow; otherwise it opens the store listing for
 * the package. AppInstallationCompleted lets outside code finish the pending task with true and
 * dismiss the dialog. The package name and app name are kept in the base class's State bundle.
 */
using Android.Content;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

using System.Threading.Tasks;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    public class AppInstallationDialog : CustomConfirmDialog
    {
        public string PackageName
        {
            get { return State.GetString("PackageName"); }
            private set { State.PutString("PackageName", value); }
        }

        public string AppName
        {
            get { return State.GetString("AppName"); }
            private set { State.PutString("AppName", value); }
        }

        /// <summary>
        /// Base store address; the package name is appended as the id query value.
        /// </summary>
        private const string GooglePlayAppUrl = "https://play.google.com/store/apps/details?id=";
        
        public static AppInstallationDialog NewInstance(string appName, string packageName)
        {
            var dialog = new AppInstallationDialog();
            dialog.AppName = appName;
            // Uses the full-screen style with no title bar, and Cancelable false keeps back
            // presses from closing the dialog.
            dialog.SetStyle(AndroidX.Fragment.App.DialogFragment.StyleNoTitle, Resource.Style.FullScreenDialogStyle);

            dialog.Cancelable = false;
            // The app name fills the placeholder in the localized body text.
            dialog.HeaderMessage = string.Format(strings.AppInstallPopupBody, appName);
            dialog.HeaderTitle = strings.AppInstallPopupHeader;
            dialog.PackageName = packageName;
            dialog.NoteText = strings.UseBackButton;
            dialog.NeedCancelButton = true;

            return dialog;
        }

        public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            var view = base.OnCreateContentView(inflater, container, savedInstanceState);
            // btnOk comes from the base view, so it can only be set after base.OnCreateContentView
            // has run.
            btnOk.Text = strings.Install;
            return view;
        }
        
        public static bool IsAppInstalled(global::Android.App.Activity context, string packageName)
        {
            try
            {
                // Only the thrown NameNotFoundException signals that the package is absent; the
                // returned info is not used.
                context.PackageManager.GetPackageInfo(packageName, global::Android.Content.PM.PackageInfoFlags.Activities);

                return true;
            }
            catch (global::Android.Content.PM.PackageManager.NameNotFoundException)
            {
                return false;
            }
        }

        public void AppInstallationCompleted()
        {
            // Does nothing when no task is pending, and clearing the task afterwards keeps a
            // second call from setting a result twice.
            if (TaskCompletionSource != null)
            {
                TaskCompletionSource.SetResult(true);

                Dismiss();

                TaskCompletionSource = null;
            }
        }

        protected override void OnOkClicked()
        {
            // Installation is checked again at click time, so after installing, the user can
            // return and press the same button to continue.
            if (IsAppInstalled(Activity, PackageName))
            {
                base.OnOkClicked();
            }
            else
            {
                (Context as global::Android.App.Activity).StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(GooglePlayAppUrl + PackageName)));
            }
        }
    }
}
