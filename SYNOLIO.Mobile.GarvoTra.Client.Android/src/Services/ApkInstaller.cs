/*
 * Launches the system package installer for an APK file from an Activity and reports the outcome
 * as a Task<bool>. Install builds a view intent that carries either a plain file URI (API 24 and
 * below) or a FileProvider content URI. It starts that intent for result under a random request
 * code and subscribes to ActivityResultEventArgs on the default messenger. OnActivityResult waits
 * for that same code, unsubscribes, and completes the shared TaskCompletionSource with whether the
 * result was Ok.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using SYNOLIO.Broadcast;
using AndroidX.Core.Content;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Broadcast.Notification;
using GalaSoft.MvvmLight.Messaging;
using NotificationMessage = SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage;
using System;
using System.Threading.Tasks;
using Java.Lang;
using Java.IO;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using Uri = Android.Net.Uri;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class ApkInstaller : IApkInstaller
    {
        /// <summary>
        /// Activity used to start the installer and to build the content URI; when it is null,
        /// Install returns false and does nothing else.
        /// </summary>
        private readonly Activity context;
        /// <summary>
        /// Request code of the current launch; OnActivityResult ignores any result with a different
        /// code, e.g. a result for 4321 leaves an install started with 1234 pending.
        /// </summary>
        private int requestCode;
        private TaskCompletionSource<bool> _taskCompletionSource;

        public ApkInstaller(Activity context)
        {
            this.context = context;
        }

        public Task<bool> Install(string filePath)
        {
            if (context != null)
            {
                // While an earlier install is still pending, its task is returned as-is, so a
                // second call awaits the same outcome instead of launching the installer again.
                if (_taskCompletionSource != null && !_taskCompletionSource.Task.IsCompleted)
                {
                    return _taskCompletionSource.Task;
                }

                _taskCompletionSource = new TaskCompletionSource<bool>();

                using var intent = new Intent(Intent.ActionView);
                Uri contentUri = null;

                // If we're targeting API 24, FileProvider won't work... so fall back to old API
                if (Build.VERSION.SdkInt <= BuildVersionCodes.N)
                {
	                string[] commandArguments = {"chmod", "777", filePath };

					ProcessBuilder pb = new ProcessBuilder(commandArguments);
                    try
                    {
                        pb.Start();
                    }
                    catch (System.IO.IOException ex)
                    {
                        ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, "Install"));
                    }

                    contentUri = Uri.FromFile(new Java.IO.File(filePath));
                    intent.SetFlags(ActivityFlags.NewTask);
                }
                else
                {
                    // This call sits outside the try below, so if GetUriForFile throws (no
                    // provider with this authority, or the file is outside its paths), the
                    // exception reaches the caller.
                    contentUri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", new Java.IO.File(filePath));
                }

                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(contentUri, "application/vnd.android.package-archive");

                try
                {
                    // Next(1000, 99999) yields 1000 to 99998; the value is kept in the field so
                    // the messenger callback can recognise this launch's result.
                    requestCode = new System.Random().Next(1000, 99999);
                    context.StartActivityForResult(intent, requestCode);
                    // The callback unsubscribes itself once the matching result arrives, so each
                    // successful launch leaves no lasting subscription.
                    Messenger.Default.Register<ActivityResultEventArgs>(this, OnActivityResult);
                    return _taskCompletionSource.Task;
                }
                catch (System.Exception ex)
                {
                    _taskCompletionSource.TrySetResult(false);
                    ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, "Install"));
                }
            }

            // Reached when there is no activity or launching the installer failed; the pending
            // task is completed with false in the latter case.
            return Task.FromResult(false);

        }

        private void OnActivityResult(ActivityResultEventArgs args)
        {
            if (args.RequestCode == requestCode)
            {
                Messenger.Default.Unregister<ActivityResultEventArgs>(this, OnActivityResult);
                // Result.Ok maps to true; any other code, such as a cancel, maps to false.
                _taskCompletionSource.SetResult(args.ResultCode == Result.Ok);
            }
        }
    }
}
