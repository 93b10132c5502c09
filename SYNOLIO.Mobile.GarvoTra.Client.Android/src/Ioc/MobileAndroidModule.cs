/*
 * Registers the Android implementations of the app's services with the Autofac container, each as
 * one instance shared for the container's lifetime. Most are plain type registrations. The backup
 * provider, device service, camera intent factory and bootstrapper are built by delegates instead.
 * Each delegate runs on first resolve and pulls its dependencies from the container at that point,
 * so the bootstrapper draws in the services registered above it here together with services
 * registered by other modules.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Storage;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Persistance.Backup;
using Android.App;
using Autofac;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Ioc;

public class MobileAndroidModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        
        // Registered first because the backup provider and device service delegates below both
        // resolve it.
        builder.RegisterType<AppStorageAccess>().As<IAppStorageAccess>().SingleInstance();
        
        // The external files directory is read only when the delegate first runs, not when the
        // module loads. The provider gets that "mobile" folder, the database file name, storage
        // access and a five-day span.
        builder.Register<IBackupProvider>(context =>
        {
            var dbPath = Application.Context.GetExternalFilesDir("mobile").Path;
            return new BackupProvider(dbPath,  "SYNOLIO.db", context.Resolve<IAppStorageAccess>(), TimeSpan.FromDays(5));
        }).SingleInstance();

        builder.Register<IDeviceService>(context =>
        {
            // Fully qualified to pick the Android DeviceService. IConnectivityService is not
            // registered in this module, so resolving fails unless another module in the same
            // container registers it.
            return new global::SYNOLIO.Mobile.Client.Android.DeviceInformation.DeviceService(context.Resolve<IConnectivityService>(), MainApp.GetContext(), context.Resolve<IAppStorageAccess>());
        }).SingleInstance();
        
        builder.RegisterType<CrashReportService>().As<ICrashReportService>().SingleInstance();
        
        builder.RegisterType<HereMapsInstaller>().As<IHereMapsInstaller>().SingleInstance();
        builder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
        builder.RegisterType<RemoteCommandFactory>().As<IRemoteCommandFactory>().SingleInstance();
        builder.RegisterType<RemoteCommandProcessor>().As<IRemoteCommandProcessor>().SingleInstance();

        // The factory receives a fixed array of providers, USB before native, built once because
        // the registration is a single instance.
        builder.Register<ICameraIntentProviderFactory>(context => new CameraIntentProviderFactory(new ICameraIntentProvider[] {
            new UsbCameraIntentProvider(),
            new NativeCameraIntentProvider() })).SingleInstance();

        builder.Register<GarvoTraAndroidBootstrapper>(context =>
        {
            // Receives two external storage paths, the "mobile/persist" subfolder and its parent,
            // and two assemblies found through types known to live in them. SecureStorage is
            // created directly rather than resolved, while everything else comes from the
            // container.
            return new GarvoTraAndroidBootstrapper(
                context.Resolve<IBroadcastController>(),
                context.Resolve<IBackupProvider>(),
                Application.Context.GetExternalFilesDir("mobile/persist").Path,
                Application.Context.GetExternalFilesDir("mobile").Path,
                typeof(MobileActivity).Assembly,
                typeof(VehicleSelectorView).Assembly,
                context.Resolve<IConnectivityService>(),
                context.Resolve<IDeviceService>(),
                context.Resolve<ISystemConfigurationProvider>(),
                new SecureStorage(),
                context.Resolve<IUserService>(),
                context.Resolve<ICrashReportService>(),
                context.Resolve<IRemoteCommandProcessor>(),
                context.Resolve<ICameraIntentProviderFactory>());
        }).SingleInstance();
    }
}
