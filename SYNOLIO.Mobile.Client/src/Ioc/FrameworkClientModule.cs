/*
 * Autofac module that registers each public concrete IController type in this assembly as itself,
 * plus one AsyncBroadcaster serving IAsyncBroadcaster.
 */
using SYNOLIO.Mobile.Client.Broadcast;
using Autofac;

namespace SYNOLIO.Mobile.Client.Ioc
{
	public class FrameworkClientModule : Module
	{
		protected override void Load (ContainerBuilder builder)
		{
			base.Load (builder);
			
			builder.RegisterAssemblyTypes (ThisAssembly).Where (t => typeof(Client.Controller.IController).IsAssignableFrom (t)).PublicOnly ().AsSelf ();

			// SingleInstance makes every resolution share one broadcaster for the container's
			// lifetime.
			builder.RegisterType <AsyncBroadcaster> ().As <IAsyncBroadcaster> ().SingleInstance ();
		}
	}
}
