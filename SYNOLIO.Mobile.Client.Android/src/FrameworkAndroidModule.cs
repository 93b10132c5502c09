using Autofac;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Android.Request.Connectivity;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// Registrations of the Android framework services: one broadcast bus, the shared connectivity
    /// service, toasts, the UI dispatcher and the status file uploader.
    /// </summary>
    public class FrameworkAndroidModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<BroadcastController>().As<IBroadcastController>().SingleInstance();
            builder.RegisterInstance(ConnectivityService.Instance).As<IConnectivityService>();
            builder.RegisterType<Toaster>().As<IToaster>().SingleInstance();
            builder.RegisterType<MvvmDispatcher>().As<IUIDispatcher>().SingleInstance();
            builder.RegisterType<StatusFileUploader>().As<IStatusFileUploader>().SingleInstance();
        }
    }
}
