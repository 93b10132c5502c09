/*
 * Builds the standard image-capture intent so that a camera app writes its photo to a given path.
 * It reports itself available for every activity, which is why the factory uses it as the
 * fallback.
 */
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class NativeCameraIntentProvider : ICameraIntentProvider
    {
        public bool IsAvailable(AppCompatActivity activity) => true;

        public Intent CreateCaptureIntent(AppCompatActivity activity, string outputPath)
        {
            var intent = new Intent(MediaStore.ActionImageCapture);

            // The authority is the package name plus ".fileprovider"; GetUriForFile needs a
            // provider declared under exactly that authority.
            var contentUri = FileProvider.GetUriForFile(
                activity,
                activity.PackageName + ".fileprovider",
                new Java.IO.File(outputPath));

            intent.PutExtra(MediaStore.ExtraOutput, contentUri);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);

            // Besides the intent flags, read and write on the URI are granted to each activity
            // that can handle the intent, so whichever camera app is chosen can write the file.
            var resInfoList = activity.PackageManager.QueryIntentActivities(
                intent, PackageInfoFlags.MatchDefaultOnly);
            foreach (var resolved in resInfoList)
                activity.GrantUriPermission(resolved.ActivityInfo.PackageName, contentUri,
                    ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);

            return intent;
        }
    }
}
