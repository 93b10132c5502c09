using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Update;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using System;
using IOException = System.IO.IOException;
using File = Java.IO.File;
using Uri = Android.Net.Uri;
using ProcessBuilder = Java.Lang.ProcessBuilder;

namespace SYNOLIO.Mobile.Client.Android.Request.Update
{
    public class RunInstallerRequestAgent : RequestAgent<RunInstallerRequest>, IRunInstallerRequestAgent
    {
        public RunInstallerRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void LaunchInstaller(object owner, string filePath, Action callback)
        {
            var packageContext = owner as Context;
            if (packageContext != null)
            {
                //
                // Create the intent that opens the package in the installer
                using (var intent = new Intent(Intent.ActionView))
                {
                    Uri intentUri = null;
                    if (Build.VERSION.SdkInt <= BuildVersionCodes.N)
                    {
                        string[] commands = new string[] {
                            "chmod", "644", filePath
                        };
                        ProcessBuilder builder = new ProcessBuilder(commands);

                        try
                        {
                            // The chmod process is started but never awaited, and an IOException
                            // is ignored, so the installer is launched whether or not the
                            // permission change happened.
                            builder.Start();
                        }
                        catch (IOException)
                        {
                        }

                        intentUri = Uri.FromFile(new File(filePath));
                        // NewTask is set only on this path, so the installer opens as a new task.
                        intent.SetFlags(ActivityFlags.NewTask);
                    }
                    else
                    {
                        // The authority is the app's package name plus ".fileprovider", so it must
                        // match a FileProvider declared under that authority, or no content URI
                        // can be produced.
                        intentUri = FileProvider.GetUriForFile(packageContext, packageContext.PackageName + ".fileprovider", new File(filePath));
                    }

                    // The read grant lets the installer open the content URI, which it could not
                    // read otherwise.
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    // The APK MIME type makes the view intent resolve to the package installer.
                    intent.SetDataAndType(intentUri, "application/vnd.android.package-archive");

                    try
                    {
                        packageContext.StartActivity(intent);
                    }
                    catch (Exception e)
                    {
                        // Launch failures are swallowed here, so the callback below still fires.
                        System.Console.WriteLine(e.Message);
                    }
                }
            }

            //
            // Fire the callback.
            if (callback != null)
            {
                callback.Invoke();
            }
        }
    }
}
