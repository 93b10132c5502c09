/*
 * A factory resolves a camera intent provider per activity and may return null. The provider
 * reports availability and builds a nullable capture Intent for an output path.
 */
using Android.Content;
using Android.Content.PM;
using Android.Provider;


using AndroidX.AppCompat.App;

using AndroidUri = Android.Net.Uri;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services;

public interface ICameraIntentProviderFactory
{
    ICameraIntentProvider? Resolve(AppCompatActivity activity);
}
public interface ICameraIntentProvider
{
    bool IsAvailable(AppCompatActivity activity);
    Intent? CreateCaptureIntent(AppCompatActivity activity, string outputPath);
}
