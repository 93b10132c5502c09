/*
 * Permission screen that builds the runtime permission list for the running Android version and
 * treats storage-manager access as granted below API 30. It makes sure the main service is running
 * on each resume. On launch it routes to the error report screen when a critical crash was
 * recorded, and to the startup wizard otherwise.
 */
using Android.App;
using Android.OS;
using Android.Provider;
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client.Android;
using Debug = System.Console;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android;

[Activity(Name = "com.amcsgroup.garvotra.GarvoTraPermissionsView")]
public class GarvoTraPermissionsView : AppPermissionsView
{
    protected override string[] GetRequiredPermissions()
    {
        var permissions = new List<string>(new[]
        {
            global::Android.Manifest.Permission.Camera,
            global::Android.Manifest.Permission.RecordAudio,
            global::Android.Manifest.Permission.AccessFineLocation,
            global::Android.Manifest.Permission.ReadPhoneState,
            global::Android.Manifest.Permission.AccessCoarseLocation,
            global::Android.Manifest.Permission.AccessWifiState
        });
        // Background location is a separate permission from API 29.
        if ((int)Build.VERSION.SdkInt >= 29)
        {
            permissions.Add(global::Android.Manifest.Permission.AccessBackgroundLocation);
        }
        // WriteExternalStorage is asked for only below API 33; the Bluetooth runtime permissions
        // below are requested from 31 on.
        if ((int)Build.VERSION.SdkInt < 33)
        {
            permissions.Add(global::Android.Manifest.Permission.WriteExternalStorage);
        }
        
        if ((int)Build.VERSION.SdkInt >= 31)
        {
            permissions.Add(global::Android.Manifest.Permission.BluetoothConnect);
            permissions.Add(global::Android.Manifest.Permission.BluetoothScan);
        }

        return permissions.ToArray();
    }

    protected override Type GetStartupView()
    {
        return typeof(GarvoTraStartupWizardView);
    }

    protected override bool IsExternalStorageManager()
    {
        // Below API 30 all-files access is not a separate grant, so the check reports true.
        if ((int)Build.VERSION.SdkInt >= 30)
        {
            if (global::Android.OS.Environment.IsExternalStorageManager)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }
        else
        {
            return true;
        }
    }


    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);
    }

    protected override void OnResume()
    {
        // When the service is not running it is started and OnResume is entered again; the base
        // resume runs once the service is found running or once starting it has failed.
        if (!MainService.IsServiceRunning(this))
        {
            try
            {
                StartService(MainService.GetIntent(this));
                OnResume();
            }
            catch (Exception ex)
            {
                // On a failed start the error is written to the console, the base resume still
                // runs, any open dialog is dismissed and the activity closes.
                Debug.WriteLine($"#GarvoTra: {ex}");
                base.OnResume();
                if (dialog != null)
                {
                    dialog.Dismiss();
                }
                Finish();
                
            }
        }
        else
        {
            base.OnResume();
        }
    }

    protected override void LaunchApp()
    {
        var service = new CrashReportService(new AppStorageAccess(), new UserService());
        // A recorded critical crash sends the user to the error report screen, after the
        // application manager is re-initialised if needed, and this activity finishes so it is not
        // left behind.
        if (service.HasCriticalCrash())
        {
            ((ApplicationEntry)Application).ReInitialiseAppManagerIfNeeded();
            StartActivity(typeof(ErrorReportView));
            Finish();
        }
        else
        {
            base.LaunchApp();
        }
    }
}
