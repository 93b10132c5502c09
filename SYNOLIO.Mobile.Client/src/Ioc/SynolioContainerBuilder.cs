/*
 * Fluent wrapper over an Autofac ContainerBuilder: chain RegisterModule calls, then call Build
 * once to get the container.
 */
using Autofac;

namespace SYNOLIO.Mobile.Client.Ioc {
	public class SynolioContainerBuilder {
		private readonly ContainerBuilder builder;
		public SynolioContainerBuilder() {
			this.builder = new ContainerBuilder();
		}

		public SynolioContainerBuilder RegisterModule<TModule>() where TModule : Autofac.Core.IModule, new() {
			builder.RegisterModule<TModule>();
			// Returning this lets registrations be chained.
			return this;
		}

		public IContainer Build() {
			return this.builder.Build();
		}
	}
}
