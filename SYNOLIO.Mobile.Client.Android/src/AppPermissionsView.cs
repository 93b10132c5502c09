/*
 * Gates the start of the app on runtime permissions and all-files access. OnResume and every
 * permission result run the same check. The check first requests whatever is missing, showing an
 * explanation dialog first when the platform asks for a rationale. Once nothing is missing, it
 * sends the user to the all-files settings page if IsExternalStorageManager says access is not
 * held, and otherwise calls LaunchApp. The isRequestingPermissions flag and the dialog field stop
 * OnResume from starting a second check while a request or a dialog is pending.
 */
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using System;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// First screen: asks for the permissions the app needs and, once all are granted (and all-files
    /// access where the app asks for it), initialises the app manager and starts the startup view.
    /// </summary>
    public abstract class AppPermissionsView : AppCompatActivity
    {
        private const int PermissionsRequestCode = 1;

        /// <summary>
        /// True from RequestMissingPermissions until the result arrives. OnResume also runs when
        /// the system prompt closes, and without this flag it would start a second request over the
        /// first.
        /// </summary>
        private bool isRequestingPermissions;

        protected global::Android.App.AlertDialog dialog;

        protected abstract string[] GetRequiredPermissions();

        protected abstract Type GetStartupView();

        /// <summary>
        /// Returning true skips the all-files step, so only subclasses that override this can ever
        /// show the storage dialog.
        /// </summary>
        protected virtual bool IsExternalStorageManager()
        {
            return true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!isRequestingPermissions && dialog == null)
            {
                CheckPermissions();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            isRequestingPermissions = false;
            CheckPermissions();
        }

        private void CheckPermissions()
        {
            // Only the permissions not yet granted are asked for: with three required and one
            // granted, two go into the request.
            var missingPermissions = GetRequiredPermissions().Where(p => CheckSelfPermission(p) != Permission.Granted).ToArray();
            if (missingPermissions.Length > 0)
            {
                if (missingPermissions.Any(ShouldShowRequestPermissionRationale))
                {
                    ShowDialog(Resource.String.AppPermissionsView_PermissionsRequired, () => RequestMissingPermissions(missingPermissions));
                }
                else
                {
                    RequestMissingPermissions(missingPermissions);
                }
            }
            else if (!IsExternalStorageManager())
            {
                // After the user returns from the settings page, OnResume runs the whole check
                // again, because OK cleared the dialog field.
                ShowDialog(Resource.String.AppPermissionsView_StorageAccessRequired, () =>
                    StartActivity(new Intent(global::Android.Provider.Settings.ActionManageAppAllFilesAccessPermission, global::Android.Net.Uri.Parse("package:" + PackageName))));
            }
            else
            {
                LaunchApp();
            }
        }

        private void RequestMissingPermissions(string[] missingPermissions)
        {
            isRequestingPermissions = true;
            RequestPermissions(missingPermissions, PermissionsRequestCode);
        }

        private void ShowDialog(int messageId, Action onOk)
        {
            dialog = new global::Android.App.AlertDialog.Builder(this)
                .SetMessage(messageId)
                .SetCancelable(false)
                .SetPositiveButton(Resource.String.Dialog_Ok, (s, e) =>
                {
                    dialog = null;
                    onOk();
                })
                .SetNegativeButton(Resource.String.Dialog_Cancel, (s, e) =>
                {
                    dialog = null;
                    Finish();
                })
                .Show();
        }

        protected virtual void LaunchApp()
        {
            ((ApplicationEntry)Application).ReInitialiseAppManagerIfNeeded();
            StartActivity(GetStartupView());
            Finish();
        }
    }
}
