/*
 * Registers the client's services with Autofac: every public IController in this assembly as its
 * own type, service implementations against their interfaces, and existing static instances from
 * ApplicationManager and GarvoTraConfigurationCollection. Registrations marked SingleInstance
 * share one object per container, while the others get a new instance on each resolution, which is
 * Autofac's default.
 */
using SYNOLIO.Mobile.GarvoTra.Client.JobSearch;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareSettings;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Entity;
using Autofac;
using GalaSoft.MvvmLight.Messaging;

namespace SYNOLIO.Mobile.GarvoTra.Client.Ioc;

public class MobileClientModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        // Autofac IoC scanning
        // AsSelf() defines implementing class
        // As() defines interface that is used for implementing class

        builder
            .RegisterAssemblyTypes(ThisAssembly)
            .PublicOnly()
            .Where(t => typeof(IController).IsAssignableFrom(t))
            .AsSelf();

        builder
            .RegisterType<AutoLogonService>()
            .As<IAutoLogonService>();

        builder
            .RegisterType<UserService>()
            .As<IUserService>()
            .SingleInstance();

        // VehicleService, like AutoLogonService and SystemConfigurationProvider, is created anew
        // for each resolution.
        builder
            .RegisterType<VehicleService>()
            .As<IVehicleService>();

        builder
            .RegisterType<TagReadHelper>()
            .As<ITagReadHelper>()
            .SingleInstance();

        builder
            .RegisterType<SystemConfigurationProvider>()
            .As<ISystemConfigurationProvider>();

        // The lambda returns the same static object each time, so IMobileConfiguration,
        // ICollectionRouteConfiguration and IBluetoothConfiguration all resolve to one
        // configuration instance.
        builder
            .Register(context => GarvoTraConfigurationCollection.Instance)
            .As<IMobileConfiguration>()
            .As<ICollectionRouteConfiguration>()
            .As<IBluetoothConfiguration>();

        // Exposes the existing ApplicationManager singleton rather than letting the container
        // construct one.
        builder
            .Register<IApplicationManager>(context => ApplicationManager.Instance);

        // The controllers that edit the configuration take a helper over the working copy of application.config.
        builder
            .Register<IConfigurationHelper<GroupedConfigurationSetting>>(context => new SettingConfigurationHelper
            {
                ConfigurationFilePath = System.IO.Path.Combine(ApplicationManager.Instance.GetWorkingDirectory(), "application.config"),
                ConfigurationCollection = ApplicationManager.Instance.GetConfiguration(),
                TemplateContentFactory = ApplicationManager.Instance.GetConfigurationTemplate
            });

        // One Messenger per container, so every sender and recipient that resolves IMessenger
        // shares the same registrations.
        builder
            .RegisterType<Messenger>()
            .As<IMessenger>()
            .SingleInstance();

        // SettingsService and CloudBackupService each live for the container's lifetime.
        builder
            .RegisterType<SettingsService>()
            .As<ISettingsService>()
            .SingleInstance();

        builder
            .RegisterType<CloudBackupService>()
            .As<ICloudBackupService>()
            .SingleInstance();

        // One HttpClientImplementation is reused for every IHttpClient consumer.
        builder
            .RegisterType<HttpClientImplementation>()
            .As<IHttpClient>()
            .SingleInstance();
    }
}
